/*
 * Keeps key/value pairs in a list in insertion order; Add first removes any entry with the same
 * key, so each key appears at most once.
 */
using System.Collections.Generic;

namespace ObvoVio.DataMaps
{
    public abstract partial class KeyValueMap<TK, TV>
    {
        private readonly List<KeyValuePair<TK, TV>> Map = new List<KeyValuePair<TK, TV>>();

        protected void Remove(TK key)
        {
            foreach (var kvd in Map)
            {
                if (kvd.Key.Equals(key))
                {
                    // Returning right after the removal avoids continuing to enumerate the
                    // modified list.
                    Map.Remove(kvd);
                    return;
                }
            }
        }

        public void Add(TK key, TV value)
        {
            Remove(key);

            Map.Add(new KeyValuePair<TK, TV>(key, value));
        }
    }
}
