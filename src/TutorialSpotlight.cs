using UnityEngine;

/// <summary>
/// A spotlight for tutorial use
/// </summary>
public class TutorialSpotlight : MonoBehaviour {
	/// <summary>
	/// Created lazily from the "TutorialSpotlight" resource on first access and starts disabled;
	/// every static call goes through Instance, so touching any of them spawns the object.
	/// </summary>
	static TutorialSpotlight _instance;
	public static TutorialSpotlight Instance {
		get {
			if (_instance == null) {
				GameObject spotlight = (GameObject)Instantiate(Resources.Load("TutorialSpotlight"));
				_instance = spotlight.GetComponent<TutorialSpotlight>();
				_instance.enabled = false;
			}
			return _instance;
		}
	}

	float _t;
	Rect _highlightRect;
	public float multiply = 0.5f;
	public bool pulsate = true;
	float _pulse = 1;

	/// <summary>
	/// Per level
	/// </summary>
	public void OnLevelWasLoaded() {
		Discard();
	}

	/// <summary>
	/// Setup the spotlight
	/// </summary>
	public static void Apply() {
		// Requires an object named "HUD_Camera" in the scene; its camera is the one the spotlight
		// is parented to.
		Camera cam = GameObject.Find("HUD_Camera").camera;
		Instance.transform.position = cam.transform.position + cam.transform.forward;
		Instance.transform.rotation = cam.transform.rotation;
		// Parented to the HUD camera, one unit in front of it, so it follows that camera.
		Instance.transform.parent = cam.transform;

		// we dont want it to scale because of FOV so we just stretch it to the exact size of the ortho camera
		Instance.transform.localScale = new Vector3(cam.aspect * cam.orthographicSize * Screen.height, Screen.height, 1f); 
		// Both the renderer and the component are switched on so Update starts pulsing; Discard
		// reverses both.
		Instance.renderer.enabled = true;
		Instance.enabled = true;
	}

	private void Update() {
		if (!Instance.enabled) {
			return;
		}
		// Rects wider than 1000 pixels are left as they are and not redrawn or pulsed each frame,
		// and so is an empty rect: no HighlightRect yet, or HighlightPoint's setup since.
		if (_highlightRect.width > 1000 /*HACK*/ || _highlightRect.width == 0 || _highlightRect.height == 0) {
			return;
		}
		if (pulsate) {
			_t += Time.deltaTime;
			// Pulse varies between 0.9 and 1.1, so the highlight margin breathes by about ten
			// percent.
			_pulse = 1 + Mathf.Sin(_t * 5) / 10;
		}
		else {
			_pulse = 1;
		}
		HighlightRect(_highlightRect);
	}

	/// <summary>
	/// Discard the spotlight
	/// </summary>
	public static void Discard() {
		Instance.renderer.enabled = false;
		Instance.enabled = false;
	}

	/// <summary>
	/// Gets the screen x, y of a given world position
	/// </summary>
	/// <param name="worldPos"></param>
	/// <returns></returns>
	public static Vector2 GetXY(Vector3 worldPos) {
		return GetXY(worldPos, Camera.main);
	}
	/// <summary>
	/// Returns coordinates normalised to 0..1 with y flipped so 0 is the top of the screen.
	/// </summary>
	public static Vector2 GetXY(Vector3 worldPos, Camera cam) {
		Vector3 pos = cam.WorldToScreenPoint(worldPos);
		return new Vector2(pos.x / Screen.width, (Screen.height - pos.y) / Screen.height);
	}

	/// <summary>
	/// Get a screenrect that is transparent through which you can see the selected renderer
	/// </summary>
	public static Rect GetHighlightRect(Renderer renderer) {
		return GetHighlightRect(renderer, Camera.main);
	}
	public static Rect GetHighlightRect(Renderer renderer, Camera cam) {
		// Projects the two corners of the world bounds, so the rect only encloses the on-screen
		// extent of those corners, not every corner of the box.
		Vector3 min = cam.WorldToScreenPoint(renderer.bounds.min);
		Vector3 max = cam.WorldToScreenPoint(renderer.bounds.max);
		// Takes min and abs per axis because the projected corners may come out in either order.
		Rect result = new Rect {
			x = min.x < max.x ? min.x : max.x,
			y = min.y < max.y ? min.y : max.y,
			width = Mathf.Abs(min.x - max.x),
			height = Mathf.Abs(min.y - max.y)
		};
			return result;
	}

	/// <summary>
	/// Null cubes are logged and skipped; if every entry is skipped or the list is empty, the
	/// result keeps the MaxValue/MinValue seeds and is not a usable rect.
	/// </summary>
	public static Rect GetHighlightRect(System.Collections.ArrayList cubes) {
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		float minY = float.MaxValue;
		float maxY = float.MinValue;

		// Calc rect
		foreach (Cube cube in cubes) {
			if (cube == null) {
				Debug.LogError("Given cube was null");
				continue;
			}
			if (cube.cubeObject == null) {
				Debug.LogError("Given cubeobject was null");
				continue;
			}
			Rect cubeRect = GetHighlightRect(cube.cubeObject.renderer);
			minX = Mathf.Min(minX, cubeRect.x);
			maxX = Mathf.Max(maxX, cubeRect.x + cubeRect.width);
			minY = Mathf.Min(minY, cubeRect.y);
			maxY = Mathf.Max(maxY, cubeRect.y + cubeRect.height);
		}
		return new Rect(minX, minY, maxX - minX, maxY - minY);
	}


	/// <summary>
	/// Highlight a given point on the screen
	/// </summary>
	/// <param name="relativePos"></param>
	public static void HighlightPoint(Vector2 relativePos) {
		Instance._highlightRect = new Rect();
		Instance.renderer.material.mainTextureScale = new Vector2(Instance.transform.localScale.x/2, Instance.transform.localScale.y/2);
		Instance.renderer.material.mainTextureOffset =
			new Vector2(Mathf.Lerp(-0.5f, Instance.transform.localScale.x / 2 - 0.5f, relativePos.x),
				Mathf.Lerp(-0.5f, Instance.transform.localScale.y / 2 - 0.5f, relativePos.y))*-1;
	}

	/// <summary>
	/// Highlight a given screenrect
	/// </summary>
	public static void HighlightRect(Rect screenRect) {
		// Stored so Update can redraw the same rect with the current pulse.
		Instance._highlightRect = screenRect;

		// We enlarge the rect by [multiply] to give it a nice margin
		float growth = Instance.multiply + 1; // +1 to prevent total growth
		growth *= Instance._pulse;

		// A zero width or height rect divides by zero here.
		float widthScale = Screen.width / (screenRect.width * growth);
		float heightScale = Screen.height / (screenRect.height * growth);
		Instance.renderer.material.mainTextureScale = new Vector2(widthScale, heightScale);

		// Find x and y position of rect
		float deltaX = (screenRect.x - ((screenRect.width * growth - screenRect.width) / 2)) / Screen.width;
		float deltaY = (screenRect.y - ((screenRect.height * growth - screenRect.height) / 2)) / Screen.height;

		// Scale is reset on every call, which overrides the size set by Apply.
		Instance.transform.localScale = new Vector3(Screen.width * 1.5f, Screen.height * 1.5f);

		Instance.renderer.material.mainTextureOffset = new Vector2(deltaX * widthScale, deltaY * heightScale) * -1;
	}

	/// <summary>
	/// Clears the static so the next Instance access recreates the object.
	/// </summary>
	void OnDestroy() {
		_instance = null;
	}
}
