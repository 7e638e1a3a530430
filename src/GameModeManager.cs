/*
 * Resets per-level state before play and turns board events into level-mode progress.
 * PrepareGamemode needs the static node and NGUIManager. It clears bonus modes and counters, fills
 * the crypto dock, sets the turn budget and then refreshes the HUD. tapAction spends one turn per
 * call and, at zero turns, pauses the game for the win check. blockPopped marks cells of the
 * current crypto block and advances the dock when that block's RefreshScreen returns false.
 */
using UnityEngine;

public class GameModeManager {

    public static CryptoModeDock cryptoDock;

    public static int turnsLeft;

    public static MapNode node = null;

    public void PrepareGamemode()
    {
        if (node == null)
        {
            Debug.LogError("PrepareGamemode failed");
            return;
        }

        if (NGUIManager.instance == null)
        {
            Debug.LogError("NGUIManager wasnt found");
            return;
        }

        //everyplay metadata preparation
        Everyplay.SetMetadata("level", node.levelNumberBadge);
        Everyplay.SetMetadata("score", 0);
        Everyplay.SetMetadata("chipcoins", 0);
        Everyplay.SetMetadata("characters", "");
        Everyplay.SetMetadata("title", "");
        Everyplay.SetMetadata("world", "");

        
        AboutToLooseView.levelFailCount = -1;

        twistsUsed = 0;

        HudCommander.currentLevelGoalCompleted = false;

        KaiBonusModeHandler.SetKaiBonusMode(false);

        NyaBonusModeHandler.SetBonusMode(false);

        if (NGUIManager.instance != null) NGUIManager.instance.toggleCryptomode(false);

        // Shared pop counter that CryptoModeDock.flushBlock and the HUD goal meters read; it
        // starts each level at zero.
        Logic.targetPopped = 0;

        if (node.levelMode == LevelModes.Crypto)
        {
            if (KaiBonusModeHandler.instance != null) KaiBonusModeHandler.instance.cryptoBonusObjects.Clear();

            NGUIManager.instance.toggleCryptomode(true);
            cryptoDock.CleanCryptoDock();

            // glyphsNumber drops by one per spawn. Example: 3 glyphs gives 3 spawns and ends at 0;
            // 8 glyphs shows 5, the increment below makes it 9, and 5 spawns leave 4.
            int glyphsOnScreen = cryptoDock.glyphsNumber = node.secondGoalCryptoglyphs;

            //the dock can handle maximum 5 glyphs
            if (glyphsOnScreen > 5)
            {
                glyphsOnScreen = 5;
                cryptoDock.glyphsNumber ++;
            }

            for (int i = 0; i < glyphsOnScreen; i++)
            {
                cryptoDock.spawnNewBlock();
            }

            cryptoDock.GetComponent<UIGrid>().Reposition();
            cryptoDock.highlightCurrent();
            cryptoDock.overlay.GenerateGlassPanels();
        }


        if (node.levelLimit == LevelLimits.Turnbased)
        {
            turnsLeft = node.turnLimit;
        }
        HudCommander.instance.Update();
    }

    public void tapAction()
    {
        if (node.levelLimit == LevelLimits.Turnbased)
        {
             // Slot 3 gains a charge on every tap while a character is hired there.
             if (TalbeniaHandler.talbeniaSlotHired[3] != null)
                  TalbeniaHandler.talbeniaSlotHired[3].gainBotCharge();

            turnsLeft--;
             // Kai bonus mode ends when the turn count reaches the stored index.
             if (turnsLeft == turnOffKaiBonusModeIndex)
                  KaiBonusModeHandler.SetKaiBonusMode(false);
            

            if (TutorialManager.mainManager.tutorialFound)
            {

                foreach (Talbenia q in TalbeniaHandler.talbeniaSlotHired)
                {
                    if (q == null) continue;

                    if (q.charge >= q.chargeCap)
                        TutorialManager.mainManager.CheckForTutorials("notused:" + q.talbeniaClass);
                }
                if (twistsUsed == 0)
                {
                    if(!HudCommander.twistButton.activeInHierarchy)
                        TutorialManager.mainManager.CheckForTutorials("notused:twist");
                }
            }
            // The HUD is refreshed before pausing, so the final turn's values are on screen when
            // the win check runs.
            if (turnsLeft <= 0)
            {
                HudCommander.instance.Update();
                
                GameStateManager.Pause();
                GameTimer.mainTimer.CheckWinningCondition();
            }
        }
    }

    public static int turnOffKaiBonusModeIndex;

    public static int twistsUsed = 0;

    /// <summary>
    /// This is the crypto level goal logic, this can be expanded if more game modes of the same logic 
    /// needs to be implemented - like Fight level or Wishlevel etc
    /// </summary>
    public void blockPopped(int colorPop,Vector2 pos)
    {

        if (node == null) return;
        if (node.levelMode != LevelModes.Crypto) return;

        CryptoblockRenderer currentBlock = CryptoModeDock.currentBlock;
        if (currentBlock == null)
            return;

        // Only pops matching the current block's color count; a colorPop of 777 passes regardless
        // of color.
        if (currentBlock.cryptoColor != colorPop && colorPop != 777)
            return;

        if (currentBlock.cryptoMap.ContainsKey(pos))
        {

            if (!currentBlock.cryptoMap[pos])
            {
                // Maps a cell to a glass panel; for example, pos (1,0) gives 1*3 + (2-0) = 5. An
                // out-of-range index leaves the effect at its pooled position, but it still plays.
                int panelIndex = Mathf.FloorToInt(pos.x) * 3 + (2 - Mathf.FloorToInt(pos.y));

                GameObject glassEffect = CFX_SpawnSystem.GetNextObject(ParticleEffectManager.cryptoGlassPanelEffectStatic, true);
                if (panelIndex >= 0 && panelIndex < CryptoCubeOverlay._instance.glassPanels.Count && CryptoCubeOverlay._instance.glassPanels[panelIndex] != null)
                {
                    glassEffect.transform.position = CryptoCubeOverlay._instance.glassPanels[panelIndex].transform.position;
                }
                glassEffect.particleSystem.Play();

            }


            // Marking is idempotent; a repeated pop on a marked cell only re-runs RefreshScreen
            // and skips the glass effect.
            currentBlock.cryptoMap[pos] = true;

            // A false result from RefreshScreen moves on to the next block in the dock.
            if (!currentBlock.RefreshScreen())
            {
                ShiftBlockQueue();
            }
        }
    }

    void ShiftBlockQueue()
    {
        cryptoDock.flushBlock();
        cryptoDock.highlightCurrent();
    }
}
