/*
 * Turns its object every frame by angle degrees per second.
 */
using UnityEngine;

public class Revolve : MonoBehaviour {

    public float angle;

    void Update()
    {
        transform.Rotate(transform.up, Time.deltaTime * angle);
    }
}
