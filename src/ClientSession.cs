using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;

namespace App.GsClient
{
    // Per-connection entry in the map for clients.
    sealed class ClientSession
    {
        private readonly object processesLocker = new object();
        /// <summary>
        /// Keyed by process id, so each id appears at most once.
        /// </summary>
        private readonly Dictionary<int, ScriptProcess> processes = new Dictionary<int, ScriptProcess>();

        public ClientSession(int id, IContextChannel channel)
        {
            Identifier = id;
            Channel = channel;
        }

        public int Identifier { get; private set; }
        public IContextChannel Channel { get; private set; }

        // Track a process started for this client.
        public void Register(ScriptProcess process)
        {
            lock (processesLocker)
            {
                // Dictionary.Add throws ArgumentException on a duplicate id, so an id must be
                // unregistered before it is registered again.
                processes.Add(process.ProcessId, process);
            }
        }

        // Stop tracking a process of this client.
        public void Unregister(ScriptProcess process)
        {
            lock (processesLocker)
            {
                // An unknown id is ignored.
                processes.Remove(process.ProcessId);
            }
        }

        public void Clear()
        {
            lock (processesLocker)
            {
                processes.Clear();
            }
        }

        // Look up a tracked process by its id; null if unknown.
        public ScriptProcess GetEntry(int processId)
        {
            lock (processesLocker)
            {
                ScriptProcess process;
                if (processes.TryGetValue(processId, out process))
                    return process;
            }
            return null;
        }

        // Ids of the tracked processes that are still active.
        public int[] GetActiveIds()
        {
            // Built under the lock and returned as an array, so callers get a snapshot that later
            // registrations do not change.
            List<int> ids = new List<int>();
            lock (processesLocker)
            {
                foreach (ScriptProcess process in processes.Values)
                {
                    bool hasData, exited;
                    process.GetStatus(out hasData, out exited);
                    // Processes with output still buffered count as active, as well as running ones.
                    if (hasData || !exited)
                        ids.Add(process.ProcessId);
                }
            }
            return ids.ToArray();
        }

        // Whether the client process is still running.
        public bool IsAlive()
        {
            try
            {
                // Identifier is used as an OS process id. GetProcessById throws when no such
                // process exists, and that counts as not alive.
                using (Process process = Process.GetProcessById(Identifier))
                {
                    return !process.HasExited;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
