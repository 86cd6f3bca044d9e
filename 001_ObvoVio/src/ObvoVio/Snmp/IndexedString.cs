/*
 * Pairs a string with an integer index, as GetIndexedList produces them, and prints itself as
 * index: "text".
 */
namespace ObvoVio.Snmp
{
  public class IndexedString
  {
    public string Str = "";
    public int Index = 0;

    public IndexedString(string str = "", int index = 0)
    {
      Str = str;
      Index = index;
    }

    public override string ToString()
    {
      return Index.ToString() + ": \"" + Str + "\"";
    }
  }

}
