/*
 * Quits the application ten seconds after this component starts.
 */
using UnityEngine;
using System.Collections;

public class AbortSceneTerminator : MonoBehaviour {

	IEnumerator Start ()
	{
		yield return new WaitForSeconds(10);
		Application.Quit();
	}
}
