/*
 * Builds and swaps the animated gem materials for one cube's six faces. UpdateGraphics asks
 * gemMaterial for eight animation frames per face, in a plain and an active set, and gemMaterial
 * shares each Material across all instances through textureBank by a string key. AssignMaterials
 * copies one frame per face into renderer.sharedMaterials, every third frame from Update.
 * linkedRenderers holds each face's matched neighbours; UpdateGraphics turns their grid offsets
 * into a connector glow sprite, and Cube walks the same lists for its chains. While the main
 * rotator is idle only its sticky side is rebuilt and reassigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class CubeFXRenderer : MonoBehaviour {
	public CubeVisibility cubevisibe;
    /// <summary>
    /// Frame offset 0–5 so neighbouring cubes do not animate in step.
    /// </summary>
    int randomBuffer = 0;

    [HideInInspector]
    public Cube cubeToBelongTo;

    /// <summary>
    /// AssignMaterials runs from Update on every third frame.
    /// </summary>
    static int frameRate = 3;

    bool highlightAnimation = false;

    [HideInInspector]
    public List<CubeFXRenderer>[] linkedRenderers = new List<CubeFXRenderer>[]{  new List<CubeFXRenderer>(),
                                                                                new List<CubeFXRenderer>(),
                                                                                new List<CubeFXRenderer>(),
                                                                                new List<CubeFXRenderer>(),
                                                                                new List<CubeFXRenderer>(),
                                                                                new List<CubeFXRenderer>()};
    
    /// <summary>
    /// Indexed [face, frame]: six faces by eight animation frames; the active set is used while
    /// highlightAnimation is on.
    /// </summary>
    private Material[,] materialSprites = new Material[6,8];
    private Material[,] materialActiveSprites = new Material[6,8];            

    /// <summary>
    /// This cube's grid position on each face, compared by linkDirection.
    /// </summary>
    public Vector2[] gridpos = new Vector2[6];

    /// <summary>
    /// Glow sprite name per face, kept from the last highlighted build and part of the material
    /// cache key.
    /// </summary>
    private string[] connector = new string[6]; 

    public static bool highlightHint = false;
    public static bool primerHighlight = false;

    void Start () {
        Reset();

        randomBuffer = Random.Range(0,6);
        UpdateGraphics();
        AssignMaterials();
    }    

    bool connectUp,connectDown,connectLeft,connectRight;
    /// <summary>
    /// Sets the direction flags from the offset between this cube and target on side. Sides 1, 2
    /// and 3 turn (x, y) into (y, -x) and side 5 negates it, so every face is read in one
    /// orientation. Example: side 1 with offset (1, 0) becomes (0, -1), connectDown. Offsets other
    /// than one straight step set nothing.
    /// </summary>
    void linkDirection(CubeFXRenderer target,int side){
        Vector2 diff = ( gridpos[ side ] - target.gridpos[ side ] );

        if( side == 1 )
            diff = new Vector2(diff.y,-diff.x); 

        if( side == 2 )
            diff = new Vector2(diff.y,-diff.x);

        if( side == 3 )
            diff = new Vector2(diff.y,-diff.x);

        if( side == 5 )
            diff = new Vector2(-diff.x,-diff.y);

        if( diff.x == 0 && diff.y == 1){
            connectUp = true;
        }
        if( diff.x == 0 && diff.y == -1){
            connectDown = true;
        }
        if( diff.x == -1 && diff.y == 0){
            connectLeft = true;
        }
        if( diff.x == 1 && diff.y == 0){
            connectRight = true;
        }
    }

    private Material gemMaterial(int color, bool highlighted, int animstep,int connections,bool bonus, int side,bool extraGlow=false){

        bool bugMode = cubeToBelongTo.cellBonus == Cube.specialCell.Bug;

        // Example: colour 1, highlighted with 2 links, frame 3, no bonus, extra glow, connector
        // glow-hard-circle_06, no bug gives 1_h2_3__glowglow-hard-circle_06_.
        string cacheKey =     color +
                                    (highlighted? "_h" + connections+"_":"_" )
                                     +animstep  +
                                    "_"+(bonus?"_bonus":string.Empty) +
                                    (extraGlow?"_glow":"_")+ 
                                    (connector[side] == null? string.Empty : connector[side] ) +
                                    (bugMode?"_isBug":"_")
                                    ;
            
        if( textureBank.ContainsKey( cacheKey )){
            return textureBank[cacheKey];
        }

        Material result = new Material( Shader.Find("Custom/GemmedCube"));

        // Cached before its textures are set; the same key returns this Material from then on.
        textureBank.Add( cacheKey, result);

        // Colour 777 always takes the hexagon shape without a sticker, though the key still
        // records the bonus flag it was given.
        string shape = bonus ==true || /*rainbow cube*/  color == 777? "Hexagon": "Cube";
        if( color == 777 )bonus = false;

        Texture glass = Resources.Load<Texture2D>("cubepiping/"+shape+"_glass_"+CubeManager.debugColor(color));
        Texture box = Resources.Load<Texture2D>("cubepiping/block"+shape );

        result.mainTexture = glass;

        Texture bonusTex = Resources.Load<Texture2D>("cubepiping/block"+shape+NyaBonusModeHandler.bonusString );

        result.SetTexture( "_BoxTex",box );

        result.SetTexture( "_BonusTex", bonusTex );

        result.SetFloat( "_BonusAlpha",NyaBonusModeHandler.bonusValue);


        if( highlighted && connections > 0){
            result.SetTexture("_GlowTex", Resources.Load<Texture2D>("cubepiping/"+CubeManager.debugColor( color) + (bonus?"hex":string.Empty)+"/"+connector[side] ) );
        }
        if( !bugMode ){
			// Frames 0–7 load sparks 01–08.
			Texture spark = Resources.Load<Texture2D>("cubepiping/sparks/Cube_light_idle_0"+(animstep+1) );

			result.SetTexture( "_InnersparkTex", spark );
        }else{
            result.SetTexture( "_InnersparkTex", Resources.Load<Texture2D>("cubepiping/Bug/Bug_purple_idle" ));
        }
        if( bonus){
            Texture stick = Resources.Load<Texture2D>("cubepiping/Coinsbonussticker");
            result.SetTexture("_Sticker", stick);
        }
        return result;
    }

    void Update () {
        // Skips hidden cubes, unbound renderers and renderers whose materials are not built yet.
        if( !renderer.isVisible) return;
        if( cubeToBelongTo == null ) return;
        if( renderer.sharedMaterials == null ) return;
        if( materialActiveSprites[0,0] == null)return;

        if( Time.frameCount % frameRate != 0 ) return;

        AssignMaterials();
    }

    void AssignMaterials(){
        Material[] currentMaterials = renderer.sharedMaterials;
         // % binds before +: (3 × frameCount) mod 8 plus randomBuffer is at most 12, so one
         // subtraction brings it into 0–7. Example: frame 9 gives 27 mod 8 = 3, plus 5 = 8,
         // wrapped to 0.
         int index =  frameRate*Time.frameCount % 8 + randomBuffer;
         if( index >= 8 )index -= 8;

        if( materialSprites[0, index ] == null)return;

        if (Rotator.mainRotator != null ){
            // While the rotator is idle only the sticky side animates; all six faces update while
            // it turns.
            if( !Rotator.mainRotator.rotating){
                int stickySide = Rotator.mainRotator.StickySide;
                Material newMat = highlightAnimation? materialActiveSprites[stickySide, index ] : materialSprites[stickySide, index ];
                currentMaterials[ Cube.CubeFacesToSubcubeFaces(stickySide) ] = newMat;
                renderer.sharedMaterials = currentMaterials;

                return;
            }
        }
        
        for ( int i = 0; i < 6; i++) {
            Material newMat = highlightAnimation? materialActiveSprites[i, index ] : materialSprites[i, index ];
            // Face i goes into material slot CubeFacesToSubcubeFaces(i), so the renderer needs at
            // least six materials.
            currentMaterials[ Cube.CubeFacesToSubcubeFaces(i) ] = newMat;
        }       
        renderer.sharedMaterials = currentMaterials;
    }

    public static Dictionary<string, Material> textureBank = new Dictionary<string, Material>();

    public void EnableHighlight (int side,bool state,Color color = default(Color)){
        // AssignMaterials picks the active set from this flag; forcing the rebuild covers hidden
        // cubes too.
        highlightAnimation =  state;

        UpdateGraphics(true);
    }
    public void Reset(){
        if( cubeToBelongTo == null)return;   
        UpdateGraphics(false); 
    }
    public void CleanLinks(){
        for( int i = 0; i < 6; i++ ){
            linkedRenderers[ i ].Clear();
        }
    }
    public void OnEnable(){
        if( linkedRenderers[0] == null)return;
        AssignMaterials();
    }
    public void UpdateGraphics(bool force = false){

        // Unity's == is true for destroyed objects, so calls on a destroyed renderer stop here.
        if( this == null)return;
		if( !force ){
	        if( cubeToBelongTo == null)return;
	        // Unforced updates skip cubes that are both hidden and inactive.
	        if( !renderer.isVisible  && !cubeToBelongTo.active) return;   
		}
        bool mainMode = false;
        if( Rotator.mainRotator != null && !force){
            if( !Rotator.mainRotator.rotating){
                mainMode = true;
            }
        }
        for ( int i = 0; i < 6; i++) {
            
            if( mainMode ){
                // In this mode the loop jumps to the sticky side and breaks after it, rebuilding
                // that one face.
                i = Rotator.mainRotator.StickySide;
            }
            int sidecount = linkedRenderers[ i ] == null? 0 : linkedRenderers[ i ].Count;
            // A face glows when it has links and hints are on, or when any global highlight flag
            // is set; inactive cubes never glow.
            bool hlState = (sidecount > 0 && highlightHint )  || (highlightAnimation || primerHighlight || TutorialManager.forceHighlighting);

            if( !cubeToBelongTo.active )hlState = false;
            bool isBonusBlock = false;
            if( TalbeniaHandler.mainHandler != null){
                isBonusBlock = cubeToBelongTo.cellBonus == Cube.specialCell.CoinBonus;
            }

            if( hlState ){ // get proper connection
                connectUp = false;
                connectDown = false;
                connectLeft = false;
                connectRight = false;

                // Used when no flag or all four are set; the fourteen checks below cover every
                // other mix.
                string connection = "glow-hard-circle_15";

                foreach( CubeFXRenderer linkedRenderer in linkedRenderers[ i ] ){
                    linkDirection( linkedRenderer,i );
                }

                if( connectUp && !connectDown && !connectLeft && !connectRight ){
                    connection = "glow-hard-circle_11";
                }
                if( !connectUp && connectDown && !connectLeft && !connectRight ){
                    connection = "glow-hard-circle_01";
                }
                if( !connectUp && !connectDown && connectLeft && !connectRight ){
                    connection = "glow-hard-circle_04";
                }
                if( !connectUp && !connectDown && !connectLeft && connectRight ){
                    connection = "glow-hard-circle_02";
                }
                if( connectUp && connectDown && !connectLeft && !connectRight ){
                    connection = "glow-hard-circle_06";
                }
                if( !connectUp && !connectDown && connectLeft && connectRight ){
                    connection = "glow-hard-circle_03";
                }
                if( connectUp && !connectDown && !connectLeft && connectRight ){
                    connection = "glow-hard-circle_12";
                }
                if( connectUp && !connectDown && connectLeft && !connectRight ){
                    connection = "glow-hard-circle_13";
                }
                if( !connectUp && connectDown && connectLeft && !connectRight ){
                    connection = "glow-hard-circle_08";
                }
                if( !connectUp && connectDown && !connectLeft && connectRight ){
                    connection = "glow-hard-circle_07";
                }
                if( connectUp && connectDown && connectLeft && !connectRight ){
                    connection = "glow-hard-circle_14";
                }
                if( connectUp && connectDown && !connectLeft && connectRight ){
                    connection = "glow-hard-circle_10";
                }
                if( connectUp && !connectDown && connectLeft && connectRight ){
                    connection = "glow-hard-circle_05";
                }
                if( !connectUp && connectDown && connectLeft && connectRight ){
                    connection = "glow-hard-circle_09";
                }

                connector[i] = connection;
            }

            int sideColor =  cubeToBelongTo.GetSideColor( i ,false  );
            if( Rotator.mainRotator == null){
                // With no rotator the colour is random, 0 to 6.
                sideColor = Random.Range( 0,7);
            }
            for( int q = 0; q < 8; q++ ){
                materialSprites[i,q] = gemMaterial(sideColor, hlState, q,sidecount,isBonusBlock,i,false);
                materialActiveSprites[i,q] = gemMaterial(sideColor, hlState, q,sidecount, isBonusBlock,i,true);
            }
            if( mainMode ){
                break;
            }
        }
    }
}
