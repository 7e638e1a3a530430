/*
 * Shows short texts, such as point values, as labels under this object that rise and fade out,
 * reached through the static instance that Awake sets. Every push goes through show, which reuses
 * the first hidden label or creates a new one. Update ages each visible label and hides it after
 * duration seconds. Screen and world positions are first turned into offsets from the screen
 * centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreFlash : MonoBehaviour
{
	public static ScoreFlash Instance;
	public Font font;
	public float duration = 1f;
	public float riseSpeed = 60f;
	public int defaultFontSize = 60;

	/// <summary>
	/// labels and ages are parallel lists, and ages[i] counts the seconds that label i has been
	/// visible.
	/// </summary>
	private List<UILabel> labels = new List<UILabel>();
	private List<float> ages = new List<float>();

	void Awake()
	{
		Instance = this;
	}

	public static void Push(string text)
	{
		// Instance must already be set by Awake before any static push.
		Instance.show(text, Vector3.zero, 0);
	}

	public static void Push(string text, GUIStyle style)
	{
		Instance.show(text, Vector3.zero, style.fontSize);
	}

	public static void Push(int points)
	{
		Push(points.ToString());
	}

	public void PushWorld(Vector3 worldPosition, Vector2 offset, string text)
	{
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
		show(text, toLocal(screenPosition.x + offset.x, screenPosition.y + offset.y), 0);
	}

	public void PushScreen(Vector2 screenPosition, int points)
	{
		show(points.ToString(), toLocal(screenPosition.x, screenPosition.y), 0);
	}

	public void PushScreen(Vector3 screenPosition, int points)
	{
		show(points.ToString(), toLocal(screenPosition.x, screenPosition.y), 0);
	}

	/// <summary>
	/// Each shown text rises and fades out over duration seconds, then its label is hidden and
	/// reused by a later push.
	/// </summary>
	void Update()
	{
		for (int i = 0; i < labels.Count; i++)
		{
			if (!labels[i].gameObject.activeSelf)
			{
				continue;
			}
			ages[i] += Time.deltaTime;
			labels[i].alpha = Mathf.Clamp01(1f - ages[i] / duration);
			labels[i].transform.localPosition += Vector3.up * riseSpeed * Time.deltaTime;
			if (ages[i] >= duration)
			{
				labels[i].gameObject.SetActive(false);
			}
		}
	}

	private Vector3 toLocal(float x, float y)
	{
		// On a 1920x1080 screen the point (960, 540) maps to (0, 0).
		return new Vector3(x - Screen.width / 2, y - Screen.height / 2, 0);
	}

	private void show(string text, Vector3 localPosition, int fontSize)
	{
		int i = 0;
		while (i < labels.Count && labels[i].gameObject.activeSelf)
		{
			i++;
		}
		if (i == labels.Count)
		{
			GameObject go = new GameObject("Flash " + i);
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
			labels.Add(go.AddComponent<UILabel>());
			ages.Add(0f);
		}
		UILabel label = labels[i];
		label.gameObject.SetActive(true);
		label.transform.localPosition = localPosition;
		label.text = text;
		label.alpha = 1f;
		// A size of 0, which most pushes pass, falls back to defaultFontSize.
		label.fontSize = fontSize > 0 ? fontSize : defaultFontSize;
		ages[i] = 0f;
	}
}
