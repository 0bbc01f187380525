/*
 * Tests of how RegistryPdmHelper reads and writes its registry values. The constructor and Dispose
 * both clear the four values involved, so each test starts and ends without them. InstallPdm
 * writes only the PDM Location value, and the tests treat its presence as PDM being installed.
 */
using JallaLin.Helpers;
using Microsoft.Win32;
using System;
using Xunit;

namespace MiveNo.Tests.JallaLin
{
  public class RegistryPdmHelperTests : IDisposable
  {
    private const string PdmKey = @"Software\Solidworks\Applications\PDMWorks Enterprise";
    private const string MiveNoKey = @"SOFTWARE\MiveNo";

    public RegistryPdmHelperTests()
    {
      // Clears values an earlier run may have left behind, so the defaults seen in the tests are
      // real defaults.
      Dispose();
    }

    public void Dispose()
    {
      // CreateSubKey opens the key or creates it, and DeleteValue with false does not throw when
      // the value is absent.
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(PdmKey))
        key.DeleteValue("Location", false);
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MiveNoKey))
        key.DeleteValue("UsePdmFunctionality", false);
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(MiveNoKey))
      {
        key.DeleteValue("SettingsChecked", false);
        key.DeleteValue("ExportPDF", false);
      }
    }

    private static void InstallPdm()
    {
      Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + PdmKey, "Location", @"C:\Program Files\SOLIDWORKS PDM");
    }

    [Fact]
    public void UsePdmFunctionality_OnlyWithPdmInstalledAndTheSettingChecked()
    {
      RegistryPdmHelper.SetSettingsCheckedState(true);
      // With the setting checked but no Location value the helper still answers false, because
      // both conditions must hold.
      Assert.False(RegistryPdmHelper.UsePdmFunctionality());

      InstallPdm();
      Assert.True(RegistryPdmHelper.UsePdmFunctionality());

      RegistryPdmHelper.SetSettingsCheckedState(false);
      Assert.False(RegistryPdmHelper.UsePdmFunctionality());
    }

    [Fact]
    public void GetExportPDF_OnUntilTurnedOff()
    {
      // After cleanup no ExportPDF value exists, and the helper reports true in that case.
      Assert.True(RegistryPdmHelper.GetExportPDF());

      RegistryPdmHelper.SetExportPDF(false);
      Assert.False(RegistryPdmHelper.GetExportPDF());
    }

    [Fact]
    public void SetIntegrationStateAfterPdmInstall_EnablesTheSettingOnlyWhenPdmIsInstalled()
    {
      RegistryPdmHelper.SetIntegrationStateAfterPdmInstall();
      Assert.False(RegistryPdmHelper.GetSettingsEnabledState());

      InstallPdm();
      RegistryPdmHelper.SetIntegrationStateAfterPdmInstall();
      Assert.True(RegistryPdmHelper.GetSettingsEnabledState());
      // The install step enables the setting but does not check it, so PDM functionality stays
      // off.
      Assert.False(RegistryPdmHelper.UsePdmFunctionality());
    }
  }
}
