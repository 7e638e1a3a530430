/*
 * Converts the screen size from pixels into UIRoot virtual units on Awake, and publishes the
 * width, height and ratio as statics that read zero until then.
 */
using UnityEngine;

public class DisplaySize : MonoBehaviour {
#region Static
#region Variables
	#region Private

	#endregion
	#region Public
	public static float width;
	public static float height;
	public static float ratio;
	#endregion
#endregion
#endregion

#region MonoBehaviour_Block
	void Awake(){
		CalculateSize();
	}
#endregion

#region Member_Functions
	private void CalculateSize(){
		UIRoot uiroot = this.GetComponent<UIRoot>();
		
		// Example: an activeHeight of 720 on a 1440-pixel-high screen gives a ratio of 0.5, so a
		// 2560-pixel width becomes 1280.
		ratio = (float)uiroot.activeHeight/(float)Screen.height;
		width = Mathf.Ceil(Screen.width * ratio);
		height = Mathf.Ceil(Screen.height * ratio);
	}
	
#endregion
}
