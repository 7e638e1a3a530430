using UnityEngine;

public class InboxBadge : MonoBehaviour {


	// Use this for initialization
    public static InboxBadge instance;
	
	void Start () {
        instance = this;
    }

    void OnEnable()
    {
        instance = this;
        refreshBadge();
    }
    /// <summary>
    /// Shows the badge only when there are social offers and hides it at zero. Nothing is done
    /// until MailList has loaded, even though the count comes from socialOffers.
    /// </summary>
    public void refreshBadge(){
        
        if(MailManager.MailList == null)
            return;
        int offerCount = SocialManager.socialOffers.Count;
        GetComponent<UITexture>().enabled = offerCount>0; 
        // if the text of the badge is not displayed return without an error
        if (GetComponentInChildren<UILabel>()==null )
            return;
        GetComponentInChildren<UILabel>().enabled = offerCount>0; 
        GetComponentInChildren<UILabel>().text = offerCount.ToString();
    }
}
