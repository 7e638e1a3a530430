/*
 * Animates reward coins flying from a screen point to this widget, using a pool of poolLimit
 * hidden UITexture objects built in Start. The static PlayNetroliumEffect starts SpawnNetrolium,
 * which activates one pooled coin at a time while fewer than poolLimit are in flight. Each
 * MoveNetrolium coroutine drives its coin along the animation curves, then pulses this widget's
 * scale and returns the coin to the pool. effectsPlaying counts overlapping effects, so the
 * grandparent currency pane stays visible until the last one ends and is then set back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetroliumReward : MonoBehaviour {

	private static NetroliumReward _instance;

    private List<GameObject> netroliums;
	public int activeNetrolium;
	private UITexture texture;
    public UISprite bar;
    private Vector3 defaultScale;
    public float duration = 0.8f;
    private int effectsPlaying;
    /// <summary>
    /// Acts as the pool size, the cap on coins in flight and the spawn spacing of
    /// duration/poolLimit. With the defaults that is 0.8/15, about 0.053 s between coins.
    /// </summary>
    private int poolLimit = 15;

    public AnimationCurve movement;
    public AnimationCurve offset;
    public AnimationCurve size;
    public AnimationCurve rotation;
    bool setCurrencyPane;

    void Awake() {
        _instance = this;
        defaultScale = transform.localScale;
        texture = GetComponent<UITexture>();
        netroliums = new List<GameObject>();
    }

	// Use this for initialization
	void Start () 
    {
		
		for (int i = 0; i < poolLimit; i++) {
			
			GameObject netrolium = new GameObject("Reward_Netrolium");
			netrolium.transform.parent = transform.root;
            netrolium.layer = NGUIManager.instance.gameObject.layer;
			// Each coin copies this widget's texture, which Awake reads from a UITexture on this
			// object before Start runs.
			UITexture texture = netrolium.AddComponent<UITexture>();
            netrolium.layer = gameObject.layer;
			texture.depth = 90;
			texture.color = new Color(1,1,1,0.5f);
			texture.mainTexture = this.texture.mainTexture;
			netroliums.Add(netrolium);
			netrolium.SetActive(false);
		}

        //Update our display
        UpdateBar();
	}

    //FOR TESTING PURPOSES ONLY
	void Update()
    {
        // Pressing N plays a ten-coin effect from the screen center.
        if (Input.GetKeyDown(KeyCode.N))
        {
            PlayNetroliumEffect(10, new Vector2(Screen.width / 2, Screen.height / 2));
        }

        // Eases the scale back toward defaultScale by at most Time.deltaTime in length per frame,
        // undoing the pulse set in NetroliumArrived.
        transform.localScale = Vector3.MoveTowards(transform.localScale, defaultScale, Time.deltaTime);
	}

    public static void PlayNetroliumEffect(int numberOfCoins, Vector2 position)
    {
        _instance.effectsPlaying++;
        // Records whether the currency pane was already showing before the first effect forces it
        // visible for the flight.
        if (_instance.effectsPlaying == 1)
            _instance.setCurrencyPane = _instance.transform.parent.parent.gameObject.activeSelf;
        _instance.transform.parent.parent.gameObject.SetActive(true);
        _instance.StartCoroutine(_instance.SpawnNetrolium(numberOfCoins, position));
    }

	//Function to spawn a netrolium and set its values
	IEnumerator SpawnNetrolium(int numberOfCoins, Vector2 position)
    {
        int i = 0;
        while (i < numberOfCoins) {
            // At the cap, the loop only yields a frame and retries until a landing coin frees a
            // slot.
            if (activeNetrolium < poolLimit) {
                AudioSystem.PlayByKey("ccb_ui_Netroleum", false, false);
                activeNetrolium++;
                // activeNetrolium is kept below poolLimit, which equals the pool size, so a hidden
                // pooled object is available here.
                StartCoroutine(MoveNetrolium(GetInactiveNetrolium(), position));
                i++;
                yield return new WaitForSeconds(duration / poolLimit);
            }
            yield return null;
        }
        // Waiting 3 seconds after the last spawn leaves time for coins (0.8 s flight by default)
        // to land before the pane may be hidden.
        yield return new WaitForSeconds(3);
        effectsPlaying--;
        // The last effect to end puts the pane back as it was.
        if (effectsPlaying == 0)
            transform.parent.parent.gameObject.SetActive(setCurrencyPane);
    }

    GameObject GetInactiveNetrolium()
    {
        foreach (GameObject go in netroliums)
        {
            if (!go.activeSelf)
                return go;
        }
        return null;
    }

    //Function to move the netrolium smoothly towards the Netrolium bar
    IEnumerator MoveNetrolium(GameObject go, Vector2 from)
    {
        go.SetActive(true);
        float timer = 0.0f;
        float xOffset = Random.Range(-0.00025f, 0.00025f) * Screen.width;
        go.transform.parent = transform.root;
        // The start point is set in root-local space with the screen center at the origin, then
        // read back as a world position before reparenting. For example, point (960,540) on a
        // 1920×1080 screen maps to local (0,0).
        go.transform.localPosition = new Vector3(from.x-Screen.width/2, from.y-Screen.height/2);

        Vector3 fromPos = go.transform.position;
        go.transform.parent = transform.parent;

        while (timer < duration && go != null)
        {          
            timer += Time.deltaTime;
            // Progress timer/duration runs from 0 to about 1 through each curve. movement drives
            // the lerp toward this widget, size the scale, offset a sway scaled by xOffset, and
            // rotation a fraction of a full turn.
            go.transform.position = Vector3.Lerp(fromPos, transform.position, movement.Evaluate(timer / duration));
            go.transform.localScale = Vector3.one * size.Evaluate(timer / duration);
            go.transform.position += new Vector3(xOffset * offset.Evaluate(timer / duration), 0, 0);
            go.transform.eulerAngles = new Vector3(0, 0, 360 * rotation.Evaluate(timer / duration));
            yield return null;
        }
        NetroliumArrived();
        go.SetActive(false);
        activeNetrolium--;
    }

    private void NetroliumArrived()
    {
        transform.localScale = Vector3.one * 2;
        UpdateBar();
     }

    public void UpdateBar()
    {
    }
}
