/*
 * When a process named CESecure is running, starts CESecure.exe with /forceshutdown from a given
 * directory, with no window, and waits up to ten seconds for it. The console entry point takes the
 * directory from its first argument. The installer class works out the directory from the
 * "assemblypath" context parameter, in the step before the base uninstall.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;

namespace CERunCheck
{
    class Program
    {
        static void Main(string[] args)
        {
            
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("CESecure");
            // Acts only if at least one CESecure process exists and a directory argument was
            // passed; otherwise Main returns without doing anything.
            if ((procs != null) && (procs.Length > 0) && (args.Length > 0))
            {
                // Quotes are stripped so an argument like "\"C:\\App\"" becomes C:\App before
                // "\\CESecure.exe" is appended.
                string strDir = args[0].Replace("\"", "");
                System.Diagnostics.ProcessStartInfo procInfo = new System.Diagnostics.ProcessStartInfo();
                procInfo.WorkingDirectory = strDir;
                procInfo.FileName = strDir + "\\CESecure.exe";
                procInfo.Arguments = "/forceshutdown";
                procInfo.CreateNoWindow = true;
                System.Diagnostics.Process proc;
                proc = System.Diagnostics.Process.Start(procInfo);
                // Waits at most 10000 ms and then returns, whether or not the shutdown has
                // finished.
                proc.WaitForExit(10000);
            }
        }            
    }

    [RunInstaller(true)]
    public class CheckCEIsRunning : Installer
    {
        private const int CESECURE_SHUTDOWN = 52870;

        private System.ComponentModel.IContainer components;

        public CheckCEIsRunning()
        {
            InitializeComponent();            
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
        }
        
        /// <summary>
        /// Shuts CESecure down before the base uninstall runs, while CESecure.exe is still in the
        /// install directory.
        /// </summary>
        protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
        {
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("CESecure");
            if ((procs != null) && (procs.Length > 0))
            {
                string strPath = this.Context.Parameters["assemblypath"];
                // Keeps everything before the last backslash, so C:\App\Check.exe gives C:\App.
                string strDir = strPath.Substring(0, strPath.LastIndexOf("\\"));
                System.Diagnostics.ProcessStartInfo procInfo = new System.Diagnostics.ProcessStartInfo();
                procInfo.WorkingDirectory = strDir;
                procInfo.FileName = strDir + "\\CESecure.exe";
                procInfo.Arguments = "/forceshutdown";
                procInfo.CreateNoWindow = true;
                System.Diagnostics.Process proc;
                proc = System.Diagnostics.Process.Start(procInfo);
                proc.WaitForExit(10000);
                // Frees the started process's handle, which the installer host would keep open.
                proc.Dispose();
            }
            base.OnBeforeUninstall(savedState);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The container made here is disposed by Dispose(bool) when disposing is true.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
