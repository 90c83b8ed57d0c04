// Stand-in for Bee.NativeProgramSupport: a native program as declared to the build program, with
// values that depend on the configuration it is built in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NiceIO;

namespace Bee.NativeProgramSupport
{
    public class NativeProgramConfiguration
    {
        public NativeProgramConfiguration(string identifier) => IdentifierNoPlatform = identifier;

        public string IdentifierNoPlatform { get; }

        public string JamArgs => $"-sCONFIG={IdentifierNoPlatform}";

        // The candidate with this identifier, else the one sharing the most '_'-separated words with
        // it, the earliest on a tie. These configurations carry no platform.
        public NativeProgramConfiguration FindBestMatching(string platform, IEnumerable<NativeProgramConfiguration> candidates)
        {
            var words = IdentifierNoPlatform.Split('_');
            return candidates.FirstOrDefault(c => c.IdentifierNoPlatform == IdentifierNoPlatform)
                ?? candidates.OrderByDescending(c => c.IdentifierNoPlatform.Split('_').Intersect(words).Count()).FirstOrDefault();
        }
    }

    // Entries set for every configuration, or for those their condition accepts.
    public class PerConfiguration<T>
    {
        readonly List<(T Value, Func<NativeProgramConfiguration, bool> Condition)> _entries = new List<(T, Func<NativeProgramConfiguration, bool>)>();

        public void Add(T value, Func<NativeProgramConfiguration, bool> condition = null) => _entries.Add((value, condition));

        public IEnumerable<T> AllFor(NativeProgramConfiguration config) =>
            _entries.Where(e => e.Condition == null || e.Condition(config)).Select(e => e.Value);

        // The last entry that applies, or the default when none does.
        public T For(NativeProgramConfiguration config) => AllFor(config).LastOrDefault();

        public IEnumerable<T> ForAny() => _entries.Select(e => e.Value);
    }

    public class NativeProgram
    {
        static readonly string[] SourceExtensions = { ".c", ".cc", ".cpp", ".cxx", ".h", ".hh", ".hpp", ".m", ".mm" };

        public NativeProgram(string name)
        {
            Name = name;
            OutputName.Add(name);
        }

        public string Name { get; }
        public IEnumerable<NativeProgramConfiguration> ValidConfigurations { get; set; }
        public PerConfiguration<NPath> Sources { get; } = new PerConfiguration<NPath>();
        public PerConfiguration<NPath> IncludeDirectories { get; } = new PerConfiguration<NPath>();
        public PerConfiguration<string> Defines { get; } = new PerConfiguration<string>();
        public PerConfiguration<string> CommandToBuild { get; } = new PerConfiguration<string>();
        public PerConfiguration<string> TargetNameForIDE { get; } = new PerConfiguration<string>();
        public PerConfiguration<string> OutputName { get; } = new PerConfiguration<string>();
        public PerConfiguration<string> OutputExtension { get; } = new PerConfiguration<string>();
        public PerConfiguration<NPath> OutputDirectory { get; } = new PerConfiguration<NPath>();

        public IEnumerable<NPath> AllIncludeDirectoriesFor(NativeProgramConfiguration config) => IncludeDirectories.AllFor(config);

        public IEnumerable<string> AllDefinesFor(NativeProgramConfiguration config) => Defines.AllFor(config);

        // A folder stands for the C, C++ and Objective-C files below it, in ordinal order; any other
        // path, such as a generated file that is not there yet, stands for itself.
        public static IEnumerable<NPath> SourcesFilesIn(IEnumerable<NPath> paths) =>
            paths.SelectMany(p => Directory.Exists(p.ToString())
                ? Directory.EnumerateFiles(p.ToString(), "*", SearchOption.AllDirectories)
                    .Where(f => SourceExtensions.Contains(Path.GetExtension(f)))
                    .Order(StringComparer.Ordinal)
                    .Select(f => new NPath(f))
                : new[] { p });
    }
}
