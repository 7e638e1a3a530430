/// <summary>
/// Popup layouts as NGUIManager.popup's index arguments: PopupCatAlign picks the background
/// (popupBackgrounds), PopupTextAlign the OK button (popupButtons: 0 plain, 1 netrinos, 2 real
/// money, 4 coins).
/// </summary>
public static class enums
{
	public static class PopupCatAlign
	{
		public const int top = 0;
		public const int left = 1;
		public const int middle = 2;
		public const int bottom = 3;
		public const int right = 4;
		public const int x = 5;
	}

	public static class PopupTextAlign
	{
		public const int left = 0;
		public const int right = 1;
		public const int justify = 2;
		public const int center = 4;
	}
}
