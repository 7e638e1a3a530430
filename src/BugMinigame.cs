/*
 * Runs one wandering bug target. Start builds a box collider under the main camera that copies the
 * bug's offset from its parent. It then moves the bug each unpaused frame until its unpaused
 * lifetime runs out or the game ends. PickDirection turns the bug at random intervals during the
 * first half of that time, and OnBugTapped swaps in a splat and counts the hit.
 */
using UnityEngine;
using System.Collections;

public class BugMinigame : MonoBehaviour {
	public Texture2D splatImage;
	Vector3 direction;
	/// <summary>
	/// Added to localPosition once per unpaused frame without scaling by Time.deltaTime; zero stops
	/// movement.
	/// </summary>
	float speed = 5.5f;
	float lifeTime = 7f;
	float timer=0;
	GameObject cloneCollider;
	private static int bugsCounter = 0;
    private void Awake(){
		bugsCounter++;
	}
	IEnumerator Start () {
		cloneCollider = new GameObject("bug clone collider");
		BoxCollider cloneBoxCollider = cloneCollider.AddComponent(typeof(BoxCollider)) as BoxCollider;
		cloneBoxCollider.size = new Vector3(cloneBoxCollider.size.x,cloneBoxCollider.size.y,0.1f);
		cloneCollider.transform.parent = Camera.main.transform;
		// Places the clone at the bug's world offset from its parent, pushed 5 units along the
		// camera's local forward axis.
		cloneCollider.transform.localPosition = transform.position - transform.parent.position + Vector3.forward * 5;
		cloneCollider.transform.rotation = Camera.main.transform.rotation;
		Vector2 dir2d = UnityEngine.Random.insideUnitCircle.normalized;
		direction = new Vector3(dir2d.x,dir2d.y,0f);
		transform.localScale = new Vector3(Mathf.Sign(direction.x)*Mathf.Abs(transform.localScale.x),transform.localScale.y,transform.localScale.z);
		StartCoroutine(PickDirection());
		while(timer<=lifeTime){
			if (GameStateManager.state == GameState.END) {
				Destroy(gameObject);
			}
			if (GameStateManager.state != GameState.PAUSE)
			{
				if (speed > 0)
				{
					transform.localPosition += direction * speed;
					cloneCollider.transform.localPosition = transform.position - transform.parent.position + Vector3.forward * 5;
					cloneCollider.transform.rotation = Camera.main.transform.rotation;
				}
				timer += Time.deltaTime;
			}
			yield return null;
		}
		Destroy(gameObject);
	}
	void Update(){
		if(Mathf.Abs(transform.localPosition.y)>200f){
			// Clamps y back to the ±200 edge and mirrors vertical motion. For example, y = 215
			// gives sign 200 and olddif 15, so y becomes 200 and the y part of direction flips.
			float sign = 200f*Mathf.Sign(transform.localPosition.y);
			float olddif = transform.localPosition.y - sign;
			transform.localPosition-=Vector3.up*olddif;
			direction = Vector3.Reflect(direction,Vector3.up);
			transform.localScale = new Vector3(Mathf.Sign(direction.x)*Mathf.Abs(transform.localScale.x),transform.localScale.y,transform.localScale.z);
		}
	}
	public IEnumerator PickDirection(){
		while(timer <= lifeTime/2){
			if (GameStateManager.state != GameState.PAUSE)
			{
				if (Mathf.Abs(transform.localPosition.y) > 200f)
				{
					// Outside the band, the bug aims back at its parent's origin, flattened to the
					// XY plane.
					direction = -transform.localPosition;
					direction = new Vector3(direction.x, direction.y, 0f).normalized;
				}
				else
				{
					int directSeed = UnityEngine.Random.Range(0, 2);
					if (directSeed == 0)
					{
						direction = Vector3.Reflect(direction, Vector3.up);
					}
					else
					{
						direction = Vector3.Reflect(direction, Vector3.right);
					}
				}
				transform.localScale = new Vector3(Mathf.Sign(direction.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
			}
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f,3f));
		}
	}
	public void OnBugTapped(){
		UITexture tex = GetComponent<UITexture>();
		GetComponent<UITextureAnimator>().enabled=false;
		tex.mainTexture = splatImage;
		tex.width = 321;
		tex.height = 291;
		transform.localScale = Vector3.one*0.55f;
		tex.SetDirty();
		tex.MarkAsChanged();
		speed = 0f;
		// Leaves 2 seconds of unpaused time before Start's loop ends and destroys the splat.
		timer = lifeTime-2f;
		Logic.targetPopped++ ;
		// Disabling both colliders keeps the splat from being tapped and counted again.
		collider.enabled = false;
		if(cloneCollider!=null&&cloneCollider.collider!=null){
			cloneCollider.collider.enabled = false;
		}
	}
	void OnDestroy(){
		Destroy(cloneCollider);
		bugsCounter--;
	}
}
