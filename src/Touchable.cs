using UnityEngine;

/// <summary>
/// Touchable.
/// This script must be attached to a camera. The camera will be allowed to be controlled with touch input.
/// Allows to control camera.
/// </summary>
public class Touchable : MonoBehaviour 
{		
	//movement parameters -----------------------------------------

	/// <summary>
	/// The amount of pixels which must be moved to start swiping mode.
	/// </summary>
	public int movePixelTreshold = 2;
	

	/// <summary>
	/// The swipe sensetivity.
	/// </summary>
	[Range(0,1)]
	public float swipeSensetivity = 1;
	
	/// <summary>
	/// The amount of seconds during which finger must stay on the same place to start hold mode.
	/// </summary>
	[Range(0,1)]
	public float holdTimeTreshold = 0.1f;



	//rotation parameters -----------------------------------------
	
	/// <summary>
	/// The rotate sensetivity.
	/// </summary>
	[Range(0,1)]
	public float rotateSensetivity = 1;
	
	/// <summary>
	/// Used tu cut off too small movements.
	/// </summary>
	public float rotateTreshold = 5;







	//zoom parameters ---------------------------------------------
	
	/// <summary>
	/// The zoom sensetivity.
	/// </summary>
	[Range(0,1)]
	public float zoomSensetivity = 1;




	//inertion parameters-------------------------------------------

	/// <summary>
	/// The inertion sensetivity. It is used to tweak the force of inertion.
	/// </summary>
	[Range(0,1)]
	public float inertionSensetivity = 0.5f;
	
	/// <summary>
	/// Inertion dumping. It shows how fast inertion will slow down. The lower value is the more inertion will be trottled.
	/// </summary>
	[Range(0,1)]
	public float inertionDumping = 0.7f;



	/// <summary>
	/// The inertion epsilon. It is used to break inertion cycle. The lower value the more laggy end of inertion will look.
	/// </summary>
	public float inertionEpsilon = 0.001f;




	//events ------------------------------------------------------------
	
	public delegate void TouchTrigger ();
	
	/// <summary>
	/// Handlers are delegate fields, so assigning one replaces any earlier handler, while += adds
	/// to it.
	/// </summary>
	public delegate void TouchChange (Vector3 info);
	
	public delegate void TouchNumberAndChange (int number, Vector3 info);
	
	public delegate void TouchChangedFloat (float info);
	
	public delegate void TouchFloatAndChange (float value, Vector3 info);
	
	public delegate void TouchNumber (int number);

	#region Swipe
	public TouchTrigger onSwipe;
	
	public TouchTrigger onSwipeBegan;
	
	public TouchTrigger onSwipeEnded;
	
	public TouchChange onSwipeOn;
	
	public TouchChange onSwipeAt;
	
	
	
	public TouchChange onSwipeBeganAt;
	
	
	
	public TouchChange onSwipeEndedAt;
	
	
	/// <summary>
	/// On swipe ended. Gives an information how long swipe was.
	/// </summary>
	public TouchChange onSwipeEndedWith;
	
	
	/// <summary>
	/// On swipe ended with time. Gives an information how long swipe was and how faster this swipe is.
	/// </summary>
	public TouchFloatAndChange onSwipeEndedWithTime;
	#endregion

	#region Tap
	/// <summary>
	/// On tap.
	/// </summary>
	public TouchTrigger onTap;
	
	/// <summary>
	/// On tap.
	/// </summary>
	public TouchNumber onTapCount;
	
	
	
	/// <summary>
	/// On tap at.
	/// </summary>
	public TouchChange onTapAt;
	
	/// <summary>
	/// On tap with count at.
	/// </summary>
	public TouchNumberAndChange onTapCountAt;
	
	#endregion

	#region Hold
	
	public TouchTrigger onHold;
	
	/// <summary>
	/// On hold ended.
	/// </summary>
	public TouchTrigger onHoldEnded;
	
	public TouchTrigger onHoldBegan;
	
	public TouchChange onHoldAt;
	
	public TouchChange onHoldEndedAt;
	
	public TouchChange onHoldBeganAt;
	#endregion

	#region Rotate
	/// <summary>
	/// On rotate.
	/// </summary>
	public TouchTrigger onRotate;
	/// <summary>
	/// On rotate began.
	/// </summary>
	public TouchTrigger onRotateBegan;
	/// <summary>
	/// On rotate ended.
	/// </summary>
	public TouchTrigger onRotateEnded;
	/// <summary>
	/// On rotate on.floats between 0 to 360 degrees. Positive is clockwise. Negative counterclockwise.
	/// </summary>
	public TouchChangedFloat onRotateOn;
	#endregion
	
