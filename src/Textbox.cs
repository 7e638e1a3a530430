/*
 * Builds a nine-slice rectangle mesh centred on the object: four corner quads sized borderWidth by
 * borderHeight, four edge strips and a centre quad, each in its own submesh so it can take its own
 * material slot. A box collider is sized to the whole rectangle. Each frame, releasing Fire1 casts
 * a ray from cam through the mouse, and isClicked is set when the first hit is this object's
 * collider. Rebuild repeats Start's construction after destroying the old mesh, so changes to the
 * size fields appear. isClicked is reset only by Start and Rebuild.
 */
using UnityEngine;

public class Textbox : MonoBehaviour {
	public float borderWidth = 0.4f;
	public float borderHeight = 0.4f;
	public float textboxWidth = 6f;
	public float textboxHeight = 4f;
	public Font font;
	public Material fontMaterial;
	
	private Mesh textBox;
	public Camera cam;
	public bool isClicked;
	
	void Start(){
		textBox = new Mesh();
		GetComponent<MeshFilter>().mesh = textBox;
		BoxCollider coll = GetComponent<BoxCollider>();
		textBox.vertices = GetVertices();
		textBox.uv = GetUVs();
		// One submesh per quad, and quad i owns vertices i*4 to i*4+3.
		textBox.subMeshCount = 9;
		for(int i = 0; i < 9; i++){
			int[] tri = new int[6];
			// Each quad is split into triangles (0,1,2) and (0,2,3). The vertices run top-left,
			// top-right, bottom-right, bottom-left, which winds clockwise when viewed from
			// negative z.
			tri[0] = i*4;
			tri[1] = i*4+1;
			tri[2] = i*4+2;
			tri[3] = i*4;
			tri[4] = i*4+2;
			tri[5] = i*4+3;
			textBox.SetTriangles(tri, i);
		}
		// The collider covers the full width and height, borders included, with a depth of 0.1.
		coll.size = new Vector3(textboxWidth, textboxHeight, 0.1f);
		isClicked = false;
	}
	
	public void Rebuild(){
		// The old mesh is destroyed before a new one replaces it in the MeshFilter, so it is not
		// left behind.
		Destroy(textBox);
		textBox = new Mesh();
		GetComponent<MeshFilter>().mesh = textBox;
		BoxCollider coll = GetComponent<BoxCollider>();
		textBox.vertices = GetVertices();
		textBox.uv = GetUVs();
		textBox.subMeshCount = 9;
		for(int i = 0; i < 9; i++){
			int[] tri = new int[6];
			tri[0] = i*4;
			tri[1] = i*4+1;
			tri[2] = i*4+2;
			tri[3] = i*4;
			tri[4] = i*4+2;
			tri[5] = i*4+3;
			textBox.SetTriangles(tri, i);
		}
		coll.size = new Vector3(textboxWidth, textboxHeight, 0.1f);
		isClicked = false;
	}
	
