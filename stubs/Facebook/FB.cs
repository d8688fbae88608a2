// Stand-in for the Facebook SDK's analytics (not the SDK): no service is reached; each call
// prints one line on the standard output, so that a run shows what the game logged.
using System;
using System.Globalization;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>The host may set it back to false for a fresh launch.</summary>
        public static bool IsInitialized { get; set; }

        public static void Init(Action onInitComplete)
        {
            Console.WriteLine("FB Init");
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Console.WriteLine("FB ActivateApp");

        public static void LogAppEvent(string logEvent, float? valueToSum = null) =>
            Console.WriteLine("FB event " + logEvent + (valueToSum is float v ? " " + v.ToString("0.##", CultureInfo.InvariantCulture) : ""));
    }
}
