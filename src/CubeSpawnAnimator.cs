using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Flies every current cube in from ten times its resting offset while growing it from zero, then
/// snaps the rotator and checks for combinations.
/// </summary>
public class CubeSpawnAnimator : MonoBehaviour
{
	public static CubeSpawnAnimator instance;
	// The rotator's snap time, kept while a fly-in has it slowed, so a restarted fly-in does not take
	// the slowed one for it.
	float oldSnapTime = .25f;
	bool snapSlowed;
	
	void Awake()
	{
		instance = this;
	}
	
	public void StartAnimation()
	{
		//Fade into cubes
		StopCoroutine("CubeAnimation");
		// Stopping first means a second call restarts the fly-in instead of running two copies
		// over the same cubes.
		StartCoroutine("CubeAnimation");
	}
	
	IEnumerator CubeAnimation()
	{
		//Wait a sec!
		yield return true;
		
		//Get old snaptime from rotator
		if(Rotator.mainRotator!= null && !snapSlowed)
		   oldSnapTime = Rotator.mainRotator.timeToSnap;
		
		//Create lists
		List<GameObject> cbList = new List<GameObject>();
		List<Vector3> posList = new List<Vector3>();
		List<CubeFXRenderer> renderList = new List<CubeFXRenderer>();
		// Resting positions are the lattice spots, not where a stopped fly-in left the cubes, so the
		// final pass can restore them exactly.
		foreach(Cube cb in CubeManager.currentCubes)
		{
			cbList.Add(cb.cubeObject);
			posList.Add(new Vector3(-1.0f+cb.cubePos.x, -1.0f+cb.cubePos.y, -1.0f+cb.cubePos.z));
			cb.cubeObject.transform.localScale = Vector3.zero;
			renderList.Add(cb.innerCubeRenderer);
		}
		
		//Wait a sec!
		yield return true;
		
		//Animate in cubes
		float startTime = Time.timeSinceLevelLoad;
		while(startTime +2 > Time.timeSinceLevelLoad)
		{
			// p runs from 0 to 1 over two seconds, e.g. after 0.5 s p is 0.25, so each cube sits
			// at 7.75 times its resting offset.
			float p = (Time.timeSinceLevelLoad - startTime)/2;
			
			for(int i = 0; i != cbList.Count; i++)
			{
				GameObject go = cbList[i];
				if(go!=null)
				{
					go.transform.localScale = new Vector3(p,p,p);
					go.transform.localPosition = Vector3.Lerp(posList[i] * 10,posList[i],p);
					// Assumes every cube in the list has an inner renderer, since only the game
					// object is null-checked.
					renderList[i].UpdateGraphics(false);
				}
			}
			
			//Rotate cube
			if(Rotator.mainRotator != null)
				Rotator.mainRotator.Rotate(Time.deltaTime*20.5f,new Vector3(.1f,.8f,.3f));
			
			yield return true;
		}
		
		//Set all cubes to normal
		for(int i = 0; i != cbList.Count; i++)
		{
			GameObject go = cbList[i];
			if(go!=null)
			{
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = posList[i];
			}
		}
		
		//Snap
		if(Rotator.mainRotator != null)
		{
			// Snapping uses a slower half-second here; the wait below matches it before the old
			// snap time is restored.
			Rotator.mainRotator.timeToSnap = .5f;
			snapSlowed = true;
			Rotator.mainRotator.StartSnapping();
		}
		
		yield return new WaitForSeconds(.5f);
		
		//Reset snap time
		if(Rotator.mainRotator != null)
			Rotator.mainRotator.timeToSnap = oldSnapTime;
		snapSlowed = false;
		
		//Check for combinations
		CombinationSecurity.checkForCombinations();
		
		//Show cube tap if level 1
		if(LevelManager.activeLevel.levelNumberBadge == "1")
		{
			//Force combination and check for combinations again
			CombinationSecurity.forceCombinations(Rotator.mainRotator.StickySide,3);
			CombinationSecurity.checkForCombinations();
		}
	}
}
