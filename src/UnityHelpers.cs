/// <summary>
/// Names Unity layer numbers; the map path uses layer 8.
/// </summary>
public static class UnityHelpers
{
	public enum LayerValue
	{
		MapPath = 8
	}
}
