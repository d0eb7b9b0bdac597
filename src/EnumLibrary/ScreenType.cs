/*
 * The kind of screen the engine shows now (menu, content picker, game).
 */
namespace EnumLibrary
{
	public enum ScreenType { Unknown, GameTypeSelector, ContentSelector, Gameplay }
}
