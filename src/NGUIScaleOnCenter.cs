/*
 * Highlights whichever child a sibling UICenterOnChild centers. Each onCenter call resets every
 * child to unit scale with its highlight off, then turns on the centered child's highlight and
 * grows it.
 */
using UnityEngine;
using System.Collections;

public class NGUIScaleOnCenter : MonoBehaviour {
    
    private UICenterOnChild onCenterChild;
    
    private void Start()
    {
        onCenterChild = GetComponent<UICenterOnChild>();
        onCenterChild.onCenter = delegate(GameObject centered)
        {
            StartCoroutine(ScalingUp(centered.transform));
        };
    }
    
    private IEnumerator ScalingUp(Transform center)
    {
        float time = 0;
        for(int i = 0, imax = transform.childCount; i < imax; i++)
        {
            transform.GetChild(i).localScale = Vector3.one;
            transform.GetChild(i).FindChild("BackgroundHighlight").gameObject.SetActive(false);
        }   
        center.FindChild("BackgroundHighlight").gameObject.SetActive(true);
        
        while(time < .5f)
        {
            // Scale compounds by 1% per frame for half a second; at 60 fps that is about 30
            // frames, reaching roughly 1.35.
            center.localScale *= 1.01f;
            time += Time.deltaTime;
            yield return null;
        }
    }
}
