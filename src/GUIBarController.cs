/*
 * Draws a vertical fill bar with immediate-mode GUI. Start turns the screen-relative pos and size
 * into pixels once. OnGUI then draws the empty texture with the filler texture clipped to the
 * bottom barDisplay fraction, or draws the full texture alone once barDisplay reaches 1.
 */
using UnityEngine;

public class GUIBarController : MonoBehaviour
{

	public float barDisplay;
	public Vector2 pos = new Vector2( 0.02f, 0.88f);
	public Vector2 size = new Vector2(0.1f,0.1f);	
	public Texture2D emptyTex;
	public Texture2D fillerTex;
	public Texture2D fullTex;
	public bool alignRight;
	
	private Vector2 posPixels;
	private Vector2 sizePixels;
	
	void Start()
	{
		GUI.color = Color.green;
		// Both axes scale by Screen.height so the bar keeps its shape. For example, size 0.1 on a
		// 1080-pixel-high screen gives a 108×108 bar. With alignRight, pos.x is measured in from
		// the right edge instead.
		sizePixels = new Vector2( Screen.height * size.x, Screen.height * size.y );
		if(!alignRight)
			posPixels = new Vector2( Screen.height * pos.x, Screen.height * pos.y );
		else
			posPixels = new Vector2( Screen.width - Screen.height * pos.x - sizePixels.x, Screen.height * pos.y );
	}
	
	void OnGUI()
	{
        GUIStyle style = new GUIStyle();
		if(barDisplay < 1)
		{
			GUI.BeginGroup (new Rect ( posPixels.x, posPixels.y, sizePixels.x, sizePixels.y));
			GUI.Box (new Rect (0,0,sizePixels.x,sizePixels.y), emptyTex, style);
			
			
			// draw the filled-in part:
			GUI.BeginGroup (new Rect (0, sizePixels.y - (sizePixels.y*barDisplay), sizePixels.x, sizePixels.y*barDisplay));
			// The box is shifted up by the same amount the group was moved down, so only the
			// bottom of the filler texture shows. With height 100 and barDisplay 0.3, the group
			// starts at y 70 with height 30 and the box is drawn at y -70.
			GUI.Box (new Rect (0, -sizePixels.y + (sizePixels.y*barDisplay), sizePixels.x, sizePixels.y), fillerTex, style);
			GUI.EndGroup ();
			GUI.EndGroup ();
		}
		else
		{
			GUI.Box (new Rect (posPixels.x, posPixels.y, sizePixels.x, sizePixels.y), fullTex, style);
		}
	}
	
	void Update()
	{
	}
}
