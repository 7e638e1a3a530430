/*
 * Keeps an ordered queue of glyph blocks as children of a UIGrid for crypto levels. The front
 * block is the current target, and the static currentBlock mirrors it for
 * GameModeManager.blockPopped to read. GameModeManager.PrepareGamemode clears the dock, sets
 * glyphsNumber and spawns the first blocks. Each solved block then goes through flushBlock and
 * highlightCurrent. The queue and the name counter are static, so they outlive a single dock
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class CryptoModeDock : MonoBehaviour {
    public GameObject blockMapPrefab;
    public static CryptoblockRenderer currentBlock;
    public CryptoCubeOverlay overlay;
    public Texture activeGlyphBackground;
    [HideInInspector]public int glyphsNumber;

    public List<Texture> cellTexturesDone;
    public List<Texture> cellTexturesUndone;

    /// <summary>
    /// Suffix for spawned block names; spawnNewBlock and flushBlock both advance it.
    /// </summary>
    private static int nodeIndex = 1000;
    private static List<GameObject> blockQueue = new List<GameObject>();

    public static CryptoModeDock _instance;

    void Awake()
    {
        _instance = this;
    }

    void OnEnable()
    {
        GameModeManager.cryptoDock = this;
    }

    public void highlightCurrent()
    {
        // Each call adds another 40 to the front block's width and height.
        if (blockQueue.Count > 0)
        {
            UITexture tex = blockQueue[0].GetComponent<UITexture>();
            tex.mainTexture = activeGlyphBackground;
            tex.width += 40;
            tex.height += 40;
        }
    }

    public void flushDock()
    {
        foreach (GameObject glyph in blockQueue)
        {
            NGUITools.Destroy(glyph);
            Destroy(glyph);
        }
        blockQueue = new List<GameObject>();
        GetComponent<UIGrid>().Reposition();
    }

    public void flushBlock()
    {
        if (blockQueue.Count <= 0) return;
        NGUITools.Destroy(blockQueue[0]);
        Destroy(blockQueue[0]);
        blockQueue.RemoveAt(0);

        // Counts the solved block toward the level goal. A new block spawns only while the queue
        // holds at most one block and the count is below goal minus one. Example, goal 8 with 5
        // spawned at start: pops 4, 5 and 6 each leave one block and spawn one, pop 7 does not, so
        // exactly 8 blocks appear in total.
        Logic.targetPopped++;

        if (Logic.targetPopped < LevelManager.activeLevel.secondGoalCryptoglyphs - 1)
        {
            if (blockQueue.Count <= 1)
                spawnNewBlock();
        }

        if (blockQueue.Count > 0)
        {
            // Re-points currentBlock at the new front block so the next pop is tested against it.
            currentBlock = blockQueue[0].GetComponent<CryptoblockRenderer>();
            GetComponent<UIGrid>().Reposition();
            currentBlock.RefreshScreen();
        }

        nodeIndex++;
        glyphsNumber--;
    }

    public void CleanCryptoDock()
    {
        for (int i = 0; i < blockQueue.Count; i++)
        {
            NGUITools.Destroy(blockQueue[i]);
            Destroy(blockQueue[i]);
        }
        blockQueue.Clear();
    }

    public GameObject spawnNewBlock()
    {
        GameObject block = (GameObject)Instantiate(blockMapPrefab);
        block.transform.name = "glyph" + nodeIndex;
        block.transform.parent = transform;
        block.transform.localScale = new Vector3(1, 1, 1);

        CryptoblockRenderer blockLogic = block.GetComponent<CryptoblockRenderer>();
        blockLogic.PrepareGamemode(0);

        blockQueue.Add(block);
        blockLogic.RefreshScreen();
        // currentBlock stays the front block, not the block just added.
        currentBlock = blockQueue[0].GetComponent<CryptoblockRenderer>();
        GetComponent<UIGrid>().Reposition();

        Transform glow = block.transform.FindChild("CryptoGlow");
        if (glow != null)
        {
            if (KaiBonusModeHandler.instance != null)
            {
                KaiBonusModeHandler.instance.cryptoBonusObjects.Add(glow.gameObject);
                glow.gameObject.SetActive(false);
            }
        }
        nodeIndex++;
        glyphsNumber--;
        return block;
    }

    public Texture GetDoneTextureFromColorIndex(int index)
    {
        // Out-of-range color indices return null instead of throwing.
        if (index >= 0 && index < cellTexturesDone.Count)
            return cellTexturesDone[index];
        return null;
    }

    public Texture GetUndoneTextureFromColorIndex(int index)
    {
        if (index >= 0 && index < cellTexturesUndone.Count)
            return cellTexturesUndone[index];
        return null;
    }
}
