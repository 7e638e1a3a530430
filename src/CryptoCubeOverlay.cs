/*
 * Places nine glass panels over the front face of the cube, positioned from the screen positions
 * of the front cubes. GenerateGlassPanels instantiates them once and starts UpdatePositions, which
 * waits a frame, places and sizes every panel, then refreshes the current block's screen.
 * ToggleGlassPanels and TogglePanelAtPosition show or hide all panels or one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CryptoCubeOverlay : MonoBehaviour 
{
    public static CryptoCubeOverlay _instance;

	public GameObject glassPanelPrefab;
	public GameObject glassGridPrefab;
	public List <GameObject> glassPanels;

	public void Awake()
	{
		_instance = this;
	}
	
	public void ToggleGlassPanels(bool state)
	{
		foreach(GameObject go in glassPanels)
		{
			if(go != null)
			{
				go.SetActive(state);
			}
		}
		if(state) StartCoroutine(RefreshCurrentBoard());
	}
	
	public void TogglePanelAtPosition(Vector2 pos, bool toggle)
	{
		// Index x*3 + (2 - y); for example (1, 0) gives 5, and indexes outside the list are
		// ignored.
		int index = Mathf.FloorToInt(pos.x)*3+(2-Mathf.FloorToInt(pos.y));
		if(index > -1 && index < glassPanels.Count) glassPanels[index].SetActive(toggle);
	}
	
	private IEnumerator RefreshCurrentBoard()
	{
		yield return null;
		if(CryptoModeDock.currentBlock != null) CryptoModeDock.currentBlock.RefreshScreen();
	}

    private int blockDistance = -1000;
	
	public void GenerateGlassPanels()
	{
		// Panels are created only once; later calls neither rebuild nor reposition them.
		if(glassPanels.Count > 0)
			return;
		
		for(int i = -1; i < 2; i++)
		{
			for(int j = -1; j < 2; j++)
			{
				GameObject go = (GameObject)GameObject.Instantiate(glassPanelPrefab);
				glassPanels.Add(go);
				go.name = "Glass Panel XY " + i + ", " + j;
			}
		}
		
		StartCoroutine(UpdatePositions());
	}
	
	private IEnumerator UpdatePositions()
	{
		yield return null;
		
		float pixelWidth = getWidth();
		
		Vector3 center = new Vector3(Screen.width*0.5f, Screen.height*0.5f, 0);
		
		int count = 0;
		
		ArrayList frontCubes = CubeManager.GetFrontCubeSide(Rotator.mainRotator.StickySide);
		
		for(int i = -1; i < 2; i++)
		{
			for(int j = -1; j < 2; j++)
			{
				GameObject go = glassPanels[count];
				
				go.transform.parent = NGUIManager.SceneBank["Crypto Glass Layer"].transform;
				// Panels follow frontCubes index by index; each offset from the screen center is
				// scaled by DisplaySize.ratio.
				go.transform.localPosition = (Camera.main.WorldToScreenPoint(((Cube)frontCubes[count]).cubeObject.transform.position) - center)*DisplaySize.ratio;
                count++;
			}
		}

        UITexture uit0 = glassPanels[0].GetComponent<UITexture>();
        UITexture uit1 = glassPanels[1].GetComponent<UITexture>();

        // Panel size is the vertical gap between panels 0 and 1 times 1.08; a gap of 100 gives
        // 108.
        int distance = Mathf.RoundToInt(Mathf.Abs((uit0.transform.localPosition.y - uit1.transform.localPosition.y) * 1.08f));
		
		count = 0;
		for(int i = -1; i < 2; i++)
		{
			for(int j = -1; j < 2; j++)
			{
				GameObject go = glassPanels[count];
				
				UITexture ui  = go.GetComponent<UITexture>();
				ui.width      = distance;
				ui.height     = distance;

                ui.MarkAsChanged();
				count++;
			}
		}

		yield return null;
		CryptoModeDock.currentBlock.RefreshScreen();
	}


    /// <summary>
    /// Result is Screen.height / 3.9 floored, replaced by 90 at height 320, 75 at dpi 130 or 163,
    /// and dpi / 2.17 above 400 dpi; height 780 gives 200.
    /// </summary>
    public int getWidth()
    {
        blockDistance = Mathf.FloorToInt((Screen.dpi / 2.17f));
        blockDistance = Mathf.FloorToInt((Screen.height / 3.9f));
        if (Screen.height == 320) blockDistance = 90;
        if (Screen.dpi == 130) blockDistance = 75;
        if (Screen.dpi == 163) blockDistance = 75;

        if(Screen.dpi > 400)
        {
            blockDistance = Mathf.FloorToInt((Screen.dpi / 2.17f));
        }
        return blockDistance;
    }
}
