/*
 * Slots on an NPC where attachments are placed; Count comes after the five slots, so its value
 * equals their number.
 */
using UnityEngine;

public enum AttachmentPosition { Hair, FacialHair, Head, Face, Neck, Count };
