/*
 * Main menu entries, option submenu entries and extras submenu entries in one enum.
 */
namespace Trashman.Screens
{
	enum MainMenuState {
		NewGame,
		Resume,
		Profile,
		Option,
		Extras,
		Quit,

		Gameplay,
		Audio,
		Graphic,
		Control,		
		Back,

        Facebook,

        // extras
		Achievements,
		DLC,
		Credits,
        BackExtra,
	}
}
