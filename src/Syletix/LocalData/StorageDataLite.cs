using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syletix.LocalData
{
	/// <summary>
	/// Typed key/value store. Values may be float, int, double, bool, string, DateTime, bool[] or
	/// int[]. The lookup is not saved: prepareToSerialize copies it into the parallel lists that
	/// StorageDataLoader writes, and initAfterDeserialize rebuilds it from them after loading.
	/// </summary>
	[Serializable]
	public class StorageDataLite
	{
		/// <summary>
		/// The stored types; the index of a type is its code in the saved data.
		/// </summary>
		internal static readonly Type[] types = new Type[] { typeof(float), typeof(int), typeof(double), typeof(bool), typeof(string), typeof(DateTime), typeof(bool[]), typeof(int[]) };

		[SerializeField]
		internal List<string> _keys = new List<string>();
		[SerializeField]
		internal List<object> _values = new List<object>();

		[NonSerialized]
		Dictionary<string, object> data = new Dictionary<string, object>();

		/// <summary>
		/// The stored value, else the default when the key is missing.
		/// </summary>
		public void getValue_IOS<T>(out T _value, string _key, T _default)
		{
			object _stored;
			_value = data.TryGetValue(_key, out _stored) ? (T)_stored : _default;
		}

		public void setValue(string _key, object _value)
		{
			data[_key] = _value;
		}

		public void prepareToSerialize()
		{
			_keys.Clear();
			_values.Clear();
			foreach(KeyValuePair<string, object> _pair in data)
			{
				_keys.Add(_pair.Key);
				_values.Add(_pair.Value);
			}
		}

		/// <summary>
		/// If a key repeats in the lists, the later entry wins.
		/// </summary>
		public void initAfterDeserialize()
		{
			for(int _i = 0; _i < _keys.Count; _i++)
			{
				data[_keys[_i]] = _values[_i];
			}
		}
	}
}
