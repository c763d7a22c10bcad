/*
 * Spins the object with a one-finger drag and lets the spin coast to a stop. Each moved frame sets
 * per-frame speeds from the drag delta times rotationRate. While spin is active those speeds
 * rotate the object in world space and shrink by 0.95 each frame. Spin stops when both speeds fall
 * low, when the finger rests for two frames, or when a rested touch ends.
 */
using UnityEngine;

public class ModelSpin : MonoBehaviour
{
	public float rotationRate = 0.2f;
	float rotationDampening = 0.95f;
	
	Vector2 lastTouchPos;
	int staticTouchCount = 0;
	
	float rotationSpeedX;
	float rotationSpeedY;
	bool touchSpinActive = false;
	
	void Start()
	{
	}
	
	void Update()
	{
		if(Input.touchCount == 1)
		{
			Touch t = Input.touches[0];
			touchSpinActive = true;
			
			if(t.phase == TouchPhase.Moved)
			{
				staticTouchCount = 0;
				
				rotationSpeedX = (t.position.x - lastTouchPos.x) * rotationRate;
				rotationSpeedY = (t.position.y - lastTouchPos.y) * rotationRate;
				
				lastTouchPos.x = t.position.x;
				lastTouchPos.y = t.position.y;
			}
			else if(t.phase == TouchPhase.Began)
			{
				lastTouchPos.x = t.position.x;
				lastTouchPos.y = t.position.y;
			}
			
			else if (t.phase == TouchPhase.Stationary)
			{
			    staticTouchCount++;
                if (staticTouchCount > 1)
                {
				    touchSpinActive = false;
                }
			}
			else if (t.phase == TouchPhase.Ended && staticTouchCount > 0)
			{
			    staticTouchCount = 0;
				touchSpinActive = false;
			}
		}
		
		if(touchSpinActive == true)                      
		{
		    // Horizontal drag turns the object around the world Y axis and vertical drag turns it
		    // around X. Example: a 10-pixel horizontal move gives 2 degrees per frame, which
		    // decays under the 0.05 squared threshold after about 43 frames.
		    this.transform.Rotate(rotationSpeedY, rotationSpeedX, 0.0f, Space.World);
            
			rotationSpeedX = rotationSpeedX * rotationDampening;
			rotationSpeedY = rotationSpeedY * rotationDampening;
			
			if((rotationSpeedX * rotationSpeedX < 0.05f) && (rotationSpeedY * rotationSpeedY < 0.05f))
			{
				touchSpinActive = false;
			}
		}
	}
}
