/*
 * Loads the world map and miscellaneous data at startup, reports progress to PreloadScene and
 * shows the enter button once this load and the scene's progress are both complete. The instance
 * stored in preloader on Start runs the loading coroutine and survives scene loads; the static
 * methods reach it through that field. Pressing the button plays the shine animation, then either
 * starts the first game on the map or loads the WorldMap scene.
 */
using UnityEngine;
using System.Collections;

using SimpleJSON;

public class PreloadManager : MonoBehaviour
{
	public static bool mapLoaded = false;
	
	private static float loadProgress = 0;
	
	public static JSONNode mapjsonnode;
	
	public static PreloadManager preloader;
	public GameObject enterButton;
	public GameObject loadingText;
	public GameObject particleEffect;
	public GameObject shine;
	
	private Vector3 velocity;
	
	private bool isDone;
	
	private float spinTime = 1.0f;
	
	public static JSONNode miscData;
	
	private bool firstGame = true;
	
	private void Start()
	{
		Application.targetFrameRate = 45;
		DontDestroyOnLoad(gameObject);
		preloader = this;
		
		loadMapFromServer();
	}
	
	private static bool donePreload = false;
	
	public static void StartPreloading()
	{
		
	}
	
	public static void reachedLoadState(string loadState)
	{		
		PreloadScene.AddProgress(PreloadScene.LOAD_PROGRESS_STEP);
	}
	
	public static void loadMapFromServer()
	{
		if (NGUImap.instance != null)
			NGUImap.instance.redrawMapArmed = true;
		
		// Before Start sets preloader no coroutine can run, so the request is dropped with a log.
		if(preloader == null)
		{
			Debug.Log("Preload manager");
			return;
		}
		
		preloader.StartCoroutine(preloader.loadMapJSON());
	}
	
	/**
	 * Forces the map to be reloaded from the server.
	 */
	public static void refreshMapFromServer()
	{
		if (NGUImap.instance != null)
			NGUImap.instance.redrawMapArmed = true;
		preloader.StartCoroutine(preloader.loadMapJSON(true));
	}
	
	/// <summary>
	/// The map comes from the cache unless it is missing or force is set, then it is fetched with
	/// the SocialManager user identifier and cached again; misc data is fetched only while miscData
	/// is null. Each run adds two progress steps.
	/// </summary>
	public IEnumerator loadMapJSON(bool force = false)
	{
		
		reachedLoadState("Loading map...");
		
		WWWForm form = new WWWForm();
		form.AddField("client","ios");
		form.AddField("userid", SocialManager.FacebookIdentifier());
		
		mapjsonnode = APIManager.cacheFileCheck("worldmap");

		WWW request;
		if(mapjsonnode == null || force)
		{
			request = new WWW("https://api.game.example/loadmap/"+SocialManager.FacebookIdentifier()+"/1.2",form);
			yield return request;
			
			if (NGUImap.instance != null)
				NGUImap.instance.redrawMapArmed = true;
			mapjsonnode = APIManager.loadFromCachefile(request,"worldmap", true);
		
		}
		
		if(miscData == null)
		{
			request = new WWW("https://api.game.example/misc");
			yield return request;
			miscData = APIManager.loadFromCachefile(request, "misc");
		}
		
		mapLoaded = true;
		PreloadScene.AddProgress(PreloadScene.LOAD_PROGRESS_STEP);
		
		markDone();
		//map full update
		if (NGUImap.instance != null)
			NGUImap.instance.reloadFromNewUser();
		
		
		if(MapManager.globalMapManager == null)
			Application.LoadLevel("Preload_Logic");
		
		
		//Hotfix
		MapManager.LoadSignpostUrls(miscData);
		
		// Only a forced refresh pushes the new nodes into the existing map manager.
		if(force)
			MapManager.globalMapManager.LoadMapNodes(mapjsonnode);
	}
	
	/// <summary>
	/// Called before the map is loaded it starts the load instead; loadMapJSON calls it again after
	/// setting mapLoaded, which then marks the preload done.
	/// </summary>
	public static void markDone()
	{
		if(!mapLoaded)
		{
			loadMapFromServer();
			return;
		}
		
		donePreload = true;
	}
	
	public static bool checkIfDone()
	{
		return donePreload && PreloadScene.everythingLoaded;
	}
	
	void Update()
	{
		if ( !isDone && checkIfDone() && !enterButton.activeInHierarchy) {
			isDone = true;
			enterButton.SetActive(true);
			loadingText.SetActive(false);
		}
	}
	
	public void Done() 
	{
		AudioSystem.PlayByKey("ccb_ui_HomescreenButton");
		StartCoroutine(ShineEffect());
		enterButton.collider.enabled = false;
	}
	
	/// <summary>
	/// Over spinTime seconds (1 at start) the shine grows from 0 to 8, emission rises from 10 to
	/// 110 and start speed from 0.5 to 10.5. spinTime is not reset, so the loop runs only once.
	/// </summary>
	IEnumerator ShineEffect()
	{
		float startSpinTime = spinTime;
		particleEffect.particleSystem.emissionRate = (1 - spinTime) * 100 + 10;	
		particleEffect.particleSystem.startSpeed = (1 - spinTime) * 10 + 0.5f;
		
		while(spinTime > 0) 
		{
			shine.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 8, (1 - spinTime) / startSpinTime);
			
			particleEffect.rigidbody.angularVelocity = Vector3.one * (1 - spinTime) * 5;
			particleEffect.particleSystem.emissionRate = (1 - spinTime) * 100 + 10;	
			particleEffect.particleSystem.startSpeed = (1 - spinTime) * 10 + 0.5f;
			
			spinTime -= Time.deltaTime;
			
			yield return null;
		}
		
		
		CheckFirstGame();
		
		PreloadScene.Hide();
	}
	
	public void CheckFirstGame() 
	{
		// Without the "Go To Map" pref this is a first run: map music starts and play moves to
		// node 0; saving the pref sends later runs to WorldMap.
		firstGame = !PlayerPrefs.HasKey("Go To Map");
		
		if (firstGame)
		{
			AudioPlayerMusic player = AudioSystem.PlayByKey("ccb_main_theme_map") as AudioPlayerMusic;
			player.SetMusicState(MusicState.Ingame);
			PlayerPrefs.SetInt("Go To Map", 1);
			PlayerPrefs.Save();
			GameStateManager.Unpause();
			MapManager.moveToMapNode(0, true, true);
		} 
		else 
		{	
			Application.LoadLevel("WorldMap");
			MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.WorldMap, "Screen - Map");
			if(IntroPopup.instance != null)
				IntroPopup.instance.showPopup();
		}
	}
}
