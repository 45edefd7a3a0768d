using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace App.GsClient
{
    /// <summary>
    /// Polls on a background task every 5 seconds. The helper is kept alive only while none of the
    /// named server processes run.
    /// </summary>
    public class ProcessMonitor 
    {
        private Task task; // The task.
        private readonly string[] servers; // The database servers to monitor
        private readonly ProcessController quitter = new ProcessController(); // manages keeping a quitter process running.
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();


        public ProcessMonitor(string[] servers)
        {
            Logger.Log(StringResources.GetString(5722));
            this.servers = servers; // The database servers to monitor
        }
        // Start running the task.
        public void Start()
        {
            Logger.Log("Entering Processor.Start");
            this.task = Task.Factory.StartNew(ExecuteDb);
        }

        // Stop running the task
        public bool StopWithTimeout(int millisecondsTimeout)
        {
            Logger.Log("Entering Processor.Stop");            
            try
            {
                // Start must run first. Otherwise this throws, the exception is caught, and false
                // is returned.
                if (this.task == null)
                    throw new NullReferenceException("Processor not properly initializd");
                this.cancellationTokenSource.Cancel();
                // The loop sees cancellation only between 5-second sleeps. A timeout shorter than
                // that can return false even though the task ends soon after.
                return this.task.Wait(millisecondsTimeout); // wait for the task to exit
            }
            catch (Exception ex)
            {
                Console.WriteLine("Expcetion stopping Processor: " + ex.Message);
            }
            return false;
        }

        // The function that monitors the server processes.
        private void RunProcessor()
        {
            if (quitter == null )
                throw new NullReferenceException("Processor not properly initialized");

            while (!cancellationTokenSource.IsCancellationRequested)
            {
                // Monitor the DB servers
                bool databasesOff = true;
                // One running server is enough to shut the helper down. With an empty servers
                // array, the helper is always kept alive.
                foreach(string server in this.servers)
                {
                    if (Process.GetProcessesByName(server).Length > 0)
                    {
                        databasesOff = false;
                        break;
                    }
                }

                // start or stop the quitter as needed
                if (databasesOff)
                {
                    // Runs on every pass. Returns false while the tracked helper is still running.
                    this.quitter.Activate();
                }
                else
                {
                    this.quitter.Deactivate();
                }
                
                Thread.Sleep(5000); // check every 5 seconds
            }
        }

        // Entry point to the task.
        private void ExecuteDb()
        {
            RunProcessor();
        }
    }
}
