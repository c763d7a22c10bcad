using System;
using UnityEngine;


public class CItemPreview : MonoBehaviour
{
	// public interface
	//
	public static GameObject PreviewModel( string itemPath, GameObject currPreviewModel )
	{
		// remove old one
		if ( currPreviewModel )
		{ 
			// Destroy takes effect at the end of the frame, not immediately.
			UnityEngine.Object.Destroy(currPreviewModel);
		}

		// load new
		UnityEngine.Object loadedModel = Resources.Load( itemPath );
		if (!loadedModel)
			return null;
		currPreviewModel = Instantiate( loadedModel ) as GameObject;

		if (!currPreviewModel)
			return null;
		currPreviewModel.name = "PreviewModel";

		// insert into scene
		if (CLoaderScene.GetLoadedLevelName().Contains("Scene_Starter"))
		{
			currPreviewModel.transform.parent = GameObject.Find("UI Root (2D)/Camera/Anchor").transform;
			currPreviewModel.transform.localPosition = new Vector3( -184.0f,25.57f,-190.0f );
			currPreviewModel.transform.localScale = new Vector3( 800.0f, 800.0f, 800.0f );
		}
		else
		{
			currPreviewModel.transform.parent = GameObject.Find("_GUIEquip").transform;
			currPreviewModel.transform.localPosition = new Vector3( -416.1902f, 41.52832f, -154.4089f );
			currPreviewModel.transform.localScale = new Vector3( 2000.0f, 2000.0f, 2000.0f );
		}

		// Set after parenting, so the rotation is relative to the parent.
		currPreviewModel.transform.localEulerAngles = new Vector3( 270.0f, 0.0f, 0.0f );

		// preview default item also needs this component, for now, its done like this
		currPreviewModel.AddComponent<CGUIEqPreviewItem>();

		// adopt preview item layer
		currPreviewModel.layer = LayerMask.NameToLayer( "GUI Cam" );

		// turn off light probes for all shaders in prefab directly
		currPreviewModel.GetComponent<Renderer>().useLightProbes = false;
		foreach (Transform child in currPreviewModel.transform)
		{
			if (child.gameObject.activeInHierarchy)
			{
				child.gameObject.layer = LayerMask.NameToLayer( "GUI Cam" );
				if (child.GetComponent<Renderer>())
				{
					child.GetComponent<Renderer>().useLightProbes = false;
				}
			}
		}

		return currPreviewModel;
	}	
}
