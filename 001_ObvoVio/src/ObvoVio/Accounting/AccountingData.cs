/*
 * Keeps the printer's accounting settings for users, projects and departments and reads them
 * through SnmpDllCaller using "Dorrelor." OID strings. Initialize replaces the three static
 * AccountData instances and the task controllers that run their FetchNameList.
 * FetchAccountingStartup then reads the anonymous permissions and each category's Default, Prompt
 * and Access, and asks the device to fetch chosen account indexes. Each AccountData keeps a full
 * NameList, a FetchedList copied back from the device after fetch requests, and a cache of names
 * that already passed validation. Lookups search FetchedList first, wait on the category's
 * controller when its NameList is not ready, and then search NameList.
 */
using ObvoVio.PrinterExtension;
using ObvoVio.Snmp;
using Milatec.Log;
using Milatec.Sort;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System;
using ObvoVio.PrinterExtension.Localize;
using System.Globalization;

namespace ObvoVio.Accounting
{
  public static class AccountingData
  {
    /// <summary>
    /// Access is cast from the integer the device returns, so the declaration order is the wire
    /// value: 0 is Unknown, 1 None, 2 Required, 3 Dropdown and 4 Password.
    /// </summary>
    public enum AccessType { Unknown, None, Required, Dropdown, Password };

    public static AccountData Users = new AccountData("User");
    public static AccountData Projects = new AccountData("Project");
    public static AccountData Departments = new AccountData("Department");

    public static bool AnonymousIsAllowedToUseColor = false;
    public static bool AnonymousIsAllowedToUseMonochrome = false;

    /// <summary>
    /// Each controller is bound to FetchNameList of the AccountData instance present when it is
    /// built, so Initialize rebuilds both together; replacing Users alone would leave the
    /// controller filling the NameList of the discarded instance.
    /// </summary>
    public static TaskController FetchUserListTaskController = new TaskController(Users.FetchNameList, "FetchUserListController");
    public static TaskController FetchProjectListTaskController = new TaskController(Projects.FetchNameList, "FetchProjectListController");
    public static TaskController FetchDepartmentListTaskController = new TaskController(Departments.FetchNameList, "FetchDepartmentListController");

    /// <summary>
    /// Call before use.
    /// </summary>
    public static void Initialize()
    {
      // Reset data
      Users = new AccountData("User");
      Projects = new AccountData("Project");
      Departments = new AccountData("Department");

      AnonymousIsAllowedToUseColor = false;
      AnonymousIsAllowedToUseMonochrome = false;

      // Reset the task controllers
      FetchUserListTaskController = new TaskController(Users.FetchNameList, "FetchUserListController");
      FetchProjectListTaskController = new TaskController(Projects.FetchNameList, "FetchProjectListController");
      FetchDepartmentListTaskController = new TaskController(Departments.FetchNameList, "FetchDepartmentListController");
    }

    /// <summary>
    /// Call before exit.
    /// </summary>
    public static void StopBackgroundAccountingTasks()
    {
      // Controllers are reached with null checks here.
      FetchUserListTaskController?.Stop();
      FetchProjectListTaskController?.Stop();
      FetchDepartmentListTaskController?.Stop();
    }

    /// <summary>
    /// Builds a multi-line text dump of the permissions and all three categories, using
    /// AccountData.ToString for the category lines.
    /// </summary>
    public static string ToString()
    {
      var sb = new System.Text.StringBuilder();
      sb.Append("Accounting Data:");
      sb.Append("\n\t AnonymousIsAllowedToUseColor: " + AnonymousIsAllowedToUseColor.ToString());
      sb.Append("\n\t AnonymousIsAllowedToUseMonochrome: " + AnonymousIsAllowedToUseMonochrome.ToString());
      sb.Append("\n\t " + Users.ToString());
      sb.Append("\n\t " + Projects.ToString());
      sb.Append("\n\t " + Departments.ToString());
      return sb.ToString();
    }

