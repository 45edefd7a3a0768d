/*
 * Keeps one helper process running for as long as it is activated. Activate and Deactivate flip a
 * flag under quitterLocker. Check kills any running processes named by string resource 4726, then
 * starts the executable named by resource 5008 from the current process's folder, passing it this
 * process id. The Exited handler re-runs Check under the same lock, so a helper that dies is
 * restarted until Deactivate clears the flag and shuts it down.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Util;

namespace App.GsClient
{
    internal class ProcessController
    {
        /// <summary>
        /// Check starts a new helper only while this is null; an exited helper is disposed and
        /// reset to null first.
        /// </summary>
        private Process quitter; // Keep the quitter process if we launch it. Otherwise, use null.
        private object quitterLocker = new Object();
        /// <summary>
        /// While false, Check returns without starting anything, so the Exited handler stops
        /// restarting the helper after Deactivate.
        /// </summary>
        private bool quitterOn = false;
        public ProcessController()
        {
            Logger.Log("Entering Quitter");
            Console.WriteLine("Entering Quitter");
        }
        public bool Activate()
        {
            Logger.Log("In Quitter.Activate");
            Console.WriteLine("In Quitter.Activate");
            lock (quitterLocker)
            {
                quitterOn = true;
                return Check();
            }
        }
        /// <summary>
        /// Callers must hold quitterLocker. Returns true only when a helper was just started and is
        /// still running, and false when the flag is off or a live helper already exists.
        /// </summary>
        private bool Check()
        {
            if (!quitterOn)
                return false;

            if (quitter != null)
            {
                if (quitter.HasExited)
                {
                    quitter.Dispose();
                    quitter = null;
                }
            }
            // Leaves a still-running helper alone, so repeated Activate calls do not start
            // duplicates.
            if (quitter != null)
                return false;
            // get the app process running now
            Process[] procs = Process.GetProcessesByName(StringResources.GetString(4726));
            if (procs.Length > 0)
            {
                // found running process, need to quit it now.
                Logger.Log("Found running QUIT process");
                foreach (Process proc in procs)
                {
                    Console.WriteLine("Killing");
                    try
                    {
                        proc.Kill();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception killing: " + ex.Message);
                    }
                }
            }
            else
            {
                Console.WriteLine("No button quitter found");
            }
            int pid = Process.GetCurrentProcess().Id;
            string exe = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(NativeHelpers.GetFullProcessPath(pid)), StringResources.GetString(5008));
            quitter = Process.Start(exe, string.Concat(" ", pid)); // pass the parent process id to the quitter
            // Without this the Exited event never fires, and a dead helper would not be restarted.
            quitter.EnableRaisingEvents = true;
            quitter.Exited += quitter_Exited;
            Logger.Log("after Start quitter " + (!quitter.HasExited));
            return !quitter.HasExited;
        }

        private void quitter_Exited(object sender, EventArgs e)
        {
            Logger.Log("In quitter_Exited");
            Console.WriteLine("In quitter_Exited");
            // process exited - restart it unless we're told not to
            lock (quitterLocker)
            {
                // Exit details are logged only when the event comes from the helper currently
                // tracked.
                if (quitter == sender)
                    Console.WriteLine("quitter: {0}, exit code {1}", quitter.ExitTime, quitter.ExitCode);
                Check(); // try to start another process if we haven't exited
            }
        }

        public bool Deactivate()
        {
            Logger.Log("In Quitter.Deactivate");
            Console.WriteLine("In Quitter.Deactivate");
            lock (quitterLocker)
            {
                quitterOn = false;
                return QuitQuitter();
            }
        }

        /// <summary>
        /// Returns false only when no helper is tracked; otherwise the helper ends up stopped,
        /// disposed and null.
        /// </summary>
        private bool QuitQuitter()
        {
            if (quitter == null)
                return false;
            if (quitter.HasExited)
            {
                quitter.Dispose();
                quitter = null;
                return true;
            }
           
            ProcessManager.QuitConsoleApplication(quitter.Id);
            // Allows 10 seconds for a graceful quit before killing the process.
            if (!quitter.WaitForExit(10000))
            {
                Console.WriteLine("Had to kill it.");
                quitter.Kill();
            }
            quitter.Dispose();
            quitter = null;
            return true;
        }
    }
}
