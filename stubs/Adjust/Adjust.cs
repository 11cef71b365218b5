// Stand-in for the Adjust SDK (com.adjust.sdk), an outside attribution service: prints the start.
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;

        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
        }
    }

    public class Adjust : MonoBehaviour
    {
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;

        /// <summary>
        /// Only logs the token and environment, whereas the real Adjust.start starts the SDK's
        /// tracking.
        /// </summary>
        public static void start(AdjustConfig config) => Debug.Log($"adjust: start {config.appToken} {config.environment}");
    }
}
