// Stand-in for the Photon client library's Hashtable (ExitGames.Client.Photon; the library is not on this
// machine): a dictionary whose indexer answers null for a missing key, as the real one does.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}

		/// <summary>Copies the entries of changes into this table; a null value removes its key.</summary>
		internal void Merge(Hashtable changes)
		{
			if (changes == null || ReferenceEquals(changes, this)) return;
			foreach (KeyValuePair<object, object> pair in changes)
			{
				if (pair.Value == null) Remove(pair.Key);
				else base[pair.Key] = pair.Value;
			}
		}
	}
}
