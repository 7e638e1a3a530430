/*
 * Supplies textures by file name from a local cache in Application.persistentDataPath, downloading
 * them from a media server when they are missing and writing the downloaded bytes back to that
 * cache. The cache path uses only the file name, so the same name under two directories shares one
 * cached file. The static entry points rely on instance, which Start sets, because downloads run
 * as coroutines on it. installTextureOnCharacter and installTextureOnMaterial fall back to a
 * download when the cached file is missing or fails to decode. installTexture(UITexture) only
 * reads the cache, and loadTexture only fills it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

public class CDNManager : MonoBehaviour {


	// Use this for initialization

	public static CDNManager instance = null;
	
	public static string versionNumber;

	void Start () {
		instance = this;
	}
		
	
	/// <summary>
	/// Does nothing when the frame already has a texture, so repeated calls for a filled frame
	/// start no loads.
	/// </summary>
	public static void installTextureOnCharacter(TalbeniaRendererState state, string fileName, int frameIndex = 0, string directory = "characters"){

		string path = Application.persistentDataPath + Path.DirectorySeparatorChar + fileName;
		if(state.spritesFrames[frameIndex]!=null)
			return;
		if(File.Exists(path)){

            instance.StartCoroutine(instance.installTexture(state,fileName,frameIndex,directory,path));
            return;

		}
			
		instance.StartCoroutine(instance.loadCharacterOnMaterial(state,fileName,frameIndex,directory));

	}

    /// <summary>
    /// Runs to completion in the frame it is started, because the file is read and decoded before
    /// its only yield.
    /// </summary>
    IEnumerator installTexture(TalbeniaRendererState state, string fileName, int frameIndex, string directory, string path)
    {
        byte[] fileData;

        fileData = File.ReadAllBytes(path);
        if (fileData != null)
        {
            // LoadImage resizes the texture to the decoded image, so 512 by 512 is only the
            // starting size.
            Texture2D tex2d = new Texture2D(512, 512, TextureFormat.ARGB32, false);
            tex2d.wrapMode = TextureWrapMode.Clamp;
            bool loaded = tex2d.LoadImage(fileData);
            fileData = null;
            
            // A file that does not decode is downloaded again.
            if (loaded)
            {
                state.spritesFrames[frameIndex] = tex2d;
            }
            else
            {
                StartCoroutine(loadCharacterOnMaterial(state, fileName, frameIndex, directory));
            }
        }
       
        yield break;
    }

	IEnumerator loadCharacterOnMaterial(TalbeniaRendererState state,string fileName,int frameIndex,string directory){

        // The integer overload of Random.Range excludes its upper bound, so each download waits
        // between 0.10 and 5.99 seconds before sending its request.
        yield return new WaitForSeconds(UnityEngine.Random.Range(10, 600) * 0.01f);


		WWW www = new WWW("http://media.example/cdn_media/" + directory +"/"+ fileName);
		yield return www;
		if (www.error != null) {
			www.Dispose ();
			yield break;
		}
        // A response whose text contains 503 Service is dropped without caching or assigning
        // anything.
        if(www.text.Contains("503 Service"))
        {
            www.Dispose ();
            yield break;
        }
        if (www.isDone){
			// Checked again after the wait and the download, because another load for the same
			// frame may have filled it in the meantime.
			if(state.spritesFrames[frameIndex]!=null)
			{
				www.Dispose ();
				yield break;
			}
			Texture2D tex = www.texture;
			if(tex!=null){

					state.spritesFrames[frameIndex] = tex;
					// Caches the raw downloaded bytes, so the next call for this file name is
					// served by installTexture.
					File.WriteAllBytes (Application.persistentDataPath + Path.DirectorySeparatorChar + fileName, www.bytes);

			}

			www.Dispose ();
		}
	}

    public static void installTextureOnMaterial(Material mat, string fileName, string materialName, string directory)
    {
        string path = Application.persistentDataPath + Path.DirectorySeparatorChar + fileName;
        if (File.Exists(path))
        {
            byte[] fileData;
            fileData = File.ReadAllBytes(path);
            Texture2D tex2d = new Texture2D(256, 256, TextureFormat.ARGB32, false);

            // A file that does not decode is downloaded again below.
            if (tex2d.LoadImage(fileData))
            {
                // materialName selects which texture property of the material receives the image.
                mat.SetTexture(materialName, tex2d);
                return;
            }
        }
        instance.StartCoroutine(instance.loadTextureOnMaterial(mat, fileName, materialName, directory));

    }

       IEnumerator loadTextureOnMaterial(Material mat,string fileName,string materialName,string directory){
		WWW www = new WWW("http://www.media.example/cdn_media/"+ directory + "/" + fileName);
		yield return www;
		if (www.error != null) {
			www.Dispose ();
			yield break;
		}
		if (www.isDone){
			
			Texture2D tex = www.texture;
			if(tex!=null){
				mat.SetTexture(materialName,www.texture);
				File.WriteAllBytes (Application.persistentDataPath + Path.DirectorySeparatorChar + fileName, www.bytes);
			}
			
			www.Dispose ();
		}
	}

    /// <summary>
    /// Only loads from the cache; if the file is missing or does not decode the texture stays unchanged.
    /// </summary>
    public static void installTexture(UITexture uiTexture, string fileName, string directory)
    {
        string path = Application.persistentDataPath + Path.DirectorySeparatorChar + fileName;
        if (File.Exists(path))
        {
            byte[] fileData;
            fileData = File.ReadAllBytes(path);
            Texture2D tex2d = new Texture2D(256, 256, TextureFormat.ARGB32, false);

            if (tex2d.LoadImage(fileData))
            {
                uiTexture.mainTexture = tex2d;
                uiTexture.width = tex2d.width;
                uiTexture.height = tex2d.height;
                return;
            }

        }
        
        
    }

    /// <summary>
    /// Only writes the downloaded file to the cache; the static installTexture reads that file
    /// later for a UITexture.
    /// </summary>
    public IEnumerator loadTexture(string fileName, string directory)
    {
        WWW www = new WWW("http://www.media.example/cdn_media/" + directory + "/" + fileName);
        yield return www;
        if (www.error != null)
        {
            www.Dispose();
            yield break;
        }
        if (www.isDone)
        {

            Texture2D tex = www.texture;
            if (tex != null)
            {
                File.WriteAllBytes(Application.persistentDataPath + Path.DirectorySeparatorChar + fileName, www.bytes);
            }

            www.Dispose();
        }
    }
}
