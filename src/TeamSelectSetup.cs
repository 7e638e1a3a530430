/*
 * Runs the pre-level screen, where the player spins up to three character slots and then starts
 * the level. Awake fetches the character-select JSON in the background only to fill respinPrices.
 * loadFromServer later either fetches again and builds the screen, or rebuilds it from cachedNode.
 * The static keepCurrentResult and armRespin flags keep this to one build per showing. OnEnable
 * sets keepCurrentResult before loading, Start loads only if it is still false, and LoadFromJSON
 * clears armRespin, so OnEnable returns early while armRespin stays false. SpinAll works in two
 * steps: the first press spins every slot, and the next press starts the game once no slot is
 * still moving. Single-slot respins are charged through Statistics.RemoveCoins, which can fall
 * back to netrinos.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class TeamSelectSetup : MonoBehaviour, ILocalizable
{
	public static TeamSelectSetup Instance;
	
	public static int respinPrice = 30;
	public UILabel spinLabel;
	public UIButton[] superchargeButtons;
	public UILabel scoreGoalLabel;
	public UILabel secondGoalLabel;
	public UITexture secondGoalUITex;
	/// <summary>
	/// Chooses which branch SpinAll takes: spin first, then play.
	/// </summary>
	public bool hasSpinned = false;
	/// <summary>
	/// Indexed by slot number 0 to 2 in SpinAll, in step with the first three slots.
	/// </summary>
	public GameObject[] enabledAfterSpin;
	public GameObject timerContainer, turnsContainer;
	public UILabel timerLabel;
	
	public static bool armRespin = true;
	
	/// <summary>
	/// World positions of the first three hire slots, saved before ResetStartButton lifts them.
	/// Play and Close put them back.
	/// </summary>
	Vector3[] hireSlotPos;
	
	/// <summary>
	/// Six prices, 30 by default, replaced by any Respin_ products in the JSON.
	/// </summary>
	int[] respinPrices;
	
	public static bool keepCurrentResult = false;
	
	/// <summary>
	/// Set after every finished SendRequest, including failures, which parse the last stored
	/// response instead.
	/// </summary>
	public JSONNode cachedNode;
	
	string cachedJsonString;
	
	/// <summary>
	/// Built lazily on first use and shared by all instances.
	/// </summary>
	static Dictionary<string, int> activationLookup;

	void ILocalizable.SetStrings(){
		spinLabel.text = LocalizationManager.GetFromKey("BUTTON_PLAY");
		// Each container needs a child named "TimeLabel".
		timerContainer.transform.FindChild("TimeLabel").GetComponent<UILabel>().text = LocalizationManager.GetFromKey("HUD_TIME");
		turnsContainer.transform.FindChild("TimeLabel").GetComponent<UILabel>().text = LocalizationManager.GetFromKey("HUD_MOVES");
	}
	

	void Awake()
	{
		Instance = this;
		
		ResetStartButton();
		
		respinPrices = new int[6];
		for(int i = 0; i < respinPrices.Length; i++){
			respinPrices[i] = 30;
		}
		
		// Runs on Logic.mainLogic with generateScreen false, so only prices are loaded and no
		// screen is built.
		Logic.mainLogic.StartCoroutine(SendRequest(false));
	}
		
    void Start()
    {
		// OnEnable loads the first showing and marks the result kept; load here only if it did not.
		if(!keepCurrentResult){
			loadFromServer();
		}
    }

    void OnEnable()
    {
        if (LevelManager.activeLevel == null)
            return;
		if(!armRespin){
			return;
		}
		
		NGUImap.togglePath(false);
		
		if(keepCurrentResult){
			return;
		}
		
		keepCurrentResult = true;

		loadFromServer();
    }
	
	public void loadFromServer(){
		
		// Until a request has finished there is nothing cached, so a fetch that then builds the
		// screen is started. Otherwise the cached JSON is reused without a request.
		if(cachedNode == null){
			StartCoroutine(SendRequest());
		}else{
			LoadFromJSON();
		}
		
	}
	
	

	public void SpinComplete()
	{
		spinLabel.transform.parent.gameObject.SetActive(true);
		TalbeniaSlotMachine.instance.calculatePower();
	}

	/// <summary>
	/// True when any of the first three slots has more than one key, meaning a spin can change
	/// something.
	/// </summary>
	bool EnoughTalbeniaForSpin()
	{
		bool enough = false;
		for(int i = 0; i < TalbeniaHandler.mainHandler.slotMachine.slots.Length; i++){
			if(i >= 3){
				break;
			}
			if(TalbeniaHandler.mainHandler.slotMachine.slots[i].talbeniaKeys.Count > 1){
				enough = true;
			}
		}
		return enough;
	}

	public void SpinAll()
	{
		spinLabel.transform.parent.gameObject.SetActive(false);

		if(!hasSpinned)
		{


            // Zero lives sends the player to the out-of-lives screen instead of spinning.
            bool canPlay = Statistics.globalStats.GetLives() == 0 ? false : true;
            if (canPlay)
            {
				TalbeniaHandler.mainHandler.slotMachine.SpinAll();
				TalbeniaHandler.mainHandler.slotMachine.SlowAll();

				spinLabel.text = LocalizationManager.GetFromKey("BUTTON_PLAY");
				hasSpinned = true;
				
				for(int i = 0; i < TalbeniaHandler.mainHandler.slotMachine.slots.Length; i++){
					if(i >= 3){
						break;
					}
					// Shows the per-slot controls only for slots that have more than one option.
					if(TalbeniaHandler.mainHandler.slotMachine.slots[i].talbeniaKeys.Count > 1){
						enabledAfterSpin[i].SetActive(true);
					}
				}
            }
			else
			{
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.OutOfLives, "Screen - Out of lives");
            }
		}
		else
		{
			// A second press is ignored while any slot is still spinning.
			foreach(TalbeniaSlotSpin slot in TalbeniaHandler.mainHandler.slotMachine.slots){
				if(slot != null && slot.spinning){
					
					return;
				}
			}


			Play();
			
			// Null when ResetStartButton returned before saving the positions.
			if(hireSlotPos == null){
				return;
			}
			for(int i = 0; i < hireSlotPos.Length; i++)
			{
				TalbeniaHandler.mainHandler.hireSlots[i].transform.position = hireSlotPos[i];
			}
		}
		
		// With no slot able to change, the spin is completed at once, showing the button again and
		// calculating power.
		if(!EnoughTalbeniaForSpin()){
			SpinComplete();
		}
	}

    public void ResetStartButton()
    {

		spinLabel.transform.parent.gameObject.SetActive(true);
		
        if (TalbeniaHandler.mainHandler == null)
            return;

        // Shows the plain "Spin" text. SpinAll and SetStrings replace it with the localized play
        // label.
        spinLabel.text = "Spin";
        hasSpinned = false;

		// The positions are saved, and the slots lifted to local y 0.5, only on the first call. A
		// null hire slot ends the method there, leaving later entries zero and skipping the
		// enabledAfterSpin reset.
		if(hireSlotPos == null){
			hireSlotPos = new Vector3[3];
			for(int i = 0; i < hireSlotPos.Length; i++)
			{
				if(i >= 3){
					break;
				}
				if(TalbeniaHandler.mainHandler.hireSlots[i] == null){
					return;
				}
				hireSlotPos[i] = TalbeniaHandler.mainHandler.hireSlots[i].transform.position;
				Vector3 pos = TalbeniaHandler.mainHandler.hireSlots[i].transform.localPosition;
				TalbeniaHandler.mainHandler.hireSlots[i].transform.localPosition = new Vector3(pos.x,0.5f,0);
			}
		}
		if(enabledAfterSpin != null){
			foreach(GameObject go in enabledAfterSpin){
				if(go == null){
					continue;
				}
				go.SetActive(false);	
			}
		}
    }

    /// <summary>
    /// slotIndex is 1-based. costResolve runs at once when the coins were deducted, or later from
    /// the netrino popup.
    /// </summary>
    void Spin(int slotIndex, int amountOfCoins)
    {
		keepCurrentResult = true;
		if(TalbeniaHandler.mainHandler.slotMachine.slots[slotIndex-1].talbeniaKeys.Count <= 0){
			Debug.Log("Silly.");
			return;
		}
		
		Action costResolve = delegate{
			TalbeniaHandler.mainHandler.slotMachine.Spin(slotIndex);
			TalbeniaHandler.mainHandler.slotMachine.Slow(slotIndex);
		};
		
        if (Statistics.globalStats.RemoveCoins(amountOfCoins, true, costResolve))
        {
            costResolve();
        }
    }

    public void Spin1()
    {
        Spin(1, GetRespinPriceForTalbeniaSlot(TalbeniaHandler.mainHandler.slotMachine.slots[0]));
    }

    public void Spin2()
    {
        Spin(2, GetRespinPriceForTalbeniaSlot(TalbeniaHandler.mainHandler.slotMachine.slots[1]));
    }

    public void Spin3()
    {
        Spin(3, GetRespinPriceForTalbeniaSlot(TalbeniaHandler.mainHandler.slotMachine.slots[2]));
    }

	public int GetRespinPriceForTalbeniaSlot(TalbeniaSlotSpin slot){
		// With startChoices 5 and choices 1, respinCount is 2 and the index is min(3, 5) = 3. The
		// index is clamped to 0..5, so once respinCount passes startChoices it stays at 0.
		int respinCount = slot.choices+1; // adding 1 to the choice makes an extrapolatoin that it will be the very _next_ charge any chosen..
		int lookupIndex = Mathf.Max(Mathf.Min(slot.startChoices-respinCount, respinPrices.Length-1), 0);
		return respinPrices[lookupIndex];
	}

    public void Play()
    {
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Game, "Screen - Game");
    }

    public void Close()
    {
		TalbeniaHandler.mainHandler.DisableHiring();
		// Needs hireSlotPos to be set and hireSlots to be at least as long.
		for(int i = 0; i < hireSlotPos.Length; i++){
			TalbeniaHandler.mainHandler.hireSlots[i].transform.position = hireSlotPos[i];
		}
	}


    public void CloseView()
    {
		string header = string.Empty, message = string.Empty;
		
		int hasChargesActive = 0;
		// Counts the active charges only to choose which warning text to show.
		foreach(var charge in ChargeCharacter.chargeActivation){
			if(charge.Value){
				hasChargesActive++;
			}
		}
		
		if(hasChargesActive > 0){
			
			header = LocalizationManager.GetFromKey("LOSING_LIFE_AND_CHARGE_HEADER");
			message = LocalizationManager.GetFromKey("LOSING_LIFE_AND_CHARGE_BODY");
			
		}else{
			header = LocalizationManager.GetFromKey("LOSING_LIFE_HEADER");
			message = LocalizationManager.GetFromKey("LOSING_LIFE_BODY");
		}
		
		// The life is lost only when the player confirms the popup.
		Action continueAction = () => {
			AudioSystem.PlayByKey("teltevan_ingame_LevelFailed");
            Statistics.globalStats.RemoveLife();
            NGUIManager.instance.LoadWorldMap();
		};
		
		NGUIManager.instance.popup(message, header, null, continueAction, false, "Ok!", null, false, true);
    }


 	public IEnumerator SendRequest(bool generateScreen = true){
		WWW request = new WWW ("http://api.backend.example/characterselect/testing");
        yield return request;

        string result = string.Empty;
 
        // A successful response is stored, and on error the last stored one is used, so the screen
        // can be built offline after any one success.
        if (String.IsNullOrEmpty(request.error))
        {
            result = request.text;
            PlayerPrefs.SetString("characterselect", result);
        }
        else
        {
            Debug.LogError("WWW error: " + request.error);
            result = PlayerPrefs.GetString("characterselect");
        }
        
        cachedJsonString = result;
        
        cachedNode = SimpleJSON.JSON.Parse(cachedJsonString);
        
        if(generateScreen){
	        LoadFromJSON();
        }else{
	        LoadRespinPrices();
        }

	}

    void LoadRespinPrices()
    {

        // Load the respin prices from json
        if (cachedNode != null && cachedNode["data"] != null && cachedNode["data"].Count > 0)
        {
			foreach (JSONNode node in cachedNode["data"].Childs)
			{
				if (node["product_id"].Value.Contains("Respin_"))
				{
					string productId = node["product_id"].Value;
					// Treats the last character as a 1-based number: "Respin_3" gives index 2.
					// int.Parse throws if that character is not a digit.
					int respinNr = int.Parse(productId.Substring(productId.Length-1))-1;
					
					// Indices outside the array are ignored, so their default prices stay.
					if(respinNr >= 0 && respinNr < respinPrices.Length){
						
						int price = int.Parse(node["pay_qty"].Value);
						
						respinPrices[respinNr] = price;
						
					}
					
				}
			}
        }
    }
	
	void LoadFromJSON()
	{
		LoadRespinPrices();
		
		armRespin = false;
		
		foreach(UIButton b in superchargeButtons){
			b.gameObject.SetActive(true);
		}
		
		foreach(GameObject go in enabledAfterSpin){
			go.SetActive(false);
		}
		
		// Icon 3 and "100 %" are the fallback for anything not matched below.
		Texture levelGoalUITex = HudCommander.instance.levelGoalIcons[3];
		string secondTitle = "100 %";
		
		
		
        if (LevelManager.activeLevel.levelMode == LevelModes.Coingain)
        {
			
            //Outcoming hardcoded text 
            secondTitle = "0/" + LevelManager.activeLevel.secondGoalCoinsAmount;
        }

        if (LevelManager.activeLevel.levelMode == LevelModes.UseChar)
        {
            //Outcoming hardcoded text 
            secondTitle =  "0/"+LevelManager.activeLevel.secondGoalActivationCount;
        }


        if (LevelManager.activeLevel.levelMode == LevelModes.Crypto)
        {
            //Outcoming hardcoded text 
            secondTitle =  "0/"+LevelManager.activeLevel.secondGoalCryptoglyphs;
        }
       

       
        // The checks run in order and a later match overwrites an earlier one: a pop goal replaces
        // the mode titles, and Bug mode comes last.
        if (LevelManager.activeLevel.secondGoalPopAmount != 0)
        {

            //Outcoming hardcoded text 
            secondTitle =  "0/" + LevelManager.activeLevel.secondGoalPopAmount;
        }

        
        if (LevelManager.activeLevel.levelMode == LevelModes.Bug)
        {
            secondTitle =  "0/"+LevelManager.activeLevel.secondGoalBugsToHunt;
            levelGoalUITex = HudCommander.instance.levelGoalIcons[17];
        }
       
        
        int i;
        
        if (LevelManager.activeLevel.secondGoalPopAmount != 0)
        {

            //Outcoming hardcoded text 
            levelGoalUITex = HudCommander.instance.levelGoalIcons[11];

            i = LevelManager.activeLevel.secondGoalPopColor;

            // Only colours 0 to 2 have their own icons. Any other colour keeps icon 11.
            switch (i)
            {
                case 0:
                    levelGoalUITex = HudCommander.instance.levelGoalIcons[0];
                    break;
                case 1:
                    levelGoalUITex = HudCommander.instance.levelGoalIcons[9];
                    break;
                case 2:
                    levelGoalUITex = HudCommander.instance.levelGoalIcons[10];
                    break;
            }
        }
        if (LevelManager.activeLevel.levelMode == LevelModes.UseChar)
        {
            string secondActivation = LevelManager.activeLevel.secondGoalActivation;
            if (secondActivation != null)
            {
                if (activationLookup == null) {
	                activationLookup = new Dictionary<string, int>(4){
		                {"00_E_ORANGE",0},
		                {"01_PRIMER_BLUE",1},
		                {"03_OC_GREEN",2},
		                {"05_BOT_PURPLE",3},
	                };
                }
                // Unknown activation names keep the icon already chosen.
                if(activationLookup.TryGetValue(secondActivation, out i)){
		                switch (i)
		                {
		                	case 0:
		                		levelGoalUITex = HudCommander.instance.levelGoalIcons[4];
		                		break;
		                	case 1:
		                		levelGoalUITex = HudCommander.instance.levelGoalIcons[6];
		                		break;
		                	case 2:
		                		levelGoalUITex = HudCommander.instance.levelGoalIcons[5];
		                		break;
		                	case 3:
		                		levelGoalUITex = HudCommander.instance.levelGoalIcons[7];
		                		break;
		               }

                }
               
            }
        }



        if (LevelManager.activeLevel.levelMode == LevelModes.Coingain)
        {
            levelGoalUITex = HudCommander.instance.levelGoalIcons[8];
        }
        // This keys on the cryptoglyph count rather than the mode, and since it comes last its
        // icon wins.
        if (LevelManager.activeLevel.secondGoalCryptoglyphs != 0)
        {
            levelGoalUITex = HudCommander.instance.levelGoalIcons[2];
        }


        timerContainer.gameObject.SetActive(false);
        turnsContainer.gameObject.SetActive(false);
        
        if(LevelManager.activeLevel.levelLimit == LevelLimits.Timelimit){
	        timerContainer.gameObject.SetActive(true);
			timerLabel.text = string.Empty + LevelManager.activeLevel.timeLimit;
        }
        if(LevelManager.activeLevel.levelLimit == LevelLimits.Turnbased){
	        turnsContainer.gameObject.SetActive(true);
			// The turn limit is written to timerLabel, the same label the time limit uses.
			timerLabel.text = string.Empty + LevelManager.activeLevel.turnLimit;
        }
		
		
		
		hasSpinned = false;
		
        scoreGoalLabel.text =  string.Empty + LevelManager.activeLevel.completionScoreGoal;
        
        secondGoalUITex.mainTexture = levelGoalUITex;
        secondGoalLabel.text = secondTitle;
		
		// hasSpinned was just cleared, so this runs the first spin by itself when the player has
		// lives.
		SpinAll();
	}
}
