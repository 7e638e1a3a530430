using UnityEngine;

public class FriendScorePanel : MonoBehaviour {


    public GameObject friendEntryPrefab;
	
    /// <summary>
    /// Rebuilds the rows from the active level's friend scores each time the panel is shown.
    /// Destroy is deferred, so old rows are switched off first and the grid lays out only the new ones.
    /// </summary>
    void OnEnable()
    {
        foreach(Transform entry in transform)
        {
            entry.gameObject.SetActive(false);
            GameObject.Destroy(entry.gameObject);
        }

        foreach (FriendScoreEntry entry in LevelManager.activeLevel.friendScores)
        {
            GameObject entryLabel = (GameObject)GameObject.Instantiate(friendEntryPrefab);
            entryLabel.transform.parent = transform;
            entryLabel.transform.localScale = new Vector3(1, 1, 1);
            entryLabel.GetComponentInChildren<UILabel>().text = entry.friendname + " " + entry.score;

        }
        GetComponent<UIGrid>().Reposition();
        
    }



    void Update()
    {
        
    }
}
