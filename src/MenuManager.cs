/**
 * Handles the menu routines
 * should send messages to a seperate "Game" class.
 */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Current States value as an int; ChangeState compares it with the new state to decide on
	/// CloseState and sounds.
	/// </summary>
	public int menuState = 0;
    
    public enum States
    {
        TitleScreen = 0,
        Game = 1,
        Main = 2,
        Stats = 3,
        Pause = 4,
        Score = 5,
		ReturnGame = 6,
		WorldMap = 7,
		WeaponsSelect = 8,		
		TalbeniaSelect = 9,
		Store = 10,												
		NewCharacter = 11,
		Inbox = 12,
		SocialBox = 13,
		TalbeniaCore = 14,
		CoreUpgrades = 15,												
		CharacterInspection = 16,
		OutOfLives = 17,
        Preferences = 18,
		LevelInfo = 19,
		MysteryBox = 20,
		MassInvite = 21,
		Popup = 22,
		FriendGate = 23,
        LikeRateUs = 24,
    }

	public enum Popup
    {
        None,
		SpendToRecoverTalbenia,
		OutOfLives,
		Custom,
		Coins,
		Gems,
		Lives,
		Confirm,
		Shards,
		Inapp		
    }

	//Popup variables
	public Popup currentPopup = Popup.None;
	
	public bool fb_login = false;

	public static bool coindoubler = false;
	
	public static bool setting_indicator = true;
	
	public static string lastOpenedView;
	public static string revertFromStore;
	
	public static int revertFromStoreState;
		
	public static MenuManager mainMenuManager;

	public System.Action popupSuccessCall;
	
	/// <summary>
	/// Keeps one MenuManager; any later instance destroys its own object.
	/// </summary>
	void Awake()
	{
        if (mainMenuManager != null && mainMenuManager != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            mainMenuManager = this;
        }
	}
	
    /**
     * Starting point, will load all levels, and start the game in menu mode
     */
    void Start()
    {
		// Only the registered instance performs startup.
		if (mainMenuManager != this)
		{
			return;
		}
		
		DontDestroyOnLoad(this);
		
		fb_login = false;
		setting_indicator = true;
		
		PreloadManager.StartPreloading();
		
		Statistics.globalStats.SetTimestamp();
		
		// Setting menuState before ChangeState makes it a same-state call, so CloseState and the
		// button sound are skipped and the empty scene name loads no view.
		menuState = (int)States.TitleScreen;
		ChangeState((int)States.TitleScreen);
    }

	public static bool InGame()
	{
		return mainMenuManager.menuState == (int)States.Game;
	}
	
	private void DeepLinkCallback(FBResult response)
	{
		if (response.Text != null)
		{
			string url = response.Text;
	        System.Uri uri = new System.Uri(url);
			// A deep link counts as a request only when its query contains request_ids; the whole
			// response text becomes the popup headline.
			int requestIDsStartIndex = uri.Query.IndexOf("request_ids");

			if (requestIDsStartIndex != -1)
			{
				//Request is valid
				showPopup(MenuManager.Popup.Confirm, response.Text, false, 0, null);
			}
		}
	}

	public void showPopup(MenuManager.Popup pop, string headline = "", bool resources = false, int resourceNeeded = 0, Texture img = null)
	{
		// Any open popup is closed, with its close sound, before the new one is shown.
		closePopoup();
		
		currentPopup = pop;
		
		NGUIManager.instance.popup(headline, "Hey!", img, null, false, "Ok!", null, false, true, 0,0, -1, -1, false, false, -1f, false, true);
	}
	
    /// <summary>
    /// Runs for the state being left; only leaving Score does work.
    /// </summary>
    public void CloseState()
    {
        switch (menuState)
        {
            case (int)States.Game: break;
            case (int)States.Main: break;
            case (int)States.Stats: break;
            case (int)States.Pause: break;
			case (int)States.Score: MapLocation.complededTalbeniaLevel(); break;
			case (int)States.ReturnGame: break;
			case (int)States.TalbeniaSelect: break;
			case (int)States.TalbeniaCore: break;
			case (int)States.Inbox: break;
			case (int)States.SocialBox: break;
        }
    }
	
	/// <summary>
	/// Empty or null keys load nothing. The map key loads the map nodes and path and then the
	/// screen without the open sound; every other key first returns to a fallback page given by the
	/// switch, then plays the open sound and loads the named screen. Returns whether the screen
	/// loaded.
	/// </summary>
	private bool loadNGUIview(string sceneKey)
	{
		if (sceneKey == string.Empty || sceneKey == null)return false;
		
		switch (sceneKey)
		{
		case "Screen - Shop":
			NGUIManager.returnToPage((int)States.WorldMap, "Screen - Map");	
			break;
		case "Screen - Core":
			NGUIManager.returnToPage((int)States.WorldMap, "Screen - Map");	
			break;
		case "Screen - Core Inspection":
			NGUIManager.returnToPage((int)States.TalbeniaCore, "Screen - Core");	
			break;
		case "Screen - Settings":
			NGUIManager.returnToPage((int)States.WorldMap, "Screen - Map");	
			break;
		case "Screen - Team Selection":
			NGUIManager.returnToPage((int)States.WorldMap, "Screen - Map");	
			break;
		case "Screen - Character unlocked":
			if(UnlockCharacterScreen.instance != null)
			{
				UnlockCharacterScreen.instance.displayCharacter();
			}
			NGUIManager.returnToPage((int)States.WorldMap, "Screen - Map");	
			break;
		case "Screen - Game":
			NGUIManager.returnToPage((int)States.Game, "Screen - Game");
			break;
		case "Screen - Map":
			MapManager.globalMapManager.LoadMapNodes(PreloadManager.mapjsonnode);
            NGUImap.togglePath(true);
			return NGUIManager.instance.loadScreen(sceneKey);
		case "Screen - Level fail":
			NGUIManager.returnToPage((int)States.WorldMap, "Screen - Map");	
			break;
		case "Screen - Pick Powerweapons":
			NGUIManager.returnToPage((int)States.WeaponsSelect, "Screen - Pick Powerweapons");	
			break;
		default:
			NGUIManager.returnToPage((int)States.WorldMap, "Screen - Map");	
			break;
		}
        AudioSystem.PlayByKey("ccb_ui_WindowOpen", false, false);
		if(NGUIManager.instance == null)return false;
		return NGUIManager.instance.loadScreen(sceneKey);
	}
	
	public void setMapInfo(string levelName)
	{
		if(NGUIManager.instance != null)
		{
			return;
		}
	}
	
	/// <summary>
	/// CloseState sees the old menuState because it runs before the assignment below.
	/// </summary>
	public void ChangeState(int newState, string sceneName = "")
    {		
		if(newState != menuState)
			CloseState();
				
		// Shop, popups, mystery boxes and empty names are not remembered, so the last real view
		// and its state stay available to return to from the store.
		if(sceneName != "Screen - Shop" && 
			sceneName != "Popup" && 
			sceneName != "PopupBig" && 
			sceneName != "Screen - MysteryBoxes" &&
			sceneName != string.Empty
			){
			lastOpenedView = sceneName;
			revertFromStore = lastOpenedView;
			revertFromStoreState = newState;
		}
        // The state left is kept, since the sounds below compare it with newState.
        int previousState = menuState;
        menuState = newState;
        
		// The close sound plays on entering the map from any state except the map itself or the
		// title screen.
		if(newState == (int)MenuManager.States.WorldMap && previousState != (int)MenuManager.States.WorldMap && previousState != (int)MenuManager.States.TitleScreen){
            AudioSystem.PlayByKey("ccb_ui_WindowClose", false, false);
		}
		
		if(newState == (int)MenuManager.States.OutOfLives)
		{
			// The currency panel is enabled by a coroutine after a tiny delay, so on a later
			// frame.
			StartCoroutine(EnableCurrancyPanel(0.00001f));
		}
		
		if(newState != previousState)
		{
            AudioSystem.PlayByKey("ccb_ui_GenericButtonPress", false, false);
		}
		
		UpdateTopbar();
		
		// A loaded view ends the call here, so a new game starts only when no view loaded, the
		// Talbenias are ready and the Game scene is not loaded yet.
		if(loadNGUIview(sceneName))
		{
			return;
		}
		
        if (newState == (int)MenuManager.States.Game)
        {
            if (!TalbeniaManager.readyToPlay) return;

			if (Application.loadedLevelName != "Game")
			{
					Logic.mainLogic.NewGame();
					TalbeniaHandler.mainHandler.GameStarted();
			}
        }
    }
	
	private void SpecialMapEvents()
	{
		
	}

	private void AuthCallback(FBResult result) 
	{
		fb_login = true;
		if (SocialManager.AuthedRecord()) 
		{
			Debug.Log ("USER IS " + FB.UserId);
			StartCoroutine(SocialManager.instance.authFromAPI());
		} 
		else 
		{
			Debug.Log ("User cancelled login");
		}
	}
		
	private void closePopoup(){
        NGUIManager.instance.closePopupBySize(false);

		currentPopup = Popup.None;

        AudioSystem.PlayByKey("ccb_ui_WindowClose", false, false);
	}
		
	/// <summary>
	/// Waits the given delay, then activates the currency pane from the scene bank.
	/// </summary>
	private IEnumerator EnableCurrancyPanel(float delay)
	{
		yield return new WaitForSeconds(delay);
		NGUIManager.SceneBank["CurrencyPane"].SetActive(true);
	}
	
	private void UpdateHealthTimer()
	{
	}
	
	private void UpdateTopbar()
	{
		UpdateHealthTimer();
		
	}

	
	/// <summary>
	/// Wraps each newline-separated line on its own and adds a newline after every line, the last
	/// included: "a\nb" gives wrap("a") + "\n" + wrap("b") + "\n".
	/// </summary>
	public string FitToWidth(string text, float wantedWidth)
	{
		string outtext = text;
		
		text = string.Empty;
		
		string[] lines = outtext.Split('\n');

		foreach(string s in lines)
		{
			text += wrapLine(s, wantedWidth);
			text += "\n";
		}
		
		return text;
	}
	
	/// <summary>
	/// Every character is estimated at 15 units, cached per character. Words keep their leading
	/// space; when adding a word would reach w, that space becomes a newline. With w = 100, "aaa
	/// bbb ccc" gives "aaa", then " bbb" makes 45 + 60 ≥ 100 and starts a new line, and " ccc" does
	/// the same, giving "aaa\nbbb\nccc". A zero width or an empty line is returned unchanged.
	/// </summary>
	private string wrapLine(string s, float w)
	{
		
		if(w == 0 || s.Length <= 0)return s;
		
		char character;
		char[] s_array = s.ToCharArray();

		float charlength = 0;
		float new_length = 0;
		float wordlength =0;
		
		string word = string.Empty;
		string result = string.Empty;
		
		Dictionary<char, float> charWidths = new Dictionary<char, float>();

		for (int i = 0; i < s_array.Length; i++ )
		{
			
			character = s_array[i];
			
			if (charWidths.ContainsKey(character))
			{
				charlength = charWidths[character];
			}
			else
			{
				charlength = (character.ToString().Length) * 15; // Aprox
				charWidths.Add(character, charlength);
            }

            // The last character closes the final word even without a trailing space.
            if (character == ' ' || (i == s_array.Length - 1))
			{
				if (character != ' ')
				{
					word += character.ToString();	
					wordlength += charlength;
				}

				if (new_length + wordlength < w)
				{
					new_length += wordlength;
					result += word;
				}
				else
				{
                    new_length = wordlength;
                    result += word.Replace(" ", "\n");
				}
				
				word = string.Empty;
				wordlength = 0;
			}
			
			word += character.ToString();
			wordlength += charlength;
        }
		
		return result;
	}
	
	private void Update()
	{
		if(menuState == (int)MenuManager.States.Game)
		{
			//Control by Logic class
			return;
		}
		if (Statistics.globalStats == null) return;
	}
}
