/*
 * Holds one friend's id, name, flag and row UI components.
 */
using UnityEngine;

public class FriendButton {

    public int id=-1;
    public bool playsCCB;

    public UILabel nameLabel;
    public UIDragScrollView drag;

    public string name = "bobby";
}
