/*
 * Downloads an update in two asynchronous steps on one WebClient. The command line supplies a
 * description file URL and an app folder name. The description XML is fetched into a fresh
 * GUID-named folder under the common temp directory and checked for a version and a plain setup
 * file name. The setup file is then fetched into the same folder, with the completion handler
 * swapped between the two steps. Every failure logs and shuts down, and most also delete the
 * folder. On exit, a last progress record is written and the folder's permissions are relaxed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using BaseLibrary.Util;
using EvveLia.Properties;

namespace EvveLia
{
    public partial class App
    {
        private const string UpdateFileName = "Update.xml";

        /// <summary>
        /// One client serves both downloads, so the handlers attached to it decide which step a
        /// completion belongs to.
        /// </summary>
        private WebClient client;
        /// <summary>
        /// Per-attempt download folder, deleted on failure and kept on success.
        /// </summary>
        private string path;
        /// <summary>
        /// Static and set only after the first proxy authentication failure, so the proxy retry
        /// happens at most once.
        /// </summary>
        public static bool UsingProxy;
        /// <summary>
        /// Last percentage reported during the setup download, read by the progress writer.
        /// </summary>
        private int downloadPercentage;
        /// <summary>
        /// Stays null unless the setup download began; Application_Exit relies on that.
        /// </summary>
        private DispatcherTimer writeProgressTimer;

        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }

        /// <summary>
        /// Registered before Main runs, so even a crash during startup is logged and the log is
        /// finalized.
        /// </summary>
        static App()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                var exception = e.ExceptionObject as Exception;
                Logger.Error(exception);
                Logger.DoFinalize();
            };
        }

        [Obfuscation(Exclude = true)]
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Start(false);
        }

        public void Start(bool useProxy)
        {
            string[] commandLineArguments = RemoveUnusedArguments(Environment.GetCommandLineArgs());

            try
            {
                // After filtering, exactly two arguments must remain: the URL at index 0 and the
                // folder name at index 1. Any other count exits without logging, because the
                // logger is not open yet.
                if (commandLineArguments.Length != 2)
                {
                    Shutdown();
                    return;
                }

                General.AppFolderName = commandLineArguments[1];

                // Start runs a second time on the proxy retry, and this check keeps the log from
                // being opened again.
                if (String.IsNullOrEmpty(Logger.FileName))
                {
                    Logger.FileName = Path.Combine(Logger.GetLogPath(), AppDomain.CurrentDomain.FriendlyName.Replace(".exe", ".log"));
                    Logger.Open();
                    Logger.LogLevel = Logger.LogLevelEnum.Info;
                }

                for (uint i = 0; i < commandLineArguments.Length; i++)
                {
                    Logger.Info(string.Format("Starting with command line argument #{0}: [{1}]", i, commandLineArguments[i]));
                }

                var descriptionFileUrl = commandLineArguments[0];
                Logger.Info("Trying to download description file: " + descriptionFileUrl);

                // A new GUID folder is made for each attempt, so a retry never writes into the
                // folder its failed attempt deleted.
                path = Path.Combine(Path.Combine(General.GetCommonAppFolder(), "temp"), Guid.NewGuid().ToString());

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                client = new WebClient();
                if (useProxy)
                {
                    // Only the credentials of the client's default proxy change; the proxy itself
                    // is not replaced.
                    client.Proxy.Credentials = LoadProxyCredentials();
                }

                client.DownloadFileCompleted += DescriptionFileDownloaded;
                client.DownloadFileAsync(new Uri(descriptionFileUrl), Path.Combine(path, UpdateFileName));
            }
            catch (Exception error)
            {
                Logger.Error("Can't download and apply the update!", error);
                Shutdown();
            }
        }

        public ICredentials LoadProxyCredentials()
        {
            // An empty username falls back to the process's default credentials, and anything else
            // pairs it with the stored password.
            var settings = new Settings();
            if (String.IsNullOrEmpty(settings.ProxyUsername))
            {
                Logger.Info("Using Default network credentials");
                return CredentialCache.DefaultCredentials;
            }

            Logger.Info("Using custom proxy credentials");
            return new NetworkCredential(settings.ProxyUsername, settings.ProxyPassword);
        }

        private string[] RemoveUnusedArguments(string[] commandLineArguments)
        {
            var allowedArguments = new List<string>();
            foreach (var commandLineArgument in commandLineArguments)
            {
                // Drops the executable's own path and any debug switch. The stem is the friendly
                // name up to its first dot, so "Updater.exe" gives "Updater", and any argument
                // containing that text is removed.
                if (commandLineArgument != null && !commandLineArgument.Contains(AppDomain.CurrentDomain.FriendlyName.Substring(0, AppDomain.CurrentDomain.FriendlyName.IndexOf('.'))) && !commandLineArgument.Contains("debug"))
                {
                    allowedArguments.Add(commandLineArgument);
                }
            }

            return allowedArguments.ToArray();
        }

        private void DescriptionFileDownloaded(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // Any exception thrown while reading the XML or starting the second download is
                // caught here, so the app still shuts down.
                DescriptionFileDownloaded(e);
            }
            catch (Exception ex)
            {
                Logger.Error("Can't apply the update [1]!", ex);
                Shutdown();
            }
        }

        private void DescriptionFileDownloaded(AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                Logger.Error("Can't download the description file and apply the update [1a]!");
                Directory.Delete(path, true);
                Shutdown();
                return;
            }

            if (e.Error != null)
            {
                Logger.Error("Can't download the description file and apply the update [1a]!", e.Error);
                Directory.Delete(path, true);

                // Only this proxy message triggers a retry with credentials. The folder was
                // already deleted above, and Start creates a new one.
                if (e.Error.Message.Contains("authentication is needed to access web proxy."))
                {
                    if (UsingProxy)
                    {
                        Logger.Error("Using proxy, but cannot interpret proxy credentials");
                    }
                    else
                    {
                        UsingProxy = true;
                        Start(true);
                        return;
                    }
                }

                Shutdown();
                return;
            }

            // A completion without error can still leave no file behind, so existence is checked
            // before the XML is loaded.
            if (!File.Exists(Path.Combine(path, UpdateFileName)))
            {
                Logger.Error(String.Format("Can't download and apply the update [1b] to path {0}!", path));
                Directory.Delete(path, true);
                Shutdown();
                return;
            }

            var xml = new XmlDocument();
            xml.Load(Path.Combine(path, UpdateFileName));
            var newVersion = xml.SelectSingleNode(@"Update/Version").InnerText;
            // An empty Version means there is nothing to install, so the app exits and leaves the
            // folder in place.
            if (newVersion == "")
            {
                Shutdown();
                return;
            }

            var setupFile = xml.SelectSingleNode(@"Update/SetupFile").InnerText;
            // Rejects names that carry directory parts. For "..\x.exe", GetFileName returns
            // "x.exe", which differs from the name, so the file cannot land outside the download
            // folder.
            if (string.IsNullOrEmpty(setupFile) || setupFile != Path.GetFileName(setupFile) || setupFile == "." || setupFile == "..")
            {
                Logger.Error(String.Format("Setup file name {0} in the description file is not a plain file name!", setupFile));
                Directory.Delete(path, true);
                Shutdown();
                return;
            }

            // Looks through every sibling attempt folder. A setup file left by an earlier run
            // stops a second download.
            if (FileAlreadyExists(Path.Combine(General.GetCommonAppFolder(), "temp"), setupFile))
            {
                Logger.Info(String.Format("Setup file {0} exists. Not downloading again.", setupFile));
                Shutdown();
                return;
            }

            // The name is appended with no separator, so SetupFileUrl must end with a slash.
            var setupFileUrl = xml.SelectSingleNode(@"Update/SetupFileUrl").InnerText + setupFile;
            Logger.Info("Trying to download the setup file at: " + setupFileUrl);

            writeProgressTimer = new DispatcherTimer();
            // Every three seconds the current percentage is written to the progress file.
            writeProgressTimer.Interval = new TimeSpan(0, 0, 3);
            writeProgressTimer.Tick += LogDownloadProgress;
            writeProgressTimer.Start();
            // Swapping the handler sends the second completion to SetupFileDownloaded instead of
            // parsing the XML again. Progress is only tracked from here on.
            client.DownloadFileCompleted -= DescriptionFileDownloaded;
            client.DownloadFileCompleted += SetupFileDownloaded;
            client.DownloadProgressChanged += DownloadProgressChanged;
            client.DownloadFileAsync(new Uri(setupFileUrl), Path.Combine(path, setupFile));
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            downloadPercentage = e.ProgressPercentage;
        }

        /// <summary>
        /// Checks whether the update exists in one of the sub directories of the path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="updateFile">The update file.</param>
        /// <returns>True or false!</returns>
        private bool FileAlreadyExists(string path, string updateFile)
        {
            // Only the direct subfolders are searched, and files in the temp root itself are
            // ignored.
            foreach (var subDir in Directory.GetDirectories(path))
            {
                if (File.Exists(Path.Combine(subDir, updateFile)))
                {
                    return true;
                }
            }

            return false;
        }

        private void SetupFileDownloaded(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                Logger.Error("Can't download the setup file and apply the update [2a]!");
                Directory.Delete(path, true);
                Shutdown();
                return;
            }

            if (e.Error != null)
            {
                Logger.Error("Can't download the setup file and apply the update [2b]!", e.Error);
                Directory.Delete(path, true);
                Shutdown();
                return;
            }

            // On success, the setup file stays in the attempt folder, and exit then relaxes its
            // permissions.
            Shutdown();
        }

        private void RelaxFilePermissions()
        {
            // Start may have exited before setting path, or a failure may have deleted the folder,
            // so both cases are skipped.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (!Directory.Exists(path))
            {
                return;
            }

            // GetFiles returns full paths, so Path.Combine yields the file path itself.
            foreach (var tempFile in Directory.GetFiles(path))
            {
                Logger.Info("Fixing file permisions: " + Path.Combine(path, tempFile));
                General.AllowAllAccess(Path.Combine(path, tempFile));
            }
            Logger.Info("Fixing file permisions: " + path);
            General.AllowAllAccess(path);
        }

        [Obfuscation(Exclude = true)]
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // The timer is stopped first so its tick cannot overwrite the final 100% record
            // written next.
            if (writeProgressTimer != null)
            {
                writeProgressTimer.Stop();
                downloadPercentage = 100;
                LogDownloadProgress(null, null);
            }
            RelaxFilePermissions();
            Logger.DoFinalize();
        }

        private void LogDownloadProgress(object sender, EventArgs e)
        {
            try
            {
                // The record sits in the user's temp folder and holds the current tick count and
                // percentage. A reader can therefore tell a fresh record from a stale one.
                var tempDownloadProgressFileName = Path.Combine(Path.GetTempPath(), "EvveLia.txt");
                File.WriteAllText(tempDownloadProgressFileName, string.Format(@"
<Progress>
    <Ticks>{0}</Ticks>
    <Progress>{1}</Progress>
</Progress>", DateTime.Now.Ticks, downloadPercentage));
                writeProgressTimer.Start();
            }
            catch (IOException ex)
            {
                // A failed write is only logged as a warning, so the download carries on.
                Logger.Warning("Can't write to EvveLia.txt", ex);
            }
        }
    }
}
