/*
 * A world-map location that draws up to two path lines from itself to neighbouring locations.
 * Lines use the solid material once its world is completed and the dissolved one otherwise, and
 * each neighbour is locked or unlocked to match. Update redraws whenever the completed flag
 * differs from the last draw, for example after complededTalbeniaLevel marks the current location.
 * Update also spins the optional inner box, and visibility changes are passed to the global map
 * manager.
 */
using UnityEngine;

public class MapLocation : MonoBehaviour
{
	public string LevelName;
	public GameObject innerBox;
	public bool worldCompleted;
	public MapNode node;
	/// <summary>
	/// Holds the worldCompleted value used by the last updateLines call; a mismatch seen in Update
	/// triggers a redraw.
	/// </summary>
	private bool linedCompleted = true;
	public Material solidLine;
	public Material dissolvedLine;
	/// <summary>
	/// Index 1 is read only when both arrays have more than one entry.
	/// </summary>
	public LineRenderer[] pathLines = new LineRenderer[1];
	public GameObject[] pathTargets = new GameObject[1];
	public bool lockedFromPlay = true;
	public int level_colorsInCube;
	public static MapLocation currentLocation;
	private Vector3 focusPos;

	private void Awake()
	{
		this.updateLines();
	}

	public static void complededTalbeniaLevel()
	{
		if (MapLocation.currentLocation != null)
		{
			MapLocation.currentLocation.worldCompleted = true;
		}
	}

	public void updateLines()
	{
		this.linedCompleted = this.worldCompleted;
		if (this.pathLines[0] != null)
		{
			if (!this.worldCompleted)
			{
				this.pathLines[0].renderer.material = this.dissolvedLine;
			}
			else
			{
				this.pathLines[0].renderer.material = this.solidLine;
			}
		}
		if (this.pathTargets[0] != null && this.pathLines[0] != null)
		{
			// Each target must carry a MapLocation component; it stays locked from play until this
			// world is completed.
			this.pathTargets[0].GetComponent<MapLocation>().lockedFromPlay = !this.worldCompleted;
			this.pathLines[0].SetPosition(0, base.transform.position);
			this.pathLines[0].SetPosition(1, this.pathTargets[0].transform.position);
		}
		if (this.pathTargets.Length == 1 || this.pathLines.Length == 1)
		{
			return;
		}
		if (this.pathTargets[1] != null && this.pathLines[1] != null)
		{
			this.pathTargets[1].GetComponent<MapLocation>().lockedFromPlay = !this.worldCompleted;
			this.pathLines[1].SetPosition(0, base.transform.position);
			this.pathLines[1].SetPosition(1, this.pathTargets[1].transform.position);
		}
	}

	public void FocusNode(bool forced = false)
	{
	}

	private void Update()
	{
		if (this.linedCompleted != this.worldCompleted)
		{
			this.updateLines();
		}
		if (this.innerBox == null)
		{
			return;
		}
		// Turns -20 degrees per second about the up axis, scaled by frame time so the speed does
		// not depend on frame rate.
		this.innerBox.transform.Rotate(Vector3.up * Time.deltaTime * -20f);
	}

	private void OnBecameVisible()
	{
		MapManager.globalMapManager.OnNodeBecameVisible(this);
	}

	private void OnBecameInvisible()
	{
		MapManager.globalMapManager.OnNodeBecameInvisible(this);
	}
}
