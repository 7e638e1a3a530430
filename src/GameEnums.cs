public enum eGameEvent
{
	blockpop,
	combination
}

public enum GameState
{
	PLAY,
	PAUSE,
	COUNTDOWN,
	END
}

/// <summary>
/// Order matches the music track indexes in AudioPlayerMusic.
/// </summary>
public enum MusicState
{
	Ingame,
	Map,
	EPower,
	GPower,
	Won
}

/// <summary>
/// MapManager.LoadMapNodes sets these from game_mode ("char", "crypto", "usechar", "freebox",
/// "coins", "button", "pop", "bugs", "star"); any other value keeps Normal.
/// </summary>
public enum LevelModes
{
	Normal,
	FreeChar,
	Crypto,
	UseChar,
	FreeBox,
	Coingain,
	Button,
	Pop,
	Bug,
	Star
}

/// <summary>
/// limitation "turns" gives Turnbased; any other value keeps the time limit.
/// </summary>
public enum LevelLimits
{
	Timelimit,
	Turnbased
}

public enum GameCurrency
{
	coins,
	life,
	assistance,
	life_request
}

public enum CubeVisibility
{
}

/// <summary>
/// Colour numbers as CubeManager.stringToColor gives them; Random is "any", Gray the one left (3).
/// </summary>
public static class CrushColors
{
	public const int Random = -1;
	public const int Red = 0;
	public const int Green = 1;
	public const int Blue = 2;
	public const int Gray = 3;
	public const int Yellow = 4;
	public const int Purple = 5;
	public const int Orange = 6;
}

/// <summary>
/// Indexes into NGUIManager.popupBackgrounds.
/// </summary>
public enum BackgroundType
{
	ConnectToFacebook = 7
}

/// <summary>
/// Indexes into NGUIManager.popupButtons (3 is the facebook button).
/// </summary>
public enum ButtonType
{
	ConnectToFacebook = 3
}

/// <summary>
/// Indexes into NGUIManager.popupCurrencyIcons; a negative index shows no icon.
/// </summary>
public enum ButtonCurrencyIconType
{
	NoIcon = -1,
	Coin = 0
}
