/*
 * Builds a static, sorted list of MapNode levels from a server map JSON and keeps the focused
 * node. It routes a chosen level either into the pre-game menus or straight into a game. It also
 * draws the paths between map containers as resampled Catmull-Rom line renderers whose materials
 * show how far the player has progressed. LoadMapNodes fills MapNodes on its first successful
 * call; later calls only refresh scores, friend data and gates, matched by position. MapNode keeps
 * scores in PlayerPrefs under a key built from its unlock, mode and badge, and records opened
 * gates in a static dictionary shared by every node. GenerateMapPath has to run before
 * PathAnimation, because it sets the cutoff material and the two values the animation interpolates
 * between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until GenerateMapPath sets it, either to h-1 for the first path given the off
    /// material or to the path count when no path gets it.
    /// </summary>
    public static int firstLockedIsland = -1;

    //Stores all map positions for current players in a static variable to avoid duplicate queries.
    public static List<MapNode> MapNodes = null;
    /// <summary>
    /// Filled only by LoadSignpostUrls, which clears it first, so it holds just the latest
    /// response's entries.
    /// </summary>
    public static Dictionary<string, string> signpostUrls = new Dictionary<string, string>();
    /// <summary>
    /// Set by moveToMapNode and read by retryLevel, which does nothing while it is null.
    /// </summary>
    public static MapNode focusNode;
    /// <summary>
    /// Holds the first MapManager whose Start ran; later instances leave it unchanged.
    /// </summary>
    public static MapManager globalMapManager;

    Vector2 lastMousePos;

    MapNode furthestMapNode;
    public static int furthestProgress;
    GameObject playerPin;
    bool firstLockedIslandFound;

    void Start()
    {
        // Keeps an existing manager, so a second MapManager never replaces the static reference.
        if (globalMapManager != null)
        {
            return;
        }
        globalMapManager = this;
    }

    public static void updateMap()
    {
    }

    MapLocation coreLocation;
    /// <summary>
    /// One list per path, in path order, of fractions of the resampled vertex count at which every
    /// eighth spline point falls; SetUpSplineMaterial indexes it by path index h.
    /// </summary>
    List<List<float>> cutoffLists = new List<List<float>>();
    /// <summary>
    /// Null until the first GenerateMapPath call; once set, later calls restyle the existing
    /// renderers instead of building new ones.
    /// </summary>
    List<GameObject> splinePaths;
    /// <summary>
    /// The material of the partly reached path, with the cutoff values PathAnimation moves between
    /// (from oldCutoff to currentCutoff).
    /// </summary>
    Material cutoffMat;
    float currentCutoff;
    float oldCutoff;

    /// <summary>
    /// Per path, the progress value that NGUImap.instance.furthestPlayerProgress must exceed for
    /// the whole path to count as passed; it is replaced by GenerateMapPath's argument on the first
    /// build.
    /// </summary>
    List<int> indexList = new List<int>();

    /// <summary>
    /// Searches linearly by orderKey, so number must be world_order * 1000 + level_order (world 2,
    /// level 5 gives 2005); returns null when nothing matches.
    /// </summary>
    public MapNode GetLevel(int number)
    {
        // Loads lazily from the preloaded map JSON through the global manager rather than this
        // instance.
        if (MapNodes == null)
        {
            globalMapManager.LoadMapNodes(PreloadManager.mapjsonnode);
        }

        foreach (MapNode node in MapNodes)
        {
            if (node.orderKey == number)
            {
                return node;
            }
        }

        return null;
    }

    /// <summary>
    /// Checks lives before anything else, so with zero or fewer lives the out-of-lives screen
    /// appears even when no node is focused.
    /// </summary>
    public static void retryLevel()
    {
        int lives = Statistics.globalStats.GetLives();
        if (lives <= 0)
        {
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.OutOfLives, "Screen - Out of lives");
            return;
        }


        if (focusNode == null)
        {
            return;
        }
        // Nodes that skip character selection, including any with a forced team, start the game at
        // once.
        if (focusNode.disableCharacterSelect)
        {
            Logic.mainLogic.NewGame();
            return;
        }

        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.WeaponsSelect, "Screen - Pick Powerweapons");
    }

    /// <summary>
    /// nodeIndex is an orderKey, as in GetLevel. Without forcePlay the method only sets the static
    /// level state and shows no menu.
    /// </summary>
    public static void moveToMapNode(int nodeIndex, bool forcePlay = false, bool animate = true)
    {
        if (globalMapManager == null)
        {
            Debug.LogError("No map manager");
            return;
        }

        var node = globalMapManager.GetLevel(nodeIndex);
        if (node == null)
        {
            Debug.Log("No NODE " + nodeIndex + " : " + MapNodes.Count);
            return;
        }


        // The level-wide statics are set before the forcePlay check, so a plain move still changes
        // the active level.
        LevelManager.numberOfColors = node.colorVariations;
        MapLocation.currentLocation = node.mapLoc;
        focusNode = node;
        LevelManager.activeLevel = node;

        if (!forcePlay)
        {
            return;
        }

        // Runs before the TutorialManager skip flags are read, so the branch below is chosen after
        // the scan for this badge.
        TutorialManager.mainManager.scanForPrelevelDefines(node.levelNumberBadge);

        // Both skipped starts play at once; only the prelevel skipped opens team selection; when
        // the prelevel isn't skipped, weapon selection opens whatever the character flag says.
        if (TutorialManager.skipCharacterselection && TutorialManager.skipPrelevel)
        {
            Logic.mainLogic.NewGame();
        }
        else if (!TutorialManager.skipCharacterselection && TutorialManager.skipPrelevel)
        {
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.TalbeniaSelect, "Screen - Team Selection");
        }
        else if (!TutorialManager.skipPrelevel)
        {
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.WeaponsSelect, "Screen - Pick Powerweapons");
        }
    }

    /// <summary>
    /// Arms a map redraw and asks for a server refresh, then reloads nodes from
    /// PreloadManager.mapjsonnode; when MapNodes already exists this takes LoadMapNodes' refresh
    /// path.
    /// </summary>
    public void reloadMapNewUser()
    {
        NGUImap.instance.redrawMapArmed = true;
        PreloadManager.refreshMapFromServer();
        globalMapManager.LoadMapNodes(PreloadManager.mapjsonnode);
    }

    /// <summary>
    /// Rebuilds both friend lists on every call, so refreshing a node replaces its friend data
    /// rather than adding to it. For friendshere only fb_id is kept; for friendscores the "face"
    /// value goes into fbid.
    /// </summary>
    void socialScores(MapNode newNode, SimpleJSON.JSONNode leveldata)
    {
        newNode.friendPositions = new List<FriendScoreEntry>();
        foreach (var friend in leveldata["friendshere"].Childs)
        {
            var fse = new FriendScoreEntry();
            fse.fbid = friend["fb_id"].Value;
            newNode.friendPositions.Add(fse);
        }

        newNode.friendScores = new List<FriendScoreEntry>();
        foreach (var friend in leveldata["friendscores"].Childs)
        {
            var fse = new FriendScoreEntry();
            fse.friendname = friend["name"].Value;
            fse.fbid = friend["face"].Value;
            fse.score = friend["score"].AsInt;
            newNode.friendScores.Add(fse);
        }
    }

    /// <summary>
    /// Returns with no change while there is no preloader or no JSON, which leaves MapNodes as it
    /// was, possibly null.
    /// </summary>
    public void LoadMapNodes(SimpleJSON.JSONNode mapJSON)
    {
        if (PreloadManager.preloader == null)
        {
            return;
        }

        if (mapJSON==null)
        {
            Debug.LogError("Server choked");
            return;
        }

        SimpleJSON.JSONNode jsonOutput = mapJSON;
        if (jsonOutput==null)
        {
            Debug.Log(mapJSON);
            Debug.LogError("Server choked "+(string)mapJSON);
            return;
        }
        // Refresh path: the j-th level across all worlds, in JSON order, updates MapNodes[j]. This
        // assumes the server lists the same levels in the same order as the list sorted by
        // orderKey; a longer array indexes past the list and throws.
        if (MapNodes != null)
        {
            int j = 0;

            foreach (var worlds in jsonOutput["result"].AsArray)
            {
                foreach (var currentLevel in worlds["levels"].AsArray)
                {
                    MapNode n = MapNodes[j];
                    n.setScore(currentLevel["myscore"].AsInt);
                    socialScores(n, currentLevel);
                    // A passed level only ever opens its gate; nothing here closes one.
                    if (currentLevel["passed"].Value == "true") {
                        n.forceGateOpen();
                    }
                    
                    j++;
                }
            }
            if (NGUImap.instance != null)
            {
                NGUImap.instance.popuplateMap();
            }

            return;
        }

        // First load: a node is built for each level of each world, then the list is sorted.
        MapNodes = new List<MapNode>();
        foreach (var worlds in jsonOutput["result"].AsArray)
        {
            foreach (var currentLevel in worlds["levels"].AsArray)
            {
                MapNode newNode = new MapNode();
                // Combines the world and level into one sortable key; world_order 3 and
                // level_order 7 give 3007, which stays unique while level_order is below 1000.
                newNode.orderKey = currentLevel["level_order"].AsInt + (1000 * worlds["world_order"].AsInt);
                newNode.mapPos = new Vector2(currentLevel["mappos_x"].AsFloat, currentLevel["mappos_y"].AsFloat);
                // An x of 0, which is also what a missing value yields, is replaced by 1, and y is
                // kept.
                if (currentLevel["mappos_x"].AsFloat == 0)
                {
                    newNode.mapPos = new Vector2(1, currentLevel["mappos_y"].AsFloat);
                }

                newNode.levelNumberBadge = currentLevel["node_number"].Value;
                newNode.giftBox = currentLevel["unlocks_box"].Value;
                newNode.completionScoreGoal = currentLevel["points_goal"].AsInt;
                newNode.completionScoreTwoStar = currentLevel["star2_goal"].AsInt;
                newNode.completionScoreThreeStar = currentLevel["star3_goal"].AsInt;
                newNode.timeLimit = currentLevel["level_timer"].AsInt;
                newNode.opengraph = currentLevel["opengraph_link"].Value;
                // A zero or missing timer falls back to 45.
                if (newNode.timeLimit == 0)
                {
                    newNode.timeLimit = 45;
                }
                // A missing two-star goal becomes 80% of the three-star goal, rounded; 2500 gives
                // 2000.
                if (newNode.completionScoreTwoStar == 0) {
                    newNode.completionScoreTwoStar = Mathf.RoundToInt(newNode.completionScoreThreeStar * 0.8f);

                }

                foreach (SimpleJSON.JSONNode flags in currentLevel["special_flags"].Childs)
                {
                    if (flags.Value == "nonlevel_friendgate")
                    {
                        newNode.friendgate = true;
                    }

                    if (flags.Value == "nonlevel_endgate")
                    {
                        newNode.endgate = true;
                    }
                }
                if (currentLevel["passed"].Value == "true") {
                    newNode.forceGateOpen();
                }

                newNode.levelModeString = currentLevel["game_mode"].Value;

                if (currentLevel["noCharacterSelect"].AsBool)
                {
                    newNode.disableCharacterSelect = true;
                }

                // The mode strings differ, so at most one of these mode checks matches and none
                // overwrites another.
                if (currentLevel["game_mode"].Value == "char")
                {
                    newNode.levelMode = LevelModes.FreeChar;
                    newNode.unlocksOnCompletion = currentLevel["unlocks_character"].Value;
                }

                if (currentLevel["game_mode"].Value == "crypto")
                {
                    newNode.levelMode = LevelModes.Crypto;
                    newNode.secondGoalCryptoglyphs = currentLevel["crypto_goal"].AsInt;
                }

                if (currentLevel["game_mode"].Value == "usechar")
                {
                    newNode.levelMode = LevelModes.UseChar;
                    newNode.secondGoalActivation = currentLevel["usechar_id"].Value;
                    newNode.secondGoalActivationCount = currentLevel["usechar_goal"].AsInt;
                }

                if (currentLevel["game_mode"].Value == "freebox")
                {
                    newNode.levelMode = LevelModes.FreeBox;
                }

                if (currentLevel["game_mode"].Value == "coins")
                {
                    newNode.levelMode = LevelModes.Coingain;
                    newNode.secondGoalCoinsAmount = currentLevel["coin_goal"].AsInt;
                }

                // Only "turns" sets a limit type here; turnLimit comes from turnbased_turns.
                if (currentLevel["limitation"].Value == "turns")
                {
                    newNode.levelLimit = LevelLimits.Turnbased;
                    newNode.turnLimit = currentLevel["turnbased_turns"].AsInt;
                }

                newNode.gateID = currentLevel["gate_id"].AsInt;

                if (currentLevel["game_mode"].Value == "button")
                {
                    newNode.levelMode = LevelModes.Button;
                }

                if (currentLevel["game_mode"].Value == "pop")
                {
                    newNode.levelMode = LevelModes.Pop;
                    newNode.secondGoalColorName = currentLevel["pop_goal_target"].Value;
                    newNode.secondGoalPopColor = CubeManager.stringToColor(currentLevel["pop_goal_target"].Value);
                    newNode.secondGoalPopAmount = currentLevel["pop_goal"].AsInt;
                }
                if (currentLevel["game_mode"].Value == "bugs")
                {
                    newNode.levelMode = LevelModes.Bug;
                    newNode.secondGoalBugsToHunt = currentLevel["bug_goal"].AsInt;
                }
                if (currentLevel["game_mode"].Value == "star")
                {
                    newNode.levelMode = LevelModes.Star;
                }
                // Read again for every mode, so secondGoalCryptoglyphs holds crypto_goal whatever
                // the mode.
                newNode.secondGoalCryptoglyphs = currentLevel["crypto_goal"].AsInt;
                // Stored once levelMode and unlocksOnCompletion are set, so nodeKey gives the key
                // that later reads use.
                newNode.setScore(currentLevel["myscore"].AsInt);
                socialScores(newNode, currentLevel);
                // A forced team fills all four character slots and also turns off character
                // selection, which retryLevel then skips.
                if (currentLevel["team_forced"] != null)
                {
                    newNode.forcedCharacterAlpha = currentLevel["team_forced"]["alpha"];
                    newNode.forcedCharacterClocker = currentLevel["team_forced"]["clocker"];
                    newNode.forcedCharacterPrimer = currentLevel["team_forced"]["primer"];
                    newNode.forcedCharacterBinary = currentLevel["team_forced"]["binary"];
                    newNode.disableCharacterSelect = true;

                }

                if (currentLevel["color_bias"] != null)
                {
                    newNode.colorWeightBias = CubeManager.stringToColor(currentLevel["color_bias"].Value);

                }

                // Built from level_order alone, so levels with the same order in different worlds
                // get the same nodeName.
                newNode.nodeName = "levelscore_" + currentLevel["level_order"].AsInt;

                newNode.worldName = currentLevel["world"].Value;
                newNode.colorVariations = currentLevel["cell_variations"].AsInt;

                if (currentLevel["game_mode"].Value == "finalNode")
                {
                    newNode.isFinalNode = true;
                }

                // Either "like" or "rate" sets the same flag; the two aren't told apart.
                if(currentLevel["endgame_promts"].Value == "like" || currentLevel["endgame_promts"].Value == "rate")
                {
                    newNode.likeAndRate = true;
                }

                MapNodes.Add(newNode);
            }
        }

        // Sorting by orderKey gives the world-then-level order that GetLevel's lookup and the
        // refresh path's index matching rely on.
        MapNodes.Sort((x, y) => x.orderKey.CompareTo(y.orderKey));

        if (NGUImap.instance != null)
        {
            NGUImap.instance.popuplateMap();
        }
    }

    /// <summary>
    /// Keeps only entries whose name is in the fixed whitelist, mapping name to its _URI.
    /// Dictionary.Add throws if the data lists a whitelisted name twice.
    /// </summary>
    public static void LoadSignpostUrls(SimpleJSON.JSONNode node)
    {
        List<String> necessaryNames = new List<string> {"techtown", "valley", "cloud", "highway", "piratebay", "serverfarm_barn"};
        signpostUrls.Clear();
        foreach (var signpostData in node["data"].AsArray)
        {
            if (necessaryNames.Contains(signpostData["name"]))
            {
                signpostUrls.Add(signpostData["name"], signpostData["_URI"]);
            }
        }
    }

    public void OnNodeBecameVisible(MapLocation node)
    {
        if (node != coreLocation)
        {
            return;
        }
    }

    public void OnNodeBecameInvisible(MapLocation node)
    {
        if (node != coreLocation)
        {
            return;
        }
    }

    /// <summary>
    /// The first call builds one LineRenderer per path and stores indexListOrigin. Later calls
    /// ignore both arguments and only reassign materials. currentPathReached is passed from path to
    /// path, so only the first path not fully passed gets the cutoff material and every later one
    /// gets the off material.
    /// </summary>
    public void GenerateMapPath(List<List<Vector3>> paths, List<int> indexListOrigin)
    {

        bool currentPathReached = false;
        firstLockedIslandFound = false;
        if (splinePaths != null)
        {
            for (int h = 0; h < splinePaths.Count; h++)
            {
                LineRenderer lr = splinePaths[h].GetComponent<LineRenderer>();
                currentPathReached = SetUpSplineMaterial(lr, h, currentPathReached);
            }

            // When no path got the off material, every path counts as unlocked and
            // firstLockedIsland becomes the path count.
            if (!firstLockedIslandFound)
            {
                firstLockedIsland = splinePaths.Count;
            }
            return;
        }
        else
        {
            splinePaths = new List<GameObject>();
            indexList = indexListOrigin;

            for (int h = 0; h < paths.Count; h++)
            {
                List<Vector3> path = paths[h];
                List<Vector3> wPoints = new List<Vector3>();
                List<float> cachedDistances = new List<float>();

                /* Find distance traveled. */
                List<float> cutoffList = new List<float>();

                IEnumerator v = Interpolate.NewCatmullRom(path.ToArray(), 7, false).GetEnumerator();

                float pathLength = 0;
                List<Vector3> newWPath = new List<Vector3>();
                // An empty spline leaves newWPath and cutoffList empty, so the renderer gets zero
                // vertices.
                if (v.MoveNext())
                {
                    Vector3 a = (Vector3)v.Current;
                    Vector2 q = new Vector2(a.x, a.y);
                    wPoints.Add(a);
                    cachedDistances.Add(0);
                    while (v.MoveNext())
                    {
                        a = (Vector3)v.Current;
                        Vector2 p = new Vector2(a.x, a.y);
                        // Length is measured in x and y only, and cachedDistances[i] holds the
                        // running length up to spline point i.
                        pathLength += Vector2.Distance(q, p);
                        cachedDistances.Add(pathLength);
                        q = p;
                        wPoints.Add(a);
                    }

                    /* Resample path */
                    float currentMax = 0;
                    float distanceTraveled = 0;
                    // Resampled points are spaced 10 units apart along the path, whatever the
                    // spline point spacing.
                    float samplingRate = 10.0f;

                    newWPath.Add(wPoints[0]);

                    cutoffList.Add(0); //important to get right percentage
                    int indexProg = 0;
                    // Each step moves the target 10 units further, clamped to pathLength so the
                    // last point lands on the path end. For a length of 25 the targets are 10, 20
                    // and 25, giving 4 points including the start.
                    while (distanceTraveled < pathLength && indexProg < cachedDistances.Count - 1)
                    {
                        distanceTraveled = Mathf.Min(distanceTraveled + samplingRate, pathLength);
                        // Advances to the first spline point whose running length covers the
                        // target; every eighth point crossed records a cutoff mark at the next
                        // vertex position.
                        while (distanceTraveled > currentMax)
                        {
                            indexProg++;
                            currentMax = cachedDistances[indexProg];
                            if (indexProg % 8 == 0) //arbitrary sampling rate
                            {
                                cutoffList.Add(newWPath.Count + 1); //<- to make it more accurate to prefab vertices
                            }
                        }
                        // indexProg is at least 1 here, because the first target is above 0 and
                        // the inner loop has advanced at least once.
                        float segmentStart = cachedDistances[indexProg - 1];
                        float segmentEnd = cachedDistances[indexProg];
                        // Fraction of the way through the current segment; a segment from 18 to 22
                        // with a target of 20 gives 0.5.
                        float inverseLerpVal = (distanceTraveled - segmentStart) / (segmentEnd - segmentStart);

                        newWPath.Add(Vector3.Lerp(wPoints[indexProg - 1], wPoints[indexProg], inverseLerpVal));
                    }
                }
                /* Fix cutoff list to reflect vertex counts from resample. */
                float vertexCount = newWPath.Count;
                // Turns the vertex positions into fractions; a mark of 13 on a 52-vertex path
                // becomes 0.25, which is the scale the _Cutoff value uses.
                for (int j = 0; j < cutoffList.Count; j++)
                {
                    cutoffList[j] /= vertexCount;
                }
                cutoffLists.Add(cutoffList);

                GameObject pathSpline = new GameObject();
                // The renderer object survives scene loads, so cleanup isn't tied to the scene.
                GameObject.DontDestroyOnLoad(pathSpline);
                pathSpline.layer = (int)UnityHelpers.LayerValue.MapPath;
                // Path h goes under map container h, so nodesContainers needs at least as many
                // entries as there are paths.
                pathSpline.transform.parent = NGUImap.instance.nodesContainers[h].transform;

                pathSpline.transform.localScale = Vector3.one;
                pathSpline.transform.localPosition = new Vector3(0, 0, 1);
                pathSpline.name = "Map Spline Renderer " + h;
                LineRenderer lr = pathSpline.AddComponent<LineRenderer>();
                lr.SetVertexCount(newWPath.Count);
                lr.useWorldSpace = false;
                lr.SetWidth(0.11f, 0.11f);
                lr.receiveShadows = false;
                lr.castShadows = false;


                // The material is chosen before the positions are set, and it also depends on
                // cutoffLists[h] having just been added.
                currentPathReached = SetUpSplineMaterial(lr, h, currentPathReached);


                for (int i = 0; i < newWPath.Count; i++)
                {
                    lr.SetPosition(i, newWPath[i]);
                }

                splinePaths.Add(pathSpline);
                continue;
            }

            if (!firstLockedIslandFound)
            {
                firstLockedIsland = splinePaths.Count;
            }
        }
        // Reached only after the first build, because the restyle branch returns early.
        StartCoroutine(ShowPathNextFrame());

    }

    /// <summary>
    /// Turns the renderers off, waits one frame, and turns them back on. Objects that are null or
    /// destroyed are skipped both times.
    /// </summary>
    public IEnumerator ShowPathNextFrame()
    {
        foreach (GameObject go in splinePaths)
        {
            if (go != null)
            {
                go.renderer.enabled = false;
            }
        }

        yield return true;
        foreach (GameObject go in splinePaths)
        {
            if (go != null)
            {
                go.renderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Returns the updated flag. Paths whose threshold the player has passed get the on material.
    /// The first path not passed gets the cutoff material and stores the values for PathAnimation.
    /// Each later path gets the off material, and the first of them sets firstLockedIsland to h-1.
    /// </summary>
    private bool SetUpSplineMaterial(LineRenderer lr, int h, bool currentPathReached)
    {
        if (NGUImap.instance.furthestPlayerProgress > indexList[h])
        {
            lr.material = (Material)Instantiate(Resources.Load("Materials/MapPathOn", typeof(Material)));

        }
        else if (!currentPathReached)
        {
            currentPathReached = true;
            lr.material = (Material)Instantiate(Resources.Load("Materials/MapPathOnCutoff", typeof(Material)));
            float cutoffValue = 0;
            int targetProgressIndex = 0;
            if (h == 0)
            {
                // Converts overall progress into a mark index within path h. With indexList [5,
                // 12] and progress 8, path 1 gives 8 - 1 - 5 = 2, so cutoffLists[1][2] is used.
                targetProgressIndex = NGUImap.instance.furthestPlayerProgress + 1;
            }
            else
            {
                targetProgressIndex = NGUImap.instance.furthestPlayerProgress - 1 - indexList[h - 1];
            }

            // An index of zero or less, or past the marks, leaves the cutoff at 0.
            if (targetProgressIndex > 0 && targetProgressIndex < cutoffLists[h].Count)
            {
                cutoffValue = cutoffLists[h][targetProgressIndex];
            }
            lr.material.SetFloat("_Cutoff", cutoffValue);
            cutoffMat = lr.material;
            currentCutoff = cutoffValue;

            // Uses the previous mark as the start of the animation; when there is none, old equals
            // current and PathAnimation has nothing to move.
            if (targetProgressIndex - 1 > 0 && targetProgressIndex - 1 < cutoffLists[h].Count)
            {
                oldCutoff = cutoffLists[h][targetProgressIndex - 1];
            }
            else
            {
                oldCutoff = currentCutoff;
            }
        }
        else
        {
            if (!firstLockedIslandFound)
            {
                firstLockedIsland = h - 1;
                firstLockedIslandFound = true;
            }
            lr.material = (Material)Instantiate(Resources.Load("Materials/MapPathOff", typeof(Material)));
        }
        return currentPathReached;
    }

    /// <summary>
    /// Lerps _Cutoff from oldCutoff to currentCutoff over time seconds of scene time. With time 2,
    /// half a second in gives progress 0.25. A time of 0 exits without touching the material. It
    /// needs cutoffMat, which only SetUpSplineMaterial's cutoff branch sets.
    /// </summary>
    public IEnumerator PathAnimation(float time)
    {
        if (time == 0)
        {
            yield break;
        }
        float startTime = Time.timeSinceLevelLoad;
        float endTime = Time.timeSinceLevelLoad + time;

        float progress = 0;
        while (endTime > Time.timeSinceLevelLoad)
        {
            progress = (Time.timeSinceLevelLoad - startTime) / time;
            cutoffMat.SetFloat("_Cutoff", Mathf.Lerp(oldCutoff, currentCutoff, progress));
            yield return true;
        }

        cutoffMat.SetFloat("_Cutoff", Mathf.Lerp(oldCutoff, currentCutoff, progress));

    }

}
/// <summary>
/// Holds one level's settings as read from the map JSON, and keeps its best score in PlayerPrefs
/// under the key nodeKey returns.
/// </summary>
public class MapNode
{
    public MapLocation mapLoc;
    public int orderKey;
    public Vector2 mapPos;
    public string nodeName;
    public string worldName;
    public int timeLimit;
    public int completionScoreGoal;
    public int colorVariations;
    public int gateID;
    public string opengraph;

    public GameObject nguiNode;
    public int completionScoreTwoStar;
    public int completionScoreThreeStar;
    public bool friendgate;
    public bool endgate;

    public LevelModes levelMode;
    public string levelModeString;
    public LevelLimits levelLimit;
    public List<FriendScoreEntry> friendScores;
    public List<FriendScoreEntry> friendPositions;
    public bool disableCharacterSelect;
    public int turnLimit;
    public bool progressLocked = true;
    public bool friendgateOpen;
    public string levelNumberBadge;
    public string forcedCharacterAlpha;
    public string forcedCharacterClocker;
    public string forcedCharacterPrimer;
    public string forcedCharacterBinary;
    public string giftBox;
    /// <summary>
    /// Stays -1 unless the level JSON has color_bias.
    /// </summary>
    public int colorWeightBias = -1;
    public string unlocksOnCompletion;
    public string secondGoalColorName;
    public int secondGoalPopColor = -1;
    public int secondGoalPopAmount;
    public int secondGoalCryptoglyphs;
    public int secondGoalCoinsAmount;
    public int secondGoalBugsToHunt;
    public string secondGoalActivation;
    public int secondGoalActivationCount;

    public bool isFinalNode;

    public bool likeAndRate;

    /// <summary>
    /// Shared by every node and keyed by gateID. Values are only ever set to true, so holding the
    /// key alone means the gate is open.
    /// </summary>
    private static Dictionary<int, bool> gatesOpen = new Dictionary<int, bool>();

    /// <summary>
    /// Gate 0 and friend-opened gates are always open. A stored PlayerPrefs key such as
    /// "gatekey_4_3" for gate 4 adds the gate to the shared dictionary, so it stays open from then
    /// on.
    /// </summary>
    public bool isGateOpen()
    {
        if (gateID == 0)
        {
            return true;
        }   

        if (friendgateOpen)
        {
            return true;
        }
        if (PlayerPrefs.HasKey("gatekey_" + gateID + "_3"))
        {
            forceGateOpen();
        }
        if (gatesOpen.ContainsKey(gateID))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Safe to call more than once for the same gate; it only ever leaves the gate marked open.
    /// </summary>
    public void forceGateOpen()
    {
        if (gatesOpen.ContainsKey(gateID))
        {
            gatesOpen[gateID] = true;
        }
        else
        {
            gatesOpen.Add(gateID, true);
        }
    }

    /// <summary>
    /// Checked in order. First an unlock name with underscores removed ("hero_one" gives
    /// "levelscore:unlock:heroone:points"). Then free-box levels by orderKey
    /// ("levelscore:gift:2005:points"). An empty badge gives null. Otherwise the key is built from
    /// the badge.
    /// </summary>
    public string nodeKey()
    {
        if (unlocksOnCompletion != string.Empty && unlocksOnCompletion != null)
        {
            return "levelscore:unlock:" + unlocksOnCompletion.Replace("_", string.Empty) + ":points";
        }
        

        if (levelMode == LevelModes.FreeBox)
        {
            return "levelscore:gift:" + orderKey + ":points";
        }

        if(levelNumberBadge == string.Empty)
        {
            return null;
        }


        return "levelscore:" + levelNumberBadge + ":points";
    }

    /// <summary>
    /// PlayerPrefs.GetInt gives 0 for a missing key. With goals of 1000, 2000 and 2500, a score of
    /// 2100 gives 2 stars and 999 gives 0.
    /// </summary>
    public int stars() {
        string nodeKey = this.nodeKey();
        int playerScoreForThisScreen = PlayerPrefs.GetInt(nodeKey);


        if (playerScoreForThisScreen < this.completionScoreGoal) {
            return 0;
        } else if (playerScoreForThisScreen < this.completionScoreTwoStar) {

            return 1;
        } else if (playerScoreForThisScreen < this.completionScoreThreeStar) {

            return 2;
        } else {
            return 3;
        }
    }

    public int playerScores()
    {
        

        string nodeKey = this.nodeKey();
        int playerScoreForThisScreen = PlayerPrefs.GetInt(nodeKey);
        return playerScoreForThisScreen;
    }

    /// <summary>
    /// Friend-gate nodes report their gate state instead of a score, and a null key counts as no
    /// score.
    /// </summary>
    public bool hasScore()
    {
        string nodeKey = this.nodeKey();
        if (friendgate)
        {
            return isGateOpen();
        }
        if (nodeKey == null){
            return false;
        }
        return PlayerPrefs.GetInt(nodeKey) > 0;
	}

    /// <summary>
    /// Keeps the highest score, so a lower server or replay score never overwrites a better stored
    /// one.
    /// </summary>
    public void setScore(int score)
    {
        string nodeKey = this.nodeKey();
        if (nodeKey == null)
        {
            return;
        }
        if (PlayerPrefs.GetInt(nodeKey) < score)
        {
            PlayerPrefs.SetInt(nodeKey, score);
        }
    }

    /// <summary>
    /// Writes 3 without setScore's maximum check, replacing whatever score is stored.
    /// </summary>
    public void markDone()
    {
        string nodeKey = this.nodeKey();
        if (nodeKey == null)
        {
            return;
        }
        PlayerPrefs.SetInt(nodeKey, 3);
    }
}
