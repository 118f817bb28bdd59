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
        private static readonly object _sync = new object();
        private static string _registeredKey;

        /// <summary>
        /// The last key passed to <see cref="RegisterLicense"/>, or null.
        /// </summary>
        internal static string RegisteredKey
        {
            get
            {
                lock (_sync)
                {
                    return _registeredKey;
                }
            }
        }

        /// <summary>
        /// True if a key was registered, whether or not it is valid.
        /// </summary>
        public static bool IsRegistered
        {
            get
            {
                return RegisteredKey != null;
            }
        }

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
            lock (_sync)
            {
                _registeredKey = key;
            }

            Trace.WriteLine("[Syncfusion] Licence key registered; the stand-in accepts no key as valid.");
        }
    }
}
