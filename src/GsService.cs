using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace App.GsClient
{
    /// <summary>
    /// The single service instance that GsServiceResolver hands out for IGsService. Keeps the map
    /// for clients, keyed by the client's process id, under clientsLocker.
    /// </summary>
    sealed class GsService : GSClient.IGsService
    {
        private readonly object clientsLocker = new object();
        private readonly Dictionary<int, ClientSession> clients = new Dictionary<int, ClientSession>();

        public GsService()
        {
            Instance = this;
        }

        // Null until the application has created the service.
        public static GsService Instance { get; private set; }

        public int StartScript(int clientId, string scriptPath)
        {
            ClientSession session = GetSession(clientId);
            ScriptProcess process = new ScriptProcess(scriptPath);
            session.Register(process);
            return process.ProcessId;
        }

        // The next output chunk of the process, null while none is buffered.
        public string ReadOutputLine(int clientId, int processId, out bool exited)
        {
            string line = null;
            exited = true; // an unknown process counts as exited
            ScriptProcess process = GetSession(clientId).GetEntry(processId);
            if (process != null)
                process.ReadOutputLine(out line, out exited);
            return line;
        }

        public int[] GetActiveScripts(int clientId)
        {
            return GetSession(clientId).GetActiveIds();
        }

        // Dispose stops the process. False for an unknown id.
        public bool StopScript(int clientId, int processId)
        {
            ClientSession session = GetSession(clientId);
            ScriptProcess process = session.GetEntry(processId);
            if (process == null)
                return false;
            session.Unregister(process);
            process.Dispose();
            return true;
        }

        /// <summary>
        /// Drops the sessions of clients that are no longer alive, disposing their active
        /// processes, then returns the client's session, made on its first call.
        /// </summary>
        private ClientSession GetSession(int clientId)
        {
            lock (clientsLocker)
            {
                foreach (ClientSession gone in clients.Values.Where(session => !session.IsAlive()).ToList())
                {
                    foreach (int processId in gone.GetActiveIds())
                        gone.GetEntry(processId).Dispose();
                    gone.Clear();
                    clients.Remove(gone.Identifier);
                }
                ClientSession client;
                if (!clients.TryGetValue(clientId, out client))
                {
                    client = new ClientSession(clientId, OperationContext.Current?.Channel);
                    clients.Add(clientId, client);
                }
                return client;
            }
        }
    }
}
