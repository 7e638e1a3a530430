/*
 * Plays a texture flipbook on its renderer's material across duration seconds, then destroys its
 * GameObject.
 */
using UnityEngine;

public class ExlpodingCube : MonoBehaviour {
	public Texture[] sprites;
	public float duration;
	private float time = 0;
	private Material m;
	int frame = 0;
	void Start () {
		m = renderer.material;
		m.mainTexture = sprites[0];
	}
	void Update() {
		time+=Time.deltaTime;
		// With 8 sprites and duration 1, time 0.3 gives frame 2.
		int currentFrame = (int)(sprites.Length * (time/duration));
		if (currentFrame != frame) {
			frame = currentFrame;
			if (currentFrame >= sprites.Length) {
				Destroy(gameObject);
			} else {
				m.mainTexture = sprites[currentFrame];
			}
		}
	}
}
