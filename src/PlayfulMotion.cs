/*
 * Animates a playful hop through a chain of poses, each a sideways offset and tilt around the rest
 * pose, alternating sides; it interpolates one leg at a time and adds a height curve. StartMotion
 * records the rest pose and caches a batch of poses. Update walks consecutive pairs and refills
 * the batch while looping or while deviations remain. StopMotion appends the rest pose so the
 * object lands where it began, and ResetObject clears the list and snaps back to it.
 * RandomExtension turns an angle and radius into a planar offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class MotionState 
{
    public Vector3 position = Vector3.zero;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 scale = Vector3.zero;
    
    public MotionState() {}
    public MotionState(Vector3 pos, Quaternion rot, Vector3 sc)
    {
        position = pos;
        rotation = rot;
        scale = sc;
    }
}

public class PlayfulMotion : MonoBehaviour 
{    
    public delegate void OnEvent();
    
    public event OnEvent onMotionStart;
    public event OnEvent onMotionEnd;
    
    public float sidewaysRotation = 45;
    public bool playOnAwake = true;
    public float jumpHeight = 1f;
    public AnimationCurve heightCurve;
    public float positionDeviation = 1;
    public float tilting = 45f;
    public float timeForOneCycle = 5;
    public bool loop = true;
    public int deviationsCount = 2;
    public bool repeatativeDeviations = true;
    public int deviationsListCacheCount = 10;
    
    protected bool isPlaying = false;
    protected MotionState originState;
    protected int currentStateInd = 0;
    protected float t = 0f;
    protected bool isGoingToStop = false;
    /// <summary>
    /// Without loop, deviationsLeft counts the poses still to cache. cachedDeviations is the size
    /// of the next batch, clamped to what is left.
    /// </summary>
    protected int deviationsLeft = 0;
    protected int cachedDeviations = 0;
    
    protected List<MotionState> motionStates = new List<MotionState>();
    
    protected float yRot;
    protected Vector2 randomCircle;
    
    public bool IsAnimated
    {
        get { return isPlaying; }
    }
    
    protected void OnEnable()
    {
        if(playOnAwake)
            StartMotion();
    }
    
    public void StartMotion()
    {
        // A motion stopped midway (e.g. by disabling the object) is cleared and its pose reset.
        if(isPlaying)
            ResetObject();
        //Fire event
        if(onMotionStart!=null)
            onMotionStart();
        
        isPlaying = true;
        t = .0f;
        currentStateInd = 0;
        isGoingToStop = false;
        originState = new MotionState(transform.localPosition,transform.localRotation,transform.localScale);
        deviationsLeft = deviationsCount;
        cachedDeviations = deviationsListCacheCount;
        // The rest pose starts the first leg, so the motion begins without a jump.
        motionStates.Add(originState);
        yRot = Random.Range(-sidewaysRotation,sidewaysRotation);
        // The same random yaw sets the offset direction and, negated, the pose's y rotation.
        randomCircle = RandomExtension.insideCircle(yRot, positionDeviation);
        
        CacheMoreStates();
    }    
    
    public void StopMotion()
    {
        //Fire event
        if(onMotionEnd!=null)
            onMotionEnd();
        
        isGoingToStop = true;
        //Remove indexes after the current one to avoid element duplicates
        if(currentStateInd < motionStates.Count - 1)
            motionStates.RemoveRange(currentStateInd + 2, motionStates.Count - currentStateInd - 2);
        // The appended rest pose becomes the final target. With 6 poses at index 2, indices 4-5
        // are dropped, so after leg 2→3 the last leg runs 3→rest.
        motionStates.Add(originState);
    }
    
    private void ResetObject()
    {
        motionStates.Clear();
        currentStateInd = 0;
        t = .0f;
        isPlaying = false;
        deviationsLeft = 0;
        transform.localPosition = originState.position;
        transform.localRotation = originState.rotation;
        transform.localScale = originState.scale;
    }
    
    protected void CacheMoreStates()
    {
        if(!loop)
        {
            // Without loop, with deviationsCount 2 and a cache of 10, the batch shrinks to 2 and
            // deviationsLeft drops to 0, so no refill follows.
            if(deviationsLeft < cachedDeviations)
                cachedDeviations = deviationsLeft;
            deviationsLeft -= cachedDeviations;
        }
        for(int i = 0; i < cachedDeviations; i++)
        {
            //Calculate next position
            if(!repeatativeDeviations)
            {
                yRot = Random.Range(-sidewaysRotation,sidewaysRotation);
                randomCircle = RandomExtension.insideCircle(yRot, positionDeviation);
            }
            
            // The alternating sign mirrors both the offset and the rotation, so successive poses
            // swing to opposite sides.
            float sign = (i % 2 == 0)? 1f : -1f;
            Vector3 nextPos = new Vector3(sign*randomCircle.x,0,sign*randomCircle.y);
            motionStates.Add(new MotionState(originState.position + nextPos,Quaternion.Euler(0,-yRot*sign,-tilting*sign) * originState.rotation,originState.scale));
        }
    }
    
    protected void Update()
    {
        if(!isPlaying)
            return;
        
        // A zero-size batch leaves only the rest pose. For example, deviationsCount 0 without loop
        // gives no leg to play.
        if(motionStates.Count < 2)
        {
            Debug.LogError("No motions inserted, increase Deviations count.");
            ResetObject();
            return;
        }
        
        // Each leg takes timeForOneCycle/(deviationsCount+2) seconds; the defaults give 5/4 = 1.25
        // s.
        t += Time.smoothDeltaTime * (deviationsCount + 2) / timeForOneCycle;
        
        if(t > 1f)
        {
            currentStateInd ++;
            t = .0f;
            //Cache more states
            if(currentStateInd >= motionStates.Count - 1 && !isGoingToStop && deviationsLeft > 0)
            {
                currentStateInd = 0;
                // Only the last pose reached is kept, as index 0, so the new batch continues from
                // where the object stands.
                motionStates.RemoveRange(0,motionStates.Count-1);
                CacheMoreStates();
            }
            //End of deviations or exit state
            if(currentStateInd >= motionStates.Count-1)
            {
                // Reaching the last pose without a stop request calls StopMotion, which adds one
                // leg home; reaching it while stopping ends the motion.
                if(!isGoingToStop)
                {   
                    StopMotion();
                }
                else
                {
                    ResetObject();
                    return;
                }
            }
        }
        
        transform.localPosition = Vector3.Slerp(motionStates[currentStateInd].position,motionStates[currentStateInd+1].position,t);
        // Height comes from the curve alone, added to the rest height, rather than from the
        // interpolated y.
        transform.localPosition = new Vector3(transform.localPosition.x,originState.position.y+ heightCurve.Evaluate(t) * jumpHeight,transform.localPosition.z);
        // State rotations already hold the rest rotation: deviations are cached as offsets on it.
        transform.localRotation = Quaternion.Slerp(motionStates[currentStateInd].rotation,motionStates[currentStateInd+1].rotation,t);
        transform.localScale = Vector3.Slerp(motionStates[currentStateInd].scale,motionStates[currentStateInd+1].scale,t);
    }
}


public static class RandomExtension
{
    //http://forum.unity3d.com/threads/81051-R-T-How-to-get-a-Random-Vector2-Vector3-inside-a-circle-radius
    
    public static Vector2 insideCircle(float angleDegrees, float radius)
    {
        // Degrees convert to radians first. For example, angle 90 with radius 1 gives about (0,
        // 1).
        var ang = 0f;
        var x = 0f;
        var y = 0f;
        //Create position offset X depending on angle and radius
        ang = angleDegrees * Mathf.PI / 180f;
        x = radius * Mathf.Cos(ang);
        //Create position offset Y
        y = radius * Mathf.Sin(ang);
        // Create new vector2 for new position and return it
        var pos = new Vector2(x, y);
        return pos;
    }
}