	#region Zoom
	/// <summary>
	/// On zoom.
	/// </summary>
	
	public TouchTrigger onZoom;
	/// <summary>
	/// On zoom began.
	/// </summary>
	public TouchTrigger onZoomBegan;
	/// <summary>
	/// On zoom ended.
	/// </summary>
	public TouchTrigger onZoomEnded;
	/// <summary>
	/// On zoom on. Gives the change of distance between the fingers.
	/// </summary>
	public TouchChangedFloat onZoomOn;
	#endregion

	#region Inertion
	public TouchTrigger onInertion;
	
	public TouchTrigger onInertionBegan;
	
	public TouchTrigger onInertionEnded;
	
	public TouchChange onInertionOn;
	#endregion


	#region States
	/// <summary>
	/// The is touch down. Show, whether finger is on screen.
	/// </summary>
	private bool isTouchDown = false;
	
	/// <summary>
	/// The on touch down position.
	/// </summary>
	protected Vector3 onDownPosition = Vector3.zero;
	
	/// <summary>
	/// The touch position. Current position of a finger.
	/// </summary>
	protected Vector3 touchPosition = Vector3.zero;
	
	/// <summary>
	/// Shows wether movement has passed swipe treshold.
	/// </summary>
	public bool isSwipe = false;
	
	/// <summary>
	/// The is hold.Shows wether movement has passed hold treshold.
	/// </summary>
	private bool isHold = false;
	
	/// <summary>
	/// The touch timer.
	/// </summary>
	private float touchTimer = 0;
	
	/// <summary>
	/// The tap counter.
	/// </summary>
	private int tapCounter = 0;
	
	/// <summary>
	/// The is rotated. Shows wether movement has passed rotation treshold.
	/// </summary>
	private bool isRotated = false;

	/// <summary>
	/// The is zoomed. Shows wether movement has passed zoom treshold.
	/// </summary>
	private bool isZoomed = false;
	
	/// <summary>
	/// The single finger phase.
	/// </summary>
	private TouchPhase singleFingerPhase = TouchPhase.Canceled;
	
	/// <summary>
	/// The single finger tap count.
	/// </summary>
	private int singleFingerTapCount = 0;

	/// <summary>
	/// Shows wether object is in inertion state.
	/// </summary>
	private bool isInertion = false;
	
	/// <summary>
	/// The inertion direction.
	/// </summary>
	private Vector3 inertionDirection = Vector3.zero;

	#endregion

	/// <summary>
	/// The last rotation components at which a tick sound played. A tick plays each time a
	/// component moves more than 0.15 from this value.
	/// </summary>
	float lastXRotation;
	float lastYRotation;
	float lastZRotation;


	/// <summary>
	/// Clears every gesture state, so re-enabling never resumes a half-finished swipe, hold or
	/// inertia.
	/// </summary>
	protected void OnDisable()
	{
		inertionDirection = Vector3.zero;
		isInertion = false;
		singleFingerTapCount = 0;
		singleFingerPhase = TouchPhase.Canceled;
		isZoomed = false;
		isRotated = false;
		tapCounter = 0;
		touchTimer = 0;
		isHold = false;
		isSwipe = false;
		isTouchDown = false;
	}

