/*
 * Runs the host stub as a separate mono process in a fresh temporary folder and checks what the
 * plug-in prints and whether the proxy DLL is built from the template. The constructor copies the
 * host, the plug-in and the template into that folder, and Run passes method names as arguments
 * for the host to invoke in order. The tests cover the first build, a rebuild that depends on the
 * template's timestamp, loading with no template, and a template that fails to compile.
 */
namespace Subassembly.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Xunit;

    public class ProxyTests
    {
        /// <summary>
        /// Each line the proxy prints is the invoked method's name followed by these tokens.
        /// </summary>
        private const string Tokens = " RStO12_Tafel_3_Zeile_7_V2020_1 cbb43515fb4840e8a1dfdb16cb4b4bed 13.0.1361.0";

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and no
        /// proxy carries over.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        private string Template => Path.Combine(_folder, "ProxyDllTemplate.tpl");

        private string Proxy => Path.Combine(_folder, "cbb43515fb4840e8a1dfdb16cb4b4bed_Proxy.dll");

        public ProxyTests()
        {
            Directory.CreateDirectory(_folder);
            foreach (string file in new[] { "Host.exe", "Subassembly.dll", "ProxyDllTemplate.tpl" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_folder, file));
            }
        }

        private (int ExitCode, string Output, string Error) Run(params string[] methods)
        {
            var start = new ProcessStartInfo("mono", "Host.exe " + string.Join(" ", methods))
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process host = Process.Start(start))
            {
                // Standard error is read asynchronously while standard output is read to the end,
                // so a full pipe on either stream cannot stall the child process.
                var error = host.StandardError.ReadToEndAsync();
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return (host.ExitCode, output, error.Result);
            }
        }

        [Fact]
        public void FirstUseCompilesTheProxyAndEachCallReachesIt()
        {
            var run = Run("GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw");

            Assert.Equal(0, run.ExitCode);
            // Output ends with a newline, so the split yields a trailing empty string.
            Assert.Equal(
                new[] { "GetLogicalNames" + Tokens, "GetInputParameters" + Tokens, "GetOutputParameters" + Tokens, "Draw" + Tokens, "" },
                run.Output.Split('\n'));
            Assert.True(File.Exists(Proxy));
        }

        [Theory]
        [InlineData(1, "Redrawn" + Tokens + "\n")]
        [InlineData(-1, "Draw" + Tokens + "\n")]
        public void AChangedTemplateRebuildsTheProxyOnlyWhenNewer(int hours, string expected)
        {
            Run("Draw");
            File.WriteAllText(Template, File.ReadAllText(Template).Replace("Print(\"Draw\")", "Print(\"Redrawn\")"));
            // With +1 the template is newer than the proxy, so the proxy is rebuilt and prints
            // "Redrawn". With -1 it is older, so the old proxy still prints "Draw".
            File.SetLastWriteTime(Template, File.GetLastWriteTime(Proxy).AddHours(hours));

            Assert.Equal(expected, Run("Draw").Output);
        }

        [Fact]
        public void AProxyWithNoTemplateIsLoadedAsItIs()
        {
            Run("Draw");
            File.Delete(Template);

            Assert.Equal("Draw" + Tokens + "\n", Run("Draw").Output);
        }

        [Fact]
        public void ATemplateThatDoesNotCompileFailsTheType()
        {
            File.WriteAllText(Template, "not C#");

            var run = Run("Draw");

            Assert.NotEqual(0, run.ExitCode);
            Assert.Contains("Failed to compile assembly from source!", run.Error);
        }
    }
}
