/*
 * Holds a list of page sizes and finds entries by exact name or by size within a tolerance, and
 * adds entries only when no duplicate name or size exists. A size lookup with no same-named match
 * falls back to a name lookup, so both lookups return elements stored in this list rather than new
 * objects. EnforceOrder runs on every element that a name lookup returns.
 */
using System.Collections.Generic;
using System.IO;

namespace ObvoVio.PrinterExtension
{
    public class PageSizeList : List<PageSize>
    {
        public PageSizeList() : base() { }
        public PageSizeList(List<PageSize> collection) : base(collection) { }

        public PageSize PageSizeFromName(string Name)
        {
            if (Name == null) return null;

            if (HelperMethods.IsNullOrWhiteSpace(Name)) return null;

            // Names are compared ordinally and case-sensitively; the first matching entry wins,
            // and EnforceOrder runs on that stored element before it is returned.
            foreach (var ps in this)
                if (Name.Equals(ps.Name))
                {
                    ps.EnforceOrder();
                    return ps;
                }

            return null;
        }

        public PageSize PageSizeFromSize(PageSize PS, uint Tolerance)
        {
            if (PS == null)
                return null;

            List<PageSize> Sizes = new List<PageSize>();
            // An entry that passes IsSameSize and also has the same Name is returned at once,
            // without EnforceOrder; every other size match is kept in list order.
            foreach (var ps in this)
                if (PS.IsSameSize(ps, Tolerance))
                    if (PS.Name.Equals(ps.Name))
                        // exact name match - fits within tolerance
                        return ps;
                    else
                        // otherwise just memorize this
                        Sizes.Add(ps);

            if (Sizes.Count > 0)
            {
                // if we were a non exact name match use the last one of them as windows sorts them alphabetically
                PageSize PageSize = new PageSize(Sizes[Sizes.Count - 1]);
                PageSize.EnforceOrder();
                // The copy only supplies the name; the lookup returns the first stored entry with
                // that name, not the copy.
                return PageSizeFromName(PageSize.Name);
            }

            return null;
        }

        public override string ToString()
        {
            var output = new StringWriter();

            output.WriteLine("PageSizeList:");
            foreach (PageSize p in this)
                output.WriteLine("\t" + p.ToString());

            return output.ToString();
        }

        public void AddIfUniqueName(PageSize ps)
        {
            foreach (var elem in this)
                if (ps.Name.Equals(elem.Name))
                    return;

            Add(ps);
        }
        public void AddIfUniqueSize(PageSize ps, uint Tolerance)
        {
            foreach (var elem in this)
                if (ps.IsSameSize(elem, Tolerance))
                    return;

            Add(ps);
        }
    }
}
