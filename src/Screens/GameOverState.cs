/*
 * Choices offered on the game over screen: checkpoint, abort, quit.
 */
namespace Trashman.Screens {
	enum GameOverState 
    {
        LoadCheckPoint,
		AbortMission,
		QuitGame,
	}
}
