using UnityEngine;

// The icons a SpeechPopup can show (SpeechPopup.GetImage).
public enum SpeechPopupImages
{
	None,
	Exclamation,
	ExclamationSmall,
	Cross,
	NoHands,
	NoPath,
	Water,
	WaterSmall,
	FertilizerSmall,
	AppleJuice,
	GrapeJuice,
	Milk,
	Smiley,
	SmileyLaugh
}
