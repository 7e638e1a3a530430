/*
 * Runs the interactive cube on the title screen. Nothing happens until PreloadManager reports
 * done; then EnterCube drops the cube in with a damped bounce and BounceCube keeps it hopping.
 * Swipes push the rigidbody at raycast hit points, and coasting spin is steadily amplified by
 * Rotate. Either a tap, through a charge effect and a one-second wait, or holding the cube at its
 * angular cap for spinTime seconds ends in Done, which finishes the preload. The ready flag,
 * inactivityTime and lastPos tie these paths together.
 */
using UnityEngine;
using System.Collections;

public class TitleScreenCube : Touchable
{
	#region members
	private Vector3 velocity;
	public float spinTime = 1f;
	private Vector3 lastPos;
	public bool isDone = false;
	private bool firstGame = true;
	private bool ready = false;

	private UILabel swipeLabel;
	private UILabel tipLabel;

	public Transform shadow;
	private GameObject shine;
	public GameObject swipeArrow;
	private bool soundPlayed = false;

	private float inactivityTime = 0;
	private float currentLetter = 0;
	
	private CubeFXRenderer fx;
	#endregion

	#region initialization

	//initialize members
	void Start ()
	{
		shadow.renderer.enabled = false;

		rigidbody.maxAngularVelocity = 15;

		Input.simulateMouseWithTouches = true;
		
		shine = GameObject.Find("Shine");
		swipeArrow.SetActive(false);
		fx = GetComponentInChildren<CubeFXRenderer>();
		fx.cubeToBelongTo = new Cube();
		fx.UpdateGraphics(true);
		fx.cubeToBelongTo.cubeObject = fx.gameObject;
		
		// Only polls once a second until ready turns true, then ends.
		StartCoroutine(UpdateTip());

		onTap = () => 
		{
			StartCoroutine(ChargeCubeEffect());
		};

		onSwipe = () =>
		{
			InputRotate();
		};

		// inactivityTime grows only while coasting and is reset by swipes and by reaching maximum
		// spin; Update uses it to show the swipe hint.
		onInertion = () =>
		{
			Rotate ();
			inactivityTime += Time.deltaTime;
		};
	}
	
	private IEnumerator ChargeCubeEffect()
	{
		Vector3 cubeScreenPos = Camera.main.WorldToScreenPoint(transform.position);
		Cube.CreateChargeEffect(cubeScreenPos.x,cubeScreenPos.y,0,0,1,0.5f);
		Cube.CreateChargeEffect(cubeScreenPos.x,cubeScreenPos.y,0,Screen.height,-1,0.5f);
		Cube.CreateChargeEffect(cubeScreenPos.x,cubeScreenPos.y,Screen.width,0,1,0.5f);
		Cube.CreateChargeEffect(cubeScreenPos.x,cubeScreenPos.y,0,Screen.height * 0.5f,-1,0.5f);
		Cube.CreateChargeEffect(cubeScreenPos.x,cubeScreenPos.y,Screen.width * 0.5f,0,-1,0.5f);
		Cube.CreateChargeEffect(cubeScreenPos.x,cubeScreenPos.y,Screen.width,Screen.height,-1,0.5f);
		fx.cubeToBelongTo.popVisuals(30);
		yield return new WaitForSeconds(1.0f);
		//notify that we are done loading
		Done();
	}
	#endregion

	#region operation
	void Update ()
	{
		if(ready) UpdateLabel ();
		// On the first frame after preloading, only the entry animation starts; base.Update, and
		// with it the input handling, is reached from the following frame onward.
		if(PreloadManager.checkIfDone())
		{
			if(ready == false)
			{
				StartCoroutine(EnterCube());
				ready = true;
			}
			else
			{
				// With an angular speed of 8, emission is 32 and particle start speed is 2.
				particleSystem.emissionRate = rigidbody.angularVelocity.magnitude * 4;
				particleSystem.startSpeed = rigidbody.angularVelocity.magnitude / 4;

				base.Update();

				if(inactivityTime > 1) swipeArrow.SetActive(true);
				else swipeArrow.SetActive(false);
			}
		}
	}

	private IEnumerator UpdateTip()
	{
		while(ready == false)
		{
			yield return new WaitForSeconds(1f);
		}
	}

	private void UpdateLabel ()
	{

	}

