/*
 * Builds a flat nine-slice box mesh from the size and border fields, sizes the box collider to
 * match, and turns a mouse release over that collider into a click. Start and Rebuild run the same
 * build. Each of the nine quads from GetVertices goes into its own submesh, so each quad can take
 * its own material. On a Fire1 release, Update raycasts from cam. If clickAction is set, Update
 * runs the callback and clears isClicked; otherwise isClicked stays true for other code to read.
 */
using UnityEngine;
using System;

public class Button : MonoBehaviour {
	public Camera cam;
	public bool isClicked;
	
	public System.Action clickAction;
	
	private Mesh textBox;
	/// <summary>
	/// These sizes are in local space. With the defaults, each corner quad is 0.2 by 0.2 and the
	/// centre quad is 1.6 by 0.6 inside the 2 by 1 box.
	/// </summary>
	public float borderWidth = 0.2f, borderHeight = 0.2f;
	public float textboxWidth = 2f, textboxHeight = 1f;
	
	private bool growing = true;
	
	// Use this for initialization
	void Start () {
		textBox = new Mesh();
		GetComponent<MeshFilter>().mesh = textBox;
		
		// Needs a BoxCollider on the same object; without one, setting its size below fails.
		BoxCollider _collider = gameObject.GetComponent<BoxCollider>();
		
		textBox.vertices = GetVertices();
		textBox.uv = GetUVs();
		
		// The submesh count has to be set before SetTriangles can address submeshes 0 to 8.
		textBox.subMeshCount = 9;
		for ( int i = 0; i < 9; ++i ) {
			int[] tris = new int[6];
			// Quad i uses vertices 4i to 4i+3 as triangles (0,1,2) and (0,2,3). For i = 2 that is
			// 8,9,10 and 8,10,11, which wind clockwise when seen from negative z.
			tris[0] = (i*4)+0;
			tris[1] = (i*4)+1;
			tris[2] = (i*4)+2;
			tris[3] = (i*4)+0;
			tris[4] = (i*4)+2;
			tris[5] = (i*4)+3;
			textBox.SetTriangles(tris, i);
		}
		
		_collider.size = new Vector3( textboxWidth, textboxHeight, 0.1f );
		
		isClicked = false;
	}
	
	/// <summary>
	/// Repeats the Start build with the current field values, so size or border changes made at
	/// runtime show up. Each call creates a new Mesh.
	/// </summary>
	public void Rebuild () {
		textBox = new Mesh();
		GetComponent<MeshFilter>().mesh = textBox;
		
		BoxCollider _collider = gameObject.GetComponent<BoxCollider>();
		
		textBox.vertices = GetVertices();
		textBox.uv = GetUVs();
		
		textBox.subMeshCount = 9;
		for ( int i = 0; i < 9; ++i ) {
			int[] tris = new int[6];
			tris[0] = (i*4)+0;
			tris[1] = (i*4)+1;
			tris[2] = (i*4)+2;
			tris[3] = (i*4)+0;
			tris[4] = (i*4)+2;
			tris[5] = (i*4)+3;
			textBox.SetTriangles(tris, i);
		}
		
		_collider.size = new Vector3( textboxWidth, textboxHeight, 0.1f );
		
		isClicked = false;
	}
	
