using UnityEngine;

public class FriendScorePanel : MonoBehaviour {


    public GameObject friendEntryPrefab;
	
    /// <summary>
    /// Rebuilds the rows from the active level's friend scores each time the panel is shown.
    /// Destroy is deferred, so old rows still exist when Reposition runs.
    /// </summary>
    void OnEnable()
    {
        foreach(Transform entry in transform)
        {
            GameObject.Destroy(entry.gameObject);
        }

        foreach (FriendScoreEntry entry in LevelManager.activeLevel.friendScores)
        {
            GameObject entryLabel = (GameObject)GameObject.Instantiate(friendEntryPrefab);
            entryLabel.transform.parent = transform;
            entryLabel.transform.localScale = new Vector3(1, 1, 1);

        }
        GetComponent<UIGrid>().Reposition();
        
    }



    void Update()
    {
        
    }
}
