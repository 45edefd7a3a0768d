using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace App.GsClient.Tests
{
    // Shares GsService.Instance with GsServiceTests, so the two do not run at once.
    [Collection("GsService.Instance")]
    public class GsApplicationTests
    {
        [Fact]
        public void TheResolverHandsOutServicesByInterfaceName()
        {
            GsServiceResolver resolver = new GsApplication(new string[0]).Resolver;
            Assert.Same(GsService.Instance, resolver.Resolve("IGsService"));
            Assert.IsType<FileManagerService>(resolver.Resolve("IFileManagerService"));
            Assert.IsType<FileOperationService>(resolver.Resolve("IFileOperationService"));
            Assert.IsType<PrivilegedExecutorService>(resolver.Resolve("IPriviligedExecutorService"));
            Assert.Throws<NotSupportedException>(() => resolver.Resolve("IUnknownService"));
        }

        [Fact]
        public void TheProgramKeepsAHelperOnlyWhileNoWatchedServerRuns()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // A random name, so no other running process can match the watched name.
            string watched = "gs" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using Process before = StartLoop(folder, "4726");
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "GsClient"), watched);
            start.RedirectStandardInput = true;
            using Process program = Process.Start(start);
            try
            {
                Assert.True(Until(() => before.HasExited));
                // The helper runs as a process named 5008 and carries the program's id on its
                // command line.
                Assert.True(Until(() => HelperRuns(program.Id)));
                using (Process server = StartLoop(folder, watched))
                {
                    // While a process with the watched name runs, the helper has to stop.
                    Assert.True(Until(() => !HelperRuns(program.Id)));
                    server.Kill();
                }
                // One line on standard input makes the program exit.
                program.StandardInput.WriteLine();
                Assert.True(program.WaitForExit(15000));
            }
            finally
            {
                if (!program.HasExited)
                    program.Kill();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheProgramStartsTheHelperWhenItMayNotKillTheQuitProcess()
        {
            // A copy of the program runs as nobody, so it may not kill the 4726 process of root.
            string folder = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            File.Delete(Path.Combine(folder, "GsClient.log")); // root's log, which nobody may write
            File.SetUnixFileMode(folder, (UnixFileMode)0x1FF); // rwx for all, so nobody can write the log
            using Process quit = StartLoop(folder, "4726");
            ProcessStartInfo start = new ProcessStartInfo("setpriv", "--reuid=65534 --regid=65534 --clear-groups " + Path.Combine(folder, "GsClient"));
            start.RedirectStandardInput = true;
            using Process program = Process.Start(start);
            try
            {
                Assert.True(Until(() => HelperRuns(program.Id)));
                // Running as nobody, the program may not kill root's 4726 process, so it starts
                // the helper instead.
                Assert.False(quit.HasExited);
                program.StandardInput.WriteLine();
                Assert.True(program.WaitForExit(15000));
            }
            finally
            {
                // The program could not end this process, so the test has to end it here.
                quit.Kill();
                if (!program.HasExited)
                    program.Kill();
                Directory.Delete(folder, true);
            }
        }

        // Starts a script of this name that runs until it is killed.
        internal static Process StartLoop(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "#!/bin/sh\nwhile :; do sleep 1; done\n");
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return Process.Start(path);
        }

        internal static bool Until(Func<bool> condition)
        {
            // Polls at most 100 times, 200 ms apart (about 20 seconds). The check after the loop
            // reports the final state.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(200);
            return condition();
        }

        // Whether a helper started for the program with this id runs.
        private static bool HelperRuns(int programId)
        {
            foreach (Process helper in Process.GetProcessesByName("5008"))
            {
                // A helper can exit between the listing and the read, so a failed read only skips
                // that helper.
                try
                {
                    // Arguments in cmdline are split by NUL bytes, so the id must match one whole
                    // argument.
                    if (File.ReadAllText("/proc/" + helper.Id + "/cmdline").Split('\0').Contains(programId.ToString()))
                        return true;
                }
                catch (IOException)
                {
                }
            }
            return false;
        }
    }
}
