using ScanSearchWP7.Sensors;

namespace ScanSearchWP7.Common
{
    /// <summary>
    /// The user's answer on the location consent page. Allowing is saved with the device
    /// configuration in permanentsettings.dat, so the page is not shown again, and starts the
    /// position; cancelling leaves location off for this run.
    /// </summary>
    public static class LocationConsent
    {
        public static void Answer(bool allow)
        {
            if (!allow)
                return;
            App.isLocationAllowed = true;
            App.SavePermanentApplicationSettings();
            SensorManager.sharedSensorManager.StartLocation();
        }
    }
}
