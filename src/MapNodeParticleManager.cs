/*
 * Static Play and Stop drive the cloud ring and sparkle of the last instance to run Awake, and do
 * nothing while none has.
 */
using UnityEngine;

public class MapNodeParticleManager : MonoBehaviour {
	public static MapNodeParticleManager instance;
	public ParticleSystem cloudRing;
	public ParticleEmitter sparkle;
	void Awake() {
		instance = this;
	}
	public static void Play() {
		if (instance == null) {
			return;
		}
		instance.cloudRing.Play();
		// The ring then plays a single cycle.
		instance.cloudRing.loop = false;
		instance.sparkle.Emit();
		instance.sparkle.emit = true;
	}
	public static void Stop() {
		if (instance == null) {
			return;
		}
		instance.cloudRing.Stop();
		instance.cloudRing.Clear();
		instance.sparkle.emit = false;
	}
}
