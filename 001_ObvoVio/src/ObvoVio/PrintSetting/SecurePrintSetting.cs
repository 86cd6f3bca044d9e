/*
 * Keeps the secure-print choice in the string DisplaySetting: the text "User", a four-digit PIN,
 * or anything else, which counts as off. Whether User mode and off are allowed depends on the
 * accounting users' access type and on a value read over SnmpDllCaller and cached for all
 * instances.
 */
using System;
using System.Windows;
using ObvoVio.Accounting;
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension;
using ObvoVio.Snmp;
using Milatec;
using Milatec.Log;

namespace ObvoVio.PrintSetting
{
    public class SecurePrintSetting : StringSetting
    {
        private static bool? _SecurePrintIsRequired;
        private readonly string User = "User";

        public SecurePrintSetting() : base("SecurePrint")
        {
        }

        public void SetUser()
        {
            DisplaySetting = User;
        }

        public void SetOff()
        {
            DisplaySetting = "";
        }

        public bool IsUser => DisplaySetting == User;

        public bool IsPIN => IsPINstring(DisplaySetting);

        public bool IsOff => !IsUser && !IsPIN;

        /// <summary>
        /// For example, "0420" passes, while "12345" and "12a4" fail; the empty string passes
        /// IsAllDigits but fails the length test. The value must not be null, because IsAllDigits
        /// reads its Length.
        /// </summary>
        public static bool IsPINstring(string value)
        {
            return IsAllDigits(value) && value.Length == 4;
        }

        public string PIN
        {
            get
            {
                if (!IsPINstring(DisplaySetting)) return "";
                return DisplaySetting;
            }
            set => DisplaySetting = IsPINstring(value) ? value : "";
        }

        public static bool IsAllDigits(string str)
        {
            for (var i = 0; i < str.Length; i++)
                if (!"1234567890".Contains(str.Substring(i, 1)))
                    return false;
            return true;
        }

        public static bool UserIsAllowed =>
            AccountingData.Users.Access == AccountingData.AccessType.Password;

        public static bool OffIsAllowed => !SecurePrintIsRequired;

        /// <summary>
        /// The cache is static and shared by every instance: the query runs on the first read, and
        /// its result holds until ResetOptions clears it. Only a returned 1 means required.
        /// </summary>
        public static bool SecurePrintIsRequired
        {
            get
            {
                if (!_SecurePrintIsRequired.HasValue)
                {
                    var i = 0;
                    SnmpDllCaller.Call("Dorrelor.User.SecurePrintRequired", ref i);
                    _SecurePrintIsRequired = i == 1;
                }

                return _SecurePrintIsRequired.Value;
            }
        }

        public override void ResetOptions()
        {
            _SecurePrintIsRequired = null;
        }

        public override bool IsValid()
        {
            // && binds tighter than ||, so a PIN is always valid, User only with password access,
            // and off only when secure print is not required.
            if (IsPIN || IsUser && UserIsAllowed || IsOff && OffIsAllowed)
                return true;
            return false;
        }

        public override bool MakeValid()
        {
            if (IsValid())
                return true;
            // Off is preferred over User and no PIN is ever made up, so when neither is allowed
            // the value stays as it was and false is returned.
            if (OffIsAllowed)
                SetOff();
            else if (UserIsAllowed) SetUser();
            return IsValid();
        }
    }
}
