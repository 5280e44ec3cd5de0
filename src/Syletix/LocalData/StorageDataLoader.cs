using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Syletix.LocalData
{
	/// <summary>
	/// Writes and reads a StorageDataLite as a file under Application.persistentDataPath.
	/// The data is written with BinaryWriter from the lists prepareToSerialize fills: the entry count,
	/// then for each entry its key, a type code (the index in StorageDataLite.types) and the value
	/// (DateTime as ticks and kind, arrays as length and items), so every value comes back exactly.
	/// Encrypted data is AES-192 (CBC, PKCS7) with the caller's 24-byte key: a random 16-byte IV,
	/// then the cipher text.
	/// </summary>
	public static class StorageDataLoader
	{
		public static void SaveObject(string _path, StorageDataLite _data, bool _encrypt, byte[] _key)
		{
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, _path), SaveToBytes(_data, _encrypt, _key));
		}

		/// <summary>
		/// The bytes SaveObject writes, as LoadFromBytes reads them.
		/// </summary>
		public static byte[] SaveToBytes(StorageDataLite _data, bool _encrypt, byte[] _key)
		{
			MemoryStream _stream = new MemoryStream();
			BinaryWriter _writer = new BinaryWriter(_stream);
			_writer.Write(_data._keys.Count);
			for(int _i = 0; _i < _data._keys.Count; _i++)
			{
				_writer.Write(_data._keys[_i]);
				writeValue(_writer, _data._values[_i]);
			}
			_writer.Flush();
			byte[] _bytes = _stream.ToArray();

			if(_encrypt)
			{
				using(Aes _aes = Aes.Create())
				{
					_aes.Key = _key;
					byte[] _iv = RandomNumberGenerator.GetBytes(16);
					byte[] _cipher = _aes.EncryptCbc(_bytes, _iv);
					_bytes = new byte[_iv.Length + _cipher.Length];
					_iv.CopyTo(_bytes, 0);
					_cipher.CopyTo(_bytes, _iv.Length);
				}
			}
			return _bytes;
		}

		/// <summary>
		/// _lite: the data is a StorageDataLite (the only kind stored here). With no file at _path,
		/// gives a new empty store when _create_if_missing, else null.
		/// </summary>
		public static object LoadObject(bool _lite, string _path, bool _create_if_missing, bool _encrypted, byte[] _key)
		{
			string _full_path = Path.Combine(Application.persistentDataPath, _path);
			if(!File.Exists(_full_path))
			{
				return _create_if_missing ? new StorageDataLite() : null;
			}
			return LoadFromBytes(_lite, File.ReadAllBytes(_full_path), _encrypted, _key);
		}

		/// <summary>
		/// Reads a store written by SaveObject. Its lookup is empty until initAfterDeserialize.
		/// </summary>
		public static object LoadFromBytes(bool _lite, byte[] _bytes, bool _encrypted, byte[] _key)
		{
			if(_encrypted)
			{
				using(Aes _aes = Aes.Create())
				{
					_aes.Key = _key;
					_bytes = _aes.DecryptCbc(new ReadOnlySpan<byte>(_bytes, 16, _bytes.Length - 16), new ReadOnlySpan<byte>(_bytes, 0, 16));
				}
			}

			StorageDataLite _data = new StorageDataLite();
			BinaryReader _reader = new BinaryReader(new MemoryStream(_bytes));
			int _count = _reader.ReadInt32();
			for(int _i = 0; _i < _count; _i++)
			{
				_data._keys.Add(_reader.ReadString());
				_data._values.Add(readValue(_reader));
			}
			return _data;
		}

		private static void writeValue(BinaryWriter _writer, object _value)
		{
			int _type = Array.IndexOf(StorageDataLite.types, _value.GetType());
			_writer.Write((byte)_type);
			switch(_type)
			{
				case 0: _writer.Write((float)_value); break;
				case 1: _writer.Write((int)_value); break;
				case 2: _writer.Write((double)_value); break;
				case 3: _writer.Write((bool)_value); break;
				case 4: _writer.Write((string)_value); break;
				case 5:
					DateTime _date = (DateTime)_value;
					_writer.Write(_date.Ticks);
					_writer.Write((byte)_date.Kind);
					break;
				case 6:
					bool[] _bools = (bool[])_value;
					_writer.Write(_bools.Length);
					foreach(bool _item in _bools) _writer.Write(_item);
					break;
				case 7:
					int[] _ints = (int[])_value;
					_writer.Write(_ints.Length);
					foreach(int _item in _ints) _writer.Write(_item);
					break;
				default:
					throw new NotSupportedException("StorageDataLoader cannot write " + _value.GetType().Name);
			}
		}

		private static object readValue(BinaryReader _reader)
		{
			int _type = _reader.ReadByte();
			switch(_type)
			{
				case 0: return _reader.ReadSingle();
				case 1: return _reader.ReadInt32();
				case 2: return _reader.ReadDouble();
				case 3: return _reader.ReadBoolean();
				case 4: return _reader.ReadString();
				case 5:
					long _ticks = _reader.ReadInt64();
					return new DateTime(_ticks, (DateTimeKind)_reader.ReadByte());
				case 6:
					bool[] _bools = new bool[_reader.ReadInt32()];
					for(int _i = 0; _i < _bools.Length; _i++) _bools[_i] = _reader.ReadBoolean();
					return _bools;
				case 7:
					int[] _ints = new int[_reader.ReadInt32()];
					for(int _i = 0; _i < _ints.Length; _i++) _ints[_i] = _reader.ReadInt32();
					return _ints;
				default:
					throw new InvalidDataException("Unknown StorageDataLite type code " + _type);
			}
		}
	}
}
