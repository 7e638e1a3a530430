/*
 * Finds lines of three equal colors on the 3×3 faces of the cube and links the matching cubes'
 * renderers so they draw as a group. GetCubegrid maps a side and grid cell to fixed surface
 * coordinates, while GetCubegridDepth drills inward from each cell to the first active cube.
 * checkForCombinations clears all links, scans only the sticky side when idle or all six during
 * rotation, and when no side matches it recolors random other sides to create one. shownBlocks and
 * comboInView record the sticky side's depth grid and whether it has a match.
 */
using UnityEngine;

public class CombinationSecurity : MonoBehaviour 
{
	private static 	CubeHolder cubeHolder;
	private static 	int CubeSize = 3;
	public static 	bool comboInView = false;
	public static 	Cube[,] shownBlocks;

	//any anomalies?
	public static void checkForCombinations()
	{
        if(CubeManager.currentCubes == null) return;

		int side = Rotator.mainRotator.StickySide;

        foreach (Cube cube in CubeManager.currentCubes)
        {
            // Links are rebuilt from scratch each call, so pairs from an earlier layout never
            // survive.
            cube.innerCubeRenderer.CleanLinks();
        }


		if(!Rotator.mainRotator.rotating)
		{
			scanForCombinationsWithDepth(side, true);
		}
		else
		{
			int count = 0;
			for(int i = 0; i < 6; i++)
			{
				count += scanForCombinationsWithDepth(i, false);
			}

            foreach (Cube c in CubeManager.currentCubes)
            {
                // A null entry ends the whole check, so later cubes are not redrawn and no
                // spawning happens.
                if (c == null) return;
                c.innerCubeRenderer.UpdateGraphics();
            }


			// Only with no match on any face are matches spawned on random faces other than the front.
			if(count == 0)
			{
				// Three picks that differ from the sticky side; a pick equal to it is redrawn by
				// stepping i back, and repeats of other sides are allowed.
				for(int i = 0; i < 3; i++)
				{
					int rand = UnityEngine.Random.Range(0, 6);
					if(rand == side)
					{
						i--;
						continue;
					}

					if(Rotator.mainRotator.StickySide == rand)
					{
						i--;
						continue;
					}

					// A false result (no existing line on that side) restarts the whole check
					// after any recolor; true moves on to the next pick.
					if(!scanForCombinations(rand, true))
					{
						checkForCombinations();
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Paints a fixed pattern of two colors on a side's surface with the x = 1 cells all in the
	/// master color, links those three renderers and redraws them through the depth grid. Returns
	/// false without painting when the x = 1 cells already share a color.
	/// </summary>
	public static bool forceCombinations(int side, int blocks)
	{
		Cube[,] cube = GetCubegrid(side);
		
		int colorMaster = 6;
		int colorSub    = 2;
		
		if(cube[1, 0].GetSideColor(side, false) == cube[1, 1].GetSideColor(side, false) && 
		   cube[1, 2].GetSideColor(side, false) == cube[1, 1].GetSideColor(side, false) )
		{
			return false;
		}
		
		cube[0, 0].SetSideColor(side, colorMaster);
		cube[0, 1].SetSideColor(side, colorSub);
		cube[0, 2].SetSideColor(side, colorSub);
		
		cube[1, 0].SetSideColor(side, colorMaster);
		cube[1, 1].SetSideColor(side, colorMaster);
		cube[1, 2].SetSideColor(side, colorMaster);
		
		cube[2, 0].SetSideColor(side, colorSub);
		cube[2, 1].SetSideColor(side, colorSub);
		cube[2, 2].SetSideColor(side, colorMaster);
		
		cube[1, 0].innerCubeRenderer.linkedRenderers[side].Add(cube[1, 1].innerCubeRenderer);
		cube[1, 1].innerCubeRenderer.linkedRenderers[side].Add(cube[1, 0].innerCubeRenderer);
		cube[1, 1].innerCubeRenderer.linkedRenderers[side].Add(cube[1, 2].innerCubeRenderer);
		cube[1, 2].innerCubeRenderer.linkedRenderers[side].Add(cube[1, 1].innerCubeRenderer);
		
		cube = GetCubegridDepth(side);
		cube[1, 0].innerCubeRenderer.UpdateGraphics(true);
		cube[1, 1].innerCubeRenderer.UpdateGraphics(true);
		cube[1, 2].innerCubeRenderer.UpdateGraphics(true);
		
		return true;
	}

	/// <summary>
	/// Reports whether a side's surface grid already has a line of three, returning on the first
	/// hit without linking. With spawn set and no hit, the color at [0,0] is copied to [0,1] and
	/// [0,2]; a color of -1 skips the copy.
	/// </summary>
	public static bool scanForCombinations(int side, bool spawn)
	{
		Cube[,] cube = GetCubegrid(side);

		bool found = false;
		
		for(int i = 0; i < CubeSize; i ++)
		{
			found = tricubeComboCheck(cube[i, 0], cube[i, 1], cube[i, 2], side);
			if(found) return true;
		}
		
		for(int i = 0; i < CubeSize; i ++)
		{
			found = tricubeComboCheck(cube[0, i], cube[1, i], cube[2, i], side);
			if(found) return true;
		}

		if(spawn)
		{
			int spawnColor = cube[0, 0].GetSideColor(side, true);
			if(spawnColor != -1)
			{
				cube[0, 1].SetSideColor(side, spawnColor);
				cube[0, 2].SetSideColor(side, spawnColor);
				return false;
			}
		}

		return false;
	}

	/// <summary>
	/// A 777 value takes the last non-777 color of the three. Example: 777, 4, 4 becomes 4, 4, 4
	/// and matches; 1, 777, 2 becomes 1, 2, 2 and fails; three 777s all become 0 and match. Any
	/// null cube fails.
	/// </summary>
	private static bool tricubeComboCheck(Cube a, Cube b, Cube c, int side)
	{
		if(a == null || b == null || c == null) return false;
		
		int aC = a.GetSideColor(side, true);
		int bC = b.GetSideColor(side, true);
		int cC = c.GetSideColor(side, true);
		
		if(aC == 777 || bC == 777 || cC == 777)
		{
			int joker = 0;
			if(aC != 777) joker = aC;
			if(bC != 777) joker = bC;
			if(cC != 777) joker = cC;
			
			if(aC == 777) aC = joker;
			if(bC == 777) bC = joker;
			if(cC == 777) cC = joker;
		}
		
		return (aC == bC && bC == cC);
	}

	/// <summary>
	/// Scans the depth grid, links each matched line's neighbors both ways and returns the number
	/// of lines, so a cell in both a matched row and column gets links from both.
	/// </summary>
	public static int scanForCombinationsWithDepth(int side, bool refresh)
	{
		Cube[,] cube = GetCubegridDepth(side);

		bool found = false;
		int count = 0;

		if(side == Rotator.mainRotator.StickySide)
		{
			// Stored before scanning, so shownBlocks always holds the grid built on the latest
			// scan of the sticky side.
			shownBlocks = cube;
		}

		for(int i = 0; i < CubeSize; i ++)
		{
			found = tricubeComboCheck(cube[i, 0], cube[i, 1], cube[i, 2], side);
			if(found)
			{
				cube[i, 0].innerCubeRenderer.linkedRenderers[side].Add(cube[i, 1].innerCubeRenderer);
				cube[i, 1].innerCubeRenderer.linkedRenderers[side].Add(cube[i, 2].innerCubeRenderer);
				cube[i, 1].innerCubeRenderer.linkedRenderers[side].Add(cube[i, 0].innerCubeRenderer);
				cube[i, 2].innerCubeRenderer.linkedRenderers[side].Add(cube[i, 1].innerCubeRenderer);
				count++;
			}
		}
		
		for(int i = 0; i < CubeSize; i ++)
		{
			found = tricubeComboCheck(cube[0, i], cube[1, i], cube[2, i], side);
			if(found)
			{
				cube[0, i].innerCubeRenderer.linkedRenderers[side].Add(cube[1, i].innerCubeRenderer);
				cube[1, i].innerCubeRenderer.linkedRenderers[side].Add(cube[2, i].innerCubeRenderer);
				cube[1, i].innerCubeRenderer.linkedRenderers[side].Add(cube[0, i].innerCubeRenderer);
				cube[2, i].innerCubeRenderer.linkedRenderers[side].Add(cube[1, i].innerCubeRenderer);
				count++;
			}
		}
		
		if(refresh)
		{
			foreach (Cube c in cube)
			{
                if (c != null) c.innerCubeRenderer.UpdateGraphics();
            }
		}

		if(side == Rotator.mainRotator.StickySide)
		{
			comboInView = count > 0;
		}

		return count;
	}

	/// <summary>
	/// Steps from pos by drill until an active cube is found and returns it, or null when a lookup
	/// returns null first.
	/// </summary>
	public static Cube CubeByDrill(Vector3 pos, Vector3 drill, bool setVisible)
	{
		Cube returncube = CubeManager.GetCubes(pos.x, pos.y, pos.z);
		Cube firstCube = null;
		
		if(firstCube == null && returncube.active)
		{
			firstCube = returncube;
		}
		
		while(!returncube.active)
		{
			pos += drill;
			returncube = CubeManager.GetCubes(pos.x, pos.y, pos.z);
			if(returncube == null)
			{
				return null;
			}
			
			if(firstCube == null && returncube.active)
			{
				firstCube = returncube;
			}
		}

		return firstCube;
	}

	/// <summary>
	/// Unit step from each side's surface into the grid, matching GetCubegrid: side 0 starts at z =
	/// 0 and steps +z, side 1 starts at x = 2 and steps -x, and so on. Unknown sides log and return
	/// (1, 1, 1).
	/// </summary>
	public static Vector3 DepthDrillForSide(int side)
	{
		switch(side)
		{
		case 0:
			return new Vector3( 0,  0,  1);
		case 1:
			return new Vector3(-1,  0,  0);
		case 2:
			return new Vector3( 0,  0, -1);
		case 3:
			return new Vector3( 1,  0,  0);
		case 4:
			return new Vector3( 0, -1,  0);
		case 5:
			return new Vector3( 0,  1,  0);
		}

		Debug.Log("UNKNOWN SIDE " + side);
		return new Vector3(1, 1, 1);
	}

	/// <summary>
	/// Same side-to-coordinate mapping as GetCubegrid, but each cell drills to its first active
	/// cube and records its grid cell in gridpos for this side. Example: side 2, x = 0, y = 1
	/// starts at (2, 1, 2) and steps by (0, 0, -1).
	/// </summary>
	public static Cube[,] GetCubegridDepth(int side)
	{
        Vector3 drill           = DepthDrillForSide(side);
		bool    setFirstVisible = side == Rotator.mainRotator.StickySide && !Rotator.mainRotator.rotating;

		Cube[,] cube = new Cube[CubeSize,CubeSize];
		
		for(int x = 0; x < CubeSize; x++)
		{
			for(int y = 0; y < CubeSize; y++)
			{

				switch(side)
				{
				case 0:
					cube[x, y] = CubeByDrill(new Vector3(x,		y,		0), drill, setFirstVisible);
					break;
				case 1:
					cube[x, y] = CubeByDrill(new Vector3(2,		y,		x), drill, setFirstVisible);
					break;
				case 2:
					cube[x, y] = CubeByDrill(new Vector3(2 - x,	y,		2), drill, setFirstVisible);
					break;
				case 3:	
					cube[x, y] = CubeByDrill(new Vector3(0,		y,		2 - x), drill, setFirstVisible);
					break;
				case 4:
					cube[x, y] = CubeByDrill(new Vector3(x,		2,		y), drill, setFirstVisible);
					break;
				case 5:
					cube[x, y] = CubeByDrill(new Vector3(2 - x,	0,		y), drill, setFirstVisible);
					break;
				}
				
				if(cube[x, y] != null)
				{
					cube[x, y].innerCubeRenderer.gridpos[side] = new Vector2(x, y);
				}
			}
		}
		
		return cube;
	}
	
	/// <summary>
	/// Plain surface lookup with no drilling, so cells can be inactive cubes.
	/// </summary>
	public static Cube[,] GetCubegrid(int side)
	{
		Cube[,] cube = new Cube[CubeSize,CubeSize];
		
		for(int x = 0; x < CubeSize; x++)
		{
			for(int y = 0; y < CubeSize; y++)
			{
                switch (side)
				{
				case 0:
					cube[x, y] = CubeManager.GetCubes(x,	y, 0); 
					break;
				case 1:
					cube[x, y] = CubeManager.GetCubes(2,	y, x); 
					break;
				case 2:
					cube[x, y] = CubeManager.GetCubes(2-x,	y, 2); 
					break;
				case 3:	
					cube[x, y] = CubeManager.GetCubes(0,	y, 2-x); 
					break;
				case 4:
					cube[x, y] = CubeManager.GetCubes(x,	2, y); 
					break;
				case 5:
					cube[x, y] = CubeManager.GetCubes(2-x,	0, y); 
					break;
				}
			}
		}

		return cube;
	}
}
