/*
 * Game state for one board cube: six face colours, an active flag, a bonus type and the timers
 * that bring it back after a pop. A pop rewards any bonus, then popVisuals hides the cube,
 * re-rolls its colour, counts goals and draws charge bolts to matching hired talbenias. Each frame
 * CubeUpdate runs the respawn. The static toSpawnCube lets one waiting cube at a time count down
 * and fall back in, and spawnQueue, raised on pop and lowered on respawn, speeds every cube's
 * clock. Start must run before any method that uses innerCubeRenderer, and resetStaticVariables
 * before popVisuals reaches colorMatchCache.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

/// <summary>
/// Cube contains all neccesary information about the falling cube game logic,
/// state flags, indexes are not needed to feed the cube, it's a vector to cube
/// locator, not the other way around
/// </summary>
public class Cube {
    public int gridIndex;
    public bool active;
    public bool markedForDeath;

    public bool facingUp;
    private static TalbeniaHandler characterHandler = null;

    /// <summary>
    /// Holder of the single respawn slot; only the cube stored here counts its timers down in
    /// CubeUpdate, and null means the slot is free.
    /// </summary>
    static Cube toSpawnCube;
    /// <summary>
    /// Cubes popped but not yet respawned, shared by all cubes.
    /// </summary>
    static int spawnQueue = 0;
    /// <summary>
    /// Seconds left in the fall; set to 1 on pop, so percent in CubeUpdate runs from 0 to 1 over
    /// it.
    /// </summary>
    float timeToRespawn = 0;
    /// <summary>
    /// Wait before the fall starts, 0.25 to 0.75 seconds after a pop.
    /// </summary>
    float respawnBuffer = 0;

    public GameObject portalObject;

    public int front;//0
    public int right;//1
    public int back;//2
    public int left;//3
    public int top;//4
    public int bottom;//5

    private GameObject particleSystem;
    static Camera _hudCamera;

    /// <summary>
    /// Found by search on first use and reused afterwards.
    /// </summary>
    public static Camera hudCamera{
        get{
            if( _hudCamera ==null ){
                _hudCamera = GameObject.FindObjectOfType<UICamera>().GetComponent<Camera>();
            }
            return _hudCamera;
        }
    }
    /// <summary>
    /// Must run before pops reach popVisuals, since colorMatchCache has no other initializer; it
    /// also frees the respawn slot and clears the queue.
    /// </summary>
    public static void resetStaticVariables(){
        colorMatchCache = new Dictionary<int, Talbenia[]>();
        toSpawnCube = null;
        spawnQueue = 0;
    }

    public Cube UpperCube;
    public Vector3 cubePos;
    public Vector2 boardPos;

    public GameObject cubeObject;

    private float personalTimer;
    public float personalTime;

    public enum specialCell{
        None = -1,
        ChargeBonus = 0,
        CoinBonus = 1,
        ScoreBonus = 2,
        TimeBonus = 3,
        Bug = 4
    };

    public int bugFace = -1;

    public specialCell cellBonus = specialCell.None;

    /// <summary>
    /// Only active cubes take the coin bonus, and an existing bonus is kept unless forced.
    /// </summary>
    public void addCoins(bool forced=false){
        if( !active)return;

        if(cellBonus==specialCell.None || forced ){
            cellBonus = specialCell.CoinBonus;
            innerCubeRenderer.UpdateGraphics(true);
        }
    }

    /// <summary>
    /// returns cubelist of color matched adjacent cubes
    /// </summary>
    public ArrayList adjacentColors(int side, Cube[,] list){
        // Walks two steps out along side's links: this cube, the cubes it links to, and the cubes
        // those link to, without duplicates. Example: A linked to B and B to C gives A, B, C; a D
        // linked only to C is not reached.
        ArrayList result = new ArrayList();

        result.Add( this );

        foreach( CubeFXRenderer sideCube in innerCubeRenderer.linkedRenderers[side]){
            if( !result.Contains( sideCube.cubeToBelongTo )){
                result.Add( sideCube.cubeToBelongTo );
            }

            foreach( CubeFXRenderer nextBlock in sideCube.linkedRenderers[side] ){
                if( !result.Contains( nextBlock.cubeToBelongTo )){
                    result.Add( nextBlock.cubeToBelongTo );
                }
            }
        }
        return result;
    }

    /// <summary>
    /// While true, every face holds the same colour: SetSideColor paints all six and GetSideColor
    /// returns front for any side, even on inactive cubes.
    /// </summary>
    static bool solidColorCube = true;

	/// <summary>
	/// Maps cube face order to the renderer's material slots: 0→0, 1→3, 2→1, 3→5, 4→4, 5→2.
	/// SubcubeFacesToCubeFaces is its inverse; any other input gives 0.
	/// </summary>
	public static int CubeFacesToSubcubeFaces( int face ){
		int subcubeFace = 0;
		switch ( face ) {	
		case 0:
			subcubeFace = 0;
			break;
		case 1:
			subcubeFace = 3;
			break;
		case 2:
			subcubeFace = 1;
			break;
		case 3:
			subcubeFace = 5;
			break;
		case 4:
			subcubeFace = 4;
			break;
		case 5:
			subcubeFace = 2;
			break;
		}
		return subcubeFace;
	}
	public static int SubcubeFacesToCubeFaces( int subCubeFace ){
		int cubeFace = 0;
		switch ( subCubeFace ) {	
		case 0:
   			cubeFace = 0;
			break;
		case 3:
			cubeFace = 1;
			break;
		case 1:
			cubeFace = 2;
			break;
		case 5:
			cubeFace = 3;
			break;
		case 4:
			cubeFace = 4;
			break;
		case 2:
			cubeFace = 5;
			break;
		}
		return cubeFace;
	}

    /// <summary>
    /// Pairs faces 0 and 2, 1 and 3, 4 and 5; any other value gives -1.
    /// </summary>
    public static int oppositeSide( int side){
        switch( side ){
        case 0: return 2;
        case 1: return 3;
        case 2: return 0;
        case 3: return 1;
        case 4: return 5;
        case 5: return 4;
        }
        return -1;
    }

    /// <summary>
    /// Side order here is 0 front, 1 left, 2 right, 3 bottom, 4 top, 5 back, the same as in
    /// GetSideColor.
    /// </summary>
    public void SetSideColor( int side, int newColor ){
        switch( side ){
            case 0: front = newColor; break;
            case 1: left = newColor; break;
            case 2: right = newColor; break;
            case 3: bottom = newColor; break;
            case 4: top = newColor; break;
            case 5: back = newColor; break;
        }
        if( solidColorCube ){
            front = newColor;
            back = newColor;
            right = newColor;
            left = newColor;
            top = newColor;
            bottom = newColor;
        }
        refreshTextures();
    }

    public int GetSideColor( int side, bool forceThrough = false ){
        if( solidColorCube )return front;

        // Without solid colours an inactive cube reports no colour, -1, unless forceThrough is
        // set.
        if( !active && !forceThrough) return -1;

        switch( side ){
            case 0: return front;
            case 1: return left;
            case 2: return right;
            case 3: return bottom;
            case 4: return top;
            case 5: return back;
        }
        return -1;
    }

    public void Randomize( bool force ){
        if( !force && !active )return;

        if( characterHandler == null){
            characterHandler = TalbeniaHandler.mainHandler;
        }

        // Without a level nothing changes, not even cellBonus.
        if( LevelManager.activeLevel == null)return;

        front = characterHandler.colorForSide( Random.Range(0,3) );

        // Random.Range(1,3) yields 1 or 2, so with a positive bias each roll has an even chance of
        // taking the bias colour instead.
        if( LevelManager.activeLevel.colorWeightBias > 0 && Random.Range(1,3) == 1 ) front = LevelManager.activeLevel.colorWeightBias;

        cellBonus = specialCell.None;

        back = front;
        right = front;
        left = front;
        top = front;
        bottom = front;

        // In bug levels a roll of 0–9 out of 0–99 gives a 10% chance of a bug on a random face
        // 0–5.
        if( LevelManager.activeLevel.levelMode == LevelModes.Bug ){
            int rng = Random.Range(0,100);
            int side = Random.Range(0,6);

            if( rng < 10){
                cellBonus = specialCell.Bug;
                bugFace = side;
            }
        }
        innerCubeRenderer.UpdateGraphics(true);
    }

    /// <summary>
    /// Cube is not a MonoBehaviour, so Start is called by its owner once cubeObject is set; it
    /// binds the cube and its renderer to each other.
    /// </summary>
    public void Start () {
        innerCubeRenderer = cubeObject.GetComponent<CubeFXRenderer>();
        innerCubeRenderer.cubeToBelongTo = this;
        innerCubeRenderer.UpdateGraphics(true);
    }

    /// <summary>
    /// Called on landing: reactivates, undoes the spawnQueue count taken in pop, and places the
    /// cube at its board cell offset by -1 on each axis.
    /// </summary>
    public void respawn(){
        active = true;
        refreshTextures();
        cubeObject.collider.enabled = true;

         respawnBuffer = 0;
         spawnQueue -- ;
        cubeObject.transform.position = new Vector3(-1.0f+cubePos.x,-1.0f+cubePos.y,-1.0f+cubePos.z);

        if( TalbeniaHandler.mainHandler.coinSpawnerActive() ){
                cellBonus = Cube.specialCell.CoinBonus;
        }

            innerCubeRenderer.UpdateGraphics(true);
    }

    public CubeFXRenderer innerCubeRenderer;

    /// <summary>
    /// Depth-first walk over side's links sharing checkedNodes, so each renderer is visited once;
    /// it counts this cube plus every reachable unvisited one. Example: A linked to B and B to C
    /// returns 3 from A.
    /// </summary>
    public int popChain( int popcolor, int side, List<CubeFXRenderer> checkedNodes){

        checkedNodes.Add(innerCubeRenderer);

        int pops = 0;
        foreach( CubeFXRenderer child in innerCubeRenderer.linkedRenderers[ side ] ){
            if( checkedNodes.Contains( child ) ){
                continue;
            }
            int result = child.cubeToBelongTo.popChain( popcolor, side, checkedNodes );
            if( result == 0 ){
                return 0;
            }
            pops += result;
        }

        pops++;
        return pops;
    }

    static Dictionary<int, Talbenia[]> colorMatchCache;

    /// <summary>
    /// Inactive cubes ignore pops, so a cube is not rewarded twice before it respawns.
    /// </summary>
    public void pop(int popcolor){
        if( !active )return;
        if( LevelManager.instance.gameMode != null){
            LevelManager.instance.gameMode.blockPopped( front,boardPos);
        }

        // Undone in respawn; while it is above zero CubeUpdate runs all cubes faster.
        spawnQueue ++;
        switch( cellBonus ){// bonus for popping cell
            case specialCell.CoinBonus:
                int maxcoins = 1;
                int finalcoins = maxcoins;
                // The multiplier is floored and used only when at least 1. Example: coinmulti 2.7
                // gives 2 coins; with the alp charge active and power 3, three more make 5 before
                // AddCoins.
                int multiCoins = Mathf.FloorToInt( TalbeniaHandler.mainHandler.getCharacterAffectedStat( popcolor,"coinmulti") );
                if( multiCoins > 0){
                    finalcoins = maxcoins*multiCoins;
                }
                if (PowerWeapCharacter.chargeActivation ["alp"]) {
                    finalcoins += maxcoins * PowerWeapCharacter.proWeaponPower ("alp");
                }
                finalcoins = Statistics.globalStats.AddCoins(finalcoins, false);

                CoinReward.PlayCoinEffect(finalcoins,Camera.main.WorldToScreenPoint( cubeObject.transform.position) );

                Logic.mainLogic.score += Economy.pointsForChipcoins * finalcoins;
                break;

            case specialCell.ChargeBonus:
                characterHandler.Charge(popcolor,3);
                break;

            case specialCell.Bug: {
                // The minigame is placed over the cube: world to screen through the main camera,
                // then into the HUD camera at depth 0.05.
                GameObject bug = Resources.Load<GameObject>("Effects/BugMinigame");

                GameObject newBug = Object.Instantiate(bug) as GameObject;

                newBug.GetComponent<UIButton>().simpleClick = delegate {
                    newBug.GetComponent<BugMinigame>().OnBugTapped(); };


                Vector3 point = cubeObject.transform.position;
                point = Camera.main.WorldToScreenPoint(point);

                newBug.transform.position = hudCamera.ScreenToWorldPoint( new Vector3( point.x, point.y, 0.05f ) );
                // Scale is set after parenting to the NGUI root so the bug keeps the prefab's
                // local scale.
                newBug.transform.parent = NGUIManager.instance.transform;
                newBug.transform.localScale = bug.transform.localScale ;
                break; }
        }

        active = false;
        cellBonus = specialCell.None;

        // Colour 30 passes through unchanged; any other colour becomes the cube's own front, read
        // here because popVisuals re-rolls front through Randomize.
        if( popcolor != 30 /* glitch talbenia */){
             popcolor = front;
        }
        popVisuals( popcolor );
    }

    public void popVisuals(int popcolor){
        cubeObject.renderer.enabled = false;
        cubeObject.collider.enabled = false;

        if( TalbeniaHandler.mainHandler.IsTalbeniaPowerActivated(3) ){
            GameObject particleObject = CFX_SpawnSystem.GetNextObject( ParticleEffectManager.wildcardEffectStatic,true);
            particleObject.transform.position = cubeObject.transform.position;
            particleObject.transform.rotation = Camera.main.transform.rotation;
        }else{
            GameObject particleObject = CFX_SpawnSystem.GetNextObject( ParticleEffectManager.electricEffectStatic,true);
            particleObject.transform.position = cubeObject.transform.position;
            particleObject.transform.rotation = Camera.main.transform.rotation;
        }

        timeToRespawn = 1.0f;
        // 1000–3000 divided by 4000 gives a wait of 0.25 to 0.75 seconds before this cube may
        // fall.
        respawnBuffer = Random.Range(1000.0f,3000.0f)/4000.0f;
        active = false;
        // The next colour is rolled while the cube is hidden; forced because active is already
        // false.
        Randomize(true);
        // Colours above 10 skip goal counting and talbenia charging.
        if( popcolor > 10 )return;

        if( LevelManager.activeLevel.secondGoalPopAmount != 0 ){
            // A goal colour of -1 counts every colour.
            if( LevelManager.activeLevel.secondGoalPopColor == popcolor || LevelManager.activeLevel.secondGoalPopColor == -1){
                Logic.targetPopped ++;
            }
        }
        
        if( TalbeniaHandler.talbeniaSlotHired == null ) return;

        Talbenia[] qoobsToCharge;

        // Hired talbenias matching a colour are looked up once and cached until
        // resetStaticVariables, skipping null slots and robotic ones.
        if (colorMatchCache.ContainsKey(popcolor)) {
            qoobsToCharge = colorMatchCache[popcolor];
        }
        else {
            qoobsToCharge = TalbeniaHandler.talbeniaSlotHired
                .Where(item => item != null && item.loveColor == popcolor && !item.isRobotic)
                .ToArray();
            colorMatchCache[popcolor] = qoobsToCharge;
        }

        if( qoobsToCharge.Length == 0)return;

        foreach( Talbenia talbeniaToCharge in qoobsToCharge ){
            // Each bolt runs from the talbenia's portrait on the HUD to the cube, with rotation -1
            // and half length.
            Vector3 final = hudCamera.WorldToScreenPoint( talbeniaToCharge.talbeniaPortrait.transform.position );

            CreateChargeEffect( final.x,final.y,
                               cubeObject.transform.position.x,cubeObject.transform.position.y, cubeObject.transform.position.z,
                               -1.0f,0.5f);
        }
    }

    /// <summary>
    /// The target is given in world space: the main camera projects it to the screen and its depth
    /// is dropped, then the screen-space path takes over.
    /// </summary>
    public static void CreateChargeEffect(float fromX,float fromY,float toX, float toY, float toZ,float rotationMultiplier,float scaleMultiplier){
        Vector3 pointA = new Vector3(fromX,fromY,0);
        Vector3 pointB = new Vector3( toX,toY, toZ);

        pointB = Camera.main.WorldToScreenPoint(pointB);
        pointB = new Vector3(pointB.x,pointB.y,0);
        CreateChargeEffect(pointA, pointB,rotationMultiplier,scaleMultiplier);
    }

    // when the source and target are already both on the UI layer. z = 0
    public static void CreateChargeEffect(float fromX,float fromY,float toX, float toY,float rotationMultiplier,float scaleMultiplier){
        Vector3 pointA = new Vector3(fromX,fromY,0);
        Vector3 pointB = new Vector3( toX,toY, 0);

        CreateChargeEffect(pointA, pointB,rotationMultiplier,scaleMultiplier);
    }

    /// <summary>
    /// Both points go from screen to UI-camera world space. The bolt sits at their midpoint, turned
    /// about the camera's forward axis by the unsigned angle between world right and the
    /// target-to-source direction, times rotationMultiplier. Its x scale is scaleMultiplier × root
    /// scale z × distance, e.g. 0.5 × 1 × 4 = 2. It is destroyed after half a second.
    /// </summary>
    static void CreateChargeEffect(Vector3 fromPos, Vector3 toPos, float rotationMultiplier,float scaleMultiplier){
       Camera cameraObject = GameObject.FindObjectOfType<UICamera>().GetComponent<Camera>();

        Vector3 pointA = cameraObject.ScreenToWorldPoint(fromPos);
        Vector3 pointB = cameraObject.ScreenToWorldPoint(toPos);

        // Without an NGUI root no bolt is made.
        if( NGUIManager.instance == null)return;
        Vector3 startScale = NGUIManager.instance.transform.localScale;
        float angle = Vector3.Angle( Vector3.right,(pointA-pointB).normalized   );

        Vector3 midpoint = Vector3.Lerp( pointA, pointB, 0.5f );
        Vector3 targetScale = new Vector3( scaleMultiplier* startScale.z * (pointA-pointB).magnitude, startScale.z, startScale.z);

        GameObject chargeBolt = Object.Instantiate( Resources.Load("Effects/ChargeBolt2D" ) ) as GameObject;
        chargeBolt.transform.position = midpoint;
        chargeBolt.transform.rotation = cameraObject.transform.rotation;
        chargeBolt.transform.Rotate( cameraObject.transform.forward, rotationMultiplier * angle, Space.World);
        chargeBolt.transform.localScale = targetScale;

        Object.Destroy( chargeBolt, 0.5f );
    }
    public void refreshTextures(){
        innerCubeRenderer.Reset();
    }
    // when the cube was popped, it's colors increase (official mode)
    public void Increase(){
        // Each face steps 0→1→2→0; any value above 2 wraps to 0 as well, so 5 becomes 0.
        front ++;
        right ++;
        back ++;
        left ++;
        top ++;
        bottom ++;
        if( front > 2)front = 0;
        if( right > 2)right = 0;
        if( back > 2)back = 0;
        if( left > 2)left = 0;
        if( top > 2)top = 0;
        if( bottom > 2)bottom = 0;
    }

    /// <summary>
    /// Allows the cube to spawn new color or not (puzzle mode use)
    /// </summary>
    /// <param name="spawnable">if set to <c>true</c> spawnable.</param>
    public void canSpawn(bool spawnable){

    }
    /// <summary>
    /// Called each frame; always returns false. delta grows 5% per queued respawn, so four queued
    /// cubes run at 1.2× speed.
    /// </summary>
    public bool CubeUpdate( float delta, bool paused=false) {
        delta *= 1f + spawnQueue * 0.05f;

        if( paused )return false;
        Vector3 localPos = new Vector3(-1.0f+cubePos.x,-1.0f+cubePos.y,-1.0f+cubePos.z);
        // An active cube gives up the slot if it still holds it and stays at its board position.
        if( active ){
            if (toSpawnCube == this) toSpawnCube = null;
            cubeObject.renderer.enabled = true;
            cubeObject.transform.localPosition = localPos;
            return false;
        }

        // The holder whose fall is over frees the slot.
        if( toSpawnCube == this && timeToRespawn <= 0){
            respawnBuffer = 0;
            toSpawnCube = null;
        }

        // A free slot goes to the first waiting cube updated this frame.
        if( toSpawnCube == null ){
            if(  respawnBuffer > 0 || timeToRespawn > 0){
                toSpawnCube = this;
            }
        }

        // A waiting cube without the slot frees it when the holder's fall is over, so the slot
        // passes on.
        if( respawnBuffer > 0 && toSpawnCube != this){
            cubeObject.collider.enabled = false;
            if( toSpawnCube.timeToRespawn <= 0.0f){
                toSpawnCube.respawnBuffer = 0;
                toSpawnCube = null;
            }
        }

        // Only the holder counts down its pre-fall wait.
        if( respawnBuffer > 0 && toSpawnCube == this){
            respawnBuffer -= delta;
            active = false;
        }

        cubeObject.collider.enabled = false;

        if( timeToRespawn > 0.0f && toSpawnCube == this && respawnBuffer <= 0){
            // Taken before the decrement: timer 1.0 gives 0, timer 0.25 gives 0.75.
            float percent = (1.0f-timeToRespawn);
            // No landing happens in the first second after load, so the timer holds above zero
            // until then.
            if( timeToRespawn > delta || Time.timeSinceLevelLoad > 1.0f ) timeToRespawn -= delta;
            if( timeToRespawn <= 0.0f && Time.timeSinceLevelLoad > 1.0f ){
                toSpawnCube = null;
                cubeObject.collider.enabled = true;
                AudioSystem.PlayByKey("ccb_ingame_BlockLanding");
                respawn();
                Rotator.mainRotator.scanforCombos();
            }
            if( portalObject != null){
                Vector3 curPos = portalObject.transform.position;
                // With StickyUp at 1 the fall starts at x = -8 + cubePos.x in the cube's lane
                // rather than at the portal.
                if( Rotator.mainRotator.StickyUp == 1){ // only fall in this lane cube falling direction
                   curPos = new Vector3(-8f+cubePos.x, -1.0f+cubePos.y,-1.0f+cubePos.z);
                }
                cubeObject.transform.position = Vector3.Lerp( curPos,localPos,percent);
                cubeObject.renderer.enabled = true;
            };
        }
        return false;
    }
    public void EnableHighlight(int side, bool state){
        Color col = Talbenia.colorAsGamecolor( GetSideColor( side ));
        innerCubeRenderer.EnableHighlight( side, state ,col );
    }
}
