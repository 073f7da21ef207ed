/*
 * Tests three small scripts in a fresh world: the username spell checker, the sound manager that
 * outlives scene loads, and the tank marker's blink coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EngineScriptTests
{
    [Fact]
    public void CheckSpellKeepsLettersThenDigitsAndRevertsOthers()
    {
        World.Fresh();
        var go = new GameObject("RegisterUsername", typeof(RectTransform), typeof(InputField));
        var spell = go.AddComponent<CheckSpell>();
        spell.inputField = go.GetComponent<InputField>();
        // One frame lets the new components start before the field is edited.
        World.Frames(1);

        spell.inputField.text = "ab1";
        Assert.Equal("ab1", spell.inputField.text);
        // A character that is neither a letter nor a digit reverts the text to its last accepted
        // value.
        spell.inputField.text = "ab1-";
        Assert.Equal("ab1", spell.inputField.text);
        // Clearing first makes the empty string the last accepted value, so a leading digit
        // reverts to empty.
        spell.inputField.text = string.Empty;
        spell.inputField.text = "1";
        Assert.Equal(string.Empty, spell.inputField.text);
    }

    [Fact]
    public void AudioSettingSurvivesASceneLoadAndIsSaved()
    {
        World.Fresh();
        Engine.LoadSceneNow("FirstScene");
        var sounds = SoundsScript.instance;
        Assert.True(sounds.audioOn);
        sounds.audioOn = false;
        // The default of 1 makes the assert fail if the key was never written.
        Assert.Equal(0, PlayerPrefs.GetInt("Audio", 1));

        Engine.LoadSceneNow("FirstScene");
        World.Frames(1);
        // Reloading FirstScene must keep the same SoundsScript instance, with only one present
        // afterwards.
        Assert.Same(sounds, SoundsScript.instance);
        Assert.False(SoundsScript.instance.audioOn);
        Assert.Single(Object.FindObjectsOfType<SoundsScript>());
        SoundsScript.instance.PlaySound(SoundType.Click);
        // With audio off, PlaySound leaves the click source silent.
        Assert.False(sounds.clickSound.isPlaying);
    }

    [Fact]
    public void TankMarkerBlinksThenDestroysItself()
    {
        World.Fresh();
        var marker = new GameObject("MyTankShow", typeof(SpriteRenderer));
        var show = marker.AddComponent<MyTankShowScript>();
        show._spRen = marker.GetComponent<SpriteRenderer>();
        show._spRen.color = new Color(0.2f, 0.6f, 0.4f, 1f);
        var host = new GameObject("Host").AddComponent<FadingScript>();
        World.Frames(1);

        // FadingScript serves only as the host that runs the marker's coroutine.
        host.StartCoroutine(show.EffectCoroutine());
        World.Frames(1);
        Assert.True(marker != null);
        // The marker survives the first frame and must be gone within five seconds.
        Assert.True(World.RunUntil(() => marker == null, 5));
    }
}
