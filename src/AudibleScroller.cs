/*
 * Plays a scroll sound whenever the panel's horizontal clip offset moves more than 30 units from
 * where the last sound played.
 */
using UnityEngine;

public class AudibleScroller : MonoBehaviour {
	private float lastXPos;
	private UIPanel panel;

	private void OnEnable() {
		this.panel = base.GetComponent<UIPanel>();
		this.lastXPos = this.panel.clipOffset.x;
	}

	private void Update() {
		if (Mathf.Abs(this.panel.clipOffset.x - this.lastXPos) > 30f) {
			AudioSystem.PlayByKey("ccb_ui_ScrollList");
			this.lastXPos = this.panel.clipOffset.x;
		}
	}
}
