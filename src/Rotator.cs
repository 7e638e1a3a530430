/*
 * Turns the cube by touch input through Touchable's events: swipes rotate it about the axis lying
 * in the view plane perpendicular to the swipe, a fast first swipe starts a timed twist, and each
 * gesture end snaps every euler angle to a multiple of 90 over timeToSnap seconds. Snapping also
 * derives stickySide and stickyUp from the target angles, counts side changes and checks the swipe
 * tutorial. The camera switches to perspective while turning and back to orthographic when
 * snapped. haltForAbility reroutes swipes and taps to Logic.
 */
using UnityEngine;
using System.Collections;

public class Rotator : Touchable {
	private float dpiModifier;
	/// <summary>
	/// Swipe magnitude above which a gesture's first movement becomes a quick twist.
	/// </summary>
	private float superSwipe = 3;
	[Range(0, 1)]
	public float timeToSnap = 0.45f;
	public bool rotating, snapping;
	private bool mHaltForAbility;
	public bool allowSwipe = true, allowTopForCombo = true;

	private Camera cam;
	private Logic logic;
	private Profiler profiler;
	public int rotationsCompleted;
	public int tutorialSwipeSide;

	public float[] swipeSegments;

	/// <summary>
	/// Set in Awake, so mainRotator is the last instance awakened.
	/// </summary>
	private static Rotator sRotator = null;

	public static Rotator mainRotator
	{
		get { return sRotator; }
	}

	void adjustForDevices(){
		swipeSensetivity = swipeSensetivity * 1.7f;
		movePixelTreshold = 45;
		holdTimeTreshold = 0.1f;
	}
	
	private void Awake(){
		sRotator = this;
		cam = GetComponentInChildren<Camera>();
		logic = FindObjectOfType(typeof(Logic)) as Logic;
		profiler = FindObjectOfType(typeof(Profiler)) as Profiler;
	}

	public void Pause(){
	}

	public void Unpause(){
	}

	// Use this for initialization
	private void Start () {
		adjustForDevices();
		// Rotate, zoom and inertia endings all lead to StartSnapping; taps and holds go to the
		// Logic found in Awake, which must exist for these subscriptions.
		onSwipeOn += Swipe;
		onRotateOn += RollAroundCurentSide;
		onRotateEnded += StartSnapping;
		onSwipeBegan += delegate{
			rotating = true;
			AudioSystem.PlayByKey("ccb_ingame_RotateCube_Start", false, false);
			AudioSystem.PlayByKey("ccb_ingame_RotateCube_Loop", false, false);
		};
		onSwipeEnded += delegate{
		AudioSystem.PlayByKey("ccb_ingame_RotateCube_End", false, false);
		AudioSystem.StopByKey("ccb_ingame_RotateCube_Loop");
		CombinationSecurity.checkForCombinations();
	};
		onZoomOn += RollAroundRightSide;
		onZoomEnded += StartSnapping;
		onInertionOn += HandleInertion;
		onTapAt += logic.TapForCombo;
		onInertionEnded += StartSnapping;
		onHoldBeganAt += logic.HighlightCombo;
		onHoldEnded += logic.DestroyHighlightedCombo;
	}

	// Update is called once per frame
	private void Update () {
		// Cutscene mode spins every frame and skips base input handling and snapping.
		if(isCutsceneRotation){
			Rotate(Time.deltaTime * 3f, Camera.main.transform.up + Camera.main.transform.right * 0.25f);
			return;
		}

		base.Update();
		if(snapping){
			Snapping();
		}
	}
	
	public bool haltForAbility{
		get{
			return mHaltForAbility;
		} set{
			// The equality guard keeps handlers from being added or removed twice; while true,
			// swipes drive logic.SwipeLazer instead of rotating and taps stop reaching
			// TapForCombo.
			if(mHaltForAbility == value){
				return;
			}

			if(value){
				onSwipeOn -= Swipe;
				onTapAt -= logic.TapForCombo;
				onSwipeAt += logic.SwipeLazer;
			}else{
				onSwipeOn += Swipe;
				onTapAt += logic.TapForCombo;
				onSwipeAt -= logic.SwipeLazer;
			}

			mHaltForAbility = value;
		}
	}

	public int StickySide{ get{ return stickySide; } }
	private int stickySide;

	public int StickyUp{ get{ return stickyUp; } }
	private int stickyUp;
	private int oldStickySide;

	private Vector3 swipeDir, preSnap, snapDelta, snapTarget;

