// Stand-in for the maker's native helpers: reads a process's executable from /proc.
using System.IO;

namespace Util
{
    public static class NativeHelpers
    {
        // The full path of the executable file of the process with this id.
        public static string GetFullProcessPath(int pid)
        {
            return new FileInfo("/proc/" + pid + "/exe").LinkTarget;
        }
    }
}
