/*
 * Runs in the editor too. It rounds index, clamps it to the texture range, and swaps the target's
 * texture only when that slot changes and is not null.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITextureHandler : MonoBehaviour {

	public Texture[] textures;
	public UITexture target;
	
	public float index;
	public int currentTexIndex;

	void Update () {
		int i = Mathf.RoundToInt(index);
		i = Mathf.Min( i, textures.Length-1 );
		i = Mathf.Max(i,0);
		if ( currentTexIndex != i && textures.Length > i && textures[i] != null ) {
			target.mainTexture = textures[i];
			currentTexIndex = i;
			target.SetDirty(); //now!
			target.MarkAsChanged(); //not now, but when it renders
		}
	}
}