	private Vector3[] GetVertices(){
		// 36 vertices, four per quad. Shared corners are repeated so each quad carries its own
		// UVs. With the defaults 6 by 4 and a border of 0.4, the top-left corner spans x -3 to
		// -2.6 and y 2 to 1.6.
		Vector3[] vertices = new Vector3[36];
		//top left
		vertices[0] = new Vector3(-textboxWidth/2f, textboxHeight/2f, 0f);
		vertices[1] = new Vector3(-textboxWidth/2f + borderWidth, textboxHeight/2f, 0f);
		vertices[2] = new Vector3(-textboxWidth/2f + borderWidth, textboxHeight/2f-borderHeight, 0f);
		vertices[3] = new Vector3(-textboxWidth/2f, textboxHeight/2f-borderHeight, 0f);
		
		//top middle
		vertices[4] = new Vector3(-textboxWidth/2f + borderWidth, textboxHeight/2f, 0f);
		vertices[5] = new Vector3(textboxWidth/2f - borderWidth, textboxHeight/2f, 0f);
		vertices[6] = new Vector3(textboxWidth/2f - borderWidth, textboxHeight/2f-borderHeight, 0f);
		vertices[7] = new Vector3(-textboxWidth/2f + borderWidth, textboxHeight/2f-borderHeight, 0f);
		
		//top right
		vertices[8] = new Vector3(textboxWidth/2f - borderWidth, textboxHeight/2f, 0f);
		vertices[9] = new Vector3(textboxWidth/2f, textboxHeight/2f, 0f);
		vertices[10] = new Vector3(textboxWidth/2f, textboxHeight/2f-borderHeight, 0f);
		vertices[11] = new Vector3(textboxWidth/2f - borderWidth, textboxHeight/2f-borderHeight, 0f);
		
		//middle left
		vertices[12] = new Vector3(-textboxWidth/2f, textboxHeight/2f-borderHeight, 0f);
		vertices[13] = new Vector3(-textboxWidth/2f + borderWidth, textboxHeight/2f-borderHeight, 0f);
		vertices[14] = new Vector3(-textboxWidth/2f + borderWidth, -textboxHeight/2f+borderHeight, 0f);
		vertices[15] = new Vector3(-textboxWidth/2f, -textboxHeight/2f+borderHeight, 0f);
		
		//middle middle
		vertices[16] = new Vector3(-textboxWidth/2f + borderWidth, textboxHeight/2f-borderHeight, 0f);
		vertices[17] = new Vector3(textboxWidth/2f - borderWidth, textboxHeight/2f-borderHeight, 0f);
		vertices[18] = new Vector3(textboxWidth/2f - borderWidth, -textboxHeight/2f+borderHeight, 0f);
		vertices[19] = new Vector3(-textboxWidth/2f + borderWidth, -textboxHeight/2f+borderHeight, 0f);
		
		//middle right
		vertices[20] = new Vector3(textboxWidth/2f - borderWidth, textboxHeight/2f-borderHeight, 0f);
		vertices[21] = new Vector3(textboxWidth/2f, textboxHeight/2f-borderHeight, 0f);
		vertices[22] = new Vector3(textboxWidth/2f, -textboxHeight/2f+borderHeight, 0f);
		vertices[23] = new Vector3(textboxWidth/2f - borderWidth, -textboxHeight/2f+borderHeight, 0f);
		
		//bottom left
		vertices[24] = new Vector3(-textboxWidth/2f, -textboxHeight/2f+borderHeight, 0f);
		vertices[25] = new Vector3(-textboxWidth/2f + borderWidth, -textboxHeight/2f+borderHeight, 0f);
		vertices[26] = new Vector3(-textboxWidth/2f + borderWidth, -textboxHeight/2f, 0f);
		vertices[27] = new Vector3(-textboxWidth/2f, -textboxHeight/2f, 0f);
		
		//bottom middle
		vertices[28] = new Vector3(-textboxWidth/2f + borderWidth, -textboxHeight/2f+borderHeight, 0f);
		vertices[29] = new Vector3(textboxWidth/2f - borderWidth, -textboxHeight/2f+borderHeight, 0f);
		vertices[30] = new Vector3(textboxWidth/2f - borderWidth, -textboxHeight/2f, 0f);
		vertices[31] = new Vector3(-textboxWidth/2f + borderWidth, -textboxHeight/2f, 0f);
		
		//bottom right
		vertices[32] = new Vector3(textboxWidth/2f - borderWidth, -textboxHeight/2f+borderHeight, 0f);
		vertices[33] = new Vector3(textboxWidth/2f, -textboxHeight/2f+borderHeight, 0f);
		vertices[34] = new Vector3(textboxWidth/2f, -textboxHeight/2f, 0f);
		vertices[35] = new Vector3(textboxWidth/2f - borderWidth, -textboxHeight/2f, 0f);
		return vertices;
	}
	
	private Vector2[] GetUVs(){
		Vector2[] uvs = new Vector2[36];
		for(int i = 0; i<9; i++){
			// Every quad maps the full 0 to 1 texture range, so the texture is stretched over each
			// region separately, whatever its size.
			uvs[i*4] = new Vector2(0f, 1f);
			uvs[i*4+1] = new Vector2(1f, 1f);
			uvs[i*4+2] = new Vector2(1f, 0f);
			uvs[i*4+3] = new Vector2(0f, 0f);
		}
		
		return uvs;
	}
	
	private void Update(){
		// Acts on release rather than press, using the mouse position as the screen point.
		if(Input.GetButtonUp("Fire1")){
		        Ray ray = cam.ScreenPointToRay (Input.mousePosition);
		        RaycastHit hit;
		        if (Physics.Raycast (ray, out hit)) {
		            // Only the nearest hit counts, so another collider in front of this one blocks
		            // the click.
		            if (hit.collider == collider) {
		                isClicked = true;
		            }
		        }
		}
	}
}
