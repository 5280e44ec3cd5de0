/*
 * Stores key/value pairs as two parallel lists that Unity can serialise, plus a runtime Dictionary
 * for lookup and a key-to-index map. init rebuilds both maps from the lists and must run after
 * deserialisation, before any lookup or index set. Add keeps all four collections in step.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
 
namespace Syletix.Utils.Serializable
{
	[Serializable]
	public class Dict<Key, Value>
	{
		[SerializeField]
		private	List<Key>	_keys = new List<Key>();
		[SerializeField]
		private List<Value>	_values = new List<Value>();
	
		[NonSerialized]
		Dictionary<Key, Value>	data = new Dictionary<Key, Value>();
		[NonSerialized]
		Dictionary<Key, int>	finder = new Dictionary<Key, int>();

		public void init()
		{
			int n = _keys.Count;
			for(int i = 0; i < n; i++) {
				// Entry i of _keys pairs with _values[i]; a repeated key takes its last pair.
				data[_keys[i]] = _values[i];
				finder[_keys[i]] = i;
			}
		}

		public Value this[Key key]
		{
			get {
				return data[key];
			}
			// Only replaces an existing key, since finder throws for an unknown one; new keys go
			// through Add.
			set {
				int index = finder[key];
				_keys[index] = key;
				_values[index] = value;
				data[key] = value;
			}
		}
	
		/// <summary>
		/// Returns a copy, so edits to it do not reach this object.
		/// </summary>
		public Dictionary<Key, Value>	dictionary {
			get {
				return new Dictionary<Key, Value>(data);
			}
		}

		public void Add(Key key, Value value)
		{
            int index = _keys.Count;
			data.Add(key, value);
			_keys.Add(key);
			_values.Add(value);
			finder.Add(key, index);
		}

		public bool ContainsKey(Key key)
		{
			return data.ContainsKey(key);
		}
		public bool ContainsValue(Value value)
		{
			return data.ContainsValue(value);
		}
	
		public List<Key>	keys {
			get {
				return new List<Key>(_keys);
			}
		}
		public List<Value>	values {
			get {
				return new List<Value>(_values);
			}
		}
	}
}
