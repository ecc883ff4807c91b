// Stand-in for Syncfusion.Licensing, which no registry here serves. It accepts no key: every key is
// refused, so the XlsIO stand-in stays unlicensed and marks each workbook it saves.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// Refuses the key: no key is valid for this stand-in.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
        }

        internal static bool IsLicensed => false;
    }
}
