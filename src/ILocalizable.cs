/// <summary>
/// Screens' components that set their label texts from LocalizationManager when the screen opens.
/// </summary>
public interface ILocalizable
{
	void SetStrings();
}
