/*
 * Runs one of two maintenance actions, chosen from the command line when the form loads.
 * Form1_Load passes the raw command line to ParseCommandLine and dispatches to a confirmation
 * dialog; declining closes the form. The .NET path runs cleanup_tool.exe twice in sequence,
 * starting the second run from the first run's Exited event and reporting progress in actionLabel,
 * while okayButton stays disabled until the chain stops. The reset path, in each matching folder
 * under the common application data directory, moves the easyfit database to a spare name and
 * deletes the settings file, then closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SupportTool
{
    public partial class Form1 : Form
    {
        public enum ActionEnum
        {
            UnknownAction,
            RemoveDotNet, 
            ResetToFactoryDefault
        }
        
        
        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Environment.CommandLine includes the executable path, so a keyword found anywhere in
            // it, even inside the path, selects an action.
            var action = ParseCommandLine(Environment.CommandLine);
            
            switch (action)
            {
                case ActionEnum.RemoveDotNet:
                     RemoveDotNet();
                    break;

                case ActionEnum.ResetToFactoryDefault:
                    ResetToFactoryDefault();
                    break;
                
                // With no recognised keyword the form still runs the .NET removal, after the same
                // confirmation.
                case  ActionEnum.UnknownAction:
                    RemoveDotNet();
                    break;
            }
        }

        private void RemoveDotNet()
        {
            // Button2 (No) is the default, so pressing Enter declines.
            var result = MessageBox.Show("This program removes the .NET 3.5 installation. Are you sure you want to continue?", 
                "Remove .NET", MessageBoxButtons.YesNo, 
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

            if (result == DialogResult.Yes)
            {
                RunDotNetCleanup();
            }
            else
            {
                Close();
            }
        }

        private void ResetToFactoryDefault()
        {
            var result = MessageBox.Show("This program resets the easyfit installation to factory defaults. THIS WILL CLEAR ALL YOUR CLIENTS FROM YOUR DATABASE. Are you sure you want to continue?",                 "Reset easyfit", 
                
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

            if (result == DialogResult.Yes)
            {
                MessageBox.Show("Make sure easyfit is not running and click Ok.", "easyfit running", MessageBoxButtons.OK, MessageBoxIcon.Information);

                var commonDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                // Only direct subfolders are scanned, and the match is a case-sensitive substring
                // test on each folder's full path.
                foreach (var dir in Directory.GetDirectories(commonDir))
                {
                    if (dir.Contains("easyfit"))
                    {
                        var dbFile = Path.Combine(dir, "easyfit.sdf");
                        if (File.Exists(dbFile))
                        {
                            // Picks the lowest free suffix from 1 to 99: if easyfit_old_1.sdf and
                            // easyfit_old_2.sdf exist, the database becomes easyfit_old_3.sdf. If
                            // all 99 names are taken, the loop ends without moving it.
                            for (int index = 1; index < 100; index++)
                            {
                                var newName = Path.Combine(dir,
                                    String.Format("easyfit_old_{0}.sdf", index));

                                if (!File.Exists(newName))
                                {
                                    File.Move(dbFile, newName);
                                    break;
                                }
                            }
                        }

                        // The settings file is deleted whether or not a database was found or
                        // moved.
                        var settingsFile = Path.Combine(dir, "easyfit.settings");
                        if (File.Exists(settingsFile))
                        {
                            File.Delete(settingsFile);
                        }
                    }
                }

                // Only once every product folder is handled is the reset done.
                MessageBox.Show("Done!", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Case-sensitive substring checks in a fixed order, so a command line containing both
        /// keywords yields RemoveDotNet.
        /// </summary>
        private ActionEnum ParseCommandLine(string commandLine)
        {
            if (commandLine.Contains("RemoveDotNet"))
            {
                return ActionEnum.RemoveDotNet;
            }
            if (commandLine.Contains("ResetToFactoryDefault"))
            {
                return ActionEnum.ResetToFactoryDefault;
            }
            
            return ActionEnum.UnknownAction;
        }

        private void RunDotNetCleanup()
        {
            actionLabel.Text = "Removing Microsoft .NET 3.5 installation..";
            // Stays disabled until the chain of cleanup runs ends, either in success or in a
            // failure of either run.
            okayButton.Enabled = false;

            string cleanUpExe = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "cleanup_tool.exe");
            
            Process cleanUpProcess = new Process();
            // Raises Exited on the form's thread, which alone may touch its controls.
            cleanUpProcess.SynchronizingObject = this;
            cleanUpProcess.StartInfo.FileName = cleanUpExe;
            cleanUpProcess.StartInfo.Arguments = @"/q:a /c:""cleanup.exe /p .NET Framework 3.5 /u""";
            // Without this, Exited is never raised and the second run would never start.
            cleanUpProcess.EnableRaisingEvents = true;
            cleanUpProcess.Exited += delegate
            {
                // The second run starts only after the first exits with code 0; any other code
                // stops the chain and shows that code.
                if (cleanUpProcess.ExitCode == 0)
                {
                    actionLabel.Text = "Cleanup .NET 3.5 completed. Now removing .NET 3.0..";
                    Process cleanUpProcess2 = new Process();
                    cleanUpProcess2.SynchronizingObject = this;
                    cleanUpProcess2.StartInfo.FileName = cleanUpExe;
                    cleanUpProcess2.StartInfo.Arguments = @"/q:a /c:""cleanup.exe /p .NET Framework 3.0 /u""";
                    cleanUpProcess2.EnableRaisingEvents = true;
                    cleanUpProcess2.Exited += delegate
                    {
                        if (cleanUpProcess2.ExitCode == 0)
                        {
                            actionLabel.Text = "Cleanup .NET 3.0 completed. Please re-install easyfit.";
                        }
                        else
                        {
                            actionLabel.Text = string.Format("An error ocurred during cleanup of .NET 3.0 (code {0})", cleanUpProcess2.ExitCode);
                        }

                        okayButton.Enabled = true;
                        // Each process is disposed inside its own Exited handler, after its
                        // ExitCode has been read.
                        cleanUpProcess2.Dispose();
                    };

                    cleanUpProcess2.Start();
                }
                else
                {
                    actionLabel.Text = string.Format("An error ocurred during cleanup of .NET 3.5 (code {0})", cleanUpProcess.ExitCode);
                    okayButton.Enabled = true;
                }
                cleanUpProcess.Dispose();
            };
            // Start returns at once, so the form stays responsive while the Exited handlers above
            // drive the rest.
            cleanUpProcess.Start();
        }

        private void okayButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
