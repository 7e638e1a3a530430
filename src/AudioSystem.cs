/*
 * Singleton hub: on enable, the first instance indexes every child AudioPlayer by clip name, loads
 * the music and sound toggles from PlayerPrefs and starts the map theme. Static PlayByKey and
 * StopByKey let other code trigger sounds by name, gated by the playMusic and playSFX flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioSystem : MonoBehaviour {
	
	static bool silentDuringEditorTest = false;
	
	static Dictionary<string, AudioPlayer> playerLib = null;
	public static AudioSystem sharedAudioSystem;
	
	public static bool playMusic;
	public static bool playSFX;
	
	void OnEnable()
	{
		// A second instance destroys its own object, so the first keeps its library.
		if(sharedAudioSystem != null && sharedAudioSystem != this)
		{
			Destroy (gameObject);
			return;
		}
		
		playerLib = new Dictionary<string, AudioPlayer>();
		
		AudioPlayer[] audioPlayers = GetComponentsInChildren<AudioPlayer>();
		
		foreach(AudioPlayer audioPlayer in audioPlayers)
		{
			// Dictionary.Add throws on a duplicate key, so two child players must not share a clip
			// name.
			playerLib.Add (audioPlayer.audio.clip.name, audioPlayer);
		}
		
		var myMusicSetting = PlayerPrefs.GetInt("MusicToggle") == 1;
		var mySoundSetting = PlayerPrefs.GetInt("SoundToggle") == 1;
		
		// With no saved MusicToggle key, both settings default to on, because GetInt returns 0 for
		// a missing key.
		if(!PlayerPrefs.HasKey("MusicToggle"))
		{
			mySoundSetting = myMusicSetting = true;
		}
		
		setSettings(mySoundSetting, myMusicSetting);
		
		sharedAudioSystem = this;
	}
	
	public static AudioSystem instance()
	{
		return sharedAudioSystem;
	}
	
	public static void setSettings(bool sfx, bool music)
	{
		playMusic = music;
		playSFX = sfx;
		if(playMusic == true)
		{
			PlayByKey("ccb_main_theme_map", false, true);
		}
		else
		{
			playerLib["ccb_main_theme_map"].Stop ();
		}
	}
	
	
	public static AudioPlayer PlayByKey(string audioEventKey, bool dontPlay = false, bool musicTrack = false)
	{
		if(audioEventKey == string.Empty) {
			return null;
		}
		
		if(playerLib == null) {
			return null;
		}
				  
		if(!playerLib.ContainsKey(audioEventKey)) {
			return null;
		}
		
		if(musicTrack && !playMusic) {
			dontPlay = true;
		}
		
		if(!musicTrack && !playSFX) {
			dontPlay = true;
		}
		
		// A music track that is already playing is not restarted, but its player is still
		// returned.
		if(musicTrack && playerLib[audioEventKey].audio.isPlaying) {
			dontPlay = true;
		}
		
		if(!dontPlay)
		{
			playerLib[audioEventKey].Play();
		}
		
		
		
		return playerLib[audioEventKey];
	}
	
	public static void StopByKey(string audioEventKey)
	{
		playerLib[audioEventKey].Stop ();
	}
	public static void StopAllSFXLoops()
	{
		StopByKey ("ccb_char_b_MeterFilledLoop");
		StopByKey ("ccb_char_e_MeterFilledLoop");
		StopByKey ("ccb_char_g_MeterFilledLoop");
		StopByKey ("ccb_char_p_MeterFilledLoop");
		StopByKey ("ccb_ingame_RotateCube_Loop");
	}
	
	
	
}
