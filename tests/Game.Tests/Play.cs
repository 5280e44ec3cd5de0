using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// Drives the game through the host's scenes, as a user at the console would.
public static class Play
{
	// Boots the game on a fresh save folder (or the given one) and returns the folder.
	public static string Boot(string _folder = null)
	{
		_folder = _folder ?? Path.Combine(Path.GetTempPath(), "game_save_" + Guid.NewGuid().ToString("N"));
		GameHost.Boot(_folder);
		return _folder;
	}

	// Runs one typed command; fails the test if the command itself failed or a script threw.
	public static string Do(string _command)
	{
		string _out = GameHost.Execute(_command);
		Assert.DoesNotContain("error:", _out);
		Assert.DoesNotContain("log Exception", _out);
		return _out;
	}

	public static GameObject Find(string _path)
	{
		return GameObject.Find(_path);
	}
}
