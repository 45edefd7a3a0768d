// Stand-in for the maker's process manager: asks a console program to quit with SIGINT, as Ctrl+C
// does.
using System.Runtime.InteropServices;

namespace Util
{
    public static class ProcessManager
    {
        private const int SIGINT = 2;

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int sig);

        // True when the signal was delivered.
        public static bool QuitConsoleApplication(int pid)
        {
            return kill(pid, SIGINT) == 0;
        }
    }
}
