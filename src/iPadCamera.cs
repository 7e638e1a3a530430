/*
 * Sets the orthographic size to 2 and then scales it and the field of view by 1.1, so the size
 * ends at 2.2. It also picks a static blockDistance from screen height or DPI, and later checks
 * override earlier ones.
 */
using UnityEngine;

public class iPadCamera : MonoBehaviour
{
	public static int blockDistance;

	private void Start()
	{
		base.GetComponent<Camera>().orthographicSize = 2f;
		iPadCamera.blockDistance = Mathf.FloorToInt(Screen.dpi / 2.17f);
		// Example: a screen 1136 pixels high gives floor(1136 / 3.9) = 291.
		iPadCamera.blockDistance = Mathf.FloorToInt(Screen.height / 3.9f);
		if (Screen.height == 320)
		{
			iPadCamera.blockDistance = 90;
		}
		if (Screen.dpi == 130f)
		{
			iPadCamera.blockDistance = 75;
		}
		if (Screen.dpi == 163f)
		{
			iPadCamera.blockDistance = 75;
		}
		if (Screen.dpi > 400f)
		{
			iPadCamera.blockDistance = Mathf.FloorToInt(Screen.dpi / 2.17f);
		}
		base.GetComponent<Camera>().orthographicSize = base.GetComponent<Camera>().orthographicSize * 1.1f;
		base.GetComponent<Camera>().fieldOfView = base.GetComponent<Camera>().fieldOfView * 1.1f;
	}
}