    /// <summary>
    /// Reads the anonymous permissions and account constants from the device
    /// and fetches the accounts with the given OID indexes.
    /// </summary>
    public static int FetchAccountingStartup(List<int> UserOids, List<int> ProjectOids, List<int> DepartmentOids)
    {
      // The controllers are reset before any device reads, so that later waits in Options,
      // OidIndex and Fetch refer to a fresh run of FetchNameList.
      FetchUserListTaskController.Reset();
      FetchProjectListTaskController.Reset();
      FetchDepartmentListTaskController.Reset();

      string oid;
      int iAllowed = 0;
      oid = "Dorrelor.User.Anonymous.MonoAllowed";
      // A nonzero return from Call is an error; a failed read counts as not allowed, and only a
      // device value of exactly 1 grants permission.
      if (SnmpDllCaller.Call(oid, ref iAllowed) != 0)
        iAllowed = 0;
      AnonymousIsAllowedToUseMonochrome = (iAllowed == 1);

      iAllowed = 0;
      oid = "Dorrelor.User.Anonymous.ColorAllowed";
      if (SnmpDllCaller.Call(oid, ref iAllowed) != 0)
        iAllowed = 0;
      AnonymousIsAllowedToUseColor = (iAllowed == 1);

      // The Access values read here decide UsesList, which gates every list operation below.
      Users.AquireConstants();
      Projects.AquireConstants();
      Departments.AquireConstants();

      // A single fetch request covers all three categories; a category with no indexes is left
      // out, and nothing is sent when all lists are empty. For example, users {3, 7}, no projects
      // and department {2} give "Dorrelor.Fetch.Accounting.User.3.7.Department.2".
      if (UserOids.Count > 0 || ProjectOids.Count > 0 || DepartmentOids.Count > 0)
      {
        var sb = new StringBuilder();
        sb.Append("Dorrelor.Fetch.Accounting");
        int err;
        if (UserOids.Count > 0)
        {
          sb.Append(".User");
          foreach (int index in UserOids)
            sb.AppendFormat(".{0}", index);
        }
        if (ProjectOids.Count > 0)
        {
          sb.Append(".Project");
          foreach (int index in ProjectOids)
            sb.AppendFormat(".{0}", index);
        }
        if (DepartmentOids.Count > 0)
        {
          sb.Append(".Department");
          foreach (int index in DepartmentOids)
            sb.AppendFormat(".{0}", index);
        }
        oid = sb.ToString();
        err = SnmpDllCaller.Call(oid);
        // FetchedList is refreshed only on success and only for the categories that were part of
        // the request.
        if (err == 0)
        {
          if (UserOids.Count > 0)
            Users.UpdateFetchedList();
          if (ProjectOids.Count > 0)
            Projects.UpdateFetchedList();
          if (DepartmentOids.Count > 0)
            Departments.UpdateFetchedList();
        }
      }
      // Returns 0 on every path; errors from AquireConstants and the fetch call do not change the
      // result.
      return 0;
    }

    /// <summary>
    /// Account data for one category, whose DataType string ("User", "Project" or "Department") is
    /// inserted into every OID it builds and selects its static task controller.
    /// </summary>
    public class AccountData
    {
      public AccountData(string dataType)
      {
        DataType = dataType;
      }
      public readonly string DataType = "";

      /// <summary>
      /// Sorted copy of NameList names, rebuilt lazily; _SortCulture records the culture it was
      /// sorted with.
      /// </summary>
      private List<string> _Options;
      private CultureInfo _SortCulture;

      /// <summary>
      /// The list of current and previous accounts for use in accounting dropdown menues.
      /// </summary>
      public List<string> Options
      {
        get
        {
          // Categories whose Access is not Dropdown or Password have no dropdown list.
          if (UsesList == false)
            return null;

          // A change of the current culture drops the cache so the names are sorted again under
          // the new culture.
          if (ObvoVio.PrinterExtension.Localize.CultureManager.CurrentCultureInfo.Equals(_SortCulture) == false)
            _Options = null;

          if (this._Options == null)
          {
            var names = new List<string>();
            /* Wait for the NameList task to complete */
            if (FetchNameListTaskController.IsCompleted == false)
            {
              try
              {
                // If waiting fails, the list is built from whatever NameList holds at this moment,
                // possibly empty.
                FetchNameListTaskController.WaitTask.RunSynchronously();
              }
              catch { }// Just catch and drop if TaskController can't start
            }
            foreach (IndexedString idxStr in NameList)
              names.Add(idxStr.Str);

            Stopwatch sw;

            sw = new Stopwatch();
            sw.Start();
            try
            {
              // The culture is recorded before sorting, so even if the sort throws, the list is
              // cached as it stands and is not rebuilt until the culture changes.
              _SortCulture = CultureManager.CurrentCultureInfo;
              IComparer<string> comparer = new StringNumericComparer(_SortCulture);
              names.Sort(comparer);
            }
            catch (Exception e) { MilatecExceptionHandler.Show(e); }
            sw.Stop();

            this._Options = names;
          }
          return this._Options;
        }
      }

