using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NGUImap : MonoBehaviour
{
	public static NGUImap instance;
	public static MapNode currentGate;
	public static NGUImapNode lastEnteredNode;
	// One entry per MapManager.MapNodes entry, same index; each object is named by that index.
	public static List<NGUImapNode> premadeNodes = new List<NGUImapNode>();
	public static Action dailyRewardAction;
	public static Action dailyInfoAction;
	public static float dailyRewardCountdown;

	public GameObject InterfacePanel;
	public GameObject playerPin;
	public UIButton dailyRewardButton;
	public UILabel dailyRewardLabel;
	// The lives meter: the lives held and the countdown to the next one.
	public UILabel livesLabel;
	public UILabel livesTimerLabel;
	// One container per world (path); missing ones are created under this object.
	public List<GameObject> nodesContainers = new List<GameObject>();
	public float pinMoveTime = 1f;

	public bool redrawMapArmed;
	public int furthestPlayerProgress;

	private int pinNode = -1;
	// The character of a won character level, handed over once the map is the screen shown.
	private string characterToUnlock;

	void Start()
	{
		dailyRewardButton.simpleClick = openDailyReward;
	}

	void OnEnable()
	{
		// NGUIManager looks this up while the map screen is hidden; showing the map publishes it
		// again and redraws the nodes with the current scores.
		instance = this;
		redrawMapArmed = true;
	}

	void Update()
	{
		if (redrawMapArmed && MapManager.MapNodes != null)
		{
			popuplateMap();
		}
		if (characterToUnlock != null && PreloadScene.isReady && MenuManager.mainMenuManager.menuState == (int)MenuManager.States.WorldMap)
		{
			TalbeniaManager.sharedTalbeniaManager.unlockTalbenia(characterToUnlock);
			characterToUnlock = null;
			UnlockCharacterScreen.updateMapAfter = true;
			MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.NewCharacter, "Screen - Character unlocked");
		}
		if (dailyRewardCountdown > 0f)
		{
			dailyRewardCountdown -= Time.deltaTime;
		}
		int seconds = Mathf.CeilToInt(dailyRewardCountdown);
		dailyRewardLabel.text = seconds > 0 ? string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60) : string.Empty;
		// countDownText also credits the lives whose recharge time has passed.
		livesTimerLabel.text = LivesManager.countDownText();
		livesLabel.text = LivesManager.playerLives().ToString();
	}

	public static void togglePath(bool show)
	{
		if (instance == null)
		{
			return;
		}
		foreach (GameObject container in instance.nodesContainers)
		{
			foreach (Transform child in container.transform)
			{
				LineRenderer line = child.GetComponent<LineRenderer>();
				if (line != null)
				{
					line.enabled = show;
				}
			}
		}
	}

	/// <summary>
	/// Lays out one node per MapNode in its world's container at the node's map position, marks
	/// progress (a node is open when every node before it is scored or is an open gate), stars and
	/// gates, places the player pin and restyles the path.
	/// </summary>
	public void popuplateMap()
	{
		redrawMapArmed = false;
		List<MapNode> nodes = MapManager.MapNodes;
		if (nodes == null)
		{
			return;
		}

		List<List<Vector3>> paths = new List<List<Vector3>>();
		List<int> pathEnds = new List<int>();
		int world = 0;
		bool reachable = true;
		furthestPlayerProgress = 0;
		for (int i = 0; i < nodes.Count; i++)
		{
			MapNode node = nodes[i];
			// Order keys are world * 1000 + level, so a new thousand starts a new world and path.
			if (paths.Count == 0 || node.orderKey / 1000 != world)
			{
				world = node.orderKey / 1000;
				paths.Add(new List<Vector3>());
				pathEnds.Add(i);
				if (nodesContainers.Count < paths.Count)
				{
					nodesContainers.Add(newChild(gameObject, "World " + world, Vector3.zero));
				}
			}

			node.progressLocked = !reachable;
			if (reachable)
			{
				furthestPlayerProgress = i;
				if (node.friendgate && !node.isGateOpen())
				{
					currentGate = node;
				}
			}
			reachable = reachable && node.hasScore();

			NGUImapNode view = i < premadeNodes.Count ? premadeNodes[i] : newNode(i);
			view.transform.parent = nodesContainers[paths.Count - 1].transform;
			view.transform.localPosition = new Vector3(node.mapPos.x, node.mapPos.y, 0);
			node.nguiNode = view.gameObject;
			showNode(view, node);
			if (node.levelMode == LevelModes.FreeChar && node.hasScore() && !PlayerPrefs.HasKey("qooblevel_" + node.unlocksOnCompletion))
			{
				characterToUnlock = node.unlocksOnCompletion;
			}

			paths[paths.Count - 1].Add(view.transform.localPosition);
			pathEnds[pathEnds.Count - 1] = i;
		}
		while (premadeNodes.Count > nodes.Count)
		{
			Destroy(premadeNodes[premadeNodes.Count - 1].gameObject);
			premadeNodes.RemoveAt(premadeNodes.Count - 1);
		}
		if (nodes.Count == 0)
		{
			return;
		}

		if (pinNode < 0 || pinNode >= nodes.Count)
		{
			pinNode = furthestPlayerProgress;
		}
		playerPin.transform.position = premadeNodes[pinNode].transform.position;
		MapManager.globalMapManager.GenerateMapPath(paths, pathEnds);
	}

	/// <summary>
	/// Rebuilds the node list from the map data just loaded (for example for a newly signed-in
	/// user) instead of only refreshing scores.
	/// </summary>
	public void reloadFromNewUser()
	{
		MapManager.MapNodes = null;
		redrawMapArmed = true;
		if (MapManager.globalMapManager != null)
		{
			MapManager.globalMapManager.LoadMapNodes(PreloadManager.mapjsonnode);
		}
	}

	/// <summary>
	/// Entering a node: locked nodes and the end gate do nothing, a closed friend gate opens the
	/// gate screen and starts its wait, a level starts its flow (pre-level screen or the game).
	/// </summary>
	public void enterWorld(GameObject nodeObject)
	{
		NGUImapNode view = nodeObject.GetComponent<NGUImapNode>();
		MapNode node = MapManager.MapNodes[view.nodeIndex];
		if (node.progressLocked || node.endgate)
		{
			return;
		}
		lastEnteredNode = view;
		pinNode = view.nodeIndex;

		if (node.friendgate)
		{
			if (node.isGateOpen())
			{
				return;
			}
			currentGate = node;
			MapManager.moveToMapNode(node.orderKey);
			UnlockTimer.IsNewFriendGate(node.gateID);
			MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.FriendGate, "Screen - Friendgate");
			return;
		}

		MapManager.moveToMapNode(node.orderKey, true);
	}

	/// <summary>
	/// Moves the pin from where it stands to the furthest open node while the path fills.
	/// </summary>
	public void playPinAnimation()
	{
		if (premadeNodes.Count <= furthestPlayerProgress)
		{
			return;
		}
		Vector3 target = premadeNodes[furthestPlayerProgress].transform.position;
		pinNode = furthestPlayerProgress;
		StartCoroutine(movePin(playerPin.transform.position, target));
		StartCoroutine(MapManager.globalMapManager.PathAnimation(pinMoveTime));
	}

	private IEnumerator movePin(Vector3 from, Vector3 to)
	{
		float time = 0f;
		while (time < pinMoveTime)
		{
			time += Time.deltaTime;
			playerPin.transform.position = Vector3.Lerp(from, to, time / pinMoveTime);
			yield return null;
		}
		MapNodeParticleManager.Play();
	}

	private void openDailyReward()
	{
		if (dailyRewardAction != null)
		{
			dailyRewardAction();
		}
		else if (dailyInfoAction != null)
		{
			dailyInfoAction();
		}
	}

	private NGUImapNode newNode(int index)
	{
		GameObject go = new GameObject(index.ToString());
		NGUImapNode view = go.AddComponent<NGUImapNode>();
		view.nodeIndex = index;
		view.numberLabel = newChild(go, "Number", Vector3.zero).AddComponent<UILabel>();
		view.stateLabel = newChild(go, "State", new Vector3(0, -30, 0)).AddComponent<UILabel>();
		go.AddComponent<UIButton>().simpleClick = () => enterWorld(go);
		premadeNodes.Add(view);
		return view;
	}

	private GameObject newChild(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		go.transform.localScale = Vector3.one;
		return go;
	}

	private void showNode(NGUImapNode view, MapNode node)
	{
		view.numberLabel.text = node.levelNumberBadge;
		if (node.friendgate)
		{
			int keys = 0;
			for (int k = 1; k <= 3; k++)
			{
				if (PlayerPrefs.HasKey("gatekey_" + node.gateID + "_" + k))
				{
					keys++;
				}
			}
			view.stateLabel.text = node.isGateOpen() ? "gate open" : node.progressLocked ? "gate locked" : "gate " + keys + "/3 keys";
		}
		else if (node.progressLocked)
		{
			view.stateLabel.text = "locked";
		}
		else if (node.endgate)
		{
			view.stateLabel.text = "end";
		}
		else
		{
			view.stateLabel.text = node.hasScore() ? "stars " + node.stars() + "/3" : "open";
		}

		// A friend who has reached this node shows with their face.
		bool friendHere = node.friendPositions != null && node.friendPositions.Count > 0;
		if (friendHere && view.friendFace == null)
		{
			GameObject face = newChild(view.gameObject, "Friend", new Vector3(0, 40, 0));
			face.SetActive(false);
			face.AddComponent<UITexture>();
			view.friendFace = face.AddComponent<FBPlayerFace>();
		}
		if (view.friendFace != null)
		{
			view.friendFace.gameObject.SetActive(false);
			if (friendHere)
			{
				view.friendFace.forceFBID = node.friendPositions[0].fbid;
				view.friendFace.gameObject.SetActive(true);
			}
		}
	}
}

public class NGUImapNode : MonoBehaviour
{
	public int nodeIndex;
	public UILabel numberLabel;
	public UILabel stateLabel;
	public FBPlayerFace friendFace;
}
