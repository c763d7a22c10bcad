/// <summary>
/// Sounds played through CGameSounds.PlayGameSound
/// </summary>
public enum EGameSounds
{
	CHAR_MOVE_START,
	CHAR_MOVE_END,
	CHAR_WOUNDED_GROAN,
	CHAR_HIT,
	CHAR_FALL,
	CHAR_PLACES_MINE,
	GUI_OPEN_INV,
	GUI_OPEN_INGAME_MENU,
	GUI_CLOSE_INGAME_MENU
}
