/*
 * Fills one information page from the static informationPage key, which is set before the page's
 * object is enabled. Each enable refreshes textures, sizes, positions, label texts and the button
 * action, then may turn on the CoreView or PickWeapons object and opens the menu through
 * MenuTransition. UpdateVisuals picks one of four layouts: character, weapon, power weapon, or
 * super-charge for every other key. Power weapon pages build a button action that spends netrinos
 * for three charge tokens and saves the count in PlayerPrefs under a key built from talbeniaClass.
 */
using System;
using UnityEngine;

public class CharacterInfoScreen : MonoBehaviour
{
	/// <summary>
	/// Indexed by layout: 0 character, 1 weapon, 2 power weapon, 3 super-charge, so the
	/// super-charge layout needs at least four entries.
	/// </summary>
	public UnityEngine.Texture[] bgTextures;

	public UnityEngine.Texture[] characterTextures;

	/// <summary>
	/// Index 0 blockpop, 1 wildcard, 2 chromabomb; the weapon pages read these without a length
	/// check, so all three must be present.
	/// </summary>
	public UnityEngine.Texture[] gunTextures;

	/// <summary>
	/// Index 0 alp, 1 prim, 2 clock, used by both the power weapon pages and
	/// GetProWeaponTextureFromClass.
	/// </summary>
	public UnityEngine.Texture[] superWeaponTextures;

	/// <summary>
	/// Same order as gunTextures; a missing or null entry leaves gunRebus with whatever texture it
	/// had before.
	/// </summary>
	public UnityEngine.Texture[] rebusTextures;

	/// <summary>
	/// Index 0 is the button art for the character, weapon and super-charge layouts; index 1 is
	/// used only on power weapon pages.
	/// </summary>
	public UnityEngine.Texture[] buttonTextures;

	public UnityEngine.Texture superChargeTexture;

	/// <summary>
	/// Set in Awake, so it refers to the last instance to wake.
	/// </summary>
	public static CharacterInfoScreen instance;

	public UITexture background;

	public UITexture portrait;

	public UITexture gunRebus;

	public UITexture shadow;

	public UITexture buttonUITexture;

	public UILabel textLabel0;

	public UILabel textLabel1;

	public UILabel textLabel2;

	public UILabel textLabel3;

	public UILabel textLabel4;

	public GameObject netrinoIcon;

	public GameObject x3Label;

	public GameObject exampleLabel;

	public UIButton button;

	public static int returnPage = -1;

	/// <summary>
	/// Selects the page; when it is null UpdateVisuals changes nothing, but OnEnable still handles
	/// the extra views and opens the menu.
	/// </summary>
	public static string informationPage;

	/// <summary>
	/// Used on power weapon pages for the PlayerPrefs token keys and the UpgradesManager price and
	/// quantity lookups.
	/// </summary>
	public static string talbeniaClass;

	/// <summary>
	/// Handed to PortraitRenderer only on the three character pages.
	/// </summary>
	public static Talbenia talbenia;

	/// <summary>
	/// Rebuilt on every power weapon refresh and then assigned to the button, so it always acts for
	/// the page last shown.
	/// </summary>
	private Action chargeAction;

	/// <summary>
	/// One-shot request read by the next OnEnable; honouring either request clears both flags, and
	/// showCore wins when both are set.
	/// </summary>
	public static bool showCore;

	public static bool showWeaponSelect;

	public static string returnPageString;

	public CharacterInfoScreen()
	{
	}

	private void Awake()
	{
		CharacterInfoScreen.instance = this;
	}

	private void OnEnable()
	{
		// Runs before the extra views turn on and before MenuTransition opens the object, so the
		// page is already filled when it appears.
		this.UpdateVisuals();
		if (CharacterInfoScreen.showCore)
		{
			if (CoreView.instance != null)
			{
				CoreView.instance.gameObject.SetActive(true);
			}
			CharacterInfoScreen.showCore = false;
			CharacterInfoScreen.showWeaponSelect = false;
		}
		else if (CharacterInfoScreen.showWeaponSelect)
		{
			if (PickWeapons.instance != null)
			{
				PickWeapons.instance.gameObject.SetActive(true);
			}
			CharacterInfoScreen.showCore = false;
			CharacterInfoScreen.showWeaponSelect = false;
		}
		MenuTransition.Open(base.gameObject);
	}

