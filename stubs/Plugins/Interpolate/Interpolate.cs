// Stand-in for the Interpolate helper (curve interpolation): Catmull-Rom spline points through the given nodes.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	// Yields the first node, then `slices` points per segment (each segment ends on the next node). End segments
	// repeat their end node as the outer control point; with loop, the curve also runs from the last node back to the
	// first, wrapping the control points.
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop)
	{
		int n = nodes == null ? 0 : nodes.Length;
		if (n == 0) yield break;
		yield return nodes[0];
		if (n == 1) yield break;
		if (slices < 1) slices = 1;
		int segments = loop ? n : n - 1;
		for (int i = 0; i < segments; i++)
		{
			Vector3 p0 = nodes[loop ? (i - 1 + n) % n : Mathf.Max(i - 1, 0)];
			Vector3 p1 = nodes[i];
			Vector3 p2 = nodes[(i + 1) % n];
			Vector3 p3 = nodes[loop ? (i + 2) % n : Mathf.Min(i + 2, n - 1)];
			for (int s = 1; s <= slices; s++)
			{
				float t = (float)s / slices, t2 = t * t, t3 = t2 * t;
				yield return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
		}
	}
}
