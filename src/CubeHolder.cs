/*
 * Runs the board logic over the static cube array that CubeManager owns: randomizing or resetting
 * every cube, counting matches on the visible side, and resolving a tap on a cube. Create must run
 * first, because the loops and GetActive use width, height and depth, which Create copies from
 * CubeManager.CubeSize. TryMatch is the main path. It rejects unlinked taps, tries the chromabomb
 * power, pops the linked chain, and if nothing popped tries the wildcard and then the blockpop
 * power. Each power is gated by a TalbeniaHandler stat and ends in ShootAtCube and, for blockpop,
 * BlockPopExplode. MatchCount and FindInGrid both write the shared matchCount field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CubeHolder {
	
	// cube stuff
	public int width = 3;
	public int height = 3;
	public int depth = 3;
	public float cubeRespawnTime = Tuner.CubeRespawnTime;
	
	private float mixUpTimer=0;
	public bool perfectClear=false;
	
	private Cube abilShuffleCube;
	private float abilShuffleCooldown = 0f;
	
	public int matchBonusTime=0;
	public int matchBonusMultiplier=0;
	private int lastShuffle=0;
	
	public bool bonusAppeared=false;
	
	private ComboTypes comboTypes;
	
	/// <summary>
	/// timedRandomTimer starts at -1 here and is set back to -1 by Create.
	/// </summary>
	private int timedRandomsLeft;
	private float timedRandomTime=0;
	private float timedRandomTimer=-1;
	
	/// <summary>
	/// FindInGrid reads boardGrid and marks matchGrid, indexing up to 2 on each axis, so both must
	/// be allocated at least 3 by 3 before it runs.
	/// </summary>
	private bool[,] matchGrid;
	private int[,] boardGrid;
	private int matchCount;
	
	/// <summary>
	/// Reads width fresh from CubeSize but takes height as Create left it; with size 3, (1,2,0)
	/// gives index 1 + 6 + 0 = 7. There is no bounds check.
	/// </summary>
	public bool GetActive(int x, int y, int z){
		width = CubeManager.CubeSize;
		return CubeManager.currentCubes[x + y * width + z * width *height].active;
	}
	
	public CubeHolder(){}
	
	/// <summary>
	/// Must run before Randomize, Reset or GetActive so the loop bounds match the built cube.
	/// </summary>
	public void Create(){		
		comboTypes = new ComboTypes();
		comboTypes.Define();
		
		width = CubeManager.CubeSize;
		height = CubeManager.CubeSize;
		depth = CubeManager.CubeSize;
		
		timedRandomTimer=-1;
	}

	/// <summary>
	/// Visits every x, y, z through the unchecked int overload of GetCubes, so width, height and
	/// depth must not exceed CubeManager.CubeSize. BotGuard calls this repeatedly.
	/// </summary>
	public void Randomize () {
		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				for (int k = 0; k < depth; k++) {
					CubeManager.GetCubes(i,j,k).Randomize(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Respawns each cube before re-randomizing it, then drops the stored shuffle cube.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				for (int k = 0; k < depth; k++) {
					CubeManager.GetCubes(i,j,k).respawn();
					CubeManager.GetCubes(i,j,k).Randomize(true);
				}
			}
		}
		abilShuffleCube = null;
	}
	
	/// <summary>
	/// The cell is marked before any neighbour is visited, so each cell is counted once and
	/// recursion cannot loop back. Starting at (0,0) with the same colour at (0,0), (1,0) and
	/// (1,1), matchCount rises by 3. The bounds 0 and 2 are fixed, so only a 3 by 3 grid is
	/// searched.
	/// </summary>
	private void FindInGrid(int color, int x, int y){
		// finds all cubes of a given color adjacent to that cube on the cubehead grid
		// recursively checks outward from the initial point to find all touching cubes of the same color in the matchgrid.
		matchGrid[x,y] = true;
		matchCount++;
		
		if (y>0){
			if (!matchGrid[x,y-1] && boardGrid[x,y-1] == color){
				FindInGrid(color, x,y-1);
			}
		}
		
		if (x<2){
			if (!matchGrid[x+1,y] && boardGrid[x+1,y] == color){
				FindInGrid(color, x+1, y);
			}
		}
		
		if (y<2){
			if (!matchGrid[x,y+1] && boardGrid[x,y+1] == color){
				FindInGrid(color, x,y+1);
			}
		}
		
		if (x>0){
			if (!matchGrid[x-1,y] && boardGrid[x-1,y] == color){
				FindInGrid(color, x-1, y);
			}
		}
		
	}
	
	public void BotGuard(){
		
		// Only acts when character 0 has a positive "autorotate" stat and the sticky side has no
		// match. It re-randomizes the whole cube until MatchCount finds at least one match, then
		// plays the shuffle.
		if (TalbeniaHandler.mainHandler.getCharacterAffectedStat(0, "autorotate")>0f && MatchCount(Rotator.mainRotator.StickySide) == 0){
			while (MatchCount(Rotator.mainRotator.StickySide) == 0)
				Randomize();
			
			TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, "autorotate");
			Rotator.mainRotator.PlayShuffle();
		}
	}
	
	/// <summary>
	/// A coroutine that waits, then turns both halves 90 degrees about their own forward axis.
	/// </summary>
	IEnumerator DelayClickRotation(Transform half1, Transform half2, float time){
		
		yield return new WaitForSeconds(time);
		
		half1.transform.Rotate(Vector3.forward, 90f, Space.Self);
		half2.transform.Rotate(Vector3.forward, 90f, Space.Self);
		
		yield break;
	}
	
	/// <summary>
	/// Returns the number of cubes popped by a normal chain match. Every power path, a rejected tap
	/// and an unmatched tap return 0.
	/// </summary>
	public int TryMatch(int side, Cube clickedCube, int color){
		
		// A side with no linked renderers is rejected with a shake and an error sound unless
		// Talbenia power 3 is active.
		if ((clickedCube.innerCubeRenderer.linkedRenderers[side].Count == 0) && !TalbeniaHandler.mainHandler.IsTalbeniaPowerActivated(3)){
			CubeShake.Shake(0.2f, 0.075f);
			AudioSystem.PlayByKey("ccb_ingame_WrongBlock");
			return 0;
		}
		
		// The returned grid is discarded. The call is kept for its side effects: it sets
		// CubeManager.frontSide and each visible cube's boardPos.
		if (LevelManager.activeLevel.levelMode == LevelModes.Crypto){
			CubeManager.GetCubegrid(side);
		}
		
		// Chromabomb pops the tapped cube and every cube whose front colour equals the tapped
		// colour. Colours of 20 and above, such as the wild colour 777, skip this branch and fall
		// through to the chain match.
		if (TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, "chromabomb") > 0f){
			if (color < 20){
				clickedCube.pop(color);

				foreach (Cube aCube in CubeManager.currentCubes){
					if (aCube.front == color) {
						aCube.pop(color);
					}
				}
				
				AudioSystem.PlayByKey("ccb_char_b_supergun2_PlantWildcard");
				
				Rotator.mainRotator.scanforCombos();
				ShootAtCube(clickedCube.cubeObject);
				if (BinaryAnimator.instance != null){
					BinaryAnimator.instance.PlayBinaryAnimation("chromabomb");
				}
				return 0;
			}
		}
		
		// popChain fills chainParts with the renderers in the chain, and each one's owning cube is
		// popped below.
		List<CubeFXRenderer> chainParts=new List<CubeFXRenderer>();
		int myMatchCount = 0;
		// With Talbenia power 3 active, an unlinked cube gets here. Skipping popChain keeps the count
		// at 0, so the tap falls to the powers.
		if (clickedCube.innerCubeRenderer.linkedRenderers[side].Count != 0){
			myMatchCount = clickedCube.popChain(color, side, chainParts);
		}
		
		if (myMatchCount > 0){
        	foreach (CubeFXRenderer aRenderer in chainParts){
				aRenderer.cubeToBelongTo.pop(color);
			}
		}

		// Wildcard is tried before blockpop. Each returns, so at most one power fires per tap.
		if (myMatchCount == 0){
			if (TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, "wildcard") > 0f){
				if (color < 20){
					// 777 is the wild colour, as debugColor shows. A Bug cell bonus survives; any
					// other bonus is cleared.
					clickedCube.SetSideColor(side, 777);
					if (clickedCube.cellBonus != Cube.specialCell.Bug) clickedCube.cellBonus = Cube.specialCell.None;
					
					AudioSystem.PlayByKey("ccb_char_b_supergun1_PlantWildcard");
					
					Rotator.mainRotator.scanforCombos();
					
					GameObject bubbleEffect = CFX_SpawnSystem.GetNextObject(ParticleEffectManager.wildcardEffectStatic);
					// The effect is placed one unit toward the camera so it draws in front of the
					// cube.
					bubbleEffect.transform.position = clickedCube.cubeObject.transform.position - Camera.main.transform.forward;
					ShootAtCube(clickedCube.cubeObject);
					if (BinaryAnimator.instance != null){
						BinaryAnimator.instance.PlayBinaryAnimation("wildcard");
					}
					return 0;
				}
			}
			
			// Blockpop pops only the tapped cube and raises the blockpop event with a count of 1
			// and the tapped colour.
			if (TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, "blockpop") > 0f){
				
				clickedCube.pop(color);
				GameEventManager.sharedEventManager.triggerOccured(eGameEvent.blockpop,1,color);
				AudioSystem.PlayByKey("ccb_char_b_supergun0_PlantWildcard");
				
				Rotator.mainRotator.scanforCombos();
				ShootAtCube(clickedCube.cubeObject);
				
				BlockPopExplode(clickedCube.cubeObject);

				if (BinaryAnimator.instance != null){
					BinaryAnimator.instance.PlayBinaryAnimation("blockpop");
				}
				
				return 0;
			}
			
		}
		else {
            // Only a successful chain reaches the combination check.
            CombinationSecurity.checkForCombinations();
			return myMatchCount;
		}
		
		// Reached when no cube matched and neither wildcard nor blockpop applied.
		return 0;
	}
	
	/// <summary>
	/// Sums, over each non-null cell of the visible 3 by 3 grid, the count that adjacentColors
	/// returns for that cell, and stores the total in the shared matchCount field as well. A null
	/// grid counts as 0.
	/// </summary>
	public int MatchCount(int side){
		Cube[,] cubegrid = CubeManager.GetCubegrid(side);
		
		if (cubegrid == null) return 0;
		
		matchCount = 0;
		foreach(Cube aCube in cubegrid){
			if (aCube != null){
				matchCount += aCube.adjacentColors(side, cubegrid).Count;
			}
		}
        return matchCount;
	}
	
	public enum Match {
		Empty,
		ThreeOfAKind,
		Corner,
		TShape,
		UShape,
		SixOfAKind,
		FatTShape,
		QShape,
		PShape,
		HShape,
		AShape,
		Diskette,
		Cross,
		Donut,
		FullHouse
	}
	
	/// <summary>
	/// Called each frame from CubeRenderer.Update. The cooldown can dip slightly below zero and
	/// then stops changing.
	/// </summary>
	public void Update(){
		if (abilShuffleCooldown>0){
			abilShuffleCooldown -= Time.deltaTime;
		}
		
	}
	
	/// <summary>
	/// Uses the unchecked int overload, so coordinates must lie inside the cube.
	/// </summary>
	public int GetCubeColor(int side, int x, int y, int z){
		return CubeManager.GetCubes(x,y,z).GetSideColor(side, false);
	}
	
	/// <summary>
	/// The effect is pulled 3 units toward the camera and given the camera's rotation so it faces
	/// the viewer.
	/// </summary>
	public void BlockPopExplode(GameObject cube){
		GameObject cubeHitEffect = CFX_SpawnSystem.GetNextObject(ParticleEffectManager.shootCubeEffectOnCubeStatic);
		cubeHitEffect.transform.position = cube.transform.position;
		cubeHitEffect.transform.Translate(Camera.main.transform.forward * -3f, Space.World);
		cubeHitEffect.transform.rotation = Camera.main.transform.rotation;
	}
	
	/// <summary>
	/// Both points are taken to screen space and then mapped into the main camera's local
	/// orthographic space with x = (sx / pixelWidth - 0.5) * 2 * orthographicSize * aspect. With
	/// size 5, aspect 1.5, width 1200 and sx 900, x = 0.25 * 15 = 3.75. Both points get a local z
	/// of 5. Without a gun object, the pooled effect is fetched but never placed.
	/// </summary>
	public void ShootAtCube(GameObject cube){
		
		//fires gem at the designated location, from the gun position to the cube position. The gun could fire at the screen but it'll angle at the cube
		
		GameObject bubbleEffect = CFX_SpawnSystem.GetNextObject(ParticleEffectManager.shootCubeEffectStatic);
		
		if (ParticleEffectManager.gunPositionObjectStatic != null){
		
		Vector3 gunPosition = UICamera.mainCamera.WorldToScreenPoint(ParticleEffectManager.gunPositionObjectStatic.transform.position);
		Vector3 cubePosition = Camera.main.WorldToScreenPoint(cube.transform.position);
		
		gunPosition.z = 0f;
		cubePosition.z = 0f;
		
		bubbleEffect.transform.LookAt(cubePosition); //Set the bubble effect to point at the cube. Works great for the pop.
		
		Vector3 gunPosWorld = gunPosition;
		gunPosWorld.x /= Camera.main.pixelWidth;
		gunPosWorld.x -= 0.5f;
		gunPosWorld.x *= 2f * Camera.main.orthographicSize * Camera.main.aspect;
		
		gunPosWorld.y /= Camera.main.pixelHeight;
		gunPosWorld.y -= 0.5f;
		gunPosWorld.y *= 2f * Camera.main.orthographicSize;
		
		bubbleEffect.transform.parent = Camera.main.transform;
		gunPosWorld.z = 5f;

		Vector3 cubePosWorld = cubePosition;
		cubePosWorld.x /= Camera.main.pixelWidth;
		cubePosWorld.x -= 0.5f;
		cubePosWorld.x *= 2f * Camera.main.orthographicSize * Camera.main.aspect;
		
		cubePosWorld.y /= Camera.main.pixelHeight;
		cubePosWorld.y -= 0.5f;
		cubePosWorld.y *= 2f * Camera.main.orthographicSize;
		
		bubbleEffect.transform.parent = Camera.main.transform;
		cubePosWorld.z = 5f;
		
		// The effect is parented to the camera and placed at the cube point for a moment, only to
		// read that point's world position. It then moves to the gun point, aims there and is
		// unparented.
		bubbleEffect.transform.localPosition = cubePosWorld;
		Vector3 cubeWorldPoint = bubbleEffect.transform.position;
		
		bubbleEffect.transform.localPosition = gunPosWorld;
		bubbleEffect.transform.LookAt(cubeWorldPoint);
		bubbleEffect.transform.parent = null;
		}		
	}
}
