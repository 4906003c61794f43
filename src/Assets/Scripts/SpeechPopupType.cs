using UnityEngine;

// The bubble a SpeechPopup is drawn in.
public enum SpeechPopupType
{
	Speech,
	SpeechSmall
}
