/*
 * Exposes app settings as static properties. Each property reads the appSettings section again on
 * every access, with nothing cached.
 */
namespace Services
{
    public static class ConfigurationService
    {
        public static string MachineToken
        {
            get { return ReadSetting("machineToken"); }
        }
        
        public static string ApiEndpoint
        {
            get { return ReadSetting("apiEndpoint"); }
        }
        
        public static string PrinterHotFolderPath
        {
            get { return ReadSetting("printerHotFolderPath"); }
        }
        
        public static string NasLookupPath
        {
            get { return ReadSetting("nasLookupPath"); }
        }
        
        public static bool DevMode
        {
            // Yields true only when devMode is "true" in any letter case; a missing key or any
            // other value gives false.
            get { return (System.Configuration.ConfigurationManager.AppSettings["devMode"] ?? "").Equals("true", System.StringComparison.InvariantCultureIgnoreCase); }
        }
        
        /// <summary>
        /// Returned as the raw setting text and not parsed into a number here.
        /// </summary>
        public static string JobTimeInterval
        {
            get { return ReadSetting("jobTimeInterval"); }
        }
        
        /// <summary>
        /// A missing key or a failed configuration read both give an empty string, so callers never
        /// get null from it.
        /// </summary>
        private static string ReadSetting(string key) {
            try {
                return System.Configuration.ConfigurationManager.AppSettings[key] ?? "";
            } catch {
                return "";
            }
        }
    }
}
