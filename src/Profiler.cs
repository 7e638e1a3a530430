/*
 * Holds device performance values as inspector fields; Awake only clears the private iOS flag.
 */
using UnityEngine;

public class Profiler : MonoBehaviour {
	
	public bool lowPerformance = false;

	public bool tabletComputer;
	
	private bool iOSDevice;

	public int cpuPerformanceRating;
	public int gpuPerformanceRating;
	public float screenPhysicalHeight;
	// Use this for initialization
	void Awake () {	
		iOSDevice = false;
	}
}
