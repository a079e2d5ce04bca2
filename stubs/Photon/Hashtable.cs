// Stand-in for ExitGames.Client.Photon.Hashtable: Photon's key/value table, which keeps its entries in insertion order.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; TryGetValue(key, out value); return value; }
            set { base[key] = value; }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                yield return new DictionaryEntry(pair.Key, pair.Value);
            }
        }
    }
}
