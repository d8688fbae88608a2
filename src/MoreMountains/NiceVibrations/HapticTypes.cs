/*
 * Names seven haptic feedback styles, each pinned to an explicit integer from zero to six.
 */
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
	public enum HapticTypes { Selection = 0, Success = 1, Warning = 2, Failure = 3, LightImpact = 4, MediumImpact = 5, HeavyImpact = 6 };   
}
