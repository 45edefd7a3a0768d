using System;

namespace App.GsClient
{
    /// <summary>
    /// The program's start: creates the service, the resolver that hands it to clients and the
    /// monitor of the database servers.
    /// </summary>
    internal class GsApplication
    {
        private readonly ProcessMonitor monitor;

        // servers: the process names of the database servers to watch.
        public GsApplication(string[] servers)
        {
            new GsService(); // sets GsService.Instance
            Resolver = new GsServiceResolver(this);
            monitor = new ProcessMonitor(servers);
        }

        // Called by the host to hand services to clients.
        internal GsServiceResolver Resolver { get; private set; }

        static void Main(string[] args)
        {
            GsApplication application = new GsApplication(args);
            application.monitor.Start();
            Console.ReadLine(); // Enter, or the end of input, stops the program
            application.monitor.StopWithTimeout(10000);
        }
    }
}
