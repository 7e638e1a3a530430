/*
 * Runs one crypto puzzle block on a 3×3 grid of UI textures. PrepareGamemode picks a colour and
 * five distinct cells, then RefreshScreen walks all nine cells through cryptoBlock, which shows a
 * done or undone texture for cells in cryptoMap and hides the rest. A cell counts as solved once
 * its cryptoMap value is true, and RefreshScreen redraws it that way. The overlay panels follow
 * only while this renderer is CryptoModeDock.currentBlock.
 */
using UnityEngine;
using System.Collections.Generic;

public class CryptoblockRenderer : MonoBehaviour {
    /// <summary>
    /// Nine textures in row-major order: cell (x, y) uses index x + 3y, as the calls in
    /// RefreshScreen spell out.
    /// </summary>
    public UITexture[] blocks;
    UnityEngine.Renderer background;

    int blocksLeft;

    /// <summary>
    /// Keys are puzzle cells with coordinates 0 to 2; the value turns true once that cell is
    /// solved. Cells not in the map are hidden.
    /// </summary>
    public Dictionary<Vector2, bool> cryptoMap = new Dictionary<Vector2, bool>();

    public int cryptoColor = -1;

    int glyphdiff = 5;

    public int blockIndex = -1;

    public void PrepareGamemode(int index){
        blockIndex = index;
        cryptoMap.Clear();
        cryptoColor = TalbeniaHandler.mainHandler.colorForSide( Random.Range(0,3) );
        // Integer Random.Range excludes the upper bound, so each coordinate is 0, 1 or 2. A
        // repeated cell only overwrites its key, so the loop keeps drawing until five different
        // cells exist.
        while( cryptoMap.Keys.Count < glyphdiff ){
            Vector2 pos = new Vector2( Random.Range(0,3),Random.Range(0,3) );
            cryptoMap[pos] = false;
        }
        RefreshScreen();
    }

    public bool RefreshScreen(){
        blocksLeft = 0;
        cryptoBlock( new Vector2(0,0), 0 );
        cryptoBlock( new Vector2(1,0), 1 );
        cryptoBlock( new Vector2(2,0), 2 );
        cryptoBlock( new Vector2(0,1), 3 );
        cryptoBlock( new Vector2(1,1), 4 );
        cryptoBlock( new Vector2(2,1), 5 );
        cryptoBlock( new Vector2(0,2), 6 );
        cryptoBlock( new Vector2(1,2), 7 );
        cryptoBlock( new Vector2(2,2), 8 );

        // Returns false as soon as every mapped cell is solved, before the background is touched.
        if( blocksLeft == 0 )return false;

        if( background == null ) return true;

        Material mat = background.material;
        Color backcol = mat.GetColor( "_Color" );
        mat.SetColor("_Color", backcol * Mathf.Pow( 1.0f, blockIndex ) );
        backcol = mat.GetColor( "_StrokeColor" );
        mat.SetColor("_StrokeColor", backcol * Mathf.Pow( 1.0f, blockIndex ) * 0.5f );
        background.material = mat;

        return true;
    }

    void cryptoBlock(Vector2 pos, int index){
        UITexture block = blocks[index];
        if( cryptoMap.ContainsKey( pos )){
            if( cryptoMap[pos] == true ){
                Texture doneTexture = CryptoModeDock._instance.GetDoneTextureFromColorIndex( cryptoColor );
                // The burst plays only when the texture changes to done, so refreshing an already
                // solved cell does not replay it.
                if( block.mainTexture != doneTexture ){
                    GameObject newParticles = CFX_SpawnSystem.GetNextObject( ParticleEffectManager.cryptoHUDEffectStatic,true);
                    newParticles.transform.position = block.transform.position;
                    newParticles.renderer.material.mainTexture = doneTexture;
                    newParticles.particleSystem.Play();
                }
                block.mainTexture = doneTexture;
                if( CryptoModeDock.currentBlock == this )CryptoCubeOverlay._instance.TogglePanelAtPosition( pos, false );
            }else{
                blocksLeft++;
                block.mainTexture = CryptoModeDock._instance.GetUndoneTextureFromColorIndex( cryptoColor );
                if( CryptoModeDock.currentBlock == this )CryptoCubeOverlay._instance.TogglePanelAtPosition( pos, true );
            }
            block.enabled = true;
        }else{
            block.enabled = false;
            if( CryptoModeDock.currentBlock == this )CryptoCubeOverlay._instance.TogglePanelAtPosition( pos, false );
        }
    }

    public void SetOverlay(){

    }
}
