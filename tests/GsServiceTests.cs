using System;
using System.Diagnostics;
using System.IO;
using GSClient;
using Xunit;

namespace App.GsClient.Tests
{
    [Collection("GsService.Instance")]
    public class GsServiceTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Resolved through the application, so this is the shared instance that the collection
        /// keeps to one test at a time.
        /// </summary>
        private readonly IGsService service = (IGsService)new GsApplication(new string[0]).Resolver.Resolve("IGsService");
        /// <summary>
        /// The test process itself stands in for a live client.
        /// </summary>
        private readonly int clientId = Environment.ProcessId;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AFinishedScriptHandsOutItsOutputThenExitsAndIsNotActive()
        {
            int id = service.StartScript(clientId, Script("echo one; echo two"));
            string output = "";
            bool exited = false;
            Assert.True(GsApplicationTests.Until(() =>
            {
                // Polls add up the output. A null line adds nothing, and each line keeps its
                // newline.
                output += service.ReadOutputLine(clientId, id, out exited);
                return exited;
            }));
            Assert.Equal("one\ntwo\n", output);
            Assert.DoesNotContain(id, service.GetActiveScripts(clientId));
        }

        [Fact]
        public void ARunningScriptIsActiveUntilItIsStopped()
        {
            int id = service.StartScript(clientId, Script("exec sleep 60"));
            Assert.Contains(id, service.GetActiveScripts(clientId));
            Assert.True(service.StopScript(clientId, id));
            Assert.True(GsApplicationTests.Until(() => Ended(id)));
            // A script that has already ended can't be stopped again, so this returns false.
            Assert.False(service.StopScript(clientId, id));
            bool exited;
            Assert.Null(service.ReadOutputLine(clientId, id, out exited));
            Assert.True(exited);
        }

        [Fact]
        public void TheScriptsOfAClientThatHasExitedAreStoppedAtTheNextCall()
        {
            // The id of a process that has already exited stands for a client that is gone.
            int goneClientId;
            using (Process client = Process.Start("true"))
            {
                client.WaitForExit();
                goneClientId = client.Id;
            }
            int id = service.StartScript(goneClientId, Script("exec sleep 60"));
            // A call from another client is enough to stop the scripts of the gone client.
            service.GetActiveScripts(clientId);
            Assert.True(GsApplicationTests.Until(() => Ended(id)));
        }

        [Fact]
        public void ASessionRegistersAnIdOnceAndIgnoresUnknownOnes()
        {
            using (ScriptProcess process = new ScriptProcess(Script("exec sleep 60")))
            {
                ClientSession session = new ClientSession(clientId, null);
                // Unregistering a process that was never registered does nothing and does not
                // throw.
                session.Unregister(process);
                session.Register(process);
                Assert.Throws<ArgumentException>(() => session.Register(process));
            }
        }

        // StopScript's SIGINT reaches only the script's own process, and a shell waits for its
        // command to end, so long-running scripts exec theirs.
        private string Script(string text)
        {
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            // The trailing newline ends the last command.
            File.WriteAllText(path, text + "\n");
            return path;
        }

        private static bool Ended(int processId)
        {
            try
            {
                using (Process process = Process.GetProcessById(processId))
                    return process.HasExited;
            }
            catch (ArgumentException)
            {
                // GetProcessById throws when no process has that id, so the script counts as
                // ended.
                return true;
            }
        }
    }
}
