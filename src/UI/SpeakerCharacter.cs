/*
 * Characters who can speak in dialogs, with None for no speaker.
 */
namespace Trashman.UI {
	public enum SpeakerCharacter {
        Ares,
        Valkyl,
        Tarus,
        Zytron,
        Gas,
		CarsonBlur,
        Carson,
        Sentinel,
        None
	}
}