	private void HandleInertion(Vector3 deltaMovement){
		// Uses the last swipe's axis and the movement's length as the angle.
		Vector3 axis = Vector3.Cross(cam.transform.forward, cam.transform.TransformDirection(swipeDir.normalized));
		Rotate(deltaMovement.magnitude, axis);
	}
	
	public void RollAroundCurentSide(float rotationDelta){
		if(!allowSwipe){
			return;
		}
		Rotate(rotationDelta, transform.forward);
	}
	private void RollAroundRightSide(float rotationDelta){
		if(!allowSwipe){
			return;
		}
		Rotate(rotationDelta, transform.right);
	}
	
	private bool quickSwipe, slowSwipe;

	private void Swipe(Vector3 touchMoveDelta){
		if(!allowSwipe){
			return;
		}
		if(quickSwipe){
			return;
		}
		swipeDir = new Vector3(touchMoveDelta.x, touchMoveDelta.y, 0f);
		axisAround = Vector3.Cross(cam.transform.forward, cam.transform.TransformDirection(swipeDir.normalized));
		float angle = swipeDir.magnitude;

		// The first delta of a gesture picks the mode: (4,0) has magnitude 4 above 3 and twists;
		// (2,1) has about 2.24, rotates, and sets slowSwipe so later fast deltas keep rotating
		// until StartSnapping clears both flags.
		if(angle > superSwipe && !slowSwipe){
			if(quickSwipe){
				return;
			}
			quickSwipe = true;
			StartCoroutine("TwistDampingEffect", 0.22f );
		}else{
			slowSwipe = true;
			Rotate(angle, axisAround);
		}
	}

	/// <summary>
	/// Rotates 55 input units per second along axisAround for the given time, 0.22 seconds giving
	/// about 12.1, then clears quickSwipe before StartSnapping, whose guard would otherwise return.
	/// </summary>
	private System.Collections.IEnumerator TwistDampingEffect(float time){
		quickSwipe = true;

		float timer = 0;
		while(timer < time){
			Rotate(55 * Time.deltaTime, axisAround);
			timer += Time.deltaTime;
			yield return null;
		}

		quickSwipe = false;
		mainRotator.StartSnapping();
	}

	private Vector3 axisAround;

	public bool inversedControl;
	public void Rotate(float angle, Vector3 axis = new Vector3()){
		rotating = true;

		// Input is scaled by 20 on tablets and 8 elsewhere, so 2 becomes 40 or 16 degrees, negated
		// when inversedControl is set.
		float degrees = (profiler.tabletComputer)? angle * 20 : angle * 8;

		if(inversedControl == true)
		{
			degrees = degrees * -1;
		}

		transform.RotateAround(transform.position, axis, degrees);
		cam.orthographic = false;
	}
	
	private void Snapping(){
		snapTimer += Time.deltaTime;
		rotating = false;
		// Linear interpolation from preSnap along snapDelta; the last frame can pass the target,
		// so the exact target is set once the timer exceeds timeToSnap.
		transform.rotation = Quaternion.Euler(preSnap + snapDelta * snapTimer / timeToSnap);

		if(snapTimer > timeToSnap){			
			transform.rotation = Quaternion.Euler(snapTarget);
			cam.orthographic = true;
			snapping = false;
			CheckTutorials();
		}
	}

	[HideInInspector]
	public static bool isCutsceneRotation = false;

