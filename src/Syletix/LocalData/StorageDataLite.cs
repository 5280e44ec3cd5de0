using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syletix.LocalData
{
	/// <summary>
	/// Typed key/value store. Values may be float, int, double, bool, string, DateTime, bool[] or
	/// int[]. The lookup is not saved: prepareToSerialize copies it into the parallel lists that
	/// StorageDataLoader writes, and initAfterDeserialize rebuilds it from them after loading.
	/// Arrays are copied on the way in and out, so later changes to them never reach the store.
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
		/// The stored value when there is one of type T, else the default.
		/// </summary>
		public void getValue_IOS<T>(out T _value, string _key, T _default)
		{
			object _stored;
			_value = data.TryGetValue(_key, out _stored) && _stored is T ? (T)copy(_stored) : _default;
		}

		/// <summary>
		/// Stores a value of one of the stored types (a null string is refused too).
		/// </summary>
		public void setValue(string _key, object _value)
		{
			if(_value == null || Array.IndexOf(types, _value.GetType()) < 0)
			{
				throw new ArgumentException("StorageDataLite cannot store " + (_value == null ? "null" : _value.GetType().Name) + " for " + _key);
			}
			data[_key] = copy(_value);
		}

		public void prepareToSerialize()
		{
			_keys.Clear();
			_values.Clear();
			foreach(KeyValuePair<string, object> _pair in data)
			{
				_keys.Add(_pair.Key);
				_values.Add(copy(_pair.Value));
			}
		}

		/// <summary>
		/// If a key repeats in the lists, the later entry wins.
		/// </summary>
		public void initAfterDeserialize()
		{
			for(int _i = 0; _i < _keys.Count; _i++)
			{
				data[_keys[_i]] = copy(_values[_i]);
			}
		}

		private static object copy(object _value)
		{
			Array _array = _value as Array;
			return _array != null ? _array.Clone() : _value;
		}
	}
}
