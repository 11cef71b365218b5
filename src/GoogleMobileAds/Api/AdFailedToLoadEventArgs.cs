using System;

namespace GoogleMobileAds.Api
{
#pragma warning disable 1591
    // Failed ad event's arguments for details about the error
    public class AdFailedToLoadEventArgs : EventArgs
    {
        // Message attribute
        public string Message { get; set; }
    }
}
#pragma warning restore 1591
