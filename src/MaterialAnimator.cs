using UnityEngine;

public class MaterialAnimator : MonoBehaviour {

	public Material[] materials;
	public int frameRate = 5;
	
	public void  Update (){
		// Shows frameRate materials a second, e.g. frameRate 5 with 4 materials cycles indices
		// 0,1,2,3 every 0.8 s; an empty array divides by zero.
		int index = (int)(Time.time * frameRate) % materials.Length;
		renderer.sharedMaterial = materials[index];
	}
}
