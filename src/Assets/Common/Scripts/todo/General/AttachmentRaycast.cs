/*
 * Every frame, casts a ray from the weapon nozzle of the object at _Characters/Terrorist1 toward
 * this object, and logs the frame and both positions when this object is not among the hits.
 */
using UnityEngine;


public class AttachmentRaycast : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		Vector3 posA = this.gameObject.transform.position;
		
		
		Vector3 posB = GameObject.Find("_Characters/Terrorist1").gameObject.GetComponent<CCharWeaponManager>().GetWeaponNozzlePos();
		
		bool colliderHit = false;
			
		Vector3 direction = posA - posB;
		
		Debug.Log("AAAA 65456");
		Debug.DrawRay(posB, direction * 10);
		
    	// RaycastAll returns every hit within 50 units, not only the nearest, so objects in front
    	// of this one do not cause a miss.
    	RaycastHit[] hits = Physics.RaycastAll( posB, direction, 50.0f);
    	for( int i = 0; i < hits.Length; i++ )
    	{
    		if(hits[i].collider.gameObject == this.gameObject)
    		{
    			colliderHit = true;
    		}
    	}
    	
    	if(!colliderHit)
    	{
    		Debug.Log("miss "+Time.frameCount+ " from "+posB+" to "+posA);
    	}
    	
    	
	}
}
