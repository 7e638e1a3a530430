// Stand-in for Fiksu (an install/advertising tracking service): nothing is sent; each call logs one line.
using UnityEngine;

public static class Fiksu
{
	public static void SetClientID(string clientId) { Debug.Log("Fiksu client id: " + clientId); }
	public static void UploadRegistrationEvent(string username) { Debug.Log("Fiksu registration: " + username); }
}
