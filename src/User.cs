/*
 * A cached user. name starts empty, so a user still awaiting its GETNICK reply reads as an empty
 * string, not null.
 */
using UnityEngine;

public class User {
    public string name;
    public User() {
        name = "";
    }
}
