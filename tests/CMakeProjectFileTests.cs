/*
 * Generates the example's programs into a temporary root as a CMake project, then checks the text
 * of CMakeLists.txt, the build wrapper scripts, and a real cmake configure and build that runs
 * them. GenerateExample sets up the source tree, a file that is not source, and a shell jam that
 * logs its arguments, then constructs CMakeProjectFile. Run starts a process, drains its output
 * and returns its exit code. The tests need cmake and a Unix shell.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Bee.Core;
using Bee.NativeProgramSupport;
using NiceIO;
using Xunit;

namespace Bee.ProjectGeneration.Tests
{
    // One class: Backend.Current and Paths.ProjectRoot are static, so these must not run in parallel.
    public class CMakeProjectFileTests
    {
        // A project root with the example's folders and a jam that records its arguments, and the
        // example's programs written as a CMake project into its "ide" folder.
        static NPath GenerateExample()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            // notes.txt has no source extension, so it must stay out of engine_src, while the .h
            // and .cpp files go in.
            foreach (var file in new[] { "src/main.cpp", "src/engine.h", "src/notes.txt", "include/api.h", "tools/tool.c" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
                File.WriteAllText(Path.Combine(root, file), "");
            }
            var jam = Path.Combine(root, "jam");
            // jam writes jam.log in its working directory, and the build test reads that log from
            // the root.
            File.WriteAllText(jam, "#!/bin/sh\necho \"$@\" > jam.log\n");
            File.SetUnixFileMode(jam, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            Paths.ProjectRoot = root;
            new CMakeProjectFile(Example.Programs(root), new NPath(root).Combine("ide"));
            return root;
        }

        static string Read(NPath file) => File.ReadAllText(file.ToString());

        static int Run(string command, string arguments = "")
        {
            using var process = Process.Start(new ProcessStartInfo(command, arguments) { RedirectStandardOutput = true, RedirectStandardError = true });
            // Reading both streams before WaitForExit keeps a full pipe from blocking the child.
            process.StandardOutput.ReadToEnd();
            process.StandardError.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }

        [Fact]
        public void WritesTheListFile()
        {
            var list = Read(GenerateExample().Combine("ide/CMakeLists.txt"));

            Assert.Contains("set(CMAKE_CONFIGURATION_TYPES\n  debug\n  release\n  CACHE", list);
            Assert.Contains("set(engine_gensrc\n  ${R}/artifacts/generated/version.cpp\n)", list);
            // The generated-source variable comes first, then the files under src in ordinal
            // order, with engine.h before main.cpp.
            Assert.Contains("set(engine_src\n  ${engine_gensrc}\n  ${R}/src/engine.h\n  ${R}/src/main.cpp\n)", list);
            Assert.Contains("set(tools_src\n  ${R}/tools/tool.c\n)", list);
            Assert.DoesNotContain("tools_gensrc", list);
            // Exactly one set_source_files_properties, because only engine has a generated source.
            Assert.Equal(1, list.Split("set_source_files_properties").Length - 1);
            Assert.Contains("set(engine_debug_defines \"ENGINE=1;ENGINE_DEBUG=1\")", list);
            Assert.Contains("set(engine_release_defines \"ENGINE=1\")", list);
            Assert.Contains("engine PROPERTIES INCLUDE_DIRECTORIES \"${R}/External/baselib/builds;${R}/include;${R}/Projects/PrecompiledHeaders\"", list);
            // Each OUTPUT_NAME entry joins the OutputName the constructor adds, "engine", with
            // OutputExtension ".so".
            Assert.Contains("engine PROPERTIES OUTPUT_NAME \"$<$<CONFIG:debug>:engine.so>$<$<CONFIG:release>:engine.so>\"", list);
            Assert.Contains("engine PROPERTIES OUTPUT_DIRECTORY \"$<$<CONFIG:debug>:${R}/build>$<$<CONFIG:release>:${R}/build>\"", list);
            // tools sets neither configurations nor OutputDirectory, but it still gets debug and
            // release entries, both pointing at ${R}.
            Assert.Contains("tools PROPERTIES OUTPUT_DIRECTORY \"$<$<CONFIG:debug>:${R}>$<$<CONFIG:release>:${R}>\"", list);
        }

        [Fact]
        public void CMakeBuildRunsTheWrappersOfItsConfiguration()
        {
            var root = GenerateExample();
            var output = root.Combine("ide");
            var wrappers = Directory.GetFiles(output.Combine("build_scripts").ToString());
            // Four wrappers: one for each of the two programs in each of the two configurations.
            Assert.Equal(4, wrappers.Length);
            Assert.All(wrappers, file => Assert.True(File.GetUnixFileMode(file).HasFlag(UnixFileMode.UserExecute)));
            Assert.All(wrappers.Append(output.Combine("CMakeLists.txt").ToString()),
                file => Assert.Contains(new NPath(file), Backend.Current.DependenciesOf("NativeProjectFiles")));

            // The generated source is still absent: cmake accepts it because it is marked GENERATED.
            var build = root.Combine("cmake-build");
            Assert.Equal(0, Run("cmake", $"-S {output} -B {build} -DCMAKE_BUILD_TYPE=release"));
            Assert.Equal(0, Run("cmake", $"--build {build}"));

            // Only release's command ran. tools has no CommandToBuild, so its wrapper called jam
            // with JamArgs "-sCONFIG=release".
            Assert.Equal("engine release\n", Read(root.Combine("build/engine_release.txt")));
            Assert.False(File.Exists(root.Combine("build/engine_debug.txt").ToString()));
            Assert.Equal("tools -sCONFIG=release\n", Read(root.Combine("jam.log")));
        }

        [Fact]
        public void UndeclaredConfigurationsTakeTheProgramsBestMatchAndFailingWrappersFail()
        {
            var root = new NPath(Directory.CreateTempSubdirectory().FullName);
            Paths.ProjectRoot = root;
            var engine = Example.Programs(root)[0];
            var player = new NativeProgram("player") { ValidConfigurations = new[] { new NativeProgramConfiguration("debug_nonlump") } };
            player.TargetNameForIDE.Add("PlayerIDE");

            new CMakeProjectFile(new[] { engine, player }, root.Combine("ide"));

            var list = Read(root.Combine("ide/CMakeLists.txt"));
            // engine has no debug_nonlump, so FindBestMatching picks by shared words: debug shares
            // "debug" (1) and release shares none (0), so engine uses debug's defines.
            Assert.Contains("set(engine_debug_nonlump_defines \"ENGINE=1;ENGINE_DEBUG=1\")", list);
            var wrapper = root.Combine("ide/build_scripts/build_wrapper_player_release");
            // player's only configuration, debug_nonlump, shares no word with "release" but is
            // still the first candidate, so the release wrapper uses it, naming the target
            // PlayerIDE.
            Assert.Contains("./jam PlayerIDE -sCONFIG=debug_nonlump", Read(wrapper));
            // This root has no jam: the wrapper fails, so the IDE's build does too.
            Assert.NotEqual(0, Run(wrapper.ToString()));
        }
    }
}
