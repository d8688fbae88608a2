// Stand-in for the vibration plug-in (not the plug-in): no device vibrates; each haptic prints
// "haptic TYPE" on the standard output. It is compiled with the game's scripts, beside
// src/MoreMountains/NiceVibrations/HapticTypes.cs.
using System;

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type) => Console.WriteLine("haptic " + type);
    }
}
