/*
 * Moves a particle emitter under the pointer on the HUD camera while Fire1 is held. Emission stops
 * in the game state or when the profiler reports low performance.
 */
using UnityEngine;

public class TouchParticlesScript : MonoBehaviour
{
	
	public Camera hudCam;
	public Profiler profiler;
	
	private ParticleSystem particles;
	
	private void OnEnable()
	{
		particles = GetComponent<ParticleSystem>();
	}

	private void Update()
	{
		if(MenuManager.mainMenuManager == null || profiler == null) return;

		if(profiler.lowPerformance || MenuManager.mainMenuManager.menuState == (int)MenuManager.States.Game)
			particles.Stop();
		else
		{
			if (Input.GetButtonDown("Fire1")) particles.Play();
			if (Input.GetButton("Fire1"))
			{
				transform.position = hudCam.ScreenToWorldPoint(Input.mousePosition);
				
				// With exactly two touches, the emitter follows the first touch instead of the
				// pointer position.
				if (Input.touchCount == 2)
				{
					Touch touch1 = Input.GetTouch(0);
					transform.position = hudCam.ScreenToWorldPoint(touch1.position);
				}
				
				Vector3 p = transform.localPosition;
        
				// The depth from the screen conversion is replaced with a fixed local Z of −6.
				p.z = -6;
        
				transform.localPosition = p;
			}
			if (Input.GetButtonUp("Fire1")) particles.Stop();
		}
	}
}
