// Host: the Game HUD's "intro_hud_anim" clip, which the scene holds. The engine stand-in animates nothing, so this
// plays the clip's part each time the HUD's Animation starts it: the score panel and the goal meter come into view
// and the clip's event calls HudCommander.SetClockCounter (the time or the moves).
using UnityEngine;

namespace Host
{
	class HudIntroClip : MonoBehaviour
	{
		void LateUpdate()
		{
			Animation anim = GetComponent<Animation>();
			if (!anim.IsPlaying("intro_hud_anim")) return;
			anim.Stop("intro_hud_anim");
			HudCommander hc = GetComponent<HudCommander>();
			hc.score.transform.parent.gameObject.SetActive(true);
			hc.secondGoalField.SetActive(true);
			SendMessage("SetClockCounter");
		}
	}
}
