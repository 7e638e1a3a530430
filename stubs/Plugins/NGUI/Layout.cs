// Stand-in for NGUI's layout parts (outside UI library): UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild.
// UIGrid lays out its active children in cells; a scroll view moves its object and its panel's clip offset.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal }
	public enum Sorting { None, Alphabetic }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	// Set to lay the grid out again on its next Update.
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Puts each (active) child in the next cell: along a row (Horizontal) or a column (Vertical),
	// starting a new line after maxPerLine cells (0 = one line). Alphabetic sorts by object name.
	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, 0f - cellHeight * y, z)
				: new Vector3(cellWidth * y, 0f - cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal }

	public Movement movement = Movement.Horizontal;

	bool mStartKept;
	Vector3 mStartPos;

	// The start is where the scroll view sits when it starts or is first moved, whichever comes first.
	void Start() { KeepStart(); }

	internal void KeepStart()
	{
		if (mStartKept) return;
		mStartKept = true;
		mStartPos = transform.localPosition;
	}

	// Moves t by delta and its panel's clip offset back by as much, so the view shows other content.
	public static void MovePanel(Transform t, Vector3 delta)
	{
		t.localPosition = t.localPosition + delta;
		UIPanel p = t.GetComponent<UIPanel>();
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - delta.x, p.clipOffset.y - delta.y);
	}

	public void MoveRelative(Vector3 relative)
	{
		KeepStart();
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		MovePanel(transform, relative);
	}

	// Back to where the content starts (drag amount 0, 0).
	public void ResetPosition() { SetDragAmount(0f, 0f, false); }

	// Places the content at the given fraction (0..1) of its extent along the movement axis; the extent
	// is the spread of the active widgets below the scroll view.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		KeepStart();
		float min = 0f, max = 0f;
		bool any = false;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector3 p = Vector3.zero;
			for (Transform t = w.transform; t != null && t != transform; t = t.parent) p = p + t.localPosition;
			float v = movement == Movement.Horizontal ? p.x : p.y;
			if (!any || v < min) min = v;
			if (!any || v > max) max = v;
			any = true;
		}
		float span = max - min;
		Vector3 goal = movement == Movement.Horizontal
			? new Vector3(mStartPos.x - x * span, mStartPos.y, mStartPos.z)
			: new Vector3(mStartPos.x, mStartPos.y + y * span, mStartPos.z);
		MoveRelative(goal - transform.localPosition);
	}

	// Mouse-wheel scroll: moves the content by delta along the movement axis.
	public void Scroll(float delta)
	{
		MoveRelative(movement == Movement.Horizontal ? new Vector3(delta, 0f, 0f) : new Vector3(0f, -delta, 0f));
	}
}

public class UIDragScrollView : MonoBehaviour
{
	// The scroll view that drags on this object move.
	public UIScrollView scrollView;
}

// Centres the scroll view on a child in NGUI; here it keeps the callback the game sets for a centred child
// (nothing centres by itself).
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public OnCenterCallback onCenter;
}
