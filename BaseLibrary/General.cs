/*
 * Holds settings and file-system helpers shared across the application: the name of its data
 * folder, the path of that folder under common application data, and granting Everyone full
 * control of a path.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace BaseLibrary.Util
{
    public static class General
    {
        /// <summary>
        /// This must be set before GetCommonAppFolder or Logger.GetLogPath is called, because
        /// Path.Combine throws ArgumentNullException for a null part.
        /// </summary>
        public static string AppFolderName;

        /// <summary>
        /// The folder named AppFolderName in the common application data folder.
        /// </summary>
        public static string GetCommonAppFolder()
        {
            // Only the path is built here. The folder is not created.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppFolderName);
        }

        /// <summary>
        /// Gives everyone full control of the file or folder.
        /// </summary>
        public static void AllowAllAccess(string path)
        {
            // WorldSid is the Everyone group.
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            if (Directory.Exists(path))
            {
                var security = Directory.GetAccessControl(path);
                // The inherit flags make the rule apply to files and subfolders created inside the
                // folder. The rule is added to the existing rules rather than replacing them.
                security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                Directory.SetAccessControl(path, security);
            }
            else
            {
                // Any path that is not an existing folder is treated as a file.
                var security = File.GetAccessControl(path);
                security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(path, security);
            }
        }
    }
}
