/*
 * Runs as a command-line helper that adds an inbound allow firewall rule for a given program, then
 * ends the WPF application with an exit code. Startup opens a file log, checks the arguments and
 * passes the program path and rule name to AddToFirewall. AddToFirewall picks a path by OS major
 * version: on 6 or newer it runs netsh twice, deleting any matching rule before adding one, and
 * otherwise it goes through WindowsXpFirewall one step at a time. Every failure inside
 * AddToFirewall calls Stop with its own code before returning false, and Stop finalizes the logger
 * before shutting down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using BaseLibrary.Util;

namespace AdminHelper
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Expects "AddToFirewall &lt;program path&gt; &lt;rule name&gt;". The exit code is 0 on
        /// success, -1 for bad usage and 9 for an exception. On newer Windows a failed add returns
        /// netsh's exit code; on XP, codes 1 to 7 say which step failed.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BelreTro");
                if (!File.Exists(logFolder))
                    Directory.CreateDirectory(logFolder);

                // The log is named after the running executable, so AdminHelper.exe writes
                // AdminHelper.log in the folder prepared above.
                Logger.FileName = Path.Combine(logFolder, AppDomain.CurrentDomain.FriendlyName.Replace(".exe", ".log"));
                Logger.Open();
                Logger.LogLevel = Logger.LogLevelEnum.Info;
                Logger.Info("AdminHelper: started with command line " + System.Environment.CommandLine);

                var commandLineArguments = System.Environment.GetCommandLineArgs();
                // Index 0 holds the executable path; AddToFirewall needs the program path and the
                // rule name after it.
                if (commandLineArguments.Count() < 4)
                {
                    Logger.Warning("Invalid use");
                    Stop(-1);
                    return;
                }
                // The command is compared case-sensitively, so "addtofirewall" falls through to
                // the unrecognized branch.
                var command = commandLineArguments[1];
                if (command == "AddToFirewall")
                {
                    Logger.Info("Request to add to firewall");
                    // On failure AddToFirewall has already called Stop with its own code, so only
                    // success needs a Stop here.
                    if (AddToFirewall(commandLineArguments[2], commandLineArguments[3]))
                    {
                        Stop(0);
                    }
                }
                else
                {
                    Logger.Info("Command line not reconized!");
                    Stop(-1);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other failures, this path reports through a message box and does not
                // call Stop, so no exit code is set here.
                MessageBox.Show($"Failed To setup the firewall! \n\n{ex.Message}", "AdminHelper", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private bool AddToFirewall(string exe, string ruleName)
        {
            try
            {
                if (IsWindowsVistaOrNewer())
                {
                    return AddToFirewallVistaOrNewer(exe, ruleName);
                }
                else
                {
                    return AddToFirewallXp(exe, ruleName);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the netsh path, such as Process.Start failing, end here with
                // code 9; the XP path catches its own exceptions and also uses 9.
                Logger.Warning("AdminHelper: AddToFirewall", ex);
                Stop(9);
            }
            return false;
        }

        private bool IsWindowsVistaOrNewer()
        {
            // XP reports major version 5, so it takes the WindowsXpFirewall path; Vista and later
            // report 6 or higher.
            return Environment.OSVersion.Version.Major >= 6;
        }

        private static string StripQuotes(string value)
        {
            // Both values end up inside double quotes in the netsh arguments, so an embedded quote
            // would close the value early; for example "\"C:\\App\\x.exe\"" becomes C:\App\x.exe,
            // and null stays null.
            return value == null ? null : value.Replace("\"", string.Empty);
        }

        private bool AddToFirewallVistaOrNewer(string exe, string ruleName)
        {
            // Only this path strips quotes; the XP path passes the values unchanged.
            exe = StripQuotes(exe);
            ruleName = StripQuotes(ruleName);

            // First remove any existing rules 
            ProcessStartInfo deleteInfo = new System.Diagnostics.ProcessStartInfo("netsh", $"advfirewall firewall delete rule name=\"{ruleName}\" program=\"{exe}\"");
            deleteInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // The delete's exit code is ignored, so having no earlier rule does not block the add,
            // and waiting for it ensures the delete cannot run after the add and remove the new
            // rule.
            using (Process deleteProcess = System.Diagnostics.Process.Start(deleteInfo))
            {
                deleteProcess.WaitForExit();
            }

            // add an inbound allow rule for the program
            ProcessStartInfo addInfo = new System.Diagnostics.ProcessStartInfo("netsh", $"advfirewall firewall add rule name=\"{ruleName}\" dir=in action=allow program=\"{exe}\" enable=yes");
            addInfo.WindowStyle = ProcessWindowStyle.Hidden;
            using (Process addProcess = System.Diagnostics.Process.Start(addInfo))
            {
                addProcess.WaitForExit();
                // A non-zero netsh exit code becomes this program's exit code as it is, which can
                // overlap the codes used elsewhere.
                if (addProcess.ExitCode != 0)
                {
                    Stop(addProcess.ExitCode);
                    return false;
                }
                return true;
            }
        }

        private bool AddToFirewallXp(string exe, string ruleName)
        {
            try
            {
                WindowsXpFirewall fwmgr = new WindowsXpFirewall();
                // Initialize must succeed before the other WindowsXpFirewall calls, which are each
                // checked in turn so the exit code tells which step failed.
                WindowsXpFirewall.FW_ERROR_CODE err = fwmgr.Initialize();
                if (err != WindowsXpFirewall.FW_ERROR_CODE.FW_ERR_SUCCESS)
                {
                    Logger.Warning("Failed to init firewall");
                    Stop(1);
                    return false;
                }
                bool enabled = false;
                err = fwmgr.IsWindowsFirewallOn(ref enabled);
                if (err != WindowsXpFirewall.FW_ERROR_CODE.FW_ERR_SUCCESS)
                {
                    Logger.Warning("Failed to check if firewall enabled");
                    Stop(2);
                    return false;
                }
                if (!enabled)
                {
                    Logger.Warning("Firewall not enabled");
                    Stop(3);
                    return false;
                }

                // fail if the application is already in the exception list
                bool exist = false;
                err = fwmgr.IsAppEnabled(exe, ref exist);
                if (err != WindowsXpFirewall.FW_ERROR_CODE.FW_ERR_SUCCESS)
                {
                    Logger.Warning("Failed to check if app in exception list");
                    Stop(5);
                    return false;
                }
                // Unlike the netsh path, which replaces an earlier rule, an existing entry here is
                // reported as failure with code 6 and nothing is added.
                if (exist)
                {
                    Logger.Warning("Application already in exception list");
                    Stop(6);
                    return false;
                }

                err = fwmgr.AddApplication(exe, ruleName);
                if (err != WindowsXpFirewall.FW_ERROR_CODE.FW_ERR_SUCCESS)
                {
                    Logger.Warning("Failed to add app to exception list");
                    Stop(7);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occured", ex);
                Stop(9);
                return false;
            }
        }

        /// <summary>
        /// Finalizing the logger comes first so the last entries are written before Shutdown ends
        /// the application with the given code.
        /// </summary>
        private void Stop(int code)
        {
            Logger.DoFinalize();
            Application.Current.Shutdown(code);
        }
    }
}
