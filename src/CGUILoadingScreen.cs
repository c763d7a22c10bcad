using UnityEngine;

public class CGUILoadingScreen : MonoBehaviour {
	public void Init(int campIdx, int lvlIdx)
	{
		// A -1 in either index selects the menu image.
		if(campIdx == -1 || lvlIdx == -1)
		{
			// Set up a fallback one
			GetComponent<GUITexture>().texture = Resources.Load("Textures/LoadingScreenMenu") as Texture2D;
		}
		else
		{
			GetComponent<GUITexture>().texture = Resources.Load("Textures/LoadingScreenLevel_" + campIdx + "_" + lvlIdx) as Texture2D;
		}
		
		var imageRatio = (float)GetComponent<GUITexture>().texture.height / GetComponent<GUITexture>().texture.width;
		
		// Hide parts of the image but still scale it up with width of screen
		transform.localScale = new Vector3(1.0f, imageRatio * Screen.width / Screen.height, 1.0f);
	}
}
