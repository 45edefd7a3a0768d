namespace GSClient
{
    public interface IGsService
    {
        int StartScript(int clientId, string scriptPath);
        /// <summary>
        /// Returns null with exited true once the script has ended and its output is drained.
        /// </summary>
        string ReadOutputLine(int clientId, int processId, out bool exited);
        int[] GetActiveScripts(int clientId);
        bool StopScript(int clientId, int processId);
    }
}
