/// <summary>
/// Groups a nested enumeration of three font identifiers.
/// </summary>
public static class FontsManager
{
	public enum FontID
	{
		ShadowBlue,
		Belwe28,
		Helvet22
	}
}
