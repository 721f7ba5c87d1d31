using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.Advertisements;

// The engine stand-in is static: tests that drive it must run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// What the host's tests share: the test's own data folder (saves, PlayerPrefs), a fresh engine and host, the menu's
// lock, saves written in it and loaded from the menu; the engine's test settings put back after.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// One folder per test object; xUnit builds a new object for each test, so Dispose deletes only
	/// this test's files.
	/// </summary>
	protected readonly string data = Path.Combine(Path.GetTempPath(), "ns-test-" + Guid.NewGuid().ToString("N"));

	public virtual void Dispose()
	{
		// These engine settings are static and outlive the test. They go back to their defaults
		// here so the next test starts clean, and tests never run in parallel.
		Advertisement.TestAdReady = false;
		Advertisement.TestShowResult = ShowResult.Skipped;
		PlayerLoop.Reset();
		GameSettings.GamepadEnabled = false;
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}

	// A (re)start of the host on the test's data folder: MainMenu, unlocked unless said; returns what it printed.
	protected string Start(bool unlock = true)
	{
		Directory.CreateDirectory(Path.Combine(data, "saves"));
		// Set before Boot so the host starts on this test's folder. A second Start in the same
		// test reuses the folder, which is how settings survive a restart.
		Environment.SetEnvironmentVariable("NS_DATA_PATH", data);
		// Reset here as well as in Dispose, so a restart within one test does not keep the first
		// boot's loop.
		PlayerLoop.Reset();
		LoadGameManager.SaveGamePath = string.Empty;   // no load left from an earlier test
		LoadGameManager.LevelLoaded = false;
		// A fixed seed makes random choices repeat from run to run.
		UnityEngine.Random.InitState(1);
		string log = HostCommands.Boot();
		// The unlock's output is appended, so the caller sees everything the boot printed.
		return unlock ? log + Unlock() : log;
	}

	protected static string Unlock()
	{
		return Run("type field tobealone", "call LockScreen.ButtonEnter_Click");
	}

	protected static string Run(params string[] lines)
	{
		// Commands run in the given order and their outputs are joined in that order.
		return string.Concat(lines.Select(HostCommands.Run));
	}

	protected string SavePath(string name)
	{
		return Path.Combine(data, "saves", name + ".xml");
	}

	// A save file as the game writes them (encrypted), made the given minutes ago.
	protected void Write(string name, string xml, int minutesAgo = 0)
	{
		File.WriteAllText(SavePath(name), ProtectionManager.Encrypt(xml));
		File.SetLastWriteTime(SavePath(name), DateTime.Now.AddMinutes(-minutesAgo));
	}

	// The start file changed by the edits, in order (paths below /section): "path@attribute=value", "path=inner XML",
	// "path+=XML added to the inner XML".
	protected static XmlDocument StartFile(params string[] edits)
	{
		var doc = new XmlDocument();
		doc.LoadXml(Resources.Load<TextAsset>("start").text);
		foreach (string edit in edits)
		{
			// The first '=' ends the path, and an '@' before it names an attribute. Example:
			// "a/b@pos=1;2" gives eq 7 and at 3, so node "/section/a/b", attribute "pos", value
			// "1;2". Every edit needs an '='; a value may contain '=' or '@'.
			int eq = edit.IndexOf('='), at = edit.LastIndexOf('@', eq);
			string path = "/section/" + edit.Substring(0, at < 0 ? eq : at), value = edit.Substring(eq + 1);
			if (at >= 0)
				((XmlElement)doc.SelectSingleNode(path)).SetAttribute(edit.Substring(at + 1, eq - at - 1), value);
			else if (path.EndsWith("+"))
				doc.SelectSingleNode(path.TrimEnd('+')).InnerXml += value;
			else
				doc.SelectSingleNode(path).InnerXml = value;
		}
		return doc;
	}

	// The start file changed by the edits, saved as saves/test.xml on a fresh host and loaded from the menu's list; then the frames.
	protected void Play(int frames, params string[] edits)
	{
		// Left locked because LoadFromMenu unlocks the menu itself.
		Start(false);
		// Written after Start, which creates the saves folder.
		Write("test", StartFile(edits).OuterXml);
		LoadFromMenu(1, frames);
	}

	// An NPC as a save holds it, at the position: alive, aggressive, idle, dialog phase 0; "attribute=value" pairs change it.
	protected static string Npc(string id, string pos, params string[] attributes)
	{
		var npc = new XmlDocument().CreateElement("npc");
		// Defaults come first, so a pair from the caller overwrites its default. The value is
		// everything after the first '=' and may be empty.
		foreach (string a in new[] { "id=" + id, "pos=" + pos, "rot=0;0;0", "health=100", "corpseItems=", "type=" + (id.StartsWith("npc_people") ? "p" : "m"),
			"agg=True", "st=0", "money=0", "dPh=0" }.Concat(attributes))
			npc.SetAttribute(a.Remove(a.IndexOf('=')), a.Substring(a.IndexOf('=') + 1));
		return npc.OuterXml;
	}

	// The menu's load list (the menu opens locked), then its k-th save and the frames.
	protected static string LoadFromMenu(int k = 1, int frames = 5)
	{
		return Unlock() + Run("call MainMenuManager.ButtonLoadGame_Click", "click SaveField(Clone)#" + k, "frames " + frames);
	}

	protected static string Ui(string key)
	{
		return UIText.Instance.GetTextFromDict(key);
	}

	// A field of the object (any access, declared by its type or a base type).
	protected static T Field<T>(object o, string name)
	{
		// Walks up the chain with DeclaredOnly, because GetField on a derived type never returns a
		// base type's private fields.
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null)
				return (T)f.GetValue(o);
		}
		throw new MissingFieldException(name);
	}
}
