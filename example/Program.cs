// The start: the part of the build program that declares native programs over a project root and
// asks for their CMake project.
using System;
using System.IO;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.ProjectGeneration;
using NiceIO;

public static class Example
{
    /// <summary>
    /// Only engine sets ValidConfigurations, to debug and release; tools sets none.
    /// </summary>
    public static NativeProgram[] Programs(NPath root)
    {
        var engine = new NativeProgram("engine")
        {
            ValidConfigurations = new[] { new NativeProgramConfiguration("debug"), new NativeProgramConfiguration("release") }
        };
        engine.Sources.Add(root.Combine("src"));
        // This names a file rather than a folder, so SourcesFilesIn keeps it as it is, even before
        // the file exists.
        engine.Sources.Add(root.Combine("artifacts/generated/version.cpp"));
        engine.IncludeDirectories.Add(root.Combine("include"));
        engine.Defines.Add("ENGINE=1");
        // AllDefinesFor then gives debug both "ENGINE=1" and "ENGINE_DEBUG=1", and gives release
        // only "ENGINE=1".
        engine.Defines.Add("ENGINE_DEBUG=1", c => c.IdentifierNoPlatform == "debug");
        engine.OutputExtension.Add(".so");
        engine.OutputDirectory.Add(root.Combine("build"));
        foreach (var config in engine.ValidConfigurations)
        {
            var id = config.IdentifierNoPlatform;
            // Each command's condition compares against its own id, so For(debug) picks only the
            // command that writes build/engine_debug.txt.
            engine.CommandToBuild.Add($"mkdir -p build && echo engine {id} > build/engine_{id}.txt", c => c.IdentifierNoPlatform == id);
        }

        var tools = new NativeProgram("tools");
        tools.Sources.Add(root.Combine("tools"));
        return new[] { engine, tools };
    }

    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: Example <project root> <output folder>");
            return 1;
        }
        var root = new NPath(Path.GetFullPath(args[0]));
        Paths.ProjectRoot = root;
        new CMakeProjectFile(Programs(root), root.Combine(args[1]));
        // Lists the files recorded under the "NativeProjectFiles" alias; Backend gives an empty
        // sequence if nothing was recorded.
        foreach (var file in Backend.Current.DependenciesOf("NativeProjectFiles"))
            Console.WriteLine(file);
        return 0;
    }
}
