/*
 * The loading overlay of FirstScene. It keeps its object, and the game's managers on it, alive
 * across scene loads; LoadLobby shows the overlay while the lobby connects, StopLoadingLobby hides
 * it. The menu gives the overlay its own background sprite.
 */
using UnityEngine;

public class LoadingScript : MonoBehaviour
{
    public static LoadingScript instance;

    public GameObject overlay;
    public SpriteRenderer backgroundSprite;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadLobby()
    {
        overlay.SetActive(true);
    }

    public void StopLoadingLobby()
    {
        overlay.SetActive(false);
    }
}
