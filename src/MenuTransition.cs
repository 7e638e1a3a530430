/*
 * Plays NGUI pop-in and pop-out tweens on a menu object through two static calls. Open fades the
 * object in and sets a short scale overshoot, and Close fades it out with a swell-then-shrink and
 * deactivates it once its alpha tween finishes. Both calls share the alpha tween's onFinished:
 * Open clears it so that a callback left by Close cannot deactivate a reopened menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuTransition : MonoBehaviour 
{
    public static void Open(GameObject go)
    {
        //Create tweens
        TweenAlpha alpha = TweenAlpha.Begin(go,.2f,0);
        // Begin starts from the object's current alpha. Overriding from makes every open fade in
        // from fully transparent.
        alpha.from = 0f;
        alpha.to = 1f;

        TweenScale scale1 = TweenScale.Begin(go,.08f, Vector3.one);
        scale1.from = Vector3.one * 1.02f;
        scale1.to = Vector3.one * 1.05f;
        scale1.method = UITweener.Method.Linear;

        TweenScale scale2 = TweenScale.Begin(go,.26f, Vector3.one);
        scale2.to = Vector3.one;
        scale2.from = Vector3.one * 1.05f;
        scale2.delay = .08f;
        scale2.method = UITweener.Method.EaseInOut;

        alpha.onFinished = null;
    }

    public static void Close(GameObject go)
    {
        //Create pop out tweens
        TweenAlpha alpha = TweenAlpha.Begin(go,.26f, 1);
        alpha.to = 0f;
        alpha.from = 1f;

        TweenScale scale1 = TweenScale.Begin(go,.09f, Vector3.one);
        scale1.from = Vector3.one * 1f;
        scale1.to = Vector3.one * 1.08f;
        scale1.method = UITweener.Method.EaseInOut;

        TweenScale scale2 = TweenScale.Begin(go,.26f, Vector3.one);
        scale2.to = Vector3.one * 0.9f;
        scale2.from = Vector3.one * 1.08f;
        scale2.delay = .09f;
        scale2.method = UITweener.Method.EaseInOut;

        // Assigning a new list replaces any earlier callbacks rather than adding to them, so
        // repeated closes leave a single deactivation callback.
        List<EventDelegate> onFinishedCloseTemp = new List<EventDelegate>();
        onFinishedCloseTemp.Add(
            new EventDelegate(delegate()
                              {
            DisableGameObject(go);
        }));
        alpha.onFinished = onFinishedCloseTemp;
    }
    #region disable gameObject

    static IEnumerator DisableGameObjectCoroutine(GameObject go)
    {
        yield return new WaitForSeconds(.26f);
        go.SetActive(false);
    }

    static void DisableGameObject(GameObject go)
    {
        go.SetActive(false);
    }
    #endregion
}
