/*
 * Overlays fadeOutTexture on the whole screen, fading it in while Application.isLoadingLevel is
 * true and back out afterwards, with one instance kept alive across scene loads. The static
 * loadNextLevel turns true once the overlay is fully opaque and false once it has fully faded.
 */
using UnityEngine;

public class FadingScript : MonoBehaviour {

	public static bool loadNextLevel = false;


	public float fadeSpeed = 4.5f; //how speed textura se face transparenta
	private int drawDepth = -100; //Texture描画の深さ制御。-値的には最前面に表示される

	private float alpha;//valoarea afiarii texturii,de fapt opacitatea
	public Texture2D fadeOutTexture;

	private static FadingScript fadingScript;

	//Awake is always called before any Start functions
	void Awake ()
	{
		// Any later copy destroys its own GameObject, so only one overlay is ever drawn.
		if (fadingScript == null) {
			fadingScript = this;
			DontDestroyOnLoad (gameObject);
		}
		else
		{
			Destroy(gameObject);	
		}
	}
	void OnGUI ()
	{
		// バックグラウンドでロード進行中
		if (Application.isLoadingLevel) {
			// With fadeSpeed 4.5 at 60 fps, each pass adds about 0.075, so full opacity takes
			// roughly 0.22 seconds.
			alpha += fadeSpeed * Time.deltaTime;
			if(alpha>=1)
			{
				loadNextLevel = true;
			}

			alpha = Mathf.Clamp01 (alpha);
			GUI.color = new Color (GUI.color.r, GUI.color.g, GUI.color.b, alpha);
			GUI.depth = drawDepth;
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), fadeOutTexture);
		} else 
		if(alpha >0)
		{
			alpha-=fadeSpeed*Time.deltaTime;
			alpha = Mathf.Clamp01 (alpha);
			GUI.color = new Color (GUI.color.r, GUI.color.g, GUI.color.b, alpha);
			GUI.depth = drawDepth;
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), fadeOutTexture);
			if(alpha<=0)
			{
				loadNextLevel = false;
			}
		}


	}
}
