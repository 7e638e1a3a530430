/*
 * Runs the in-game state machine each frame, but only in the "Game" scene once a level is active.
 * It ticks the game timer and runs logic updates in PLAY and PAUSE. In COUNTDOWN it counts down
 * with on-screen and audio cues, and in PLAY it shows a hint after idleHintTime seconds without
 * Fire1. State, timer and countdown number are static, so Pause, Unpause and StartCountdown work
 * without an instance. Pause stores the previous state in cachedState so that Unpause can restore
 * it.
 */
using UnityEngine;

public class GameStateManager : MonoBehaviour 
{
    //Current Game State
    public static GameState state = GameState.END;
    //This is our static state so we can see what state we're in
    private static GameState cachedState = GameState.PLAY;
    private static GameModeManager mode;

    public static GameStateManager _instance;

    public static float idleHintTime = 3f;
    /// <summary>
    /// timer counts seconds down during COUNTDOWN. numberToPush holds the whole second last
    /// announced, so each cue fires once per second instead of every frame.
    /// </summary>
    private static float timer;
    private static int numberToPush;
    /// <summary>
    /// Time.time of the last Fire1 press. PAUSE and COUNTDOWN also refresh it every frame, so idle
    /// time starts from zero when play resumes.
    /// </summary>
    private float lastInteraction;
    /// <summary>
    /// True while a hint or pointer is up, so a new one is not shown until a Fire1 press clears it.
    /// </summary>
    private bool hinting;
	

    void Awake()
    {
        _instance = this;
    }

    void OnLevelWasLoaded(int level)
    {
        _instance = this;

    }

    public static GameStateManager Instance
    {
        get { return _instance; }
    }

    public void NewGame()
    {
        StartCountdown(2);
    }

    public static bool IsPaused
    {
        get { return state == GameState.PAUSE; }
    }
    public static bool IsPlaying
    {
        get { return state == GameState.PLAY; }
    }
    /// <summary>
    /// Unlike IsPaused, this returns true for every state other than PLAY, including COUNTDOWN and
    /// END.
    /// </summary>
    public static bool isPaused()
    {
        return (state != GameState.PLAY);
    }

    public void Update()
    {
        _instance = this;
        //if we are not on the game screen...
        if (Application.loadedLevelName != "Game")
        {
            //return
            return;
        }

        //if the level is null...
        if (LevelManager.activeLevel == null)
        {
            //return
            return;
        }

		// Handle Timer
		GameTimer.mainTimer.UpdateTimer();

        // Handle Different Game States
        switch (state)
        {
            case GameState.PLAY:
                CheckIdle();
                //Nonimportant logic updates
                Logic.mainLogic.UpdateGameLogic(false);
            break;
            case GameState.PAUSE:
                //Nonimportant logic updates
                Logic.mainLogic.UpdateGameLogic(true);
                lastInteraction = Time.time;
            break;
            case GameState.COUNTDOWN:
                lastInteraction = Time.time;
                // A playing cutscene freezes the countdown, because this returns before timer is
                // decreased.
                if (CutscenePlayer.isPlaying)
                    return;
                // Trace for StartCountdown(2): timer starts just under 2, so (int)timer is 1,
                // which differs from 0 and pushes the ready cue once. About a second later
                // (int)timer becomes 0, which differs from 1, and play begins.
                if (numberToPush != ((int)timer))
                {
                    numberToPush = (int)timer;
                    if (numberToPush == 0)
                    {
                        timer = 0;
                        // Unpause is called while the state is still COUNTDOWN, so its state
                        // restore does nothing. It still resumes the rotator and refreshes the
                        // grid depth, and PLAY is then set directly below.
                        Unpause();
                        GameTimer.stopTimer = false;
                        Rotator.isCutsceneRotation = false;
                        Rotator.mainRotator.snapping = true;
                        GameTimer.mainTimer.prepareTimer();
                        state = GameState.PLAY;
                        GUIStyle style = new GUIStyle();
                        style.fontSize = 200;
                        style.font = NGUIManager.instance.transform.GetComponentInChildren<ScoreFlash>().font;
                        ScoreFlash.Push(LocalizationManager.GetFromKey("BT_COUNTDOWN_GO"), style);
                        AudioSystem.PlayByKey("ccb_ingame_LetsGo", false, false);
                        return;
                    }
                    else
                    {
                        AudioSystem.PlayByKey("ccb_ingame_CountDownOne", false, false);
                        GUIStyle style = new GUIStyle();
                        style.fontSize = 120;
                        style.font = NGUIManager.instance.transform.GetComponentInChildren<ScoreFlash>().font;
                        ScoreFlash.Push(LocalizationManager.GetFromKey("BT_COUNTDOWN_READY"), style);
                    }
                }
                timer -= Time.deltaTime;
                break;
        }
    }

