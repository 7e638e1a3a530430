/*
 * Presents a newly unlocked character when the screen starts. It looks up the stored key in the
 * collection, sets the headline to the character's name and the description from substrings of its
 * key, plays its hello sound and assigns the portrait. A static flag read on disable can then
 * repopulate the map once.
 */
using System;
using UnityEngine;

/// <summary>
/// Shows the character stored in TalbeniaManager.lastUnlockedCharacter and consumes it.
/// </summary>
public class UnlockCharacterScreen : MonoBehaviour, ILocalizable
{
	public static UnlockCharacterScreen instance = null;
	public PortraitRenderer charPortrait;
	public UILabel headlineLabel;
	public UILabel descLabel;
	public UILabel buttonLabel;
	/// <summary>
	/// Set only for the SetStrings call inside displayCharacter and cleared right after it, so any
	/// later SetStrings call finds null and returns.
	/// </summary>
	private Talbenia charToFocus;
	public static bool updateMapAfter = false;

	void ILocalizable.SetStrings()
	{
		if (this.charToFocus == null)
		{
			return;
		}
		// The raw key is the fallback text, and each matching substring below overwrites it, so
		// later tests win: a key containing both _BOT_RED and BOT_BLOCKPOP shows the block-pop
		// text.
		string text = this.charToFocus.CharacterKey;
		if (this.charToFocus.CharacterKey.Contains("_E_"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_ALPHA_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_PRIMER_"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_PRIMER_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_OC_"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_OVERCLOCKER_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_BOT_RED"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_BINARY_RED_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_BOT_PURPLE"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_BINARY_PURPLE_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_BOT_BLUE"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_BINARY_BLUE_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_BOT_GREEN"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_BINARY_GREEN_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_BOT_PINK"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_BINARY_PINK_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_BOT_ORANGE"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_BINARY_ORANGE_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("_BOT_YELLOW"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_BINARY_YELLOW_UNLOCKED");
		}
		if (this.charToFocus.CharacterKey.Contains("BOT_BLOCKPOP"))
		{
			text = LocalizationManager.GetFromKey("CHARINFO_BOT_BLOCKPOP_UNLOCKED");
		}
		this.descLabel.text = text;
		this.headlineLabel.text = this.charToFocus.Name;
	}

	private void Start()
	{
		UnlockCharacterScreen.instance = this;
		this.displayCharacter();
	}

	private void OnEnable()
	{
		MenuTransition.Open(base.gameObject);
	}

	public void displayCharacter()
	{
		// A missing manager, key, collection or entry ends the method silently or with a log,
		// leaving the labels and portrait unchanged.
		if (TalbeniaManager.sharedTalbeniaManager == null)
		{
			return;
		}
		string characterKey = TalbeniaManager.lastUnlockedCharacter;
		if (characterKey == null)
		{
			UnityEngine.Debug.Log("No char key " + TalbeniaManager.lastUnlockedCharacter);
			return;
		}
		if (TalbeniaManager.TalbeniaCollection == null)
		{
			return;
		}
		if (!TalbeniaManager.TalbeniaCollection.ContainsKey(characterKey))
		{
			UnityEngine.Debug.Log(characterKey + " NOT FOUND");
			return;
		}
		Talbenia charToFocus = this.charToFocus = TalbeniaManager.TalbeniaCollection[characterKey];
		((ILocalizable)this).SetStrings();
		this.charToFocus = null;
		charToFocus.speakSound("hello");
		this.charPortrait.AssignToTalbenia(charToFocus, true);
		// Once cleared, a later call shows nothing new until another unlock stores a key.
		TalbeniaManager.lastUnlockedCharacter = null;
	}

	public void closeScreen()
	{
		NGUIManager.instance.closeScreen();
	}

	private void OnDisable()
	{
		if (UnlockCharacterScreen.updateMapAfter)
		{
			// The flag is cleared before popuplateMap, so each setting causes a single
			// repopulation.
			UnlockCharacterScreen.updateMapAfter = false;
			NGUImap.instance.popuplateMap();
		}
	}
}