	private RaycastHit _hit;
	private void InputRotate ()
	{
		inactivityTime = 0;
		if (Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out _hit)) 
		{ 
			// Vector3.zero marks that no previous hit exists, so the first hit of a drag only
			// records a position. Later hits push with the world-space drag between frames.
			if(lastPos != Vector3.zero) rigidbody.AddForceAtPosition(_hit.point - lastPos, _hit.point);
			lastPos = _hit.point; 
		}
		else
		{
            // A miss breaks the drag so the next hit does not produce one large jump, while the
            // cube keeps spinning on its own.
            lastPos = Vector3.zero;
			Rotate ();
		}
	}

	private void Rotate ()
	{
		// A cube with no spin about Y is never amplified, so spin has to be started by a swipe
		// first.
		if(rigidbody.angularVelocity.y == 0) return;
		if(soundPlayed == false)
		{
			soundPlayed = true;
			AudioSystem.PlayByKey("ccb_ui_HomescreenButton", false, false);
		}

		velocity = rigidbody.angularVelocity;
		// Angular velocity grows by a factor of 1 + deltaTime per call, about 1.7% per frame at 60
		// fps.
		velocity += velocity * Time.deltaTime * 1.0f;

		// The cap starts at 15 from Start and rises by one per second of spinning, so the target
		// keeps moving.
		rigidbody.maxAngularVelocity += Time.deltaTime;

		rigidbody.angularVelocity = velocity;
		// The shine target is m·(m/max)² − 2, clamped to the range 0 to max. At m = max = 15 it is
		// 13; at m = 7.5 it is −0.125, so 0. The Lerp eases the scale toward it.
		shine.transform.localScale = Vector3.Lerp(shine.transform.localScale, Vector3.one * Mathf.Clamp(rigidbody.angularVelocity.magnitude * (rigidbody.angularVelocity.magnitude / rigidbody.maxAngularVelocity) * (rigidbody.angularVelocity.magnitude / rigidbody.maxAngularVelocity) - 2, 0, rigidbody.maxAngularVelocity), Time.deltaTime);

		if(rigidbody.angularVelocity.magnitude >= rigidbody.maxAngularVelocity)
		{
			spinTime -= Time.deltaTime;
			inactivityTime = 0;
			if(spinTime <= 0) Done();
		}

	}
	#endregion

	#region Enter, Bounce
	IEnumerator EnterCube (){

		float duration = 0.8f;
		float time = 0;

		shadow.renderer.enabled = true;
		Vector3 shadowScale = shadow.localScale;

		while(time < duration) {

			time += Time.deltaTime;
			float prog = time / duration;
			// prog runs from 0 to 1. yVal starts at 1, giving height 3, and oscillates with
			// shrinking amplitude down to 0.
			float yVal = Mathf.Cos(prog*prog*Mathf.PI*4)*(1-prog);
			transform.localPosition = new Vector3(0,yVal,0)*3;
			// The shadow factor (5 − yVal)·0.2 is 0.8 when the cube is highest and 1 at rest, so
			// the shadow grows as the cube lands.
			shadow.transform.localScale = shadowScale * Mathf.Clamp((-yVal+5),0,100)*0.2f;

			yield return null;
		}

		transform.localPosition = Vector3.zero;
		ready = true;
		StartCoroutine(BounceCube(Time.timeSinceLevelLoad, 600, shadowScale));
	}

	IEnumerator BounceCube (float startTime, float maxTimeUsed, Vector3 shadowScale) {
		yield return new WaitForSeconds(0.75f);

		// Keeps hopping until 600 seconds after startTime.
		while(Time.timeSinceLevelLoad - maxTimeUsed < startTime) {

			// Clamping sine at zero leaves the cube resting for half of each cycle. The peak
			// height is 0.045·3 = 0.135.
			float hop = Mathf.Max(Mathf.Sin((Time.timeSinceLevelLoad-startTime)*3.85f),0);
			float yVal = Mathf.Pow(hop, 0.64f)*0.045f;
			transform.localPosition = new Vector3(0,yVal,0)*3;
			shadow.transform.localScale = shadowScale * Mathf.Clamp((-yVal+5),0,100)*0.2f;

			yield return null;
		}
	}

	#endregion
	#region done
	private void Done ()
	{
		isDone = true;
		CheckFirstGame();
		PreloadScene.Hide();
	}
	
	private void CheckFirstGame()
	{
		PreloadManager.preloader.CheckFirstGame();
	}
	#endregion
}