    private void CheckIdle()
    {
        
        if (GameStateManager.state != GameState.PLAY)
        {
            return;
        }

        if (Input.GetButton("Fire1"))
        {
            lastInteraction = Time.time;
            if (hinting)
            {
                TutorialManager.mainManager.RemoveHint();
                TutorialManager.mainManager.RemovePointer();
                TutorialSpotlight.Discard();
                hinting = false;
            }
            
        }
        bool prev = CubeFXRenderer.highlightHint;
        CubeFXRenderer.highlightHint = Time.time - lastInteraction > idleHintTime;
        // The test is true when the highlight flag flips in either direction. Only then are all
        // cube graphics refreshed, rather than on every frame.
        if ((prev && !CubeFXRenderer.highlightHint) || (!prev && CubeFXRenderer.highlightHint))
        {
            foreach (Cube c in CubeManager.currentCubes)
            {
                c.innerCubeRenderer.UpdateGraphics(true);
            }
        }
        
        // After idleHintTime without input, if a combination is in view, this points at the first
        // shown cube with linked renderers on the sticky side. Otherwise it shows the tutorial
        // arrow hint.
        if (Time.time - lastInteraction > idleHintTime && !hinting)
        {
            if (CombinationSecurity.comboInView)
            {
                Cube[,] blocksShown = CombinationSecurity.shownBlocks;
                for (int i = 0; i < blocksShown.GetLength(0); i++)
                {
                    for (int j = 0; j < blocksShown.GetLength(1); j++)
                    {
                        Cube c = blocksShown[i, j];
                        // A null, inactive or object-less cube, or a missing main camera, ends
                        // this frame's check without setting hinting, so the check runs again next
                        // frame.
                        if (c == null)
                            return;
                        if (!c.active)
                            return;
                        if (c.cubeObject == null)
                            return;
                        if (Camera.main == null)
                            return;
                        if (c.innerCubeRenderer.linkedRenderers[Rotator.mainRotator.StickySide].Count > 0)
                        {
                            if (!hinting)
                                TutorialManager.mainManager.ShowPointer((Vector2)Camera.main.WorldToScreenPoint(c.cubeObject.transform.position), string.Empty);
                            hinting = true;
                            return;
                        }
                    }
                }
            }
            else
                TutorialManager.mainManager.ShowHint("TutorialArrow", false);
            hinting = true;
        }
    }

    //This is our default Pause
    public static void Pause()
    {
        //Pause Cube Particle Effects
        PauseCubeParticles();
        if (Rotator.mainRotator != null)
            Rotator.mainRotator.Pause();

        // cachedState is only overwritten when not already paused, so a second Pause keeps the
        // state to return to instead of storing PAUSE.
        if (state != GameState.PAUSE)
            cachedState = state;
        // Only PLAY and COUNTDOWN become PAUSE. Other states such as END stay as they are,
        // although cachedState still records them and the rotator is still paused.
        if (state == GameState.PLAY || state == GameState.COUNTDOWN)
            state = GameState.PAUSE;
    }


    //This is our default Unpause function
    public static void Unpause()
    {
        // Only a cached PLAY or COUNTDOWN is restored. The rotator unpause and depth refresh below
        // run whatever the state.
        if (state == GameState.PAUSE)
        {
            if (cachedState == GameState.COUNTDOWN)
                state = GameState.COUNTDOWN;
            if (cachedState == GameState.PLAY)
                state = GameState.PLAY;
        }
		
        UnpauseCubeParticles();
        if (Rotator.mainRotator != null)
        {
            Rotator.mainRotator.Unpause();
            CombinationSecurity.GetCubegridDepth(Rotator.mainRotator.StickySide);
        }
    }

    private static void PauseCubeParticles()
    {
        //make sure we have a valid array
        if (CubeManager.currentCubes == null)
        {
            //return
            return;
        }
    }


    private static void UnpauseCubeParticles()
    {
    }

    public static void StartCountdown(float seconds)
    {
        // Resetting numberToPush to 0 makes the first COUNTDOWN frame announce the starting whole
        // second whenever seconds leaves timer at 1 or more.
        numberToPush = 0;
        state = GameState.COUNTDOWN;
        timer = seconds - Time.deltaTime;
    }
}
