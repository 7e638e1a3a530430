/*
 * Holds one friend's score, display name and fbid for a level.
 */
using UnityEngine;

public class FriendScoreEntry
{

    public int score;
    public string friendname;
    public string fbid;
}
