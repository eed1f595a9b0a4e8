// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no network; it says what it
// would show.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized;
        public static string gameId;
        public static bool testMode;
        /// <summary>The placement shown last, or null.</summary>
        public static string lastShown;

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static void Show(string placementId)
        {
            lastShown = placementId;
            Debug.Log("[ads stand-in] would show " + placementId + " for game " + gameId + (testMode ? " (test mode)" : string.Empty));
        }
    }
}
