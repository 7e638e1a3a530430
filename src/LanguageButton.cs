/*
 * Each language button shows its checkmark only while the current language equals its own. A tap
 * switches the language if it differs, then refreshes every listed button, so the old choice loses
 * its mark and the new one gains it. Enabling a button also refreshes its mark.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
	public string language;
	public GameObject checkmark;
	/// <summary>
	/// Static; a button is listed from Awake until it is destroyed.
	/// </summary>
	public static List<LanguageButton> buttonList = new List<LanguageButton>();

	private void Awake()
	{
		LanguageButton.buttonList.Add(this);
	}

	private void OnDestroy()
	{
		LanguageButton.buttonList.Remove(this);
	}

	public void OnEnable()
	{
		this.updateCheckmark();
	}

	public void OnTap()
	{
		if (LocalizationManager.currentLanguage != this.language)
		{
			LocalizationManager.changeLanguage(this.language);
		}
		foreach (LanguageButton current in LanguageButton.buttonList)
		{
			current.updateCheckmark();
		}
	}

	public void updateCheckmark()
	{
		if (LocalizationManager.currentLanguage == this.language)
		{
			this.checkmark.SetActive(true);
		}
		else
		{
			this.checkmark.SetActive(false);
		}
	}
}
