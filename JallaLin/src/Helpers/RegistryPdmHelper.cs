using Microsoft.Win32;

namespace JallaLin.Helpers
{
    public static class RegistryPdmHelper
    {
        /// <summary>
        /// PDM is used only when the vault Location value exists under HKLM and the per-user
        /// SettingsChecked value reads true; otherwise this returns false.
        /// </summary>
        public static bool UsePdmFunctionality()
        {
            string PDMLocation = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Solidworks\Applications\PDMWorks Enterprise", "Location", null);
            // The new check skips the query for whether PDM is installed because it causes the functionality to be enabled accidentally after the install if the user hasn't opened the settings.
            bool SettingsChecked = GetSettingsCheckedState();
            // If the registry key for PDM exists then the install type is toggled in the settings configurator.
            if (PDMLocation != null && SettingsChecked)
            {
                // The install should use PDM.
                return true;
            }
            return false;
        }

        public static bool GetPdmInstalledState()
        {
            // This is a proxy for how MiveNo determines if PDM is installed.
            string PDMLocation = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Solidworks\Applications\PDMWorks Enterprise", "Location", null);
            
            if (PDMLocation != null)
            {
                return true;
            }
            return false;
        }

        public static bool GetSettingsEnabledState()
        {
            string featureToggle = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\MiveNo", "UsePdmFunctionality", null);

            // Only the presence of the value counts, not its content, which is why enabling writes
            // an empty string.
            return featureToggle != null;
        }

        public static void SetIntegrationStateAfterPdmInstall()
        {
            // This function gets called by the installer to turn on the PDM integration if PDM is installed and the PDM integration wasn't already turned on.
            if (GetPdmInstalledState() && !GetSettingsEnabledState())
            {
                SetSettingsEnabledState(true);
            }
        }

        /// <summary>
        /// Passing false writes nothing to the registry; the argument is returned either way.
        /// </summary>
        public static bool SetSettingsEnabledState(bool state)
        {
            if (state)
            {
                // Creating a key under HKLM needs write access to that hive.
                using (RegistryKey mivenoKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\MiveNo"))
                {
                    mivenoKey.SetValue("UsePdmFunctionality", "");
                }
            }
            return state;
        }

        public static bool GetSettingsCheckedState()
        {
            string settingsChecked = (string)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\MiveNo", "SettingsChecked", null);
            
            return settingsChecked?.ToUpper() == "TRUE";
        }

        public static bool SetSettingsCheckedState(bool state)
        {
            using (RegistryKey mivenoKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MiveNo"))
            {
                // A bool formats as "True" or "False"; readers upper-case before comparing, so
                // case does not matter.
                mivenoKey.SetValue("SettingsChecked", string.Format("{0}", state));
            }
            return state;
        }

        public static bool GetExportPDF()
        {
            // This key detemines if the user has selected to export PDF drawings or not
            string exportPdf = (string)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\MiveNo", "ExportPDF", null);


            // A missing or empty value counts as enabled, so PDF export stays on until the user
            // turns it off.
            if (string.IsNullOrEmpty(exportPdf)) 
                return true;
            return exportPdf.ToUpper() == "TRUE";
        }

        public static bool SetExportPDF(bool state)
        {
            using (RegistryKey mivenoKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MiveNo"))
            {
                mivenoKey.SetValue("ExportPDF", string.Format("{0}", state));
            }
            return state;
        }
    }
}