	/// <summary>
	/// Raises the touch event. Cretes all touch events.
	/// </summary>
	protected void Update() 
	{
		// These are quaternion components, not angles, so the 0.15 step is in quaternion units.
		if (Mathf.Abs(transform.localRotation.x - lastXRotation) > 0.15) {
			AudioSystem.PlayByKey("ccb_ingame_RotateCube_Tick");
			lastXRotation = transform.localRotation.x;
		}

		if (Mathf.Abs(transform.localRotation.y - lastYRotation) > 0.15) {
			AudioSystem.PlayByKey("ccb_ingame_RotateCube_Tick");
			lastYRotation = transform.localRotation.y;
		}

		if (Mathf.Abs(transform.localRotation.z - lastZRotation) > 0.15) {
			AudioSystem.PlayByKey("ccb_ingame_RotateCube_Tick");
			lastZRotation = transform.localRotation.z;
		}

		Vector3 touchDelta = Vector3.zero;
		
		// Cleared each frame so a tap counts only on the frame its finger lifts.
		singleFingerTapCount = 0;
		
		//how many touches are on the screen?
		switch (Input.touchCount) {
		case 1: //if there is only one touch
			//get position
			touchPosition = Input.GetTouch (0).position;
			
			//get delta position
			touchDelta = Input.GetTouch (0).deltaPosition;
			
			//gets phase
			singleFingerPhase = Input.GetTouch (0).phase;
			
			//gets how many taps
			if (singleFingerPhase == TouchPhase.Ended) {
				singleFingerTapCount = Input.GetTouch (0).tapCount;				
			}
			
			// The timer only runs after a Began phase was seen, so holds depend on that phase
			// being caught.
			if (isTouchDown) {
				//refresh touch timer
				touchTimer += Time.deltaTime;
			}
			
			//if it is not swipe yet and hold as well
			if (!isSwipe && !isHold) {
				//if finger has moved
				if (singleFingerPhase == TouchPhase.Moved) {
					//check, if finger has moved farther than treshold
					if ((touchPosition - onDownPosition).magnitude > movePixelTreshold) 
					{
						//it is swipe
						if (onSwipeBegan != null) {
							onSwipeBegan ();				
						}
						if (onSwipeBeganAt != null) {
							onSwipeBeganAt (touchPosition);				
						}
						
						
						//refresh 
						isSwipe = true;
					}
				}
				
				//if finger stays
				if (singleFingerPhase == TouchPhase.Stationary) {
					//check if finger has stayed longer that treshold
					if (touchTimer > holdTimeTreshold) {
						//it is hold
						if (onHoldBegan != null) {
							onHoldBegan ();				
						}
						if (onHoldBeganAt != null) {
							onHoldBeganAt (touchPosition);				
						}		
						
						//refresh
						isHold = true;
					}
				}
			}
			
			//if finger has just touched the screen
			if (singleFingerPhase == TouchPhase.Began) {
				//refresh values
				isTouchDown = true;
				// Set after the swipe check, so a Moved phase on the same frame still compares
				// against the old down position.
				onDownPosition = touchPosition;		
			}
			
			//if finger is not there any more
			if (singleFingerPhase == TouchPhase.Ended || singleFingerPhase == TouchPhase.Canceled) {
				//if it was swipe
				if (isSwipe) {
					//swipe has ended
					if (onSwipeEnded != null) {
						onSwipeEnded ();
					}
					if (onSwipeEndedAt != null) {
						onSwipeEndedAt (touchPosition);		
					}
					if (onSwipeEndedWith != null) {
						// This is the whole displacement from touch-down to release, in pixels.
						onSwipeEndedWith (touchPosition - onDownPosition);
					}
					if (onSwipeEndedWithTime != null) {
						onSwipeEndedWithTime (touchTimer, touchPosition - onDownPosition);
					}
					
					if (onInertionBegan != null) {
						onInertionBegan ();
					}
					// The last frame's delta becomes the starting inertia vector.
					isInertion = true;
					
					//record direction
					inertionDirection = touchDelta;
					
					//reset the values
					isTouchDown = false;
					
					touchTimer = 0;
					
					isSwipe = false;
					// Returning here skips the hold reset and the inertia step for this frame;
					// inertia starts on the next frame.
					return;	
				} else {//if it is not
					//if it was hold end
					if (isHold) {
						//hold has ended
						if (onHoldEnded != null) {
							onHoldEnded ();
						}
						if (onHoldEndedAt != null) {
							onHoldEndedAt (touchPosition);
						}
					}
				}
				
				//reset the values
				isTouchDown = false;
				
				touchTimer = 0;
				
				isSwipe = false;
				
				isHold = false;
			}
			
			//if it is hold
			if (isHold) {
				//call hold events
				if (onHold != null) {
					onHold ();
				}
				if (onHoldAt != null) {
					onHoldAt (touchPosition);
				}
				// Hold and swipe both return early, so taps and inertia never fire during them.
				return;
			}
			
			//if it is swipe
			if (isSwipe) {
				//call swipe events
				if (onSwipe != null) {
					onSwipe ();
				}	
				if (onSwipeOn != null) {
					onSwipeOn (touchDelta * swipeSensetivity);
				}
				if (onSwipeAt != null) {
					onSwipeAt (touchPosition);
				}
				return;
			}
			
			//if it is touch (a quick second tap counts 2, and so on)
			if (singleFingerTapCount > 0) {
				//call tap events
				if (onTap != null) {
					onTap ();
				}
				if (onTapAt != null) {
					onTapAt (touchPosition);
				}
				if (onTapCount != null) {
					onTapCount (singleFingerTapCount);
				}
				if (onTapCountAt != null) {
					onTapCountAt (singleFingerTapCount, touchPosition);
				}
			}
			
			break;
		case 2:
			
			// The first frame where both fingers move only raises the Began events. Change values
			// start being sent on the next frame.
			if (Input.GetTouch (0).phase == TouchPhase.Moved && Input.GetTouch (1).phase == TouchPhase.Moved) {
				if (!isZoomed) {
					isZoomed = true;
					if (onZoomBegan != null) {
						onZoomBegan ();
					}
				} else {
					//get distace between finger
					float newDist = Vector2.Distance (Input.GetTouch (0).position, Input.GetTouch (1).position);
					//get previos distance between finger
					float prevDist = Vector2.Distance (Input.GetTouch (0).position - Input.GetTouch (0).deltaPosition, Input.GetTouch (1).position - Input.GetTouch (1).deltaPosition);
					
					// Positive when the fingers spread apart. For example, going from 100 to 110
					// pixels gives +10 before sensitivity is applied.
					float result = newDist - prevDist;
					
					if (onZoom != null) {
						onZoom ();
					}
					
					if (onZoomOn != null) {
						onZoomOn (result * zoomSensetivity);
					}
				}
				
				if (!isRotated) {
					isRotated = true;
					if (onRotateBegan != null) {
						onRotateBegan ();
					}
				} else {
					float newAngle = Angle (Input.GetTouch (0).position, Input.GetTouch (1).position);
					float oldAngle = Angle (Input.GetTouch (0).position - Input.GetTouch (0).deltaPosition, Input.GetTouch (1).position - Input.GetTouch (1).deltaPosition);
					
					// DeltaAngle wraps the change into -180..180, so going from 359 to 1 degrees
					// gives -2, which the minus sign turns into 2.
					float angleChange = -Mathf.DeltaAngle (oldAngle, newAngle);
					if (onRotate != null) {
						onRotate ();
					}
					
					if (onRotateOn != null) {
						onRotateOn (angleChange * rotateSensetivity);
					}
				}

				
			}
			
			for (int i = 0; i < Input.touchCount; i++) {
				if (isRotated || isZoomed) {
					if (Input.GetTouch (i).phase == TouchPhase.Ended || Input.GetTouch (i).phase == TouchPhase.Canceled) {
							
						if (isRotated) {
							if (onRotateEnded != null) {
								onRotateEnded ();
							}
							isRotated = false;
						}
						if (isZoomed) {
							if (onZoomEnded != null) {
								onZoomEnded ();
							}
							isZoomed = false;
						}
						// When either finger lifts, both rotate and zoom end together.
						return;
					}	
				} else {
					// Two fingers that haven't started a pinch both count as taps when they lift.
					if (Input.GetTouch (i).phase == TouchPhase.Ended) {
						if (onTap != null) {
							onTap ();
						}
						if (onTapAt != null) {
							onTapAt (Input.GetTouch (i).position);
						}
					}
				}
			}
			
			
			break;
		case 3:
			break;

		}
		
		//if it is in inertion state
		if (isInertion) {
			//call inertion event while inertion force is high enough
			if (inertionDirection.magnitude * inertionSensetivity > inertionEpsilon) {
				if (onInertion != null) {
					onInertion ();
				}
				
				if (onInertionOn != null) {
					onInertionOn (inertionDirection * inertionSensetivity);
				}
				
				//slow down inertion force by dumping coef
				inertionDirection *= inertionDumping;
			} else {//if inertion ends
				//stop inertion
				isInertion = false;
				inertionDirection = Vector3.zero;
				if (onInertionEnded != null) {
					onInertionEnded ();
				}
			}
		}
	}
	
	#region reuse
	
	/// <summary>
	/// Angle the specified pos1 and pos2.
	/// </summary>
	/// <param name="pos1">Position first</param>
	/// <param name="pos2">Position second</param>
	private float Angle (Vector2 pos1, Vector2 pos2) 
	{
		// Returns the angle of pos1 to pos2 from the +x axis, from 0 up to but not including 360.
		// The cross-product sign chooses which half-turn is used.
		Vector2 dif = pos2 - pos1;
		Vector2 cur = new Vector2 (1, 0);
		float ang = Vector2.Angle (dif, cur);
		if (Vector3.Cross (dif, cur).z > 0) //<- this is actually what determines which way you are pinching
			ang = 360f - ang;
		
		return ang;
	}
	#endregion
}
