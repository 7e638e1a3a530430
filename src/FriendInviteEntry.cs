/*
 * Backs one row of a friend invite list. toggleSelected flips the selection, shows it on whichever
 * check mark objects are set, and keeps MassInviteScreen.selectedList in step by adding or
 * removing fbID. grayOut dims and disables the row, and recover restores it; the row is reached as
 * the grandparent of each check mark.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendInviteEntry {

    public string fbID;
    public string name;
    public string forceImageUrl;
    public bool selected;
	public bool installed = false;

    public GameObject checkMark;
    public GameObject checkMarkPlayfriends;

    public void toggleSelected()
    {
        // Rows without any check mark cannot be selected, so they never enter the shared selected
        // list.
        if (checkMark == null && checkMarkPlayfriends == null)
            return;
        selected = !selected;
        if (checkMark != null) checkMark.SetActive(selected);
        if (checkMarkPlayfriends != null) checkMarkPlayfriends.SetActive(selected);
        if(selected==true)
        {

            MassInviteScreen.selectedList.Add(fbID);
        }else{
            MassInviteScreen.selectedList.Remove(fbID);
        }
    }

    public void recover()
    {
        if (checkMark != null)
        {
            checkMark.transform.parent.parent.GetComponent<UIPanel>().alpha = 1f;
            checkMark.transform.parent.parent.GetComponent<UIButton>().enabled =true;

        }
        if (checkMarkPlayfriends != null)
        {
            checkMarkPlayfriends.transform.parent.parent.GetComponent<UIPanel>().alpha = 1f;
            checkMarkPlayfriends.transform.parent.parent.GetComponent<UIButton>().enabled = true;
        }
    }

    public void grayOut()
    {
        if (checkMark != null)
        {
            // Only grayOut turns off the check texture component; recover leaves it off, while
            // toggleSelected works on the object's active state.
            checkMark.GetComponent<UITexture>().enabled = false;
            checkMark.transform.parent.parent.GetComponent<UIPanel>().alpha = 0.5f;
            checkMark.transform.parent.parent.GetComponent<UIButton>().enabled = false;
        
        }
        if (checkMarkPlayfriends != null)
        {
            checkMarkPlayfriends.GetComponent<UITexture>().enabled = false;
            checkMarkPlayfriends.transform.parent.parent.GetComponent<UIPanel>().alpha = 0.5f;
            checkMarkPlayfriends.transform.parent.parent.GetComponent<UIButton>().enabled = false;
        }
    }
}
