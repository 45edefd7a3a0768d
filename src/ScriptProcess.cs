/*
 * Starts a console process with redirected standard output, then runs a background loop that
 * copies that output into a bounded LineBuffer while callers poll for and dequeue text. The reader
 * loop and the public query methods share syncRoot, the buffer, and the readerDone and disposed
 * flags, so every access to them goes through that lock. Exited is reported only once the reader
 * has finished, the process has ended and no buffered text remains, so callers should keep
 * dequeuing until then. Disposing cancels the reader, calls StopProcess and releases the process.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Util;

namespace App.GsClient
{
    internal sealed class ScriptProcess : IDisposable
    {
        /// <summary>
        /// Creates a new <see cref="ScriptProcess"/> that represents a process.
        /// </summary>
        /// <param name="scriptPath">The path to the script, passed to the console app as its arguments.</param>
        /// <exception cref="Exception">
        /// Thrown when a new <see cref="ScriptProcess"/> cannot be started.
        /// </exception>
        public ScriptProcess(string scriptPath)
        {
            ScriptPath = scriptPath;
            ProcessStartedTime = DateTime.Now;
            process.StartInfo.FileName = 
                StringResources.GetString(5787);         
            process.StartInfo.Arguments = scriptPath;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            if (!process.Start())
            {
                process.Dispose();
                throw new Exception(StringResources.GetString(5802));
            }
            // The reading task is started without awaiting and then discarded, so its failures
            // show up only in the log and through readerDone.
            _ = ReadOutputAsync();
        }
        public DateTime ProcessStartedTime { get; private set; }
        ~ScriptProcess()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void GetStatus(out bool hasData,
            out bool exited)
        {
            lock (syncRoot)
            {
                hasData = outputBuffer.HasData;
                // Exited stays false while buffered text remains, even after the process has
                // ended, so trailing output is still delivered.
                exited = !hasData && 
                    readerDone && process.HasExited;
            }
        }
        public void ReadOutputLine(out string line,
            out bool exited)
        {
            line = null;
            exited = false;
            lock (syncRoot)
            {
                exited = !outputBuffer.HasData && 
                    readerDone && process.HasExited;
                if (outputBuffer.HasData)
                    line = outputBuffer.DequeueLine();
            }
        }
        public bool IsDone
        {
            get
            {
                lock (syncRoot)
                    return readerDone && process.HasExited;
            }
        }
        public int ProcessId => process.Id;
        public int ExitCode => process.ExitCode;
        /// <summary>
        /// Attempts to gracefully close the underlying console process
        /// </summary>
        /// <returns>True if the process was closed successfully; otherwise, false.</returns>
        public bool StopProcess()
        {
            // Cancellation is checked only between reads, so a pending ReadAsync is not
            // interrupted by it.
            cancellation.Cancel();
            return ProcessManager.QuitConsoleApplication(process.Id);
        }
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finalizer path passes false and does nothing, and this guard makes repeated
                // Dispose calls harmless.
                if (disposed) return;                
                disposed = true;
                StopProcess();
                process.Dispose();
            }
        }
        async Task<long> ReadOutputAsync()
        {
            Logger.Log(
                StringResources.GetString(7077));
            var startTime = DateTime.Now;
            long totalChars = 0;
            try
            {
                var readBuffer = new char[BufferSize];
                while (!cancellation.IsCancellationRequested)
                {
                    var charsRead = await process.StandardOutput.ReadAsync(readBuffer, 0, readBuffer.Length);
                    // A read of zero characters means the output stream has ended.
                    if (charsRead == 0) break;
                    // Checking disposed under the lock stops writes into the buffer once disposal
                    // has begun.
                    lock (syncRoot)
                        if (disposed) break;
                        else outputBuffer.Write(readBuffer, charsRead);
                    totalChars += charsRead;
                }
            }
            catch (Exception e)
            {
                Logger.Log(
                    StringResources.GetString(7124) + e);
            }
            // This runs after the loop ends for any reason, including an exception, so pollers
            // only see the reader as finished after its last write.
            lock (syncRoot) readerDone = true;
            Logger.Log(
                StringResources.GetString(7173) +
                ((DateTime.Now - startTime).TotalSeconds +
                StringResources.GetString(7220)));
            return totalChars;
        }
        public string ScriptPath { get; internal set; }
        readonly object syncRoot = new object();
        readonly Process process = new Process();
        /// <summary>
        /// Buffer capacity equals the read size, so each dequeued chunk holds at most 8190
        /// characters; for example, a full 8190-character read into a chunk already holding 100
        /// adds 8090 characters to that chunk and starts a new one with the last 100.
        /// </summary>
        readonly LineBuffer outputBuffer = 
            new LineBuffer(BufferSize);
        readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        bool readerDone, disposed;
        const int BufferSize = 8190;
    }
}
