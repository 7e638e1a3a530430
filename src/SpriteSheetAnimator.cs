/*
 * Steps a SpriteSheet through frames from to to over duration seconds, choosing each frame by
 * linear interpolation of elapsed time. wrapMode selects looping, back and forth, destroy after
 * one pass, or holding the last frame; other modes do nothing.
 */
using UnityEngine;

public class SpriteSheetAnimator : MonoBehaviour
{
    #region Fields

    public WrapMode wrapMode = WrapMode.Loop;
    public float duration = .2f;
    public int from, to;
    private float time;
    public SpriteSheet spriteSheet;
    private int direction = 1;

    #endregion

    #region Private Methods

    // Use this for initialization
    void Start()
    {
        // Falls back to a SpriteSheet on the same object.
        if (spriteSheet == null)
        {
            spriteSheet = GetComponent<SpriteSheet>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        switch (wrapMode)
        {
            case WrapMode.Once:
                Once();
                break;
            case WrapMode.Loop:
                Loop();
                break;
            case WrapMode.PingPong:
                PingPong();
                break;
            case WrapMode.ClampForever:
                Clamp();
                break;
        }
    }

    private void Loop()
    {
        time += Time.deltaTime;
        if (time >= duration)
            time -= duration;
        // Lerping to to + 1 and truncating gives each frame an equal share: with from 0, to 3 and
        // duration 0.2, time 0.1 gives 2.0, so frame 2.
        spriteSheet.SetFrame((int)Mathf.Lerp(from, to + 1, time / duration));
    }

    private void PingPong()
    {
        // direction flips at the ends so time runs back down; the clamp keeps an overshoot past
        // duration on frame to.
        time += Time.deltaTime * direction;
        if (time >= duration)
        {
            direction = -1;
        }
        else if (time < 0)
        {
            direction = 1;
        }
        spriteSheet.SetFrame(Mathf.Clamp((int)(Mathf.Lerp(from, to + 1, time / duration)), from, to));
    }

    private void Once()
    {
        time += Time.deltaTime * direction;
        if (time >= duration)
        {
            // Destroys the whole GameObject once the time runs out.
            DestroyObject(gameObject);
            return;
        }
        else
            spriteSheet.SetFrame(Mathf.Clamp((int)(Mathf.Lerp(from, to + 1, time / duration)), from, to));
    }

    private void Clamp()
    {
        time += Time.deltaTime * direction;
        // time keeps growing, and Mathf.Lerp clamps its t at 1, so the frame stays on to.
        spriteSheet.SetFrame(Mathf.Clamp((int)(Mathf.Lerp(from, to + 1, time / duration)), from, to));
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Rewinds time only; direction keeps its current value.
    /// </summary>
    public void Reset()
    {
        time = 0;
    }

    #endregion
}
