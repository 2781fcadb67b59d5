/*
 * Checks that the CERunCheck entry point and its installer's before-uninstall step end a running
 * CESecure process, and that the entry point leaves it running when given no folder. Each test
 * launches CESecure.exe from the base folder, and xUnit's per-test Dispose kills it if still
 * alive.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CERunCheck;
using Xunit;

public class CheckCERunningTests : IDisposable
{
    private readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
    private Process standIn;

    private void StartStandIn()
    {
        standIn = Process.Start(Path.Combine(dir, "CESecure.exe"));
        // Polls up to 100 times at 50 ms, about five seconds, for a CESecure process to appear; it
        // doesn't fail if none does.
        for (int i = 0; i < 100 && Process.GetProcessesByName("CESecure").Length == 0; i++)
        {
            System.Threading.Thread.Sleep(50);
        }
    }

    private static void RunMain(params string[] args)
    {
        // The entry point takes one string array, so args is wrapped as its single argument.
        typeof(CheckCEIsRunning).Assembly.EntryPoint.Invoke(null, new object[] { args });
    }

    // Raised by reflection, as the uninstall host raises it.
    private static void RaiseBeforeUninstall(CheckCEIsRunning installer)
    {
        typeof(Installer).GetMethod("OnBeforeUninstall", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { null });
    }

    public void Dispose()
    {
        if (standIn != null && !standIn.HasExited)
        {
            standIn.Kill();
        }
    }

    [Fact]
    public void QuotedFolderShutsStandInDown()
    {
        StartStandIn();
        RunMain("\"" + dir + "\"");
        Assert.True(standIn.WaitForExit(10000));
    }

    [Fact]
    public void NoFolderLeavesStandInRunning()
    {
        StartStandIn();
        RunMain();
        Assert.False(standIn.WaitForExit(1000));
    }

    [Fact]
    public void NothingStartsWhenCESecureIsNotRunning()
    {
        // Fails at once if any CESecure process is already running.
        Assert.Empty(Process.GetProcessesByName("CESecure"));
        RunMain("/no/such/folder");
        RaiseBeforeUninstall(new CheckCEIsRunning());
    }

    [Fact]
    public void InstallerShutsStandInDownBeforeUninstall()
    {
        StartStandIn();
        CheckCEIsRunning installer = new CheckCEIsRunning();
        installer.Context = new InstallContext();
        installer.Context.Parameters["assemblypath"] = Path.Combine(dir, "CERunCheck.exe").Replace('/', '\\');
        RaiseBeforeUninstall(installer);
        Assert.True(standIn.WaitForExit(10000));
    }
}
