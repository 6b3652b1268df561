/// <summary>
/// Who speaks in a DialogPopup; the value indexes the popup's icons, one per character look.
/// </summary>
public enum CharacterState
{
	EMILY_NORMAL,
	EMILY_WUSSY,
	GAMEGUY,
	GIDEON,
	ROBOT
}
