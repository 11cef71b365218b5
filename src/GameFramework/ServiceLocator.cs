/*
 * Global static slots for the audio and purchase services. Each stays null until assigned.
 */
using GameFoundation.Services;

namespace GameFramework
{
    public static class ServiceLocator
    {
        public static IAudioService audioService { get; set; }

        public static IPurchaseService purchaseService { get; set; }
    }
}