	public void StartSnapping(){
		// Returns during a twist; the twist calls this again when it ends.
		if(quickSwipe){
			return;
		}

		if(cam == null){
			return;
		}
		TutorialManager.mainManager.RemoveHint();

		cam.orthographic = true;
		Vector3 axis = Vector3.Cross(cam.transform.forward, cam.transform.TransformDirection(swipeDir.normalized));
		Transform slaveTransform = transform;
		// Before rounding, adds a momentum turn of the last swipe's magnitude times
		// swipeSensetivity, applied straight to the transform without Rotate's scaling.
		float angle = swipeDir.magnitude * swipeSensetivity;
		quickSwipe = false;
		slowSwipe = false;
		slaveTransform.RotateAround(transform.position, axis, angle);
		
		float TargetX = 270;
		// Each axis rounds to the nearest multiple of 90 with bounds at 45, 135, 225 and 315: 100
		// gives 90, 320 gives 0.
		if(slaveTransform.eulerAngles.x < 45f || slaveTransform.eulerAngles.x > 315f){
			TargetX = 0;
		} else if(slaveTransform.eulerAngles.x < 135f){
			TargetX = 90;
		} else if(slaveTransform.eulerAngles.x < 225f){
			TargetX = 180;
		}
		
		float TargetY = 270;
		if(slaveTransform.eulerAngles.y < 45f || slaveTransform.eulerAngles.y > 315f){
			TargetY = 0;
		} else if(slaveTransform.eulerAngles.y < 135f){
			TargetY = 90;
		} else if(slaveTransform.eulerAngles.y < 225f){
			TargetY = 180;
		}
		
		float TargetZ = 270;
		if(slaveTransform.eulerAngles.z < 45f || slaveTransform.eulerAngles.z > 315f){
			TargetZ = 0;
		} else if(slaveTransform.eulerAngles.z < 135f){
			TargetZ = 90;
		} else if(slaveTransform.eulerAngles.z < 225f){
			TargetZ = 180;
		}
		
		snapTarget = new Vector3(TargetX, TargetY, TargetZ);

		preSnap = transform.eulerAngles;
		snapDelta = snapTarget - transform.eulerAngles;
		// Wraps each delta into the short way round: from 350 to target 0 the raw -350 becomes 10.
		if(snapDelta.x > 90){
			snapDelta.x -= 360;
		}
		if(snapDelta.y > 90){
			snapDelta.y -= 360;
		}
		if(snapDelta.z > 90){
			snapDelta.z -= 360;
		}
		
		if(snapDelta.x < -90){
			snapDelta.x += 360;
		}
		if(snapDelta.y < -90){
			snapDelta.y += 360;
		}
		if(snapDelta.z < -90){
			snapDelta.z += 360;
		}
			
		snapping = true;
		snapTimer = 0;
		// Targets are exact multiples of 90, so the bounds 1, 91 and 181 pick them out: x 0
		// chooses a side by y, where 0 gives 0, 90 gives 3, 180 gives 2 and 270 gives 1; x 90
		// gives 4; anything else 5.
		stickyUp = -1;
		if(snapTarget.x < 1){
			if(snapTarget.y < 1){
				stickySide = 0;
			}else if(snapTarget.y < 91){
				stickySide = 3;
			}else if(snapTarget.y < 181){
				stickySide = 2;
			}else{
				stickySide = 1;
			}
		}else if(snapTarget.x < 91){
			stickySide = 4;
		}else{
			stickySide = 5;
		}

		// Counts snaps whose side differs from the previous snap's; oldStickySide starts at 0.
		if(oldStickySide != stickySide){
			rotationsCompleted ++;
		}

		oldStickySide = stickySide;

		determineUp();
		PlayShuffle();

		
	}

	private float snapTimer;

	public void scanforCombos(){
		CombinationSecurity.checkForCombinations();
	}

	public static int oppositeSide(int side){
		switch(side){
		case 0:
			return 2;
		case 1: 
			return 3;
		case 2: 
			return 0;
		case 3:
			return 1;
		case 4: 
			return 5;
		case 5:
			return 4;
		default:
			return -1;
		}
	}

	public void PlayShuffle(){
		int select = UnityEngine.Random.Range(0, 4);
		
		
				if(select == 0){
		AudioSystem.PlayByKey("", false,false);
				}else if(select == 1){
			AudioSystem.PlayByKey("", false,false);
		}else if(select == 2) {
			AudioSystem.PlayByKey("", false,false);
		}else{
			AudioSystem.PlayByKey("", false,false);
		}

	}

