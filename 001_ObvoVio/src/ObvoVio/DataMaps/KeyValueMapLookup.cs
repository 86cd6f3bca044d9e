namespace ObvoVio.DataMaps
{
    /// <summary>
    /// Lookups in both directions. Each gives false and leaves its ref argument as it was when no
    /// pair matches; with several matching pairs the first added wins.
    /// </summary>
    public abstract partial class KeyValueMap<TK, TV>
    {
        public bool GetKeyFromValue(ref TK key, TV value)
        {
            foreach (var kvd in Map)
            {
                if (kvd.Value.Equals(value))
                {
                    key = kvd.Key;
                    return true;
                }
            }
            return false;
        }

        public bool GetValueFromKey(TK key, ref TV value)
        {
            foreach (var kvd in Map)
            {
                if (kvd.Key.Equals(key))
                {
                    value = kvd.Value;
                    return true;
                }
            }
            return false;
        }

        public bool KeyExists(TK key)
        {
            TV value = default;
            return GetValueFromKey(key, ref value);
        }
    }
}
