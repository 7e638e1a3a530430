/*
 * Builds the scrolling grid of core entries on the world map, plus a row of tabs that scroll the
 * grid to them. OnEnable collects every character from TalbeniaManager. The first time in the
 * process it sorts them by loveColor and calls BuildCharacterList; later enables only reset each
 * item's color bar. BuildCharacterList adds, in order, an Upgrades button, one button per
 * character class, one per binary weapon ability, one per class pro weapon and a SuperCharge
 * button, each opening a screen on click. It then adds a tab for each item that has a tab icon.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq; 

public class CoreView : MonoBehaviour, ILocalizable {
	public GameObject gridView;
	public GameObject shopButton;
	private List<Talbenia> characters;
	public Texture2D[] characterIcons;
	public List<GameObject> buttons;
	public List<CoreItem> coreItems;
	public UIScrollView scroll;
	public UILabel headlineLabel;
	public UILabel descrLabel;

	public GameObject tabNode;
	public UIGrid tabPanel;
	private List<string> shownTabs = new List<string>();
	public Texture iconForTap;

	private List<GameObject> tabObjects = new List<GameObject>();

	public Texture[] tapIcons;

	/// <summary>
	/// ILocalizable hook: only the headline label is localized here.
	/// </summary>
	void ILocalizable.SetStrings () {
		headlineLabel.text = LocalizationManager.GetFromKey("CORE_HEADER");
	}
	
	public void flushForLanguageShift(){
	}
	
	void Awake(){
		// Publishes this component through the static instance, so the last CoreView to wake is
		// the one returned.
		instance = this;
	}
	
	public static int coreLevel = 0;

	void Update () {

		if(Input.touches.Length > 0){
			// While any touch is down, each frame restarts every tab's scale tween toward 2 over
			// 0.25 s, replacing the 2.6 tween that a tab click starts.
			for(int t = 0; t < tabObjects.Count; t++){
				TweenScale.Begin(tabObjects[t], 0.25f, new Vector3(2f,2f,2f));
			}
		}

	}

	void OnEnable(){
		// If any guard fails, the menu is not opened and the list is left as it is. The list is
		// built only in the WorldMap scene.
		if(TalbeniaManager.TalbeniaCollection == null){
			return;
		}


        if(TalbeniaManager.sharedTalbeniaManager == null) {
            return;
        }

		if(Application.loadedLevelName != "WorldMap") {
			return;
		}
		
		characters = new List<Talbenia>();
		
		foreach(KeyValuePair<string, Talbenia> entry in TalbeniaManager.TalbeniaCollection){
			characters.Add(entry.Value);
		}

		// shownCharacterTypes is static and assigned at the start of BuildCharacterList, so the
		// build runs once per process, not once per CoreView instance.
		if(shownCharacterTypes == null){
			// sort
			characters = characters.OrderBy(c => c.loveColor).ToList();

			BuildCharacterList();

			gridView.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			gridView.transform.parent.GetComponent<UIScrollView>().Scroll(100f);
		}else{
			foreach(CoreItem item in coreItems){
				item.ResetColorBar();
			}
		}
		
		// Tells the info screen to return to the TalbeniaCore state and this object by name.
		CharacterInfoScreen.returnPage = (int)MenuManager.States.TalbeniaCore;
		CharacterInfoScreen.returnPageString = this.name;

		MenuTransition.Open(gameObject);
	}

	#region character list

	static List<string> shownCharacterTypes;

	private void BuildCharacterList(){
		shownCharacterTypes = new List<string>();

		// Creating the upgrade screen button as the first one
		GameObject newButton = (GameObject)Instantiate(shopButton);
		newButton.transform.parent = gridView.transform;

		Color effectColor = Color.white;
		string headline = "Upgrades";
		
		UITexture characterPortrait = newButton.transform.FindChild("CharacterPortrait").GetComponent<UITexture>();
		characterPortrait.mainTexture = (Texture)Resources.Load("coreicons/Core_Upgrades");
		characterPortrait.width = 300;
		characterPortrait.height = 300;
		characterPortrait.transform.localPosition = new Vector3(0,55,0);
		
		CoreItem script = newButton.GetComponent<CoreItem>();
		newButton.transform.localScale = shopButton.transform.localScale;

		script.SetCoreItem(headline, effectColor, false, null, false, false, false);
		
		newButton.GetComponent<UIButton>().simpleClick = () => {
			NGUIManager.instance.loadScreen("Screen - Core Upgrades");
		};
		
		coreItems.Add(script);
		buttons.Add(newButton);

		// Get characters
		foreach(Talbenia q in characters){
			string cClass = q.talbeniaClass;
			if(!shownCharacterTypes.Contains(cClass)){
				// For alp, prim and clock, only the character with loveColor 6, 2 or 1
				// respectively may represent the class. A continue inside the switch moves to the
				// next character without recording the class, so a later character can still claim
				// it.
				switch(cClass){
					case "alp": 
						if(q.loveColor != 6){
							continue;
						}
						break;
					case "prim":
						if(q.loveColor != 2){
							continue;
						}
						break;
					case "clock":
						if(q.loveColor != 1){
							continue;
						}
						break;
				}

				// The classes "bin" and null are left to the weapon loops. Every other class gets
				// one button from its first eligible character.
				if(cClass != "bin" && cClass != null){
					shownCharacterTypes.Add(cClass);

					GameObject thisButton = q.talbeniaCoreButton;
					
					thisButton = (GameObject)Instantiate(shopButton);
					thisButton.transform.parent = gridView.transform;
					q.talbeniaCoreButton = thisButton;
					
					Color itemColor = Color.white;
					string itemHeadline;
					
					// The headline is the name up to its first dash, so "Abc-2" gives "Abc". A
					// name without a dash is used whole.
					int dashIndex = q.Name.IndexOf("-");
					if(dashIndex > -1){
						itemHeadline = q.Name.Substring(0, dashIndex);
					}else{
						itemHeadline = q.Name;
					}
					
					CoreItem itemScript = thisButton.GetComponent<CoreItem>();
					thisButton.transform.localScale = shopButton.transform.localScale;
					itemScript.SetCoreItem(itemHeadline, itemColor, q.locked, q, false, false, false);
					
					coreItems.Add(itemScript);
					buttons.Add(thisButton);
					
					// Copies q into a per-iteration local so each click handler keeps its own
					// character.
					Talbenia qScoped = q;
					thisButton.GetComponent<UIButton>().simpleClick = () => {
						CharacterInfoScreen.informationPage = qScoped.talbeniaClass;
						CharacterInfoScreen.talbenia = qScoped;
						MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.CharacterInspection, "Screen - Character Info");
					};
				}
			}
		}

		// Get bin weapons
		List<string> shownBinTypes = new List<string>();
		foreach(Talbenia q in characters){
			// Binary weapons are deduplicated by abilityKey rather than by class.
			string cClass = q.abilityKey;
			if(!shownBinTypes.Contains(cClass)){

				if(q.talbeniaClass == "bin" && cClass != null){
					
					Texture binPic = (Texture)Resources.Load("coreicons/Core_Illustration_Power_"+q.abilityKey);

					// The key is recorded before the icon check. So when an icon is missing, no
					// later character with the same abilityKey is tried.
					shownBinTypes.Add(cClass);

					if(binPic == null){
						Debug.Log("ICON NOT FOUND FOR BINARY WEAPON: "+q.abilityKey);
						continue;
					}

					// Only weapons that have an icon are unlocked, and the unlock is set on the
					// Talbenia object itself.
					q.locked = false;

					GameObject thisButton = q.talbeniaCoreButton;
					
					// Reuses an existing button here, unlike the character and pro loops which
					// always create new ones and overwrite talbeniaCoreButton.
					if(q.talbeniaCoreButton == null){
						thisButton = (GameObject)Instantiate(shopButton);
						thisButton.transform.parent = gridView.transform;
						q.talbeniaCoreButton = thisButton;
					}
					
					Color itemColor = Color.white;
					string itemHeadline = q.abilityKey;
					
					CoreItem itemScript = thisButton.GetComponent<CoreItem>();
					thisButton.transform.localScale = shopButton.transform.localScale;
					
					UITexture itemPortrait = thisButton.transform.FindChild("CharacterPortrait").GetComponent<UITexture>();
					itemPortrait.mainTexture = binPic;
					itemPortrait.width = 300;
					itemPortrait.height = 300;
					itemPortrait.transform.localPosition = new Vector3(0,55,0);


					// Passes false for locked and null for the Talbenia, unlike the character
					// buttons.
					itemScript.SetCoreItem(itemHeadline, itemColor, false, null, false, false, false);
					
					coreItems.Add(itemScript);
					buttons.Add(thisButton);

					
					thisButton.GetComponent<UIButton>().simpleClick = () => {
						// itemHeadline is declared inside the loop, so each handler captures its
						// own ability key.
						CharacterInfoScreen.informationPage = itemHeadline;
						MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.CharacterInspection, "Screen - Character Info");
					};
				}
			}
		}

		// Get PRO weapons

		List<string> shownProTypes = new List<string>();

		foreach(Talbenia q in characters){
			string cClass = q.talbeniaClass;
			if(!shownProTypes.Contains(cClass)){
				
				// Pro weapons take the first character of each class in loveColor order, with no
				// loveColor filter.
				if(cClass != "bin" && cClass != null){
					shownProTypes.Add(cClass);

					GameObject thisButton = q.talbeniaCoreButton;
					
					thisButton = (GameObject)Instantiate(shopButton);
					thisButton.transform.parent = gridView.transform;
					q.talbeniaCoreButton = thisButton;
					
					Color itemColor = Color.white;
					
					string itemHeadline = q.talbeniaClass;

					// alp, clock and prim get a fixed uppercase key as their headline. Other
					// classes keep their class name.
					switch(q.talbeniaClass){
					case "alp": 
						itemHeadline = "PRO_WEAPONS_HAMMER";
						break;
					case "clock":
						itemHeadline = "PRO_WEAPONS_TIMEBOMB";
						break;
					case "prim":
						itemHeadline = "PRO_WEAPONS_ATOMS";
						break;
					}
					
					
					UITexture itemPortrait = thisButton.transform.FindChild("CharacterPortrait").GetComponent<UITexture>();
					Texture portrait = (Texture)Resources.Load("coreicons/Core_Illustration_Power_"+q.talbeniaClass);
					itemPortrait.mainTexture = portrait;
					itemPortrait.width = 300;
					itemPortrait.height = 300;
					itemPortrait.transform.localPosition = new Vector3(0,55,0);
					
					CoreItem itemScript = thisButton.GetComponent<CoreItem>();
					thisButton.transform.localScale = shopButton.transform.localScale;
					// The last SetCoreItem argument is true only for these pro weapon buttons.
					itemScript.SetCoreItem(itemHeadline, itemColor, false, q, false, false, true);
					
					coreItems.Add(itemScript);
					buttons.Add(thisButton);
					
					Talbenia qScoped = q;
					thisButton.GetComponent<UIButton>().simpleClick = () => {
						// The page key is the class with "_pro_weapon" appended, for example
						// "alp_pro_weapon". The class itself is passed separately.
						CharacterInfoScreen.informationPage = qScoped.talbeniaClass+"_pro_weapon";
						CharacterInfoScreen.talbeniaClass = qScoped.talbeniaClass;
						MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.CharacterInspection, "Screen - Character Info");
					};
				}
			}
		}

		// SuperCharge
		newButton = (GameObject)Instantiate(shopButton);
		newButton.transform.parent = gridView.transform;
		
		effectColor = Color.white;
		headline = "SuperCharge";
		
		characterPortrait = newButton.transform.FindChild("CharacterPortrait").GetComponent<UITexture>();
		// The SuperCharge button hides its portrait instead of loading one.
		characterPortrait.enabled = false;
		
		script = newButton.GetComponent<CoreItem>();
		newButton.transform.localScale = shopButton.transform.localScale;
		script.SetCoreItem(headline, effectColor, false, null, false, false, false);
		
		newButton.GetComponent<UIButton>().simpleClick = () => {
			CharacterInfoScreen.informationPage = "super_charge";
			MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.CharacterInspection, "Screen - Character Info");
		};

		coreItems.Add(script);
		buttons.Add(newButton);
	
		// add tabs for all items that have icons
		string currentTabClass = string.Empty;
		int tabNumber = 0;
		// Tabs follow coreItems order, so the n-th tab points at the n-th item with a usable icon.
		// An item gets no tab if its tabIndex is negative or beyond tapIcons, or if its icon is
		// null.
		for(int i = 0; i < coreItems.Count; i++){
			CoreItem item = coreItems[i];
			if(item != null && item.tabIndex >= 0 && tapIcons.Length > item.tabIndex && tapIcons[item.tabIndex] != null) {
				GameObject newTab = (GameObject)Instantiate(tabNode);
				newTab.transform.parent = tabPanel.transform;

				tabObjects.Add(newTab);
				newTab.transform.name = "Tab "+tabNumber;

				// item and newTab are declared in the loop body, so each handler uses its own
				// pair. It springs the scroll panel to the item's negated x and enlarges only its
				// own tab.
				newTab.GetComponent<UIButton>().simpleClick = () => {
					SpringPanel.Begin(scroll.gameObject, new Vector3(-item.transform.localPosition.x,0,0), 6.5f);

					TweenScale.Begin(newTab, 0.25f, new Vector3(2.6f,2.6f,2.6f));
				};

				newTab.transform.localScale = tabNode.transform.localScale;

				newTab.GetComponent<UITexture>().mainTexture = tapIcons[item.tabIndex];

				shownTabs.Add(currentTabClass);

				UIButtonScale scaler = newTab.GetComponent<UIButtonScale>();
				if(scaler != null){
					// The press scaler is disabled, though its pressed scale is still set to 1.3.
					scaler.enabled = false;
					scaler.pressed = new Vector3(1.3f,1.3f,1.3f);
				}

				UIButton tabButton = newTab.GetComponent<UIButton>();
				if(tabButton != null){
					tabButton.pressed = Color.white;
				}


				BoxCollider tabCollider = newTab.GetComponent<BoxCollider>();
				if(tabCollider != null){
					// The collider becomes a square of its height. For example, 120 by 60 becomes
					// 60 by 60.
					tabCollider.size = new Vector2(tabCollider.size.y, tabCollider.size.y);
				}
				
				tabNumber++;
			}
		}

		// Lays the tabs out once all of them have been added.
		tabPanel.Reposition();
	}

	/// <summary>
	/// Coroutine that waits dTime seconds of scaled time and then invokes callback. It has to be
	/// started with StartCoroutine.
	/// </summary>
	IEnumerator DelayAction(float dTime, System.Action callback){
		yield return new WaitForSeconds(dTime);
		callback.Invoke();
	}

	void OnDisable(){

	}
	
	void CharacterSelected(){

	}
	#endregion
	public static CoreView instance;
}
