/*
 * Drives a 60-segment countdown display. Start looks up the child renderers for every segment once
 * and paints them all with the healthy material. Each frame while time is positive, Update scrubs
 * a frozen animation to match the remaining time and picks each segment's material by how far its
 * index lies past time, giving a soft fading edge instead of a hard cut.
 */
using UnityEngine;

public class TimerDisplay : MonoBehaviour {

	public float time;
	public float timeTotal;

	public Material timerHealthy;
	public Material[] timerFades;

	Renderer[] allRenderers;

	void Start () {
		// Index i holds child i+1: the branch below builds names Second_001 to Second_009 for i
		// below 9 and Second_010 to Second_060 otherwise.
		allRenderers = new Renderer[60];

		for(int i = 0; i < 60; i++) {
			if (i<9) {
				allRenderers[i] = transform.FindChild("Second_00" + (i+1)).GetComponent<Renderer>();
			} else {
				allRenderers[i] = transform.FindChild("Second_0" + (i+1)).GetComponent<Renderer>();
			}

			allRenderers[i].material = timerHealthy;

		}
	}
	
	void Update () {
		if (time > 0) {

			// Maps remaining time onto the animation clock (time 45 gives 15); it is clamped so a
			// time above 60 poses the clip at its start.
			float thetime = 60-time;
			if (thetime < 0) {
				thetime = 0;
			}

			animation["Default Take"].enabled = true;
			animation["Default Take"].weight = 1;
			// Speed 0 stops playback, so setting time on the next line poses the clip directly
			// each frame.
			animation["Default Take"].speed = 0;
			animation["Default Take"].time = thetime;

			// Worked example with time 10.2: segment 10 is healthy, 11 passes the i-1 test and
			// gets timerFades[1], and 12 gets timerFades[3]. Segments 4 or more past time get
			// timerFades[7], so the array needs at least 8 entries.
			for(int i = 0; i < 60; i++) {

				if (i < time) {
					allRenderers[i].material = timerHealthy;
				} else if (i-0.5f < time) {
					allRenderers[i].material = timerFades[0];
				} else if (i-1f < time) {
					allRenderers[i].material = timerFades[1];
				} else if (i-1.5f < time) {
					allRenderers[i].material = timerFades[2];
				} else if (i-2f < time) {
					allRenderers[i].material = timerFades[3];
				} else if (i-2.5f < time) {
					allRenderers[i].material = timerFades[4];
				} else if (i-3f < time) {
					allRenderers[i].material = timerFades[5];
				} else if (i-3.5f < time) {
					allRenderers[i].material = timerFades[6];
				} else {
					allRenderers[i].material = timerFades[7];
				}
			}
		}
	}
}
