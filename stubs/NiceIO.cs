// Stand-in for the NiceIO path library: a path value with only the members the generator, the
// example and the tests call.
using System.IO;
using System.Linq;

namespace NiceIO
{
    public sealed record NPath
    {
        readonly string _path;

        public NPath(string path) => _path = path.Replace('\\', '/');

        public static implicit operator NPath(string path) => new NPath(path);

        public NPath Combine(NPath other) => new NPath(Path.Combine(_path, other._path));

        public NPath RelativeTo(NPath root) => new NPath(Path.GetRelativePath(root._path, _path));

        // True when a folder above the file or folder this path names is called name.
        public bool HasDirectory(string name) => _path.Split('/').SkipLast(1).Contains(name);

        // This stand-in runs on case-sensitive file systems, where the path is spelled as given.
        public NPath ResolveWithFileSystem() => this;

        public override string ToString() => _path;
    }
}
