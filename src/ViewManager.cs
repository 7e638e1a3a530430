/*
 * Empty behaviour: its Start and Update do nothing.
 */
using UnityEngine;

public class ViewManager : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
