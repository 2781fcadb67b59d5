// Does InstallUtil's part for `InstallUtil /u CERunCheck.exe`, which Mono's installutil can't:
// it hands the installer its context and raises OnBeforeUninstall before Uninstall.
using System.Configuration.Install;
using System.Reflection;
using CERunCheck;

class Uninstall
{
    static void Main()
    {
        CheckCEIsRunning installer = new CheckCEIsRunning();
        installer.Context = new InstallContext();
        // InstallUtil hands the installer's own path in Windows form.
        installer.Context.Parameters["assemblypath"] = typeof(CheckCEIsRunning).Assembly.Location.Replace('/', '\\');
        typeof(Installer).GetMethod("OnBeforeUninstall", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { null });
        installer.Uninstall(null);
    }
}
