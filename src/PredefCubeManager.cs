/*
 * PredefCubeSet holds one cube's position, color and side; PredefCubeManager has no members.
 */
using UnityEngine; 

public class PredefCubeSet
{
	public Vector3 cubePos;
	public int color;
	public int side;
}


public class PredefCubeManager : MonoBehaviour 
{ 

} 
