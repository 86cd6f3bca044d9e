/*
 * Routes every printer request through one native entry point, LorvaRa in ObvoVio-snmp.dll, which
 * takes a dotted key string and returns a status plus a string output and an integer output. The
 * Call overloads differ only in which outputs the caller keeps. The helpers build keys for
 * connecting, searching, settings and lists. Zero means success, GetErrorString turns other codes
 * into text, and the list helpers walk numbered keys until a call fails, treating status 1413 as
 * the normal end.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObvoVio.Snmp
{
  public static class SnmpDllCaller
  {
    /// <summary>
    /// Replaces a null string output with "", so every caller can read Length or concatenate
    /// without null checks.
    /// </summary>
    private static int LorvaRa(string KeyString, out string s, ref int Int)
    {
      int RetVal = SnmpNativeMethods.LorvaRa(KeyString, out s, ref Int);

      if (s == null)
      {
        s = "";
      }

      return RetVal;
    }

    public static int Call(string KeyString, out string s, ref int Int)
    {
      return LorvaRa(KeyString, out s, ref Int);
    }

    public static int Call(string KeyString, out string s)
    {
      int Int = 0;
      return LorvaRa(KeyString, out s, ref Int);
    }

    public static int Call(string KeyString, ref int Int)
    {
      string s;
      return LorvaRa(KeyString, out s, ref Int);
    }

    public static int Call(string KeyString)
    {
      int Int = 0;
      string s;
      return LorvaRa(KeyString, out s, ref Int);
    }

    /// <summary>
    /// The community and MAC keys are sent before Printer.Set, so the native side has them when the
    /// set request runs; their statuses are ignored and only the set status is returned. MacAddress
    /// is overwritten only when the set succeeds and a non-blank MAC is then read back. Otherwise
    /// it keeps the caller's value.
    /// </summary>
    public static int ConnectToPrinter(string ipAddress, string snmpCommunity, ref string MacAddress)
    {
      // ipAddress:  IP Address of the printer to be connected.
      // snmpCommunity:  SNMP Community String of printer.  If empty "" it will assume "public".
      // MacAddress: If printer is found, the MacAddress of found printer will be returned in MacAddress.

      // Returns 0 for found, and gets MacAddress.
      // Returns non-zero if printer is not found.

      int ReturnInt = 0;

      if (snmpCommunity.Length < 1)
      {
        snmpCommunity = "public";
      }

      Call($"SnmpCommunity.{snmpCommunity}", out string stringOut, ref ReturnInt);

      // Try to connect:
      if (!string.IsNullOrWhiteSpace(MacAddress))
      {
        Call($"MacAddress.{MacAddress}", out stringOut, ref ReturnInt);
      }
      int Ret = Call($"Printer.Set.{ipAddress}");

      string macAddress;
      if (Ret == 0 && Call($"Printer.MacAddress", out macAddress) == 0 && !string.IsNullOrWhiteSpace(macAddress))
      {
        // Refresh to new mac address.
        MacAddress = macAddress;
      }

      return Ret;
    }

    /// <summary>
    /// Sets the community (defaulting to "public" when empty) before the search key, and returns
    /// only the search status.
    /// </summary>
    public static int SearchForPrinters(string snmpCommunity)
    {
      if( snmpCommunity.Length < 1 )
      {
        snmpCommunity = "public";
      }

      Call("SnmpCommunity." + snmpCommunity );

      int RetVal = Call("Printers.Search.DORRELOR");

      return RetVal;
    }

    public static int FetchDataForPreferencesUserInterface()
    {
      int RetVal = Call(string.Format("Dorrelor.Fetch.UserInterface"));
      return RetVal;
    }

    /// <summary>
    /// On failure the header is reset to "", so it never keeps a stale or partial value.
    /// </summary>
    public static void GetSolvaLia(ref string header)
    {
      int RetVal = Call("SolvaLia.Get", out header);
      if( RetVal != 0 )
      {
        header = "";
      }
    }

    /// <summary>
    /// The value is appended after a dot without escaping, so any dots or spaces it contains become
    /// part of the key.
    /// </summary>
    public static void SetSolvaLiaItem(string dataName, string value)
    {
      // Something like: "SolvaLia.Set.stagenote1.Test Message 1"
      string req = "SolvaLia.Set." + dataName + "." + value;
      int RetVal = Call(req);
    }

    /// <summary>
    /// Asks the native side for the message of a code, falling back to a generic text such as
    /// "Error 42" when that lookup fails.
    /// </summary>
    public static string GetErrorString(int error)
    {
      int Ret = Call($"Error.{error}", out string strOut);

      if (Ret == 0)
      {
        return strOut;
      }

      return $"Error {error}";
    }

    /// <summary>
    /// Reads KeyString.0.Name, KeyString.1.Name and so on until a call fails. Status 1413 returns
    /// 0; any other failure returns its code with the items gathered so far. For example, if items
    /// 0 and 1 succeed and item 2 returns 1413, the list holds two strings and the result is 0.
    /// </summary>
    public static int GetList(string KeyString, string Name, ref List<string> StrList)
    {
      // Returns error code

      StrList.Clear();
      int counter = 0;

      int RetVal = 0;
      while (RetVal == 0)
      {
        string strKey = $"{KeyString}.{counter}.{Name}";
        RetVal = Call(strKey, out string strOut);
        if (RetVal == 0)
        {
          StrList.Add(strOut);
          counter++;
        }
        else
        {
          if (RetVal == 1413)
          {
            RetVal = 0;
          }

          break;
        }
      }

      return RetVal;
    }

    public static List<string> GetList(string KeyString, string Name)
    {
      List<string> StrList = new List<string>();
      GetList(KeyString, Name, ref StrList);
      return StrList;
    }

    /// <summary>
    /// For each position, reads the item name and then its Index key; a non-numeric index becomes
    /// 0. A failed Index query ends the loop just like a failed name query. Status 1413 returns 0,
    /// any other failure returns 1 instead of the native code, and names are trimmed.
    /// </summary>
    public static int GetIndexedList(string KeyString, string ItemName, ref List<IndexedString> StrList)
    {
      // Returns error code

      StrList.Clear();
      int counter = 0;
      int index = 0;

      int RetVal = 0;
      while (RetVal == 0)
      {
        // Get item name:
        string strKey = $"{KeyString}.{counter}.{ItemName}";
        RetVal = Call(strKey, out string strOut);
        if (RetVal == 0)
        {
          index = 0;

          // Get index:
          strKey = $"{KeyString}.{counter}.{"Index"}";
          RetVal = Call(strKey, out string innerStrOut);

          if (RetVal == 0)
          {
            try
            {
              index = Convert.ToInt32(innerStrOut);
            }
            catch { index = 0; }  // Ignore error; proceed with index = 0.
          }
        }

        if (RetVal == 0)
        {
          StrList.Add(new IndexedString(strOut.Trim(), index));
          counter++;
        }
        else
        {
          if (RetVal == 1413)
          {
            return 0;
          }

          return 1;
        }
      }

      return RetVal;
    }

    /// <summary>
    /// Convenience form that discards the status, so a failure looks the same as a short or empty
    /// list.
    /// </summary>
    public static List<IndexedString> GetIndexedList(string KeyString, string Name)
    {
      List<IndexedString> StrList = new List<IndexedString>();
      GetIndexedList(KeyString, Name, ref StrList);
      return StrList;
    }

    //---------------------------------------------------------------------------
    internal static class SnmpNativeMethods
    {
      //---------------------------------------------------------------------------
      // Import DLL functions
      //

      // Folder where Printer DLL is located
      private const string DllFolder = "";

      // Printer DLL's name
      private const string DllName = "ObvoVio-snmp.dll";

      /// <summary>
      /// With an empty folder this is a bare file name, so the library is found through the normal
      /// DLL search.
      /// </summary>
      private const string DLL_LOCATION = DllFolder + DllName;

      /// <summary>
      /// The key is sent as a wide string, the string output comes back as a BSTR that the
      /// marshaler converts, and the integer is passed both ways by reference.
      /// </summary>
      [DllImport(DLL_LOCATION, EntryPoint = "LorvaRa")]
      internal static extern int LorvaRa([MarshalAs(UnmanagedType.LPWStr)] string KeyString, [MarshalAs(UnmanagedType.BStr)] out string s, ref int Int);
    }
  }
}
