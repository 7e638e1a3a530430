/*
 * Keeps the title scene alive across scene loads, tracks a static load percentage fed by
 * AddProgress and fills a progress bar from it. Hide fades the shine, removes the NGUI root and
 * then destroys the whole object, setting isReady so other code can tell the title is gone.
 */
using UnityEngine;
using System.Collections;

public class PreloadScene : MonoBehaviour
{
	public const float LOAD_PROGRESS_STEP = 0.34f;
	
	public static PreloadScene instance;
	
	private TitleScreenCube cube;
	private UIRoot ngui;
	
	public string bundleVersion = string.Empty;
	
	public bool simulateCleanInstall = false;
	
	public static bool everythingLoaded = false;
	

	
	public GameObject shine;
	
	public UITexture progressBar;
	
	public TweenAlpha progressBarTweener;
	
	private float timer = 0;
		
	private static float percentageLoaded = 0;
	
	public static bool isSpinning
	{
		get
		{
			// Reads the cube's isDone flag and needs Awake to have set instance.
			return instance.cube.isDone;
		}
	}
	
	public static bool isReady = true;
	
	void Awake()
	{
		if (!PlayerPrefs.HasKey("Lives"))
		{
			// initializes the statistics system
			Statistics.Reset();
		}
		
		
		CDNManager.versionNumber = bundleVersion;
		
		isReady = false;
		shine = transform.Find("Shine").gameObject;
		ngui = GetComponentInChildren<UIRoot>();
		instance = this;
		
		Shader shader = Shader.Find("Custom/GemmedCube");
		shader.maximumLOD = 100;
		
		cube = FindObjectOfType<TitleScreenCube>();
		
		DontDestroyOnLoad(gameObject);
	}
	
	public void PromptSpin() 
	{
		cube.gameObject.SetActive(true);
	}

	#region Static methods
	
	public static void Hide()
	{
		// begin fade and continue on to destoying everything
		instance.StartCoroutine(instance.FadeAwayShine());
		if (instance.ngui != null)
		{
			// dont need the ngui in the interim between preloadscene and unity logos
			Object.Destroy(instance.ngui.gameObject);
		}
		// Clearing only depth stops this camera painting its background over what is drawn
		// beneath.
		instance.GetComponentInChildren<Camera>().clearFlags = CameraClearFlags.Depth;
	}
	
	public static void Destroy()
	{
		if (instance == null)
			return;
		
		Object.Destroy(instance.gameObject);
		instance = null;
	}
	
	#endregion
	
	#region Private Methods
	private IEnumerator FadeAwayShine()
	{
		yield return new WaitForSeconds(0.4f);
		
		float duration = 0.4f;
		float time = 0.0f;
		Vector3 size = instance.shine.transform.localScale;
		while(time < duration)
		{
			time += Time.deltaTime;
			shine.transform.localScale = Vector3.Lerp(size, Vector3.zero, time/duration);
			yield return null;
		}
		
		isReady = true;
		
		Destroy();
	}
	
	#endregion
	
	private static void loadContent()
	{
		if(Application.loadedLevelName != "Preload_Logic")
		{
			Application.LoadLevel("Preload_Logic");
			PreloadManager.loadMapFromServer();
		}
	}
	
	/// <summary>
	/// Each step adds 0.34, so three calls reach 1.02 and set everythingLoaded; calls before Awake
	/// sets instance are ignored.
	/// </summary>
	public static void AddProgress(float value)
	{
		if (instance == null)
		{
			return;
		}
		
		if(percentageLoaded == 0.4f)
		{
			loadContent();
		}
		
		percentageLoaded = percentageLoaded + value;
		if (percentageLoaded >= 1)
			everythingLoaded = true;
	}
	
	void Update()
	{
		timer += Time.deltaTime;
		// The bar advances one unit per second but never past the loaded share: at 0.68 loaded it
		// holds at 0.68 fill until more progress arrives.
		timer = Mathf.Clamp(timer, 0, percentageLoaded);
		
		if (progressBar == null || instance == null)
			return;
		
		progressBar.fillAmount = Mathf.Lerp(0, 1, instance.timer);
		progressBar.SetDirty();
	}
}
