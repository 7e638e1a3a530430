/*
 * Displays a portal's charge from 0 to 1. A full charge turns on the smoke, stand and electricity
 * objects, and Activate then spawns an activation ring and starts draining. The revolving child
 * follows the charge each frame. Update runs the display check, the drain and the clamp, in that
 * order.
 */
using UnityEngine;

public class Portal : MonoBehaviour {

    public float charge;

    Revolve _revolve;

    public GameObject smoke, stand, electricity;

    public float maxChargeSpeed = 30, drainTime = 1;

    public float HUEShift;

    public bool draining;
    [HideInInspector]
    public Transform darkCircle;
    public GameObject slashLoopObject;

	void Awake () {
        _revolve = GetComponentInChildren<Revolve>();
        _revolve.angle = 0;
        darkCircle = transform.FindChild("DarkCircle");
	}

	void Update () {
        CheckProgress();

        Drain();

        SetRevolvingAtom();
    }

    void CheckProgress() {
        // While draining, the three objects are left as they were. They stay on until
        // FinishedDraining and the next frame's check at charge 0 turn them off.
        if (!draining) {
            if (charge >= 1) {
                smoke.SetActive(true);
                stand.SetActive(true);
                electricity.SetActive(true);
            }
            else {
                smoke.SetActive(false);
                stand.SetActive(false);
                electricity.SetActive(false);
            }
        }
    }

    void SetRevolvingAtom() {
        // Clamping here, after Drain, keeps charge between 0 and 1 whatever other code assigns. A
        // charge of 0.5 sets the angle to half of maxChargeSpeed, which is 15 with the default.
        charge = Mathf.Clamp(charge, 0, 1);

        if (charge == 0) { _revolve.gameObject.SetActive(false); }
        else {
            _revolve.angle = maxChargeSpeed * charge;
            _revolve.gameObject.SetActive(true);
        }
    }

    void Drain() {
        // Draining stops while the game is paused. With drainTime 1 at 60 frames per second, each
        // frame removes about 0.017.
        if (!GameStateManager.IsPaused && draining) {
            // A drainTime of 0 empties the charge at once; otherwise a full charge drains over
            // drainTime seconds.
            if (drainTime == 0) {
                charge = 0;
            }
            else {
                charge -= Time.deltaTime / drainTime;
            }

            if (charge <= 0) {
                charge = 0;
                FinishedDraining();
            }
        }
    }

    public void Activate() {
        // Only a full charge that is not already draining starts the drain, so repeated calls
        // spawn just one ring.
        if (!draining && charge >= 1) {
            draining = true;
            GameObject ring = (GameObject)Instantiate(Resources.Load("PortalActivationRing"),smoke.transform.position,smoke.transform.rotation);
            ring.renderer.material.SetFloat("_HueShift", HUEShift);
        }
    }

    void FinishedDraining() {
        smoke.SetActive(false);
        draining = false;
    }

    internal void UpdateHUE() {
        smoke.renderer.material.SetFloat("_HueShift", HUEShift);
        stand.renderer.material.SetFloat("_HueShift", HUEShift);
        electricity.renderer.material.SetFloat("_HueShift", HUEShift);
    }

    void OnDisable() {
        StopAllCoroutines();

        if (slashLoopObject != null)
            Destroy(slashLoopObject);
    }
}
