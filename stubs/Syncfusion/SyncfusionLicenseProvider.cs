// Stand-in for Syncfusion.Licensing: keeps the registered key and accepts none as valid. Nothing is
// blocked by an unlicensed state.
using System.Diagnostics;

namespace Syncfusion.Licensing
{
    /// <summary>
    /// Licence registration. The key is kept, but no key is ever accepted as valid.
    /// </summary>
    public static class SyncfusionLicenseProvider
    {
        private static string _registeredKey;

        /// <summary>
        /// Always false: the stand-in accepts no key as valid.
        /// </summary>
        public static bool IsLicensed
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the key. The key is checked and refused; controls keep working regardless.
        /// </summary>
        public static void RegisterLicense(string key)
        {
            _registeredKey = key;

            Trace.WriteLine("[Syncfusion] Licence key registered; the stand-in accepts no key as valid.");
        }
    }
}
