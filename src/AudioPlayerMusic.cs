/*
 * Music state machine over MusicPlayer tracks: SetMusicState maps each state to a fixed index (0
 * Ingame, 1 Map, 2 EPower, 3 GPower, 4 Won), so musicPlayers needs at least five entries. The
 * private Play(int) starts the chosen track at the outgoing track's sample position and fades out
 * the rest. powersActive counts stacked power states, and wonMode keeps the win music through
 * Ingame requests until Map clears it. Duck is passed on to every track.
 */
using UnityEngine;

public class AudioPlayerMusic : AudioPlayer {
	
	[SerializeField]
	MusicPlayer[] musicPlayers;
	
	int activeMusicPlayerIndex = 0; 
	int powersActive = 0;
	bool wonMode = false;
	
	float currentFadeOutTime;
	
	public override void Play ()
	{
		SetMusicState(MusicState.Map);
	}
	
	
	public override void Stop ()
	{
		for(int i = 0; i < musicPlayers.Length; ++i)
		{
			musicPlayers[i].Stop (0.5f);
		}
	}
	
	public void SetMusicState(MusicState musicState)
	{
		if(!AudioSystem.playMusic)
			return;
		
		switch(musicState)
		{
		case MusicState.Ingame:
			// when several powers active stay in this mode after leaving a power
			if(!wonMode)
			{
				// Example: with two powers active, the first Ingame only drops the count to 1 and
				// keeps the power music; the next one returns to track 0.
				if(powersActive == 0 || powersActive == 1)
				{
					Play (0);
					powersActive = 0;
				}
				else
					--powersActive;
			}
			break;
		case MusicState.Map:
			Play (1);
			AudioSystem.StopAllSFXLoops();
			powersActive = 0;
			wonMode = false;
			break;
		case MusicState.EPower:
			Play (2);
			++powersActive;
			break;
		case MusicState.GPower:
			Play (3);
			++powersActive;
			break;
		case MusicState.Won:
			Play (4);
			powersActive = 0;
			AudioSystem.StopAllSFXLoops();
			wonMode = true;
			break;
		}
	}
	
	void Play(int activeMusicPlayerIndex)
	{
		// The position is read before the index changes, so the new track continues from the old
		// track's position.
		int timeSamples = musicPlayers[this.activeMusicPlayerIndex].GetAudioTimeSamples();
		
		this.activeMusicPlayerIndex = activeMusicPlayerIndex;
		
		currentFadeOutTime = musicPlayers[activeMusicPlayerIndex].GetOthersFadeOutTime();
		
		for(int i = 0; i < musicPlayers.Length; ++i)
		{
			if(activeMusicPlayerIndex == i)
			{
				musicPlayers[i].Play (timeSamples);
			}
			else
			{
				musicPlayers[i].Stop (currentFadeOutTime);
			}
		}
	}
	
	public void Duck(float smoothTimeDown, float target, float duckingTime, float smoothTimeUp)
	{
		for(int i = 0; i < musicPlayers.Length; ++i)
		{
			musicPlayers[i].Duck(smoothTimeDown, target, duckingTime, smoothTimeUp);
		}
	}

}
