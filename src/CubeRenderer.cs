/*
 * Builds a 3 by 3 by 3 cube when the "Game" scene loads, activates, randomizes and textures each
 * cube, picks gem textures by colour, and forwards Update to the CubeHolder.
 */
using UnityEngine;

public class CubeRenderer : MonoBehaviour {

	public CubeHolder holder;
	public GameObject cube;
	
	public Texture[] gemTextures;
		
	float selfRefresh;
	
	private GameObject spawnPortal;
	
	/// <summary>
	/// The wild colour 777 and negative colours use slot 7. Colours 0 to 6 index their own slots.
	/// </summary>
	public Texture GemTexture(int color){
		if (color == 777) return gemTextures[7];
		if (color<0) return gemTextures[7];
		return gemTextures[color];
	}
	
	/// <summary>
	/// Returns early unless the loaded scene is "Game" and a cube prefab is set. Each cube gets the
	/// scene's portal object.
	/// </summary>
	void OnLevelWasLoaded(int level){
		
		if (Application.loadedLevelName != "Game")
			return;
			
		spawnPortal = GameObject.Find("Portal Point");
		int cubeSize = 3;
		
		if (cube == null) return;
		
		CubeManager.buildCube(cube,cubeSize);
		
		foreach (Cube aCube in CubeManager.currentCubes){
			aCube.active = true;
			aCube.Randomize(true);
			aCube.refreshTextures();
			aCube.portalObject = spawnPortal;
		}
	}
	
	void Update(){
		if (holder != null)
			holder.Update();
	}
}