      /// <summary>
      /// Gets the Index value basrd on the string name.
      /// <para>Uses the cached data if possible.</para>
      /// <para>Searches the NameList if it needs to</para>
      /// </summary>
      public int OidIndex(string name)
      {
        // Finds an index without asking the device: returns -1 for non-list categories, blank
        // names, a failed wait or a name missing from both lists. Names must match exactly under
        // invariant comparison.
        if (UsesList == false)
          return -1;
        if (name.IsNullOrWhiteSpace())
          return -1;

        // First try to find the change in the fetched list sent back from the device
        foreach (IndexedString idxStr in FetchedList)
        {
          if (string.Compare(idxStr.Str, name, StringComparison.InvariantCulture) == 0)
            return idxStr.Index;
        }

        if (FetchNameListTaskController.IsCompleted == false)
        {
          try
          {
            FetchNameListTaskController.WaitTask.RunSynchronously();
          }
          catch { return -1; }// Just catch and drop if TaskController can't start
        }
        // Next try to find the change in the current name list that lives on the PC
        foreach (IndexedString idxStr in NameList)
        {
          if (string.Compare(idxStr.Str, name, StringComparison.InvariantCulture) == 0)
            return idxStr.Index;
        }

        return -1; // When not found
      }

      /// <summary>
      /// Gets the Index value basrd on the string name.
      /// <para>Always requests the device to do the search.</para>
      /// </summary>
      int Fetch(string name)
      {
        // Unlike OidIndex, a name found in NameList is also requested from the device, FetchedList
        // is refreshed, and the index is returned only if the name then appears there.
        if (UsesList == false)
          return -1;
        if (name.IsNullOrWhiteSpace())
          return -1;

        // First try to find in the fetched list sent back from the device
        foreach (IndexedString idxStr in FetchedList)
        {
          if (string.Compare(idxStr.Str, name, StringComparison.InvariantCulture) == 0)
            return idxStr.Index;
        }

        if (FetchNameListTaskController.IsCompleted == false)
        {
          try
          {
            FetchNameListTaskController.WaitTask.RunSynchronously();
          }
          catch { return -1; }// Just catch and drop if TaskController can't start
        }
        int idx = -1;
        // Next try to find in the current name list that lives on the PC
        foreach (IndexedString idxStr in NameList)
        {
          if (string.Compare(idxStr.Str, name, StringComparison.InvariantCulture) == 0)
          {
            idx = idxStr.Index;
            break;
          }
        }

        // Indexes below 1 are treated as not found and never sent to the device.
        if (idx < 1)
          return -1;

        // After searching the NameList
        string oid;
        int err;
        // For example, "Ann" listed in NameList with index 5 in the User category gives
        // "Dorrelor.Fetch.Accounting.User.5".
        oid = "Dorrelor.Fetch.Accounting." + DataType + "." + idx.ToString();
        err = SnmpDllCaller.Call(oid);
        if (err != 0)
          return -1;
        UpdateFetchedList();

        foreach (IndexedString idxStr in FetchedList)
        {
          if (string.Compare(idxStr.Str, name, StringComparison.InvariantCulture) == 0)
            return idxStr.Index;
        }

        return -1; // When not found
      }

      /// <summary>
      /// Fetches the list of account names from the device
      /// </summary>
      public int FetchNameList()
      {
        // Two steps: ask the device to build the list ("Dorrelor.Fetch.ProjectList" for projects),
        // then read the "Name" column of "Dorrelor.ProjectList". NameList is replaced only when
        // both succeed, so a failed refresh keeps the previous names.
        if (UsesList == false)
          return 0;

        int err;

        err = SnmpDllCaller.Call("Dorrelor.Fetch." + DataType + "List");
        if (err != 0)
          return err;

        var names = new List<IndexedString>();
        err = SnmpDllCaller.GetIndexedList("Dorrelor." + DataType + "List", "Name", ref names);
        if (err != 0)
          return err;

        // A new list is assigned instead of filling the old one, so readers enumerating the
        // previous list are not affected.
        NameList = names;
        return 0;
      }

