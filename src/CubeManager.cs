/*
 * Owns the static flat array of cubes for a CubeSize-sided cube, where (i, j, k) is stored at i +
 * j*N + k*N*N. It builds and repositions the cube objects, looks cubes up by coordinate, and maps
 * colours to and from names. GetCubegrid projects the visible cubes of the current view onto a 3
 * by 3 board by viewport position. CubeHolder.MatchCount and getCubefaces build on that
 * projection, and GetCubegrid also records the last side asked for in frontSide.
 */
using UnityEngine;
using System.Collections;

public class CubeManager : MonoBehaviour {
	
	public static int CubeSize;
	private static float cubePixelWidth;
	public static int frontSide;
	
	public static Cube[] currentCubes = null;
	
	/// <summary>
	/// World positions are offset by -1, so a size-3 cube spans -1 to 1 around the origin while
	/// cubePos keeps the raw index. Cube (2,0,1) goes to index 2 + 0 + 9 = 11 at world (1,-1,0).
	/// </summary>
	public static void buildCube(GameObject cubeObject, int cubesize){
		CubeSize = cubesize;
		currentCubes = new Cube[CubeSize * CubeSize * CubeSize];
		
		for (int i = 0; i < CubeSize; i++){
			for (int j = 0; j < CubeSize; j++){
				for (int k = 0; k < CubeSize; k++){
					Cube currentCube = new Cube();
					currentCubes[i + j * CubeSize + k * (CubeSize * CubeSize)] = currentCube;
					currentCube.gridIndex = i + j * CubeSize + k * (CubeSize * CubeSize);

					GameObject cubeClone = (GameObject)Instantiate(cubeObject, new Vector3(-1 + i, -1 + j, -1 + k), Quaternion.identity);
					currentCube.cubeObject = cubeClone;
					currentCube.cubePos = new Vector3(i,j,k);
					currentCube.Start();
				}
			}
		}
	}
	
	/// <summary>
	/// Brings each cube's gridIndex, world position and cubePos back in line with its current slot
	/// in the array.
	/// </summary>
	public static void reposCubes(){
	
		for (int i = 0; i < CubeSize; i++){
			for (int j = 0; j < CubeSize; j++){
				for (int k = 0; k < CubeSize; k++){
					Cube currentCube = currentCubes[i + j * CubeSize + k * (CubeSize * CubeSize)];
					currentCube.gridIndex = i + j * CubeSize + k * (CubeSize * CubeSize);
					
					currentCube.cubeObject.transform.position = new Vector3(-1 + i, -1 + j, -1 + k);
	
					currentCube.cubePos = new Vector3(i,j,k);
				}
			}
		}
	}
	
	/// <summary>
	/// Checks each axis and returns null outside the cube, then floors, so (2.7, 0, 0) reads index
	/// 2.
	/// </summary>
	public static Cube GetCubes(float x, float y, float z){
		if (x<0 || x>=CubeSize)
			return null;
		if (y<0 || y>=CubeSize)
			return null;
		if (z<0 || z>=CubeSize)
			return null;
		
		return currentCubes[Mathf.FloorToInt(x) + Mathf.FloorToInt(y) * CubeSize + Mathf.FloorToInt(z) * (CubeSize * CubeSize)];
	}
	
	/// <summary>
	/// Unlike the float overload, this one has no bounds check.
	/// </summary>
	public static Cube GetCubes(int x, int y, int z){
		return currentCubes[x + y * CubeSize + z * (CubeSize * CubeSize)];
	}
	
	/// <summary>
	/// Only the flattened index is checked, so an out-of-range axis can wrap to another cube: with
	/// size 3, (3,0,0) gives index 3, which is cube (0,1,0).
	/// </summary>
	public static bool GetActive (int x, int y, int z){
		int ix = x + y * CubeSize + z * (CubeSize * CubeSize);
		
		if (ix<0) return false;
		if (ix>=currentCubes.Length) return false;
		
		return currentCubes[ix].active;
	}
	
	public static string debugColor(int color){
		if (color == 0) return "red";
		if (color == 1) return "green";
		if (color == 2) return "blue";
		if (color == 3) return "pink";
		if (color == 4) return "yellow";
		if (color == 5) return "purple";
		if (color == 6) return "orange";
		if (color == 777) return "wild";
		return "BUG";
	}
	
