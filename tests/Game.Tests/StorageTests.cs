using System;
using System.IO;
using Syletix.LocalData;
using UnityEngine;
using Xunit;

public class StorageTests
{
	static readonly byte[] key = new byte[24];

	static StorageDataLite filled()
	{
		StorageDataLite _data = new StorageDataLite();
		_data.setValue("f", 0.25f);
		_data.setValue("i", -7);
		_data.setValue("d", 3.5d);
		_data.setValue("b", true);
		_data.setValue("s", "text");
		_data.setValue("t", new DateTime(2026, 12, 13, 10, 40, 5, DateTimeKind.Local).AddTicks(123));
		_data.setValue("ba", new bool[] { false, true, true });
		_data.setValue("ia", new int[] { 4, 0, -2 });
		_data.prepareToSerialize();
		return _data;
	}

	static void check(StorageDataLite _data)
	{
		float _f; int _i; double _d; bool _b; string _s; DateTime _t; bool[] _ba; int[] _ia;
		_data.getValue_IOS(out _f, "f", 0f);
		_data.getValue_IOS(out _i, "i", 0);
		_data.getValue_IOS(out _d, "d", 0d);
		_data.getValue_IOS(out _b, "b", false);
		_data.getValue_IOS(out _s, "s", null);
		_data.getValue_IOS(out _t, "t", DateTime.MinValue);
		_data.getValue_IOS(out _ba, "ba", null);
		_data.getValue_IOS(out _ia, "ia", null);
		Assert.Equal(0.25f, _f);
		Assert.Equal(-7, _i);
		Assert.Equal(3.5d, _d);
		Assert.True(_b);
		Assert.Equal("text", _s);
		Assert.Equal(new DateTime(2026, 12, 13, 10, 40, 5, DateTimeKind.Local).AddTicks(123), _t);
		Assert.Equal(DateTimeKind.Local, _t.Kind);
		Assert.Equal(new bool[] { false, true, true }, _ba);
		Assert.Equal(new int[] { 4, 0, -2 }, _ia);
	}

	[Fact]
	public void EveryStoredTypeComesBackThroughAnEncryptedFile()
	{
		string _dir = Path.Combine(Path.GetTempPath(), "storage_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dir);
		EngineHost.PersistentDataPath = _dir;
		StorageDataLoader.SaveObject("data", filled(), true, key);
		StorageDataLite _back = (StorageDataLite)StorageDataLoader.LoadObject(true, "data", true, true, key);
		_back.initAfterDeserialize();
		check(_back);
		// Encrypted: the plain text of a stored string is not in the file.
		byte[] _raw = File.ReadAllBytes(Path.Combine(_dir, "data"));
		Assert.DoesNotContain("text", System.Text.Encoding.UTF8.GetString(_raw));
		Directory.Delete(_dir, true);
	}

	[Fact]
	public void WrongTypeOrMissingKeyGivesTheDefault()
	{
		StorageDataLite _data = filled();
		_data.initAfterDeserialize();
		int _i;
		float _f;
		_data.getValue_IOS(out _i, "s", 9);
		_data.getValue_IOS(out _f, "none", 1.5f);
		Assert.Equal(9, _i);
		Assert.Equal(1.5f, _f);
	}
}
