/*
 * Names the challenge kinds; members take default values zero through nine in declaration order.
 */
using UnityEngine;

public enum ChallengeType {
	REACH,
	SPEED,
	TOTAL_ALTITUDE,
	BACKFLIPS,
	TOTAL_BACKFLIPS,
	LATERAL_MOVEMENT,
	LATERAL_MOVEMENT_UNDERWATER,
	HIT_DRONES,
	REACH_MILESTONE,
	PERFECT_DIVE
}
