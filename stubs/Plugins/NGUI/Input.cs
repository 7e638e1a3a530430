// Stand-in for NGUI's input widgets (outside UI library): UIInput (typed text shown on its label) and
// UIPopupList (a list of choices; choosing one runs onChange).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";

	// Host-facing: the typed text. Setting it shows it on the label and runs onChange when it changed.
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (label != null) label.text = value;
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue;

	// Host-facing: the chosen item. Setting a different one runs onChange.
	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}
