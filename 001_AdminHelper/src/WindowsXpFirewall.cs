/*
 * Reads and changes the Windows XP firewall through its COM objects, late bound, so no interop
 * assembly is referenced. Initialize must succeed first. It stores the current profile of the
 * local policy in profile, and the three query and change methods all work on that profile. No
 * method throws for COM failures: each catches COMException and returns an FW_ERROR_CODE instead.
 * Any other exception still propagates to the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace AdminHelper
{
    /// <summary>
    /// The Windows XP firewall's exception list through its COM API, late bound.
    /// </summary>
    public class WindowsXpFirewall
    {
        /// <summary>
        /// Each method returns FW_ERR_SUCCESS or one of these codes. IsWindowsFirewallOn returns
        /// FW_ERR_FIREWALL_IS_ENABLED when reading FirewallEnabled throws, not when the firewall is
        /// on.
        /// </summary>
        public enum FW_ERROR_CODE
        {
            FW_ERR_SUCCESS,
            FW_ERR_INITIALIZED,
            FW_ERR_UNINITIALIZED,
            FW_ERR_CREATE_SETTING_MANAGER,
            FW_ERR_LOCAL_POLICY,
            FW_ERR_FIREWALL_IS_ENABLED,
            FW_ERR_INVALID_ARG,
            FW_ERR_AUTH_APPLICATIONS,
            FW_ERR_CREATE_APP_INSTANCE,
            FW_ERR_ADD_TO_COLLECTION
        }

        // The current profile of the local policy, set by Initialize.
        private dynamic profile;

        public FW_ERROR_CODE Initialize()
        {
            // A second call keeps the first profile and reports FW_ERR_INITIALIZED instead of
            // success.
            if (profile != null)
            {
                return FW_ERROR_CODE.FW_ERR_INITIALIZED;
            }

            // GetTypeFromProgID gives null rather than throwing when the ProgID is not registered,
            // as on systems without this firewall API.
            Type managerType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
            if (managerType == null)
            {
                return FW_ERROR_CODE.FW_ERR_CREATE_SETTING_MANAGER;
            }

            try
            {
                dynamic manager = Activator.CreateInstance(managerType);
                // If this throws, profile stays null, so the object remains uninitialized and
                // Initialize can be called again.
                profile = manager.LocalPolicy.CurrentProfile;
            }
            catch (COMException)
            {
                return FW_ERROR_CODE.FW_ERR_LOCAL_POLICY;
            }
            return FW_ERROR_CODE.FW_ERR_SUCCESS;
        }

        public FW_ERROR_CODE IsWindowsFirewallOn(ref bool on)
        {
            // on is cleared before any check, so every error return leaves it false.
            on = false;
            if (profile == null)
            {
                return FW_ERROR_CODE.FW_ERR_UNINITIALIZED;
            }

            try
            {
                on = profile.FirewallEnabled;
            }
            catch (COMException)
            {
                return FW_ERROR_CODE.FW_ERR_FIREWALL_IS_ENABLED;
            }
            return FW_ERROR_CODE.FW_ERR_SUCCESS;
        }

        /// <summary>
        /// Tells whether the program is in the exception list and enabled there.
        /// </summary>
        public FW_ERROR_CODE IsAppEnabled(string imageFileName, ref bool enabled)
        {
            // enabled is cleared first, so it is false on every error return.
            enabled = false;
            if (profile == null)
            {
                return FW_ERROR_CODE.FW_ERR_UNINITIALIZED;
            }
            if (string.IsNullOrEmpty(imageFileName))
            {
                return FW_ERROR_CODE.FW_ERR_INVALID_ARG;
            }

            try
            {
                // The scan compares image paths ignoring case and stops at the first match. A
                // program that is not listed leaves enabled false and still returns
                // FW_ERR_SUCCESS, so success alone does not mean the program is in the list.
                foreach (dynamic application in profile.AuthorizedApplications)
                {
                    if (string.Equals((string)application.ProcessImageFileName, imageFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        enabled = application.Enabled;
                        break;
                    }
                }
            }
            catch (COMException)
            {
                return FW_ERROR_CODE.FW_ERR_AUTH_APPLICATIONS;
            }
            return FW_ERROR_CODE.FW_ERR_SUCCESS;
        }

        public FW_ERROR_CODE AddApplication(string imageFileName, string name)
        {
            if (profile == null)
            {
                return FW_ERROR_CODE.FW_ERR_UNINITIALIZED;
            }
            if (string.IsNullOrEmpty(imageFileName) || string.IsNullOrEmpty(name))
            {
                return FW_ERROR_CODE.FW_ERR_INVALID_ARG;
            }

            // A fresh entry object is created for each call and filled in before being added to
            // the profile's collection.
            Type applicationType = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication");
            if (applicationType == null)
            {
                return FW_ERROR_CODE.FW_ERR_CREATE_APP_INSTANCE;
            }

            try
            {
                dynamic application = Activator.CreateInstance(applicationType);
                application.ProcessImageFileName = imageFileName;
                application.Name = name;
                // The entry is added already enabled, so a later IsAppEnabled call for the same
                // path reports true.
                application.Enabled = true;
                profile.AuthorizedApplications.Add(application);
            }
            catch (COMException)
            {
                return FW_ERROR_CODE.FW_ERR_ADD_TO_COLLECTION;
            }
            return FW_ERROR_CODE.FW_ERR_SUCCESS;
        }
    }
}
