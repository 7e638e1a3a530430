/*
 * Shows one character's details and drives its upgrade button. OnEnable looks up the character
 * named by the static focusCharString and stores it in the static charToFocus. It then fills in
 * the name, portrait and next level and plays the greeting. SetStrings, Update and
 * upgradeCharacters all read charToFocus, so OnEnable must run first. SetStrings picks the
 * description and button by state: under research (skip for a rush cost), unlocked (upgrade) or
 * locked. Update repaints the background and research countdown each frame. upgradeCharacters
 * rushes the current research with netrinos, asks to spend coins to start research, or explains
 * why it can't.
 */
using System;
using UnityEngine;

public class CharInspectorScreen : MonoBehaviour, ILocalizable {

	public static string focusCharString;
	private static Talbenia charToFocus;
	public UILabel charNameDisplay;

	public UITexture characterDisplay;
	public PortraitRenderer charRenderer;
	public UILabel descriptLabel;
	public UILabel buttonLabel;
	public UITexture bgUITexture;
	public Texture[] currencyIcons;
	public Texture[] buttonsImgs;
	public UILabel upgradeLevelLabel;
	public UILabel stateInfoLabel;
	public UITexture currencyUITexture;
	public UITexture buttonUITexture;

	void ILocalizable.SetStrings() {
        // Falls back to the raw key; the checks below all run in order, so a later match wins,
        // e.g. a key containing both _E_ and _BOT_RED ends with the binary red text.
        string desc = charToFocus.CharacterKey;

        if (charToFocus.CharacterKey.Contains("_E_"))
            desc = LocalizationManager.GetFromKey("CHARINFO_ALPHA_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_PRIMER_"))
            desc = LocalizationManager.GetFromKey("CHARINFO_PRIMER_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_OC_"))
            desc = LocalizationManager.GetFromKey("CHARINFO_OVERCLOCKER_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_BOT_RED"))
            desc = LocalizationManager.GetFromKey("CHARINFO_BINARY_RED_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_BOT_PURPLE"))
            desc = LocalizationManager.GetFromKey("CHARINFO_BINARY_PURPLE_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_BOT_BLUE"))
            desc = LocalizationManager.GetFromKey("CHARINFO_BINARY_BLUE_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_BOT_GREEN"))
            desc = LocalizationManager.GetFromKey("CHARINFO_BINARY_GREEN_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_BOT_PINK"))
            desc = LocalizationManager.GetFromKey("CHARINFO_BINARY_PINK_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_BOT_ORANGE"))
            desc = LocalizationManager.GetFromKey("CHARINFO_BINARY_ORANGE_UNLOCKED");
        if (charToFocus.CharacterKey.Contains("_BOT_YELLOW"))
            desc = LocalizationManager.GetFromKey("CHARINFO_BINARY_YELLOW_UNLOCKED");

        // Default look first; the research branch below is the only one that turns these back on.
        buttonUITexture.mainTexture = buttonsImgs[0];
        stateInfoLabel.gameObject.SetActive(false);
        currencyUITexture.gameObject.SetActive(false);

        if (TalbeniaResearchManager.researchTarget == charToFocus.CharacterKey) {
            buttonLabel.text = LocalizationManager.GetFromKey("BUTTON_SKIPUPGRADE") + ": " + charToFocus.rushResearchGemCost;
            buttonUITexture.mainTexture = buttonsImgs[1];
            stateInfoLabel.gameObject.SetActive(true);
            currencyUITexture.gameObject.SetActive(true);
            // Only the currency string netroleum picks icon 1; any other value, null included,
            // picks icon 0.
            switch (charToFocus.rushResearchCurrency) {
                case "netroleum":
                    currencyUITexture.mainTexture = currencyIcons[1];
                    break;
                default:
                    currencyUITexture.mainTexture = currencyIcons[0];
                    break;
            }
		} else if (!charToFocus.locked) {
			buttonLabel.text = LocalizationManager.GetFromKey("BUTTON_UPGRADE");
			// OnEnable hides this row, so it shows only for unlocked characters not under
			// research.
			upgradeLevelLabel.transform.parent.gameObject.SetActive(true);
		} else {
			buttonLabel.text = LocalizationManager.GetFromKey("BUTTON_LOCKED");
			desc = "This character is locked.";
		}

        descriptLabel.text = desc;

    }

	private void OnEnable() {
        // Without a focus key, the screen keeps whichever character was focused before.
        if (focusCharString == null)
            return;
        //HACK: Hidden flicker when changing levels
		upgradeLevelLabel.transform.parent.gameObject.SetActive(false);
		charToFocus = TalbeniaManager.TalbeniaCollection[focusCharString];
		charNameDisplay.text = charToFocus.Name;
		charToFocus.speakSound("hello");
		charRenderer.AssignToTalbenia(charToFocus, true);
		// Shows the level after the current one, e.g. level 2 displays 3.
		upgradeLevelLabel.text = "" + (TalbeniaManager.sharedTalbeniaManager.characterLevel(focusCharString) + 1);
		MenuTransition.Open(gameObject);
	}

	private void Update() {
		Color targetColor = Color.white;
		// Colors are reset every frame, so leaving the research state restores the default look on
		// the next frame.
		descriptLabel.color = new Color(0.058f, 0.19f, 0.23f, 1f);
		stateInfoLabel.color = new Color(0.058f, 0.19f, 0.23f, 1f);
		if (TalbeniaResearchManager.researchTarget == charToFocus.CharacterKey) {
			stateInfoLabel.text = "Researching (" + TalbeniaManager.sharedManager().researchTimeLeft(charToFocus.CharacterKey) + ")";
			targetColor = Color.magenta;
			descriptLabel.color = Color.white;
			stateInfoLabel.color = Color.white;
		}
		bgUITexture.color = targetColor;
	}

	public void upgradeCharacters() {

		if (charToFocus.locked) {
			NGUIManager.instance.popup("This character is locked.", "Locked");
			// The screen closes right after the popup opens.
			NGUIManager.instance.closeScreen();
			return;
		}

        if (TalbeniaResearchManager.researchTarget == charToFocus.CharacterKey) {
            NGUIManager.instance.popup(LocalizationManager.GetFromKey("SKIPUPGRADE_POPUP_DESC"), LocalizationManager.GetFromKey("SKIPUPGRADE_POPUP_HEADER"), currencyIcons[1], delegate {
                if (Statistics.globalStats.RemoveNetrinos(charToFocus.rushResearchGemCost, false)) {
                    TalbeniaManager.sharedManager().rushResearch(TalbeniaResearchManager.researchTarget);
                }
                else {
                    NGUIManager.instance.popup(LocalizationManager.GetFromKey("NOTENOUGHNETRINO_DESC"), LocalizationManager.GetFromKey("NOTENOUGHNETRINO_HEADER"), Resources.Load<Texture2D>("storeicons/Nutrinos_xxs"), delegate {
                        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Store, "Screen - Shop");
                    });
                }
                // Runs whether or not the netrinos were removed, after any shortage popup is
                // opened.
                NGUIManager.instance.closeScreen();
            });
            // Stops here so a character under research never reaches the coin upgrade path.
            return;
        }

		if (charToFocus.upgradable) {
			System.Action confirmation = delegate {
				// Make sure the player still has the money if using another currency (this function is run once)
				System.Action onBoughtAction = delegate {
					TalbeniaManager.sharedManager().startTalbeniaResearch(charToFocus);
				};
				// Research starts once the coins are removed, or after netrinos pay for the missing coins.
				if (Statistics.globalStats.RemoveCoins(charToFocus.regularResearchCoinCost, resultAction: onBoughtAction)) onBoughtAction();
				NGUIManager.instance.closeScreen();
			};
			// The coin spend runs only as this popup's confirm callback.
			NGUIManager.instance.popup("Would you like to spend " + charToFocus.regularResearchCoinCost + " Chipcoins on upgrading " + charToFocus.Name + "?", "Character upgrades", currencyIcons[0], confirmation);
		} else {
			// Reached when the character is unlocked, not under research and not upgradable.
			MenuManager.mainMenuManager.showPopup(MenuManager.Popup.Custom, "You need a higher level core if you want to upgrade this character.");
		}
	}
}