      /// <summary>
      /// Copy the data from the Print Driver's "Dorrelor.User" data to this.FetchedList
      /// </summary>
      public int UpdateFetchedList()
      {
        // Reads the "Name" column of the table named after DataType, such as "Dorrelor.User", and
        // replaces FetchedList only on success.
        if (UsesList == false)
          return 0;

        var accountingList = new List<IndexedString>();
        int err = SnmpDllCaller.GetIndexedList("Dorrelor." + DataType, "Name", ref accountingList);
        if (err != 0)
          return err;
        FetchedList = accountingList;
        return 0;
      }

      public override string ToString()
      {
        var sb = new StringBuilder();
        sb.Append("AccountingData  \"" + DataType + "\"");
        sb.Append("\n\t\t Default: \"" + Default + "\"");
        sb.Append("\n\t\t Prompt: \"" + Prompt + "\"");
        sb.Append("\n\t\t Access: " + Access.ToString());
        sb.Append("\n\t\t UsesList: " + UsesList.ToString());
        sb.Append("\n\t\t FetchedList Count: ");
        // A local copy is taken so the count and the enumeration use the same list even if
        // FetchedList is reassigned meanwhile.
        var fetchedList = FetchedList;
        if (fetchedList == null)
          sb.Append("null");
        else
        {
          sb.Append(fetchedList.Count.ToString());
          foreach (var indexedString in fetchedList)
          {
            sb.Append(",  " + indexedString.ToString());
          }
        }
        sb.Append("\n\t\t NameList Count: ");
        if (NameList == null)
          sb.Append("null");
        else
          sb.Append(NameList.Count.ToString());
        sb.Append("\n\t\t Options Count: ");
        if (_Options == null)
          sb.Append("null");
        else
          sb.Append(_Options.Count.ToString());
        return sb.ToString();
      }

      /// <summary>
      /// NameList holds all names the device listed; FetchedList holds entries returned after fetch
      /// requests; ValidatedNames caches accepted entries, with Password entries stored as name and
      /// password joined by a newline.
      /// </summary>
      List<IndexedString> NameList = new List<IndexedString>();
      List<IndexedString> FetchedList = new List<IndexedString>();
      public List<IndexedString> ValidatedNames = new List<IndexedString>();

      public string Default = "";
      public string Prompt = "";
      public AccessType Access;

      public bool UsesList
      {
        get
        {
          return (Access == AccessType.Dropdown) || (Access == AccessType.Password);
        }
      }

      TaskController FetchNameListTaskController
      {
        get
        {
          // Any other DataType is reported through the exception handler and yields null.
          if (DataType == "User")
            return FetchUserListTaskController;
          else if (DataType == "Project")
            return FetchProjectListTaskController;
          else if (DataType == "Department")
            return FetchDepartmentListTaskController;
          MilatecExceptionHandler.Show("ERROR dataType =  \"" + DataType + "\"");
          return null;
        }
      }

      /// <summary>
      /// Reads Default, Prompt and Access in that order and stops at the first error, leaving the
      /// remaining fields unchanged; returns 0 when all three reads succeed.
      /// </summary>
      public int AquireConstants()
      {
        int err;
        string oid;

        oid = string.Format("Dorrelor.{0}.Default", DataType);
        string sfilenameDefault;

        err = SnmpDllCaller.Call(oid, out sfilenameDefault);
        if (err != 0)
          return err;
        Default = sfilenameDefault;

        oid = string.Format("Dorrelor.{0}.Prompt", DataType);
        string sPrompt;
        err = SnmpDllCaller.Call(oid, out sPrompt);
        if (err != 0)
          return err;
        Prompt = sPrompt;

        int iAccess = 0;
        oid = string.Format("Dorrelor.{0}.Access", DataType);
        err = SnmpDllCaller.Call(oid, ref iAccess);
        if (err != 0)
          return err;
        Access = (AccessType)iAccess;

        return err;
      }