	/// <summary>
	/// "any" maps to -1, and any unknown name maps to 0, the same as red.
	/// </summary>
	public static int stringToColor(string color){
		if (color == "red") return 0;
		if (color == "green") return 1;
		if (color == "blue") return 2;
		if (color == "pink") return 3;
		if (color == "yellow") return 4;
		if (color == "purple") return 5;
		if (color == "orange") return 6;
		if (color == "any") return -1;
		return 0;
	}
	
	/// <summary>
	/// cellCount counts the non-null cells. The centre cube (1,1,1) is added only when the grid has
	/// no cells at all.
	/// </summary>
	public static ArrayList getCubefaces(int side, bool allowFloor = false){
		// Collects each cell's UpperCube, or the cell itself when allowFloor is set.
		Cube[,] cubegrid = CubeManager.GetCubegrid(side, allowFloor);
		ArrayList faces = new ArrayList();
		int cellCount = 0;
		
		if (cubegrid == null) return null;
		foreach(Cube aCube in cubegrid){
			if (aCube != null){
				if (aCube.UpperCube != null){
					faces.Add(aCube.UpperCube);
				}
				else if (allowFloor){
					faces.Add(aCube);
				}
				cellCount ++;
			}
		}
		
		if (faces.Count == 0 && cellCount == 0)
			faces.Add(CubeManager.GetCubes(1,1,1));
		
		return faces;
	}
	
	
	/// <summary>
	/// Returns the N*N cubes of one face by fixing one axis at 0 or 2. Side 0 is z=2, 1 is x=0, 2
	/// is z=0, 3 is x=2, 4 is y=0 and 5 is y=2. Any other side gives an empty list, and the fixed 2
	/// assumes a size-3 cube.
	/// </summary>
	public static System.Collections.ArrayList GetFrontCubeSide(int side){
		
		ArrayList results = new ArrayList();
		
		for (int i = 0; i < CubeSize; i++){
			for (int k = 0; k < CubeSize; k++){
				switch(side){
				case 0:
					results.Add(CubeManager.GetCubes(i,k,2));
					break;
				case 1:
					results.Add(CubeManager.GetCubes(0,i,k));
					break;
				case 2:
					results.Add(CubeManager.GetCubes(i,k,0));
					break;
				case 3:
					results.Add(CubeManager.GetCubes(2,i,k));
					break;
				case 4:
					results.Add(CubeManager.GetCubes(i,0,k));
					break;
				case 5:
					results.Add(CubeManager.GetCubes(i,2,k));
					break;
				}
			}
		}
		return results;	
	}

	/// <summary>
	/// Casts a ray up to 40 units from the screen point and returns the first active cube whose
	/// collider was hit, or null.
	/// </summary>
	private static Cube cubeAtScreenpoint(Vector2 position){
		Ray ray = Camera.main.ScreenPointToRay (position);
		
		// raycaster cube detection
		cubePixelWidth = iPadCamera.blockDistance;
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 40.0f)){
			foreach (Cube aCube in currentCubes){
				
				Vector3 viewportPos = Camera.main.WorldToViewportPoint(aCube.cubeObject.transform.position);
				Debug.Log(viewportPos.x + " // " + viewportPos.y);
				
				if (!aCube.active) continue;
				if (aCube.cubeObject == null) continue;
				
				if (hit.collider == aCube.cubeObject.collider){
					if (aCube.active == true){
						return aCube;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Every active, visible cube is binned by its viewport position. Below 0.4 falls in column 0,
	/// above 0.6 in column 2, and anything else in column 1. The rows are flipped so the top of the
	/// screen is row 0, so viewport (0.3, 0.7) lands in cell (0,0). If two cubes share a cell, the
	/// later one in the array replaces the earlier.
	/// </summary>
	public static Cube[,] GetCubegrid(int side, bool allowFloor = false){
		// Get visible cubes on the current front side
		Cube[,] cubegrid = new Cube[CubeSize,CubeSize];
		frontSide = side;
		
		foreach (Cube aCube in currentCubes)
		{
			if (!aCube.active) continue;
			if (aCube.cubeObject == null) continue;
			
			// has to be on screen
			if (!aCube.cubeObject.renderer.isVisible) continue;
			
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(aCube.cubeObject.transform.position);
			int x=0;
			int y=0;
			
			x = 1;
			if (viewportPos.x<0.4) x=0;
			if (viewportPos.x>0.6) x=2;
			
			y = 1;
			if (viewportPos.y<0.4) y = 2;
			if (viewportPos.y>0.6) y = 0;
			
			aCube.boardPos = new Vector2(x,y);
			cubegrid[x,y] = aCube;
			
		}
		
		return cubegrid;
	}
	
}
