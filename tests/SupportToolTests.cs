/*
 * Each test copies SupportTool.exe and cleanup_tool.exe into its own temporary folder. It then
 * either writes installed_products.txt there or creates product folders under common application
 * data, and starts the tool under Mono with a command switch. It clicks the tool's dialog buttons,
 * found by exact window name, and checks the files afterwards. Start stores the process in tool,
 * which Dispose reads to kill a tool still running before it deletes the folder. For that reason
 * every test must call Start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built SupportTool.exe under Mono on the X display and answers its dialogs with
    /// xdotool, whose window names are the controls' texts.
    /// </summary>
    public class SupportToolTests : IDisposable
    {
        /// <summary>
        /// The new GUID gives every test instance its own folder, so tests do not share copies or
        /// product lists.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SupportTool" + Guid.NewGuid().ToString("N"));
        private readonly string products;
        private Process tool;

        public SupportToolTests()
        {
            Directory.CreateDirectory(folder);
            foreach (var file in new[] { "SupportTool.exe", "cleanup_tool.exe" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            }
            // The tool runs with folder as its working directory, so this is the list it finds
            // there.
            products = Path.Combine(folder, "installed_products.txt");
        }

        public void Dispose()
        {
            // A test that never reaches the closing dialog, such as the failing-cleanup one,
            // leaves the tool running, and it is killed here.
            if (!tool.HasExited)
            {
                tool.Kill();
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RemoveDotNetAnsweredYesRemovesBothProductsAndOkCloses()
        {
            // After Yes, both products are gone from the list when the completion dialog appears.
            File.WriteAllLines(products, new[] { ".NET Framework 3.5", ".NET Framework 3.0" });
            Start("RemoveDotNet");
            Click("Yes");
            FindWindow("Cleanup .NET 3.0 completed. Please re-install easyfit.");
            Assert.Empty(File.ReadAllLines(products));

            Click("Ok");
            // WaitForExit(30000) returns false if the tool has not exited within 30 seconds.
            Assert.True(tool.WaitForExit(30000));
        }

        [Fact]
        public void NoSwitchAlsoPromptsAndReportsTheFailingCode()
        {
            File.WriteAllLines(products, new[] { ".NET Framework 3.0" });
            // An empty switch still leads to the same confirmation prompt as RemoveDotNet.
            Start("");
            Click("Yes");
            // With only 3.0 listed, the 3.5 cleanup reports code 1 and the list keeps its single
            // line.
            FindWindow("An error ocurred during cleanup of .NET 3.5 (code 1)");
            Assert.Equal(new[] { ".NET Framework 3.0" }, File.ReadAllLines(products));
        }

        [Fact]
        public void ResetToFactoryDefaultMovesEachDatabaseToTheFirstFreeOldNameAndDeletesTheSettings()
        {
            // Two folders check that every matching product folder is reset, not only the first.
            var dirs = new[] { ProductFolder(), ProductFolder() };
            try
            {
                Start("ResetToFactoryDefault");
                Click("Yes");
                FindWindow("easyfit running");
                Click("OK");
                FindWindow("Done");
                Click("OK");
                Assert.True(tool.WaitForExit(30000));
                foreach (var dir in dirs)
                {
                    Assert.False(File.Exists(Path.Combine(dir, "easyfit.sdf")));
                    // easyfit_old_1.sdf already exists in the folder, so easyfit.sdf must move to
                    // the next free name, easyfit_old_2.sdf.
                    Assert.True(File.Exists(Path.Combine(dir, "easyfit_old_2.sdf")));
                    Assert.False(File.Exists(Path.Combine(dir, "easyfit.settings")));
                }
            }
            finally
            {
                // These folders lie outside the temporary folder that Dispose deletes, so they are
                // removed here even when an assertion fails.
                Array.ForEach(dirs, dir => Directory.Delete(dir, true));
            }
        }

        [Fact]
        public void ResetToFactoryDefaultAnsweredNoClosesAndKeepsTheDatabase()
        {
            var dir = ProductFolder();
            try
            {
                Start("ResetToFactoryDefault");
                // Answering No must end the tool without moving the database.
                Click("No");
                Assert.True(tool.WaitForExit(30000));
                Assert.True(File.Exists(Path.Combine(dir, "easyfit.sdf")));
                Assert.False(File.Exists(Path.Combine(dir, "easyfit_old_2.sdf")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A folder of the common application data folder whose name holds the product's name,
        // with its database, its first backup and its settings.
        private static string ProductFolder()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "easyfit_test_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Each file holds its own name as content. easyfit_old_1.sdf occupies the first backup
            // name.
            foreach (var file in new[] { "easyfit.sdf", "easyfit_old_1.sdf", "easyfit.settings" })
            {
                File.WriteAllText(Path.Combine(dir, file), file);
            }
            return dir;
        }

        private void Start(string commandSwitch)
        {
            // UseShellExecute is false so mono is started directly. The relative SupportTool.exe
            // resolves in folder, the working directory.
            tool = Process.Start(new ProcessStartInfo("mono", "SupportTool.exe " + commandSwitch) { WorkingDirectory = folder, UseShellExecute = false });
        }

        private static void Click(string text)
        {
            // The pointer is moved 5 pixels right and down from the window's top-left corner, and
            // mouse button 1 is clicked there.
            Xdotool("mousemove --window " + FindWindow(text) + " 5 5 click 1");
        }

        // Polls for a visible window with that name (xdotool ignores case) and returns its id.
        private static string FindWindow(string name)
        {
            // Regex special characters are escaped so the text matches literally, and the anchors
            // require the whole name to match. For example, "(code 1)" becomes "\(code 1\)".
            var pattern = "^" + Regex.Replace(name, @"[.()\[\]{}*+?^$|\\]", @"\$0") + "$";
            // 600 tries with 50 ms pauses give the window at least 30 seconds to appear, plus the
            // time each xdotool run takes.
            for (var tries = 0; tries < 600; tries++)
            {
                var ids = Xdotool("search --onlyvisible --name \"" + pattern + "\"");
                if (ids.Length > 0)
                {
                    // When several windows match, the first id xdotool lists is used.
                    return ids.Split('\n')[0];
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("No window named " + name);
        }

        private static string Xdotool(string arguments)
        {
            using (var xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Output is read to its end before WaitForExit, so a full pipe cannot block
                // xdotool. Trim removes the trailing newline, so no match gives an empty string.
                var output = xdotool.StandardOutput.ReadToEnd().Trim();
                xdotool.WaitForExit();
                return output;
            }
        }
    }
}
