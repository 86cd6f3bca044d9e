/*
 * Links a print setting to one of three accounting tables, users, projects or departments, chosen
 * by its data name, and keeps a password and an OID next to the selected entry. Each of the three
 * values has a current copy and a template copy. The display properties send reads and writes to
 * one copy or the other according to template mode and ExcludeFromUserTemplate. IsValid checks the
 * entry and password against the table and records the resulting OID as a side effect, and
 * MakeValid falls back to the table default. The user variant starts from the Windows login name
 * and controls whether color and monochrome may be used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Automation;
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension;
using ObvoVio.PrinterExtension.Localize;
using ObvoVio.Accounting;
using ObvoVio.Snmp;
using Milatec.Log;

namespace ObvoVio.PrintSetting
{
    public class AccountingSetting :
        StringListSetting
    {
        public AccountingSetting(string dataName, string dllKey = "")
            : base(dataName, dllKey)
        {
            // Companion keys come from the data name; for example, "User" stores its password
            // under "UserPassword" and its OID under "UserOID".
            PasswordDataName = DataName + "Password";
            OidDataName = DataName + "OID";
            DllKey = dllKey;
        }

        public AccountingData.AccountData Account
        {
            get
            {
                // Only "User", "Project" and "Department" map to shared tables. Any other name
                // reports an error and gets a new table named "Unknown" on each read, so nothing
                // set on it is kept.
                if (DataName == "User")
                {
                    return AccountingData.Users;
                }
                else if (DataName == "Project")
                {
                    return AccountingData.Projects;
                }
                else if (DataName == "Department")
                {
                    return AccountingData.Departments;
                }
                else
                {
                    string ErrMsg = "Unknown AccountingSetting DataName: \"" + DataName + "\"";
                    MilatecExceptionHandler.Show(ErrMsg);
                    return new AccountingData.AccountData("Unknown");
                }
            }
        }

        public AccountingData.AccessType Access { get { return Account.Access; } }

        public string Default { get { return Account.Default; } }

        public string Prompt { get { return Account.Prompt; } }

        /// <summary>
        /// Choices come straight from the selected accounting table rather than from a fixed list.
        /// </summary>
        public override List<string> Options { get { return Account.Options; } }

        public override void ResetOptions()
        {
        }

        private readonly string PasswordDataName;
        public string PasswordCurrentSetting = "";
        public string PasswordUserTemplateSetting = "";
        /// <summary>
        /// Uses the template copy for both get and set only in template mode and only when the
        /// setting is not excluded from templates; in every other case it uses the current copy.
        /// </summary>
        public string PasswordDisplaySetting
        {
            get
            {
                if (ExcludeFromUserTemplate)
                {
                    return PasswordCurrentSetting;
                }
                else if (TemplateMode.IsShow)
                {
                    return PasswordUserTemplateSetting;
                }
                else
                {
                    return PasswordCurrentSetting;
                }
            }
            set
            {
                if (!ExcludeFromUserTemplate && TemplateMode.IsShow)
                { PasswordUserTemplateSetting = value; }
                else
                { PasswordCurrentSetting = value; }
            }
        }

        private readonly string OidDataName;
        public int OidCurrentSetting = 0;
        public int OidUserTemplateSetting = 0;
        public int OidDisplaySetting
        {
            get
            {
                if (ExcludeFromUserTemplate)
                {
                    return OidCurrentSetting;
                }
                else if (TemplateMode.IsShow)
                {
                    return OidUserTemplateSetting;
                }
                else
                {
                    return OidCurrentSetting;
                }
            }
            set
            {
                if (!ExcludeFromUserTemplate && TemplateMode.IsShow)
                { OidUserTemplateSetting = value; }
                else
                { OidCurrentSetting = value; }
            }
        }

        public override void InstallTemplate(SettingsMap template)
        {
            // Template copies start from the current values, so a null template or one without
            // this data name leaves the template view equal to the current values.
            UserTemplateSetting = CurrentSetting;
            PasswordUserTemplateSetting = PasswordCurrentSetting;
            OidUserTemplateSetting = OidCurrentSetting;
            if (template == null)
            {
                return;
            }
            string tempor;
            // Password and OID are read only when the main entry is present, which keeps the three
            // values from one template together.
            if (template.GetString(DataName, out tempor))
            {
                UserTemplateSetting = tempor;
                PasswordUserTemplateSetting = template.GetString(PasswordDataName);
                OidUserTemplateSetting = template.GetInt(OidDataName, 0);
            }
        }

        public override void ApplyTemplate()
        {
            CurrentSetting = UserTemplateSetting;
            PasswordCurrentSetting = PasswordUserTemplateSetting;
            OidCurrentSetting = OidUserTemplateSetting;
        }

        public override void SaveToTemplate(SettingsMap template)
        {
            if (template == null)
            {
                return;
            }
            // Excluded settings write nothing to templates, although InstallTemplate still fills
            // their template copies from the current values.
            if (ExcludeFromUserTemplate)
            {
                return;
            }
            template.SetString(DataName, CurrentSetting);
            template.SetString(PasswordDataName, PasswordCurrentSetting);
            template.SetInt(OidDataName, 0, OidCurrentSetting);
        }

        public override void RetrieveFromSettingsMap(SettingsMap settingsMap)
        {
            if (settingsMap == null)
            {
                return;
            }
            string TempPasswordString = "";
            int TempOidInt = 0;
            string TempString;
            // When the main entry is missing, password and OID stay at "" and 0 instead of being
            // read. Current and template copies then get the same values, so they start in step.
            if (settingsMap.GetString(DataName, out TempString))
            {
                settingsMap.GetString(PasswordDataName, out TempPasswordString);
                settingsMap.GetInt(OidDataName, 0, out TempOidInt);
            }
            CurrentSetting = TempString;
            UserTemplateSetting = TempString;
            PasswordCurrentSetting = TempPasswordString;
            PasswordUserTemplateSetting = TempPasswordString;
            OidCurrentSetting = TempOidInt;
            OidUserTemplateSetting = TempOidInt;
        }

        public override void SaveToSettingsMap(SettingsMap settingsMap)
        {
            if (settingsMap == null)
            {
                return;
            }
            settingsMap.SetString(DataName, CurrentSetting);
            settingsMap.SetString(PasswordDataName, PasswordCurrentSetting);
            settingsMap.SetInt(OidDataName, 0, OidCurrentSetting);
        }

        public int RetrieveOidIndex()
        {
            int index = Account.OidIndex(DisplaySetting);
            return index;
        }

        public int Validate(string item, string password)
        {
            return Account.Validate(item, password);
        }

        public override bool IsValid()
        {
            // Validate's result also serves as the OID. Positive means valid with that OID, 0
            // means valid but stores -1, and negative means invalid and stores -1. For example, 7
            // stores 7 and returns true, while -2 stores -1 and returns false. The store goes
            // through OidDisplaySetting, so in template mode it lands in the template copy.
            int RetrieveOid = Validate(DisplaySetting, PasswordDisplaySetting);
            OidDisplaySetting = (RetrieveOid > 0) ? RetrieveOid : -1;
            return RetrieveOid >= 0;
        }

        public override bool MakeValid()
        {
            if (IsValid())
            {
                return true;
            }
            // On failure the entry falls back to the table default with an empty password, and the
            // result of validating that pair is returned.
            DisplaySetting = Default;
            PasswordDisplaySetting = "";
            return IsValid();
        }

        public override string ToString()
        {
            // Shows each of the three values with its data-name index from DataNamesMap, separated
            // by "  |  ".
            return    string.Format( "{0} [{1}]: \"{2}\", DllKey: \"{3}\"" , DataName, DataIndex, DisplaySetting, DllKey)
                    + "  |  "
                    + string.Format( "{0} [{1}]: \"{2}\""                 , PasswordDataName, DataNamesMap.DataIndex(PasswordDataName), PasswordDisplaySetting)
                    + "  |  "
                    + string.Format( "{0} [{1}]: \"{2}\""                 , OidDataName, DataNamesMap.DataIndex(OidDataName), OidDisplaySetting);
        }
    }

    public class AccountingUserSetting : AccountingSetting
    {
        public AccountingUserSetting(string dataName, string dllKey = "")
            : base(dataName, dllKey)
        {
            // Starts from the Windows user name the process runs under.
            CurrentSetting = Environment.UserName;
        }

        /// <summary>
        /// Both permission checks run IsValid first, which also refreshes the stored OID, and then
        /// ask the users table about the displayed name.
        /// </summary>
        public bool UserIsAllowedToUseMonochrome { get { return IsValid() && AccountingData.Users.UserIsAllowedMonochrome(DisplaySetting); } }

        public bool UserIsAllowedToUseColor { get { return IsValid() && AccountingData.Users.UserIsAllowedColor(DisplaySetting); } }

        public override bool MakeValid()
        {
            // With access type None, the user is set to the login name, overwriting any earlier
            // choice, before the base validation runs.
            if (Access == AccountingData.AccessType.None)
            {
                DisplaySetting = System.Environment.UserName;
            }
            return base.MakeValid();
        }
    }
}
