using UnityEngine;

/// <summary>
/// Holds effect prefabs in static fields and keeps them alive across scene loads, so other code can
/// reach them without a reference to this component.
/// </summary>
public class ParticleEffectManager : MonoBehaviour
{
	
	//the particle effect for the electric talbenia when its charging
	public GameObject electricEffect;
	public static GameObject electricEffectStatic;
	
	//the wildcard talbenia particle effect
	public GameObject wildcardEffect;
	public static GameObject wildcardEffectStatic;
	
	//the shoot cube effect
	public GameObject shootCubeEffect;
	public static GameObject shootCubeEffectStatic;
	
	//the shoot cube effect on the target cube
	public GameObject shootCubeEffectOnCube;
	public static GameObject shootCubeEffectOnCubeStatic;
    
    //the crypto talbenia HUD effect
    public GameObject cryptoHUDEffect;
    public static GameObject cryptoHUDEffectStatic;

    //the crypto talbenia glass panel effect
    public GameObject cryptoGlassPanelEffect;
    public static GameObject cryptoGlassPanelEffectStatic;
	
	//an empty game object indicating where the gun prefab should be spawned
	public GameObject gunPositionObject;
	public static GameObject gunPositionObjectStatic;
	
	//the ice break effect
	public GameObject iceBreakEffect;
	public static GameObject iceBreakEffectStatic;
	
	//the particle system for gaining charge for each of the qoobs
	public ParticleSystem[] gainChargeParticleSystems;
	
	//the particle system for when a talbenia is fully charged
	public ParticleSystem[] fullyChargedParticleSystems;

    //the star burst particle effects that are played each time a star is gained in the level complete screen
    public ParticleSystem[] starBurstParticleSystems;

    //the fireworks particles effect to play when the level is successfully complete
    public ParticleSystem[] fireWorksParticleSystems;

    /// <summary>
    /// Set in Awake; a later instance replaces it.
    /// </summary>
    public static ParticleEffectManager _instance;

	//the particle system for the storm level
	public ParticleSystem stormParticleSystem;
	public static ParticleSystem stormParticleSystemStatic;

    void Awake() {
        _instance = this;

		//assign electric effect gameObject to a static variable and keep it alive while changing scenes
		electricEffectStatic = electricEffect;
		// Each assigned effect must be set in the inspector; the static copy outlives the scene
		// that held this component.
		DontDestroyOnLoad(electricEffectStatic);
		
		//assign wildcard talbenia effect
		wildcardEffectStatic = wildcardEffect;
		DontDestroyOnLoad(wildcardEffectStatic);
		
		//assign shoot cube effect on cube and between guns
		shootCubeEffectStatic = shootCubeEffect;
		DontDestroyOnLoad(shootCubeEffectStatic);
		shootCubeEffectOnCubeStatic = shootCubeEffectOnCube;
		DontDestroyOnLoad(shootCubeEffectOnCubeStatic);
		
		//assign gun position object
		gunPositionObjectStatic = gunPositionObject;
		DontDestroyOnLoad(gunPositionObjectStatic);
		
		//assign storm particle object 
		stormParticleSystemStatic = stormParticleSystem;
		DontDestroyOnLoad(stormParticleSystemStatic);
        //assign crypto talbenia hud particle object
        cryptoHUDEffectStatic = cryptoHUDEffect;
        DontDestroyOnLoad(cryptoHUDEffectStatic);

        //assign crypto talbenia glass panel particle object
        cryptoGlassPanelEffectStatic = cryptoGlassPanelEffect;
        DontDestroyOnLoad(cryptoGlassPanelEffectStatic);

		//keep the ice break effect alive while we change scenes
		iceBreakEffectStatic = iceBreakEffect;
		DontDestroyOnLoad(iceBreakEffectStatic);
    }
	
