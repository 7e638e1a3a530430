/*
 * SetNotification only checks alertKey's localization and returns; neither method schedules or
 * removes anything.
 */
using UnityEngine;
	
public class NotificationManager : MonoBehaviour
{
	public static void SetNotification(string notificationKey, double delay, string alertKey)
	{		
		if(LocalizationManager.GetFromKey(alertKey) == alertKey){ return; }
	}
	
	public static void RemoveNotification(string notificationKey)
	{
	}
}