	/// <summary>
	/// Quads run in reading order, top row first and left to right, and each lists its corners
	/// top-left, top-right, bottom-right, bottom-left. With the defaults, quad 4 (vertices 16 to
	/// 19) spans x from -0.8 to 0.8 and y from 0.3 to -0.3.
	/// </summary>
	private Vector3[] GetVertices () {
		Vector3[] result = new Vector3[9*4];
		result[0] = new Vector3( -textboxWidth/2, textboxHeight/2, 0 );
		result[1] = new Vector3( -textboxWidth/2+borderWidth, textboxHeight/2, 0 );
		result[2] = new Vector3( -textboxWidth/2+borderWidth, textboxHeight/2-borderHeight, 0 );
		result[3] = new Vector3( -textboxWidth/2, textboxHeight/2-borderHeight, 0 );
		
		result[4] = new Vector3( -textboxWidth/2+borderWidth, textboxHeight/2, 0 );
		result[5] = new Vector3( textboxWidth/2-borderWidth, textboxHeight/2, 0 );
		result[6] = new Vector3( textboxWidth/2-borderWidth, textboxHeight/2-borderHeight, 0 );
		result[7] = new Vector3( -textboxWidth/2+borderWidth, textboxHeight/2-borderHeight, 0 );
		
		result[8] = new Vector3( textboxWidth/2-borderWidth, textboxHeight/2, 0 );
		result[9] = new Vector3( textboxWidth/2, textboxHeight/2, 0 );
		result[10] = new Vector3( textboxWidth/2, textboxHeight/2-borderHeight, 0 );
		result[11] = new Vector3( textboxWidth/2-borderWidth, textboxHeight/2-borderHeight, 0 );
		
		result[12] = new Vector3( -textboxWidth/2, textboxHeight/2-borderHeight, 0 );
		result[13] = new Vector3( -textboxWidth/2+borderWidth, textboxHeight/2-borderHeight, 0 );
		result[14] = new Vector3( -textboxWidth/2+borderWidth, -textboxHeight/2+borderHeight, 0 );
		result[15] = new Vector3( -textboxWidth/2, -textboxHeight/2+borderHeight, 0 );
		
		result[16] = new Vector3( -textboxWidth/2+borderWidth, textboxHeight/2-borderHeight, 0 );
		result[17] = new Vector3( textboxWidth/2-borderWidth, textboxHeight/2-borderHeight, 0 );
		result[18] = new Vector3( textboxWidth/2-borderWidth, -textboxHeight/2+borderHeight, 0 );
		result[19] = new Vector3( -textboxWidth/2+borderWidth, -textboxHeight/2+borderHeight, 0 );
		
		result[20] = new Vector3( textboxWidth/2-borderWidth, textboxHeight/2-borderHeight, 0 );
		result[21] = new Vector3( textboxWidth/2, textboxHeight/2-borderHeight, 0 );
		result[22] = new Vector3( textboxWidth/2, -textboxHeight/2+borderHeight, 0 );
		result[23] = new Vector3( textboxWidth/2-borderWidth, -textboxHeight/2+borderHeight, 0 );
		
		result[24] = new Vector3( -textboxWidth/2, -textboxHeight/2+borderHeight, 0 );
		result[25] = new Vector3( -textboxWidth/2+borderWidth, -textboxHeight/2+borderHeight, 0 );
		result[26] = new Vector3( -textboxWidth/2+borderWidth, -textboxHeight/2, 0 );
		result[27] = new Vector3( -textboxWidth/2, -textboxHeight/2, 0 );
		
		result[28] = new Vector3( -textboxWidth/2+borderWidth, -textboxHeight/2+borderHeight, 0 );
		result[29] = new Vector3( textboxWidth/2-borderWidth, -textboxHeight/2+borderHeight, 0 );
		result[30] = new Vector3( textboxWidth/2-borderWidth, -textboxHeight/2, 0 );
		result[31] = new Vector3( -textboxWidth/2+borderWidth, -textboxHeight/2, 0 );
		
		result[32] = new Vector3( textboxWidth/2-borderWidth, -textboxHeight/2+borderHeight, 0 );
		result[33] = new Vector3( textboxWidth/2, -textboxHeight/2+borderHeight, 0 );
		result[34] = new Vector3( textboxWidth/2, -textboxHeight/2, 0 );
		result[35] = new Vector3( textboxWidth/2-borderWidth, -textboxHeight/2, 0 );
		
		return result;
	}
	
	/// <summary>
	/// Every quad maps the full 0 to 1 texture square, so each submesh's material is stretched over
	/// its own piece rather than cut from one shared texture.
	/// </summary>
	private Vector2[] GetUVs ()
	{
		Vector2[] result = new Vector2[9*4];
		
		for ( int i = 0; i < 9; ++i ) {
			result[(i*4)+0] = new Vector2( 0.0f, 1.0f );
			result[(i*4)+1] = new Vector2( 1.0f, 1.0f );
			result[(i*4)+2] = new Vector2( 1.0f, 0.0f );
			result[(i*4)+3] = new Vector2( 0.0f, 0.0f );
		}
		
		return result;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetButtonUp("Fire1")) {
			Ray ray = cam.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			// Raycast reports only the nearest hit, so another collider in front of the button
			// takes the click.
			if ( Physics.Raycast( ray, out hit ) && hit.collider == collider)
			{
				isClicked = true;
				if(clickAction != null)
				{
					clickAction();
					isClicked = false;
				}
			}
		}
	}
}
