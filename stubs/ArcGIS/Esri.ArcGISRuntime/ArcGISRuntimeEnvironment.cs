// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): its environment and
// licence. There is no licence server to check a key against, so every key is refused and the runtime
// runs as it does unlicensed; nothing is stopped.
using System;

namespace Esri.ArcGISRuntime
{
    public enum LicenseStatus
    {
        Unlicensed,
        Invalid
    }

    public static class ArcGISRuntimeEnvironment
    {
        public static LicenseStatus LicenseStatus { get; private set; } = LicenseStatus.Unlicensed;

        public static bool IsInitialized { get; private set; }

        public static void SetLicense(string licenseKey)
        {
            if (licenseKey == null)
            {
                throw new ArgumentNullException(nameof(licenseKey));
            }
            // A key can't be verified here, so it is refused: the licence stays unlicensed.
            LicenseStatus = LicenseStatus.Invalid;
        }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }
}
