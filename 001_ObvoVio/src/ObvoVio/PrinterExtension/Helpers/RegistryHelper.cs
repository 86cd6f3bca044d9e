/*
 * Builds a readable report of two registry values that affect client side rendering of printing:
 * the point-and-print driver installation restriction and the print RPC privacy setting.
 * ClientSideRenderingInfo writes a header, then appends one GetValue block for each key and value
 * name pair, in a fixed order. GetValue reads each value and formats key, name and value as
 * tab-indented lines. Lookup failures are not passed to the caller; they appear as text in the
 * value line.
 */
using Microsoft.Win32;
using System;
using System.Text;

namespace ObvoVio.PrinterExtension.Helpers
{
    /// <summary>
    /// Registry Helper of Client Side Rendering.
    /// </summary>
    class RegistryHelper
    {
        /// <summary>
        /// Key paths include the hive name because Registry.GetValue takes the root key as part of
        /// the string.
        /// </summary>
        static readonly private string RestrictDriverInstallationToAdministrators_KeyName = @"HKEY_LOCAL_MACHINE\Software\Policies\Microsoft\Windows NT\Printers\PointAndPrint";
        static readonly private string RestrictDriverInstallationToAdministrators_ValueName = "RestrictDriverInstallationToAdministrators";

        static readonly private string RpcAuthnLevelPrivacyEnabled_KeyName = @"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Print";
        static readonly private string RpcAuthnLevelPrivacyEnabled_ValueName = "RpcAuthnLevelPrivacyEnabled";

        private static string GetValue(string key, string name)
        {
            string value;

            try
            {
                // Registry.GetValue returns null when the key is missing, and returns the null
                // default when only the name is missing; the ?. turns both cases into a null
                // string.
                value = Registry.GetValue(key, name, null)?.ToString();
            }
            catch (Exception e)
            {
                // An exception from the lookup, such as a denied access, is reported as the value
                // instead of being thrown.
                value = e.Message;
            }

            // An existing empty value and a missing one are both shown as "Not found".
            if (string.IsNullOrEmpty(value))
            {
                value = "Not found";
            }

            StringBuilder stringBuilder = new StringBuilder();

            // Each block starts with a newline, so consecutive blocks follow the header on
            // separate lines.
            stringBuilder.Append("\n\tKey: " + key);

            stringBuilder.Append("\n\tName: " + name);

            stringBuilder.Append("\n\tValue: " + value);

            stringBuilder.Append("\n\t-------");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Client Side Rendering is controlled by the following registry keys:
        ///   https://support.microsoft.com/en-us/topic/kb5005652-manage-new-point-and-print-default-driver-installation-behavior-cve-2021-34481-873642bf-2634-49c5-a23b-6d8e9a302872
        ///   https://support.microsoft.com/en-us/topic/kb5005010-restricting-printer-driver-installation-to-administrators-23d8dacb-fc63-4eb9-94f1-358394ac1ca8
        ///   
        /// Client-Side Rendering on Windows10/11 has been flaky since Sep 2021 since Microsoft patched a security issue from Aug 2021 while Windows team went dark.
        /// 
        /// Group Policy located at:
        /// Computer Configuration/Administrative Templates/Printers
        /// </summary>
        /// <returns></returns>
        static public string ClientSideRenderingInfo()
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append("Registry Values that affect Client Side Rendering:");

            stringBuilder.Append(GetValue(RestrictDriverInstallationToAdministrators_KeyName, RestrictDriverInstallationToAdministrators_ValueName));

            stringBuilder.Append(GetValue(RpcAuthnLevelPrivacyEnabled_KeyName, RpcAuthnLevelPrivacyEnabled_ValueName));

            return stringBuilder.ToString();
        }
    }
}