	private void determineUp(){
		float angle;
		// Sides 0 to 3 take up from the z target; sides 4 and 5 from y minus z wrapped into 0 to
		// 360.
		switch(stickySide){
		case 0: case 2: 
			angle = snapTarget.z; 
			if(angle < 1){
				stickyUp = 5;
			}else if(angle < 91){
				stickyUp = stickySide == 0? 1 : 3;
			}else if(angle < 181){
				stickyUp = 4;
			}else{
				stickyUp = stickySide == 0? 3 : 1;
			}
			break;
		case 1: case 3:
			angle = snapTarget.z; 
			if(angle < 1){
				stickyUp = 5;
			}else if(angle < 91){
				stickyUp = stickySide == 3? 0 : 2;
			}else if(angle < 181){
				stickyUp = 4;
			}else{
				stickyUp = stickySide == 3? 2 : 0;
			}
			break;
		case 4: case 5:
			angle = snapTarget.y - snapTarget.z;
			if(angle < 0){
				angle += 360;
			}
			if(angle < 1){
				stickyUp = stickySide == 4? 0 : 2;
			}else if(angle < 91){
				stickyUp = 3;
			}else if(angle < 181){
				stickyUp = stickySide == 4? 2 : 0;
				if(stickySide == 5 && angle == 180){
					stickyUp = 2;
				}
			}else{
				stickyUp = 1;
			}
			break;
		default: 
			Debug.Log("Front:" + stickySide); 
			break;
		}

		// Overrides the first switch for listed exact targets: (270, 270, 180) gives side 5, angle
		// 90 and first 3, then 1 here.
		switch(Mathf.RoundToInt(snapTarget.x) ){
		case 0:
			switch(Mathf.RoundToInt(snapTarget.z)){
			case 0:
				stickyUp = 5;
				break;
			}
			break;

		case 90:
			switch(Mathf.RoundToInt(snapTarget.y)){
			case 90:
				switch(Mathf.RoundToInt(snapTarget.z)){
				case 180:
					stickyUp = 3;
					break;
				}
				break;
			}
			break;

		case 270:
			switch(Mathf.RoundToInt(snapTarget.y)){
			case 270:
				switch(Mathf.RoundToInt(snapTarget.z)){
				case 180:
					stickyUp = 1;
					break;
				case 270:
					stickyUp = 0;
					break;
				case 0:
					stickyUp = 3;
					break;
				}
				break;
			case 180:
				switch(Mathf.RoundToInt(snapTarget.z)){
				case 0:
					stickyUp = 0;
					break;
				}
				break;
			case 90:
				switch(Mathf.RoundToInt(snapTarget.z)){
				case 270:
					stickyUp = 2;
					break;
				case 0:
					stickyUp = 1;
					break;
				}
				break;
			case 0:
				switch(Mathf.RoundToInt(snapTarget.z)){
				case 180:
					stickyUp = 0;
					break;
				}
				break;
			}
			break;
		}
	}
	
	public void AddClickOnly(){
		allowTopForCombo = true;
		// With allowSwipe false, Swipe and both roll handlers return early; inertia still rotates.
		allowSwipe = false;
	}
	
	public void RemoveClickOnly(){
		allowTopForCombo = true;
		allowSwipe = true;
	}
	
	public void AddRotateOnly(){
		allowTopForCombo = false;
		allowSwipe = true;
	}
	
	public void RemoveRotateOnly(){
		allowTopForCombo = true;
		allowSwipe = true;
	}
	
	private Vector3 SnapTo(Vector3 v3) {
		float snapAngle  = 0;
		// Picks a snap step from swipeSegments by the swipe's angle to the x axis folded into 0 to
		// 90, in buckets of 90 over the array length, then turns v3 to the nearest multiple of
		// that step about the axis perpendicular to it and x.
		float angleBetw0Axis = Vector3.Angle(v3.normalized, Vector3.right);
		float angleBetw0Axis90 = (angleBetw0Axis >= 90) ? 180 - angleBetw0Axis : angleBetw0Axis;
		float range = 90f / swipeSegments.Length;
		int quater = 0;
		for(int i = 1; i <= 2; i++) {
			if(angleBetw0Axis < i * 90f) {
				quater = i;
				break;
			}
		}
		for(int i = 0; i < swipeSegments.Length; i++) {
			float lowRange = i * range;
			float highRange = (i + 1) * range;
			if(angleBetw0Axis90 >= lowRange && angleBetw0Axis90 < highRange) {
				snapAngle = swipeSegments[i];
				break;
			}
		}
		// Example: three segments make buckets of 30; angle 100 folds to 80, takes
		// swipeSegments[2], say 45, and quater 2 gives step 135, so multiple 1 and snapDif 35 turn
		// it to 135.
		snapAngle = ((quater == 1) ? snapAngle + 90f * (quater - 1) : (90f * quater - snapAngle)) % 180;
		if(snapAngle == 0) {
			snapAngle = 180;
		}
		float multiple = Mathf.Round(angleBetw0Axis / snapAngle);
		float snapDif = multiple * snapAngle - angleBetw0Axis;
		
		Vector3 cross = Vector3.Cross(Vector3.right, v3);
		
		Quaternion target = Quaternion.AngleAxis(snapDif, cross);
		return target * v3;
	}

	public void CheckTutorials(){
		// Runs at the end of each snap; requests the Swipe tutorial once any side change has been
		// counted.
		if(rotationsCompleted >= 1){
			TutorialManager.PlayTutorial("Swipe");
		}
	}
}
