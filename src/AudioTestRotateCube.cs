/*
 * Test driver for cube-rotation sounds: pressing the mouse plays the start sound and the loop, and
 * releasing plays the end sound and stops the loop.
 */
using UnityEngine;

public class AudioTestRotateCube : MonoBehaviour {
	
	float lastX = 0;
	float threshold = 70;
	
	void Update()
	{
		// A tick plays each time x moves 70 pixels from lastX while the button is held, and lastX
		// updates even when it isn't held.
		if(Mathf.Abs(lastX - Input.mousePosition.x) >= threshold)
		{
			lastX = Input.mousePosition.x;
			
			if(Input.GetMouseButton(0))
			{
				AudioSystem.PlayByKey("ccb_ingame_RotateCube_Tick");
			}
		}
		
		if( Input.GetMouseButtonDown(0) )
		{
			AudioSystem.PlayByKey("ccb_ingame_RotateCube_Start");
			AudioSystem.PlayByKey("ccb_ingame_RotateCube_Loop");
		}
		
		if( Input.GetMouseButtonUp(0) )
		{
			AudioSystem.PlayByKey("ccb_ingame_RotateCube_End");
			AudioSystem.StopByKey("ccb_ingame_RotateCube_Loop");
		}
	}
}
