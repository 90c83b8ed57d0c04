// Stand-in for Bee.Core: a backend that carries out its actions at once instead of adding them to a
// build graph, the project root, the host platform and the string helpers the generator calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NiceIO;

namespace Bee.Core
{
    public class Backend
    {
        public static Backend Current { get; } = new Backend();

        readonly Dictionary<string, List<NPath>> _aliasDependencies = new Dictionary<string, List<NPath>>();

        public void AddWriteTextAction(NPath file, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file.ToString())));
            File.WriteAllText(file.ToString(), text);
        }

        public void AddAliasDependency(string alias, NPath file)
        {
            if (!_aliasDependencies.TryGetValue(alias, out var files))
                _aliasDependencies[alias] = files = new List<NPath>();
            files.Add(file);
        }

        public IEnumerable<NPath> DependenciesOf(string alias) =>
            _aliasDependencies.GetValueOrDefault(alias) ?? Enumerable.Empty<NPath>();
    }

    public static class Paths
    {
        public static NPath ProjectRoot { get; set; } = new NPath(Directory.GetCurrentDirectory());
    }

    public static class HostPlatform
    {
        public static bool IsWindows => OperatingSystem.IsWindows();
    }

    public static class Extensions
    {
        public static string SeparateWith(this IEnumerable<string> values, string separator) => string.Join(separator, values);

        public static string InQuotes(this string value) => $"\"{value}\"";

        public static bool Empty<T>(this IEnumerable<T> values) => !values.Any();
    }
}
