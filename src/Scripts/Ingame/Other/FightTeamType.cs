/*
 * Marks a combatant in a fight as either a friend or an enemy.
 */
using UnityEngine;

public enum FightTeamType { Friend, Enemy };
