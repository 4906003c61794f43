/*
 * Dialog settings: which side and kind of character speaks, how long an event waits, text
 * direction and event kind.
 */
using UnityEngine;

public enum DialogCharacterPositions { Left, Right, Count };
public enum DialogCharacterType { Owner, Player, Custom };
public enum DialogDurationType { WaitForSecondsOrButton, WaitForButton, DoNotWait };
public enum DialogEventTextDirection { Left, Right, None, Custom, Down };
public enum DialogEventType { Text, MoveIn, MoveOut, Trade, Craft };
