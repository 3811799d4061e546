namespace ScanSearchWP7.Utils
{
    /// <summary>
    /// Set-up of the phone libraries the app calls at start (App's constructor). The frame here
    /// already handles the Back key and the text direction, so nothing is left to set up.
    /// </summary>
    public static class Devices
    {
        public static void Initialize()
        {
        }
    }
}
