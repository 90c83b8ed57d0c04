// Stand-in for Bee.Tools' copy tool: copies at once instead of adding a copy action to a build graph.
using System.IO;
using NiceIO;

namespace Bee.Tools
{
    public class CopyTool
    {
        static readonly CopyTool _instance = new CopyTool();

        public static CopyTool Instance() => _instance;

        public void SetupAndMakeExecutable(NPath destination, NPath source)
        {
            var file = destination.ToString();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.Copy(source.ToString(), file, true);
            File.SetUnixFileMode(file, File.GetUnixFileMode(file) | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
        }
    }
}
