/*
 * View model for a settings page whose values live in the registry through RegistryPdmHelper. The
 * constructor reads the current state once, and setters write through the helper and keep the
 * value the helper returns. ExportPDF and ExportDWG are two views of one stored flag. Three
 * commands open links taken from the resource strings.
 */
using JallaLin.Helpers;
using JallaLin.Properties;
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;

namespace JallaLin.ViewModel
{
    internal class SettingsVM : NotifyPropertyChangedBase
    {
        private bool settingsChecked;
        private bool exportPDF;
        private bool settingsEnabled;
        private Frame contentFrame;

        public SettingsVM(Frame contentFrame)
        {
            ContentFrame = contentFrame;
            SettingsState();
        }
        private void SettingsState()
        {
            // When PDM is not installed, both options are forced off; SettingsChecked = false
            // still goes through its setter and so is written through the helper.
            if (RegistryPdmHelper.GetPdmInstalledState())
            {
                SettingsEnabled = RegistryPdmHelper.GetSettingsEnabledState();
                SettingsChecked = RegistryPdmHelper.GetSettingsCheckedState();
            }
            else
            {
                SettingsEnabled = false;
                SettingsChecked = false;
            }
            // Assigns the field directly, so reading the export flag does not write it back
            // through SetExportPDF.
            exportPDF = RegistryPdmHelper.GetExportPDF();
        }

        public bool SettingsChecked
        {
            get => settingsChecked;
            set
            {
                // The stored value is the one SetSettingsCheckedState returns, not the value
                // passed in.
                settingsChecked = RegistryPdmHelper.SetSettingsCheckedState(value);
                SetPropertyChanged(nameof(SettingsChecked));
            }
        }

        public bool ExportPDF
        {
            get => exportPDF;
            set => exportPDF = RegistryPdmHelper.SetExportPDF(value);
        }
        public bool ExportDWG
        {
            get => !exportPDF;
            // Setting ExportDWG to true stores false for PDF through ExportPDF, so the two
            // properties always read as opposites. Neither setter raises change notification.
            set => ExportPDF = !value;
        }

        public bool SettingsEnabled
        {
            get => settingsEnabled;
            private set
            {
                settingsEnabled = value;
                SetPropertyChanged(nameof(SettingsEnabled));
            }
        }

        public Frame ContentFrame
        {
            get => contentFrame;
            private set
            {
                contentFrame = value;
                SetPropertyChanged(nameof(ContentFrame));
            }
        }

        private ICommand termsOfUseCommand;
        public ICommand TermsOfUseCommand => termsOfUseCommand ?? (termsOfUseCommand = new DelegateCommand(GoToTerms));

        private ICommand privacyPolicyCommand;
        public ICommand PrivacyPolicyCommand => privacyPolicyCommand ?? (privacyPolicyCommand = new DelegateCommand(GoToPrivacy));

        private ICommand mivenoSoftwareWebsiteCommand;
        public ICommand MivenoSoftwareWebsiteCommand => mivenoSoftwareWebsiteCommand ?? (mivenoSoftwareWebsiteCommand = new DelegateCommand(GoToMiveno));

        private void GoToTerms()
        {
            // The link comes from the resource strings. Any exception from starting it is
            // swallowed, so a failed launch leaves the page unchanged; GoToPrivacy and GoToMiveno
            // do the same.
            try
            {
                Process.Start(new ProcessStartInfo(Resources.TermsOfUseLink));
            }
            catch (Exception)
            {
                return;
            }
        }
        private void GoToPrivacy()
        {
            try
            {
                Process.Start(new ProcessStartInfo(Resources.PrivacyPolicyLink));
            }
            catch (Exception)
            {
                return;
            }
        }
        private void GoToMiveno()
        {
            try
            {
                Process.Start(new ProcessStartInfo(Resources.MivenoWebsiteMainLink));
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
