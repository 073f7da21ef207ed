/*
 * Plays a dropped weapon crate's sounds. One method enables the crate's collider, sets its sorting
 * order to zero and plays the landing clip; destroying the crate plays the shared pickup sound.
 * Both sounds play only when audio is on.
 */
using UnityEngine;

public class CrateGunsScript : MonoBehaviour
{
    public AudioSource _audio;
	
    private void EnbaleBoxCollider()
    {
        this.GetComponent<BoxCollider2D>().enabled = true;
        this.GetComponent<SpriteRenderer>().sortingOrder = 0;
        

        if (SoundsScript.instance.audioOn)
        {
            _audio.clip = GunsScript.ins.droppingCrateSound;
            _audio.Play();
        }
    }
    private void OnDestroy()
    {
        if (SoundsScript.instance.audioOn && GunsScript.ins.droppingCrateSelectSoundSource != null)
        {
            GunsScript.ins.droppingCrateSelectSoundSource.Play();
        }
    }
}
