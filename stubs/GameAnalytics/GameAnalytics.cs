// Stand-in for the GameAnalytics SDK, an outside analytics service: prints each event it is given.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() => UnityEngine.Debug.Log("analytics: initialized");
        public static void NewDesignEvent(string eventName) => UnityEngine.Debug.Log($"analytics: {eventName}");
        public static void NewDesignEvent(string eventName, float eventValue) => UnityEngine.Debug.Log($"analytics: {eventName} {eventValue}");
    }
}
