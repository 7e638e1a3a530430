using System;
using System.Collections;
using UnityEngine;

public class MapCamera : MonoBehaviour
{
	public static MapCamera worldmapCamera;
	public float targettingSpeed = 1f;

	private void Start()
	{
		MapCamera.worldmapCamera = this;
	}

	public void FocusOnTarget(Vector3 targerLocation, Action onComplete = null)
	{
		base.StopAllCoroutines();
		base.StartCoroutine(this.Targeting(targerLocation, onComplete));
	}

	/// <summary>
	/// Moves at targettingSpeed units per second; MoveTowards reaches the target exactly, so the
	/// loop ends. A new focus stops the one still running, which then runs no callback.
	/// </summary>
	private IEnumerator Targeting(Vector3 targerLocation, Action onComplete = null)
	{
		while (base.transform.position != targerLocation)
		{
			base.transform.position = Vector3.MoveTowards(base.transform.position, targerLocation, this.targettingSpeed * Time.deltaTime);
			yield return null;
		}
		if (onComplete != null)
		{
			onComplete();
		}
		yield break;
	}
}