      /// <summary>
      /// Used to validate an account name
      /// </summary>
      /// <returns>
      /// 0 if no account is needed, or a required name is not empty
      /// -1 if empty and required
      /// the OID index of the name if found
      /// -1 if Name is not found
      /// </returns>
      public int Validate(string name, string password = "")
      {
        // The result depends only on Access: None and Unknown accept anything, Required needs a
        // non-blank name, and Dropdown and Password need a known account index.
        int err;
        bool ValidatedOK;

        switch (Access)
        {
          case AccessType.None:
            return 0;

          case AccessType.Required:
            // Required checks only that the trimmed name is not empty; the device is not asked.
            if (name.Trim().Length > 0)
              return 0;
            return -1;

          case AccessType.Dropdown:
            name = name.Trim();
            if (name.Length < 1)
              return -1;
            // A cached name is accepted without looking it up again.
            foreach (IndexedString idxStr in ValidatedNames)
            {
              if (string.Compare(idxStr.Str, name, StringComparison.InvariantCulture) == 0)
                return idxStr.Index;
            }

            err = OidIndex(name);
            // Only a positive index counts as valid and is cached; a failed lookup returns -1 and
            // is retried on the next call.
            ValidatedOK = (err > 0);
            if (ValidatedOK)
              ValidatedNames.Add(new IndexedString(name, err));
            return err;

          case AccessType.Password:
            name = name.Trim();
            if (name.Length < 1)
              return -1;
            // A name is cached together with its password, so another password is checked again.
            string nameAndPassword = name + "\n" + password;
            foreach (IndexedString idxStr in ValidatedNames)
            {
              if (string.Compare(idxStr.Str, nameAndPassword, StringComparison.InvariantCulture) == 0)
                return idxStr.Index;
            }

            // The name is fetched from the device first. The name call's result is not checked;
            // only a zero return from the password call validates. For user "Ann" and password "x"
            // the calls are "Dorrelor.User.ValidateName.Ann" and then
            // "Dorrelor.User.ValidatePassword.x".
            err = Fetch(name);
            ValidatedOK = false;
            if (err > 0)
            {
              string oid;
              oid = "Dorrelor." + DataType + ".ValidateName." + name;
              SnmpDllCaller.Call(oid);
              oid = "Dorrelor." + DataType + ".ValidatePassword." + password;
              if (SnmpDllCaller.Call(oid) == 0)
                ValidatedOK = true;
            }
            if (ValidatedOK)
              ValidatedNames.Add(new IndexedString(nameAndPassword, err));
            if (ValidatedOK == false)
              return -1;
            return err;

          // Unknown and any device value outside the enum accept without checks.
          case AccessType.Unknown:
          default:
            return 0;
        }
      }

      /// <summary>
      /// Meaningful only on the User instance; other categories return false. A one-entry cache
      /// answers repeated calls for the same name. Names the device cannot fetch fall back to the
      /// anonymous monochrome permission, and an exception yields false, cached under the empty
      /// name.
      /// </summary>
      public bool UserIsAllowedMonochrome(string name)
      {
        if (DataType != "User")
          return false;
        if (string.Compare(name, LastMonochomeUserName, StringComparison.InvariantCulture) == 0)
          return LastMonochromeUserIsAllowed;

        bool isAllowed;
        try
        {
          var idx = Fetch(name);
          if (idx < 1)
            isAllowed = AnonymousIsAllowedToUseMonochrome;
          else
          {
            int iAllowed = 0;
            string oid;
            oid = "Dorrelor.User.MonoAllowed." + name;
            if (SnmpDllCaller.Call(oid, ref iAllowed) != 0)
              iAllowed = 0;
            isAllowed = (iAllowed == 1);
          }
        }
        catch
        {
          isAllowed = false;
          name = "";
        }
        LastMonochomeUserName = name;
        LastMonochromeUserIsAllowed = isAllowed;
        return isAllowed;
      }

      /// <summary>
      /// Same steps as the monochrome check, with the color OID, the anonymous color permission and
      /// a separate cache.
      /// </summary>
      public bool UserIsAllowedColor(string name)
      {
        if (DataType != "User")
          return false;
        if (string.Compare(name, LastColorUserName, StringComparison.InvariantCulture) == 0)
          return LastColorUserIsAllowed;

        bool isAllowed;
        try
        {
          var idx = Fetch(name);
          if (idx < 1)
            isAllowed = AnonymousIsAllowedToUseColor;
          else
          {
            int iAllowed = 0;
            string oid;
            oid = "Dorrelor.User.ColorAllowed." + name;
            if (SnmpDllCaller.Call(oid, ref iAllowed) != 0)
              iAllowed = 0;
            isAllowed = (iAllowed == 1);
          }
        }
        catch
        {
          isAllowed = false;
          name = "";
        }
        LastColorUserName = name;
        LastColorUserIsAllowed = isAllowed;
        return isAllowed;
      }

      /// <summary>
      /// One-entry caches for the two permission checks. Both names start empty with false, so an
      /// empty name returns false without asking the device until another name has been checked.
      /// </summary>
      bool LastMonochromeUserIsAllowed = false;
      bool LastColorUserIsAllowed = false;
      string LastMonochomeUserName = "";
      string LastColorUserName = "";
    }
  }
}
