/*
 * In-game pause menu entries together with its option submenu entries.
 */
namespace Trashman.UI
{
	enum InGameOptionState {
		Resume,
		Option,
        Achievements,
        AbortMission,
		QuitGame,
        Gameplay,
		Audio,
        Graphic,
        Control,
		Back,
	}
}