	//function to stop all of the gain talbenia particle systems
	public void StopAllGainChargeParticleSystems()
	{
		//loop through the array of gain charge particle systems
		foreach(ParticleSystem particleSystem in gainChargeParticleSystems)
		{
			//if the particle system exists...
			if(particleSystem != null)
			{
				//stop the particle system
				particleSystem.Stop(true);
			}
		}
	}


	//function to stop all of the fully charged talbenia particle systems
	public void StopAllFullyChargedParticleSystems()
	{
		//loop through the array of fully charged particle systems
		foreach(ParticleSystem particleSystem in fullyChargedParticleSystems)
		{
			//if the particle system exists...
			if(particleSystem != null)
			{
				//stop the particle system
				particleSystem.Stop(true);
			}
		}
	}

	/// <summary>
	/// The storm object survives scene loads, so it is switched off on every new level and has to
	/// be turned back on by the storm level.
	/// </summary>
	public void OnLevelWasLoaded()
	{
		//DEACTIVATE THE STORM
		stormParticleSystemStatic.gameObject.SetActive(false);
	}

	//function to stop all of the particle systems
	public void StopAllParticleSystems()
	{
		// Star burst and fireworks systems are not stopped here.
		StopAllGainChargeParticleSystems();
		StopAllFullyChargedParticleSystems();
	}

	//function to play particle effect for a given talbenia index
	public void PlayGainChargeParticleEffect(int talbeniaIndex)
	{
		//if the talbenia index passed in is a valid index into the array...
		if(talbeniaIndex >= 0 && talbeniaIndex < gainChargeParticleSystems.Length)
		{
			//if the talbenia passed to it is not null...
			if(gainChargeParticleSystems[talbeniaIndex] != null)
			{
				//play the particle system
				gainChargeParticleSystems[talbeniaIndex].Play(true);
			}
		}
		//gave it an invalid talbenia index
		else
		{
			// Out-of-range indices are only logged; a null entry at a valid index is skipped
			// without any log.
			Debug.Log("INVALID QOOBINDEX GIVEN FOR CHARGE PARTICLE EFFECT");
		}
	}

	//function play particle effect for talbenia being fully charged for a given talbenia index
	public void PlayFullyChargedParticleEffect(int talbeniaIndex)
	{
		//if the talbenia index passed in is a valid index into the array...
		if(talbeniaIndex >= 0 && talbeniaIndex < fullyChargedParticleSystems.Length)
		{
			//if the talbenia passed to it is not null...
			if(fullyChargedParticleSystems[talbeniaIndex] != null)
			{
				//play the particle system
				fullyChargedParticleSystems[talbeniaIndex].Play(true);
			}
		}
		else
		{
			//gave it an invalid talbenia index
			Debug.Log("INVALID QOOBINDEX GIVEN FOR FULLY CHARGED PARTICLE EFFECT");
		}
	}

    /// <summary>
    /// Plays the burst for one star on the level complete screen; indices follow the array order
    /// set in the inspector.
    /// </summary>
    public void PlayStarBurstParticleEffect(int starIndex)
    {
        //if the star index passed in is a valid index into the array...
        if (starIndex >= 0 && starIndex < starBurstParticleSystems.Length)
        {
            //if the star particle in question is not null...
            if (starBurstParticleSystems[starIndex] != null)
            {
                //play the particle system
                starBurstParticleSystems[starIndex].Play(true);
            }
        }
        else
        {
            //gave it an invalid star index
            Debug.Log("INVALID STAR INDEX GIVEN FOR STAR BURST PARTICLE EFFECT");
        }
    }
    
    //function to play the fireworks effects when the level is successfully complete
    public void PlayFireWorksLevelSuccess()
    {
        //loop through the fireworks particle array and start playing them
        foreach (ParticleSystem fireWorkParticle in fireWorksParticleSystems)
        {
            //if the piece is not null...
            if (fireWorkParticle != null)
            {
                //play it
                fireWorkParticle.Play();
            }
        }
    }
}
