/*
 * Reads printer properties through dotted key strings passed to SnmpDllCaller.Call and turns the
 * replies into display text, with labels and words localized through CultureManager. The top-level
 * properties and PrinterInfo query the native side on every access. Media and toner data live in
 * nested classes that fetch all their entries on first use and then keep serving that cached list.
 * A status of zero from Call means success throughout, and a failed optional query is skipped
 * rather than reported.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ObvoVio.Snmp;

namespace ObvoVio
{
  public class LanvaTra
  {
    /// <summary>
    /// Status of the most recent Call made by any member of this instance, where 0 means success.
    /// Each query overwrites it, and the getters below compute their results from their own local
    /// checks.
    /// </summary>
    int ReturnInt = 0;
    /// <summary>
    /// A blank name falls back to the IP address, and the status of that second call is ignored.
    /// The result can therefore still be "", since Call turns a null reply into "". If the name
    /// query itself fails, the getter returns "".
    /// </summary>
    public string PrinterName
    {
      get
      {
        string s;
        ReturnInt = SnmpDllCaller.Call("Printer.Name", out s);
        if (ReturnInt == 0)
        {
          if (!PrinterExtension.HelperMethods.IsNullOrWhiteSpace(s))
          {
            return s;
          }

          // If Printer.Name is empty , return Ip address instead:
          SnmpDllCaller.Call("Printer.IpAddress", out s);
          return s;
        }

        return "";
      }
    }

    /// <summary>
    /// Returns the raw state string from the device, or "" when the query fails.
    /// </summary>
    public string CurrentPrinterState
    {
      get
      {
        string state;
        ReturnInt = SnmpDllCaller.Call("Dorrelor.PrinterState", out state);

        if (ReturnInt == 0)
        {
          return state;
        }

        return "";
      }
    }

    /// <summary>
    /// Builds one tab-indented "label: value" line per attribute, with each label localized. Only a
    /// failed name query counts as no connection and returns at once. Each later attribute is
    /// appended only when its query succeeds and is non-empty.
    /// </summary>
    public string PrinterInfo()
    {
      string strOut = "";

      ReturnInt = SnmpDllCaller.Call("Printer.Name", out string printerName);
      if (ReturnInt != 0)
      {
        strOut = "\n" + PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.PrinterStatus_NoConnection);
        return strOut;
      }

      // Length can be read safely here because Call replaces a null reply with "".
      if (printerName.Length > 0)
      {
        strOut += "\n\t" + PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.PrinterInfo_Name_Name) + ": " + printerName;
      }

      ReturnInt = SnmpDllCaller.Call("Printer.IpAddress", out string strTemp);
      if (ReturnInt == 0 && strTemp.Length > 0)
      {
        string temp = "\n\t" + PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.PrinterInfo_HostIpAddress_Name) + ": " + strTemp;
        strOut += temp;
      }

      ReturnInt = SnmpDllCaller.Call("Printer.Description", out strTemp);
      if (ReturnInt == 0 && strTemp.Length > 0)
      {
        string temp = "\n\t" + PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.PrinterInfo_Description_Name) + ": " + strTemp;
        strOut += temp;
      }

      ReturnInt = SnmpDllCaller.Call("Printer.MacAddress", out strTemp);
      if (ReturnInt == 0 && strTemp.Length > 0)
      {
        string temp = "\n\t" + PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.PrinterInfo_MACaddress_Name) + ": " + strTemp;
        strOut += temp;
      }

      ReturnInt = SnmpDllCaller.Call("Printer.Location", out strTemp);
      if (ReturnInt == 0 && strTemp.Length > 0)
      {
        string temp = "\n\t" + PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.PrinterInfo_Location_Name) + ": " + strTemp;
        strOut += temp;
      }

      ReturnInt = SnmpDllCaller.Call("Printer.SnmpCommunity", out strTemp);
      if (ReturnInt == 0 && strTemp.Length > 0)
      {
        string temp = "\n\t" + PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.PrinterInfo_SnmpCommunity_Name) + ": " + strTemp;
        strOut += temp;
      }

      // This is reached when every query succeeded but all values were empty; that case also
      // reports no connection.
      if (strOut.Length <= 0)
      {
        strOut = "\n" + PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.PrinterStatus_NoConnection);
      }

      return strOut;
    }

    public bool AnonymousUserColorAllowed
    {
      get
      {
        // Temp starts at 0, so a failed call reads as not allowed; any non-zero value means
        // allowed.
        int Temp = 0;
        ReturnInt = SnmpDllCaller.Call("Dorrelor.User.Anonymous.ColorAllowed", ref Temp);
        return (Temp == 0) ? false : true;
      }
    }

    public bool AnonymousUserMonoAllowed
    {
      get
      {
        int Temp = 0;
        ReturnInt = SnmpDllCaller.Call("Dorrelor.User.Anonymous.MonoAllowed", ref Temp);
        return (Temp == 0) ? false : true;
      }
    }

    public readonly AllMediaData MediaData = new AllMediaData();

    /// <summary>
    /// Lazily fetched media list. The first access to MediaCount or MediaStatus runs Acquire, and
    /// later accesses reuse the cached list.
    /// </summary>
    public class AllMediaData
    {
      public List<OneMediaData> MediaDataList = new List<OneMediaData>();
      /// <summary>
      /// Set only at the end of Acquire and never cleared, so the media list is fetched once per
      /// instance.
      /// </summary>
      private bool IsAcquired = false;

      /// <summary>
      /// Reads the count, then the name, size and capacity of each device index. An entry whose
      /// name query fails is dropped, so list positions can shift. For example, with count 3 and
      /// index 1 failing, list[1] holds device entry 2. A failed size or capacity query leaves that
      /// field "".
      /// </summary>
      private void Acquire()
      {
        MediaDataList = new List<OneMediaData>();

        int media_count = 0;

        int ReturnInt = SnmpDllCaller.Call("Dorrelor.Media.Current.Count", ref media_count);
        if (ReturnInt != 0)
        {
          // A failed count query leads to an empty list, which is still marked as acquired.
          media_count = 0;
        }

        for (int i = 0; i < media_count; i++)
        {
          ReturnInt = SnmpDllCaller.Call($"Dorrelor.Media.Current.{i}.MediaName", out string strData);
          if (ReturnInt == 0)
          {
            OneMediaData Data = new OneMediaData(strData);

            ReturnInt = SnmpDllCaller.Call($"Dorrelor.Media.Current.{i}.Size", out strData);
            if (ReturnInt == 0)
            {
              Data.Size = strData;
            }

            ReturnInt = SnmpDllCaller.Call($"Dorrelor.Media.Current.{i}.Capacity", out strData);
            if (ReturnInt == 0)
            {
              Data.Capacity = strData;
            }

            MediaDataList.Add(Data);
          }
        }

        IsAcquired = true;
      }

      public int MediaCount
      {
        get
        {
          if (!IsAcquired)
          {
            Acquire();
          }

          return MediaDataList.Count;
        }
      }

      /// <summary>
      /// Builds "&lt;translated name&gt; &lt;size&gt;: &lt;capacity&gt;", with the English unit
      /// word in the size replaced by its localized short form. For example, Size "8.5 x 11 inches"
      /// with Capacity "Full" gives "&lt;name&gt; 8.5 x 11 &lt;in&gt;: Full". Empty parts and their
      /// separators are left out, and an index out of range returns "".
      /// </summary>
      public string MediaStatus(int index)
      {
        if (!IsAcquired)
        {
          Acquire();
        }

        if (index < 0 || index >= MediaDataList.Count)
        {  // Invalid:
          return "";
        }

        var Info = MediaDataList[index];
        string Msg = "";

        string Temp = PrinterExtension.Localize.CultureManager.Translate(Info.Name);
        Msg += Temp;

            Temp = Info.Size;
            string Units;
            // "inches" is tested first, so a size containing both unit words only has "inches"
            // replaced. An empty localized unit leaves the English word in place.
            if (Temp.Contains("inches"))
            {
          Units = PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.MeasurementUnits_Inches_Short_Name);
          if (Units.Length > 0)
          {
            Temp = Temp.Replace("inches", Units);
          }
        }
            else if (Temp.Contains("mm"))
            {
          Units = PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.MeasurementUnits_Millimeters_Short_Name);
          if (Units.Length > 0)
          {
            Temp = Temp.Replace("mm", Units);
          }
        }
            if (Temp.Length > 0)
            {
              Msg += " " + Temp;
            }

            Temp = Info.Capacity;
            if (Temp.Length > 0)
            {
              Msg += ": " + Temp;
            }
        return Msg;
      }

      /// <summary>
      /// Reads MediaDataList directly. Before the first acquisition the list is empty, so this
      /// prints Count 0 and the loop never reaches the MediaStatus call that would trigger a fetch.
      /// </summary>
      public override string ToString()
      {
        StringBuilder s = new StringBuilder();
        s.Append("MediaInfo:");
        s.Append("  Count: " + MediaDataList.Count.ToString());

        // Include display text translation:
        int index = 0;
        foreach (var Data in MediaDataList)
        {
          s.Append("\n\t" + Data.ToString() + ", \"" + MediaStatus(index) + "\"");
          index++;
        }

        return s.ToString();
      }

      /// <summary>
      /// Holds the raw strings as reported by the device; Size and Capacity default to "" so they
      /// can be concatenated without null checks.
      /// </summary>
      public class OneMediaData
      {
        public string Name;
        public string Size = "";
        public string Capacity = "";

        public OneMediaData(string name)
        {
          Name = name;
        }

        public override string ToString()
        {
          return Name + ":" + "  Size: " + Size.ToString() + ", Capacity: " + Capacity.ToString();
        }
      }

    }

    public readonly AllTonerData TonerData = new AllTonerData();

    /// <summary>
    /// Lazily fetched toner list; the first TonerLevel call runs Acquire, and later calls reuse the
    /// cached data.
    /// </summary>
    public class AllTonerData
    {
      public List<OneTonerData> TonerDataList = new List<OneTonerData>();
      private bool IsAcquired = false;

      /// <summary>
      /// Reads the count, then each cartridge's name, level and maximum capacity. Entries whose
      /// name query fails are dropped. A failed Level query leaves Level at 0, which TonerLevel
      /// reports as empty.
      /// </summary>
      private void Acquire()
      {
        TonerDataList = new List<OneTonerData>();

        int toner_count = 0;

        int ReturnInt = SnmpDllCaller.Call("Dorrelor.Toner.Count", ref toner_count);
        if (ReturnInt != 0)
        {
          toner_count = 0;
        }

        for (int i = 0; i < toner_count; i++)
        {
          ReturnInt = SnmpDllCaller.Call($"Dorrelor.Toner.{i}.Name", out string strData);
          if (ReturnInt == 0)
          {
            OneTonerData Data = new OneTonerData(strData);

            int intData = 0;
            ReturnInt = SnmpDllCaller.Call($"Dorrelor.Toner.{i}.Level", ref intData);
            if (ReturnInt == 0)
            {
              Data.Level = intData;
            }

            intData = 0;
            ReturnInt = SnmpDllCaller.Call($"Dorrelor.Toner.{i}.MaxCapacity", ref intData);
            if (ReturnInt == 0)
            {
              Data.MaxCapacity = intData;
            }

            TonerDataList.Add(Data);
          }
        }

        IsAcquired = true;
      }

      /// <summary>
      /// Maps a colour letter to a list position only for a list of 1 entry (K only) or 4 entries
      /// (C, M, Y, K in that order). Any other count or letter returns "". The level is then
      /// decoded from the device's sentinel values or turned into a percentage.
      /// </summary>
      public string TonerLevel(string CMYKname)
      {
        if (!IsAcquired)
        {
          Acquire();
        }

        OneTonerData DataIdx = null;

        if (TonerDataList.Count == 1)
        {
          if (CMYKname == "K")
          {
            DataIdx = TonerDataList[0];
          }
        }
        else if (TonerDataList.Count == 4)
        {
          if (CMYKname == "C") { DataIdx = TonerDataList[0]; }
          if (CMYKname == "M") { DataIdx = TonerDataList[1]; }
          if (CMYKname == "Y") { DataIdx = TonerDataList[2]; }
          if (CMYKname == "K") { DataIdx = TonerDataList[3]; }
        }

        if (DataIdx == null)
        {
          return "";
        }

        if (DataIdx.Level == 0)
        {
          return PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.TonerLevel_Empty);
        }

        if (DataIdx.Level == -1)      // Capacity unknown = -1
        {
          return "";
        }

        if (DataIdx.Level == -3)      // OK = -3
        {
          return PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.TonerLevel_OK);
        }

        if (DataIdx.Level == -2)      // Some Remaining = -2
        {
          // When the level is -2, only a maximum capacity of -2 reports OK; any other maximum
          // capacity reports Empty.
          if (DataIdx.MaxCapacity == -2)  // Unknown Capacity = -2
          {
            return PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.TonerLevel_OK);
          }
          else
          {
            return PrinterExtension.Localize.CultureManager.Get(PrinterExtension.Localize.StringIds.TonerLevel_Empty);
          }
        }

        if (DataIdx.Level > 0)
        {
          if (DataIdx.MaxCapacity > 0)
          {
            // Integer division truncates the percentage. For example, Level 37 with MaxCapacity
            // 120 gives 3700 / 120 = 30%.
            return (DataIdx.Level * 100 / DataIdx.MaxCapacity).ToString() + "%";
          }
          else
          {
            return DataIdx.Level.ToString();
          }
        }

        // Negative levels other than -1, -2 and -3 fall through to "".
        return "";
      }

      /// <summary>
      /// The count and entries are written before the TonerLevel calls run. On an instance not yet
      /// acquired, they therefore show the empty list, while the display levels come from the fetch
      /// that the first TonerLevel call triggers.
      /// </summary>
      public override string ToString()
      {
        StringBuilder s = new StringBuilder();
        s.Append("TonerInfo:");
        s.Append("  Count: " + TonerDataList.Count.ToString());
        foreach (var Data in TonerDataList)
        {
          s.Append("\n\t" + Data.ToString());
        }

        s.Append("\n\tDisplay Levels:");
        s.Append("  C: \"" + TonerLevel("C") + "\"");
        s.Append("  M: \"" + TonerLevel("M") + "\"");
        s.Append("  Y: \"" + TonerLevel("Y") + "\"");
        s.Append("  K: \"" + TonerLevel("K") + "\"");

        return s.ToString();
      }

      /// <summary>
      /// Level and MaxCapacity hold the raw device integers, including the negative sentinels that
      /// TonerLevel decodes.
      /// </summary>
      public class OneTonerData
      {
        public string Name;
        public int Level;
        public int MaxCapacity;

        public OneTonerData(string name)
        {
          Name = name;
        }

        public override string ToString()
        {
          return Name + ":" + "  Level: " + Level.ToString() + ", MaxCapacity: " + MaxCapacity.ToString();
        }
      }

    }

  }
}
