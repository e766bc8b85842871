/// <summary>
/// Top-level game states; InitialUI switches to Menu after entering a server.
/// </summary>
public enum GameState
{
	PreLogin,
	Menu,
	Battle,
}
