// Stand-in for the CESecure program, which can't be had here: with no argument it runs until
// it is shut down; with /forceshutdown it ends the other processes of its own name and exits.
using System;
using System.Diagnostics;
using System.Threading;

class CESecure
{
    static void Main(string[] args)
    {
        if (args.Length == 0)
        {
            Thread.Sleep(Timeout.Infinite);
        }
        Process self = Process.GetCurrentProcess();
        foreach (Process proc in Process.GetProcessesByName(self.ProcessName))
        {
            if (proc.Id != self.Id)
            {
                proc.Kill();
            }
        }
    }
}