	/// <summary>
	/// Returns the same key for any argument, including the default empty string; the power weapon
	/// cases in UpdateVisuals use that same literal.
	/// </summary>
	public static string GetPurchaseKeyFromClass(string character = "")
	{
		return "PURCHASE_SUCCESS";
	}

	/// <summary>
	/// Maps alp, prim and clock to superWeaponTextures 0, 1 and 2; any other string, the empty
	/// default and null all give null.
	/// </summary>
	public Texture GetProWeaponTextureFromClass(string character = "")
	{
		if (character != null)
		{
			if (character == "alp")
			{
				return this.superWeaponTextures[0];
			}
			else if (character == "prim")
			{
				return this.superWeaponTextures[1];
			}
			else if (character == "clock")
			{
				return this.superWeaponTextures[2];
			}
		}
		return null;
	}

	public void UpdateVisuals()
	{
		if (CharacterInfoScreen.informationPage == null)
		{
			return;
		}
		// Resets scale and unassigns the renderer before the switch, since only character pages
		// reassign it and scale to 1.4; without this a weapon page after a character page would
		// keep the enlarged portrait.
		this.portrait.transform.localScale = Vector3.one;
		this.portrait.GetComponent<PortraitRenderer>().UnAssignTalbenia();
		string keyPrefix = "CORE_INFO_";
		// At most one of these is set; none set means the super-charge layout.
		bool isCharacterPage = false;
		bool isWeaponPage = false;
		bool isPowerWeaponPage = false;
		// The short character name and the purchase message key, used only by power weapon pages.
		string characterShortName = string.Empty;
		string purchaseMessageKey = string.Empty;
		string key = CharacterInfoScreen.informationPage;
		if (key != null)
		{
			switch (key)
			{
				case "alp":
				{
					this.portrait.GetComponent<PortraitRenderer>().AssignToTalbenia(CharacterInfoScreen.talbenia, true);
					this.portrait.transform.localScale = Vector3.one * 1.4f;
					keyPrefix = string.Concat(keyPrefix, "ALPHA");
					isCharacterPage = true;
					break;
				}
				case "clock":
				{
					this.portrait.GetComponent<PortraitRenderer>().AssignToTalbenia(CharacterInfoScreen.talbenia, true);
					this.portrait.transform.localScale = Vector3.one * 1.4f;
					keyPrefix = string.Concat(keyPrefix, "OVERCLOCKER");
					isCharacterPage = true;
					break;
				}
				case "prim":
				{
					this.portrait.GetComponent<PortraitRenderer>().AssignToTalbenia(CharacterInfoScreen.talbenia, true);
					this.portrait.transform.localScale = Vector3.one * 1.4f;
					keyPrefix = string.Concat(keyPrefix, "PRIMER");
					isCharacterPage = true;
					break;
				}
				case "blockpop":
				{
					// Weapon pages set the portrait texture directly instead of using
					// PortraitRenderer.
					this.portrait.mainTexture = this.gunTextures[0];
					if (this.rebusTextures.Length > 0 && this.rebusTextures[0] != null)
					{
						this.gunRebus.mainTexture = this.rebusTextures[0];
					}
					keyPrefix = string.Concat(keyPrefix, "BlOCKPOP");
					isWeaponPage = true;
					break;
				}
				case "wildcard":
				{
					this.portrait.mainTexture = this.gunTextures[1];
					if (this.rebusTextures.Length > 1 && this.rebusTextures[1] != null)
					{
						this.gunRebus.mainTexture = this.rebusTextures[1];
					}
					keyPrefix = string.Concat(keyPrefix, "WILDCARD");
					isWeaponPage = true;
					break;
				}
				case "chromabomb":
				{
					this.portrait.mainTexture = this.gunTextures[2];
					if (this.rebusTextures.Length > 2 && this.rebusTextures[2] != null)
					{
						this.gunRebus.mainTexture = this.rebusTextures[2];
					}
					keyPrefix = string.Concat(keyPrefix, "CHROMABOMB");
					isWeaponPage = true;
					break;
				}
				case "alp_pro_weapon":
				{
					this.portrait.mainTexture = this.superWeaponTextures[0];
					keyPrefix = string.Concat(keyPrefix, "PROHAMMER");
					isPowerWeaponPage = true;
					characterShortName = "alp";
					purchaseMessageKey = "PURCHASE_SUCCESS";
					break;
				}
				case "prim_pro_weapon":
				{
					this.portrait.mainTexture = this.superWeaponTextures[1];
					keyPrefix = string.Concat(keyPrefix, "PROATOMS");
					isPowerWeaponPage = true;
					characterShortName = "prim";
					purchaseMessageKey = "PURCHASE_SUCCESS";
					break;
				}
				case "clock_pro_weapon":
				{
					this.portrait.mainTexture = this.superWeaponTextures[2];
					keyPrefix = string.Concat(keyPrefix, "PROTIMEBOMB");
					isPowerWeaponPage = true;
					characterShortName = "clock";
					purchaseMessageKey = "PURCHASE_SUCCESS";
					break;
				}
				// Only sets the text prefix; no flag is set, which is what selects the
				// super-charge layout below.
				case "super_charge":
				{
					keyPrefix = string.Concat(keyPrefix, "SUPER_CHARGE");
					break;
				}
				// An unknown key keeps the bare prefix, giving keys such as CORE_INFO__CORE_0, and
				// also falls into the super-charge layout.
				default:
				{
					break;
				}
			}
		}
		// For example, alp builds CORE_INFO_ALPHA_CORE_, and the five lookups below ask for
		// CORE_INFO_ALPHA_CORE_0 through CORE_INFO_ALPHA_CORE_4.
		keyPrefix = string.Concat(keyPrefix, "_CORE_");
		string text0 = LocalizationManager.GetFromKey(string.Concat(keyPrefix, "0"));
		string text1 = LocalizationManager.GetFromKey(string.Concat(keyPrefix, "1"));
		string text2 = LocalizationManager.GetFromKey(string.Concat(keyPrefix, "2"));
		string text3 = LocalizationManager.GetFromKey(string.Concat(keyPrefix, "3"));
		string text4 = LocalizationManager.GetFromKey(string.Concat(keyPrefix, "4"));
		// A null lookup leaves that label holding the text of the previously shown page.
		if (text0 != null)
		{
			this.textLabel0.text = text0;
		}
		if (text1 != null)
		{
			this.textLabel1.text = text1;
		}
		if (text2 != null)
		{
			this.textLabel2.text = text2;
		}
		if (text3 != null)
		{
			this.textLabel3.text = text3;
		}
		if (text4 != null)
		{
			this.textLabel4.text = text4;
		}
		// Dark colour is the default because only the super-charge layout switches label 0 to
		// white, so this reset must come before the layout branches.
		this.textLabel0.color = new Color32(2, 59, 59, 255);
		// The character, power weapon and super-charge layouts share this setup: rebus and example
		// hidden, labels 1 and 3 shown, label 2 at x 154 with height 214.
		if (!isWeaponPage)
		{
			this.gunRebus.gameObject.SetActive(false);
			this.exampleLabel.SetActive(false);
			this.textLabel1.gameObject.SetActive(true);
			this.textLabel3.gameObject.SetActive(true);
			Vector3 localPosition = this.textLabel2.transform.localPosition;
			localPosition.y = 0f;
			localPosition.x = 154f;
			this.textLabel2.transform.localPosition = localPosition;
			this.textLabel2.height = 214;
			if (!isCharacterPage)
			{
				if (!isPowerWeaponPage)
				{
					// The super-charge layout overrides the shared setup, moving label 2 to x 185
					// with height 300 and hiding labels 1 and 3.
					this.textLabel0.color = new Color32(255, 255, 255, 255);
					this.portrait.mainTexture = this.superChargeTexture;
					this.portrait.width = 400;
					this.portrait.height = 400;
					Vector3 portraitPosition = this.portrait.transform.localPosition;
					portraitPosition.y = 10f;
					this.portrait.transform.localPosition = portraitPosition;
					this.background.mainTexture = this.bgTextures[3];
					this.background.width = 831;
					this.background.height = 831;
					this.buttonUITexture.mainTexture = this.buttonTextures[0];
					this.button.simpleClick = () => MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.CoreUpgrades, "Screen - Core Upgrades");
					this.netrinoIcon.SetActive(false);
					this.x3Label.SetActive(false);
					Vector3 labelPosition = this.textLabel2.transform.localPosition;
					labelPosition.y = 0f;
					labelPosition.x = 185f;
					this.textLabel2.transform.localPosition = labelPosition;
					this.textLabel2.height = 300;
					this.textLabel1.gameObject.SetActive(false);
					this.textLabel3.gameObject.SetActive(false);
				}
				else
				{
					// Reloads the token count from PlayerPrefs, which gives 0 when the key is
					// missing, so the purchase below adds to the saved value.
					PowerWeapCharacter.chargeTokens[CharacterInfoScreen.talbeniaClass] = PlayerPrefs.GetInt(string.Concat("proweapontokens_", CharacterInfoScreen.talbeniaClass));
					// Price and quantity come from UpgradesManager tables keyed by
					// weaponForCharacter(talbeniaClass), not by the page's own character string, so
					// talbeniaClass must match the page shown.
					int item = UpgradesManager.netrinoPackPrices[PowerWeapCharacter.weaponForCharacter(CharacterInfoScreen.talbeniaClass)];
					string boughtHeader = LocalizationManager.GetFromKey("BOUGHT_PROWEAPONS_HEADER");
					string boughtMessage = string.Format(LocalizationManager.GetFromKey(purchaseMessageKey), UpgradesManager.weaponQuantity[PowerWeapCharacter.weaponForCharacter(CharacterInfoScreen.talbeniaClass)]);
					int buttonIndexForWeaponType = PowerWeapCharacter.GetButtonIndexForWeaponType(characterShortName);
					// There are two purchase paths. With fewer netrinos than the price, a click
					// calls RemoveNetrinos at once and shows the bought popup only if it returns
					// true. Otherwise the click first opens a confirmation popup whose confirm
					// action runs the same purchase.
					if (Statistics.globalStats.GetNetrinos() < item)
					{
						this.chargeAction = () => {
							if (Statistics.globalStats.RemoveNetrinos(item, true))
							{
								// Each purchase adds three tokens, so 2 saved tokens become 5. The
								// total is then written back and any _disabled key for this class
								// is deleted.
								PowerWeapCharacter.chargeTokens[CharacterInfoScreen.talbeniaClass] = PowerWeapCharacter.chargeTokens[CharacterInfoScreen.talbeniaClass] + 3;
								Debug.Log("Character Info charge");
								AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Finished", false, false);
								PlayerPrefs.SetInt(string.Concat("proweapontokens_", CharacterInfoScreen.talbeniaClass), PowerWeapCharacter.chargeTokens[CharacterInfoScreen.talbeniaClass]);
								if (PlayerPrefs.HasKey(string.Concat("proweapon_", CharacterInfoScreen.talbeniaClass, "_disabled")))
								{
									PlayerPrefs.DeleteKey(string.Concat("proweapon_", CharacterInfoScreen.talbeniaClass, "_disabled"));
								}
								NGUIManager.instance.popup(boughtMessage, boughtHeader, this.portrait.mainTexture, null, false, "Ok!", null, true, true, 4, 1, buttonIndexForWeaponType, -1, false, false, -1f, false, true);
							}
						};
					}
					else
					{
						Action userIsSureAction = () => {
							if (Statistics.globalStats.RemoveNetrinos(item, true))
							{
								PowerWeapCharacter.chargeTokens[CharacterInfoScreen.talbeniaClass] = PowerWeapCharacter.chargeTokens[CharacterInfoScreen.talbeniaClass] + 3;
								Debug.Log("User is sure");
								AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Finished", false, false);
								PlayerPrefs.SetInt(string.Concat("proweapontokens_", CharacterInfoScreen.talbeniaClass), PowerWeapCharacter.chargeTokens[CharacterInfoScreen.talbeniaClass]);
								if (PlayerPrefs.HasKey(string.Concat("proweapon_", CharacterInfoScreen.talbeniaClass, "_disabled")))
								{
									PlayerPrefs.DeleteKey(string.Concat("proweapon_", CharacterInfoScreen.talbeniaClass, "_disabled"));
								}
								NGUIManager.instance.popup(boughtMessage, boughtHeader, this.portrait.mainTexture, null, false, "Ok!", null, true, true, 4, 0, buttonIndexForWeaponType, -1, false, false, -1f, false, true);
								// Only while the pick power weapons screen is active, each
								// PowerWeapCharacter is refreshed by re-running its OnEnable.
								if (NGUIManager.SceneBank["Screen - Pick Powerweapons"].activeInHierarchy)
								{
									foreach (PowerWeapCharacter powerWeapCharacter in PowerWeapCharacter.instanceList)
									{
										powerWeapCharacter.OnEnable();
									}
								}
							}
						};
						// Loaded once when the page is built; the path uses the short character
						// name, such as "alp".
						Texture itemIcon = Resources.Load(string.Concat("coreicons/Core_Illustration_Power_", characterShortName)) as Texture;
						this.chargeAction = () => {
							// The body re-reads quantity and price when clicked, while the popup's
							// button label uses item, which was captured when the page was built.
							string body = string.Format(LocalizationManager.GetFromKey("CONFIRM_PRO_WEAPON_PURCHASE_BODY"), UpgradesManager.weaponQuantity[PowerWeapCharacter.weaponForCharacter(CharacterInfoScreen.talbeniaClass)], UpgradesManager.netrinoPackPrices[PowerWeapCharacter.weaponForCharacter(CharacterInfoScreen.talbeniaClass)]);
							NGUIManager.instance.popup(body, LocalizationManager.GetFromKey("CONFIRM_PRO_WEAPON_PURCHASE_HEADER"), itemIcon, userIsSureAction, false, item.ToString(), null, false, true, 4, 1, -1, 1, false, false, -1f, false, true);
						};
					}
					// Both purchase paths end here, so the button always gets the action built for
					// this refresh.
					this.button.simpleClick = this.chargeAction;
					this.netrinoIcon.SetActive(true);
					this.x3Label.SetActive(true);
					this.background.mainTexture = this.bgTextures[2];
					this.portrait.width = 326;
					this.portrait.height = 326;
					Vector3 portraitPosition = this.portrait.transform.localPosition;
					portraitPosition.y = 30f;
					this.portrait.transform.localPosition = portraitPosition;
					this.buttonUITexture.mainTexture = this.buttonTextures[1];
					this.background.height = 551;
					this.background.width = 750;
				}
			}
			else
			{
				// Character pages send the button to the core upgrades menu state, as the
				// super-charge layout does.
				this.button.simpleClick = () => MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.CoreUpgrades, "Screen - Core Upgrades");
				this.netrinoIcon.SetActive(false);
				this.x3Label.SetActive(false);
				this.background.mainTexture = this.bgTextures[0];
				this.portrait.width = 700;
				this.portrait.height = 700;
				Vector3 portraitPosition = this.portrait.transform.localPosition;
				portraitPosition.y = 79f;
				this.portrait.transform.localPosition = portraitPosition;
				this.buttonUITexture.mainTexture = this.buttonTextures[0];
				this.background.height = 654;
				this.background.width = 750;
			}
		}
		else
		{
			// The weapon layout shows the rebus and example, hides label 3, and raises label 2 to
			// y 30 with height 154 to make room for them.
			this.gunRebus.gameObject.SetActive(true);
			this.exampleLabel.SetActive(true);
			this.netrinoIcon.SetActive(false);
			this.x3Label.SetActive(false);
			this.textLabel1.gameObject.SetActive(true);
			this.textLabel3.gameObject.SetActive(false);
			this.background.mainTexture = this.bgTextures[1];
			this.portrait.width = 326;
			this.portrait.height = 326;
			Vector3 portraitPosition = this.portrait.transform.localPosition;
			portraitPosition.y = 30f;
			this.portrait.transform.localPosition = portraitPosition;
			this.buttonUITexture.mainTexture = this.buttonTextures[0];
			Vector3 labelPosition = this.textLabel2.transform.localPosition;
			labelPosition.y = 30f;
			labelPosition.x = 154f;
			this.textLabel2.transform.localPosition = labelPosition;
			this.textLabel2.height = 154;
			this.background.height = 533;
			this.background.width = 750;
			// Unlike the other layouts, the button closes the gun info menu instead of changing
			// the menu state.
			this.button.simpleClick = () => {
				NGUIManager.instance.CloseGunInfoMenu();
			};
		}
	}
}
