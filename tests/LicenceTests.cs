using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using DraveZa.NavBar;
using DraveZa.NavMenu;
using Microsoft.Win32;
using Xunit;

public class LicenceTests
{
    static readonly string LicenceKey = @"Software\DraveZa\NavBarCtrl";

    static LicenceTests()
    {
        // Mono keeps its registry in files: this run's own folder, so no key of the machine's is read or left.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
    }

    [Fact]
    public void WithNoLicenceInReach_ConstructingEitherControlThrows_ButDesignTimeGrantsATrial()
    {
        Assert.Throws<LicenseException>(() => new NavMenuCtrl());
        Assert.Throws<LicenseException>(() => new NavBarCtrl());

        LicenseManager.CurrentContext = new DesigntimeLicenseContext();
        try
        {
            new NavMenuCtrl();
            new NavBarCtrl();
        }
        finally
        {
            LicenseManager.CurrentContext = null;
        }
        Assert.Throws<LicenseException>(() => new NavBarCtrl());
    }

    [Fact]
    public void Installer_WritesBothTrialLicences_ThatGrantSixtyDays_AndKeepsAnExistingOne()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Site A");
        string menuLic = Path.Combine(dir, "licenses/NavMenuCtrl/2.0.1002.0/DraveZa.NavMenu.NavMenuCtrl.lic");
        string barLic = Path.Combine(dir, "licenses/NavBarCtrl/2.0.1002.0/DraveZa.NavBar.NavBarCtrl.lic");

        InstallUtil(dir);
        Assert.True(File.Exists(menuLic));
        Assert.True(File.Exists(barLic));

        // The registry's InstallPath is where the provider looks first (under Mono a licence path
        // relative to the working folder is not found: File.Exists does not map its backslashes).
        Registry.LocalMachine.CreateSubKey(LicenceKey).SetValue("InstallPath", dir + "/");
        try
        {
            Assert.Equal(60, ((TrialLicense) LicenseManager.Validate(typeof(NavMenuCtrl), new NavMenuCtrl())).DaysLeft);
            Assert.Equal(60, ((TrialLicense) LicenseManager.Validate(typeof(NavBarCtrl), new NavBarCtrl())).DaysLeft);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(LicenceKey);
        }

        byte[] before = File.ReadAllBytes(menuLic);
        DateTime written = File.GetLastWriteTimeUtc(menuLic);
        InstallUtil(dir);
        Assert.Equal(before, File.ReadAllBytes(menuLic));
        Assert.Equal(written, File.GetLastWriteTimeUtc(menuLic));
    }

    static void InstallUtil(string dir)
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "InstallUtil.exe \"/Path=" + dir + "\" DraveZa.dll");
        start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
        start.UseShellExecute = false;
        using (Process process = Process.Start(start))
        {
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
        }
    }
}
