using UnityEngine;

public class MaterialAnimator : MonoBehaviour {

	public Material[] materials;
	public int frameRate = 5;
	
	public void  Update (){
		// Picks the material by frame count, e.g. frameRate 5 with 4 materials cycles indices
		// 0,1,2,3 every frame; an empty array divides by zero.
		int index = frameRate*Time.frameCount % materials.Length;
		renderer.sharedMaterial = materials[index];
	}
}
