// Stand-in for the game's net-save server (hktgAdd / hktgGet): backups kept per id in netsave.txt in the server's own folder, apart from any phone's data.
using System;
using System.Collections.Generic;
using System.IO;

namespace WWWKit
{
	public static class SaveServer
	{
		// SAVE_SERVER_DATA, else ./saveserver beside the default data folder; created when missing (the leaderboards keep theirs here too)
		public static string Folder {
			get {
				string path = Environment.GetEnvironmentVariable("SAVE_SERVER_DATA");
				if(string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "saveserver");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// answers the posted form as the server would: "0<>OK" after a store, "0<>bin" for a held id, else an error text
		public static string Handle(Dictionary<string, string> form)
		{
			string md = form["md"], pswd = form["pswd"], bin;
			Dictionary<string, string> store = Load("netsave.txt");
			if(md == "hktg_add") {
				store[pswd] = form["bin"];
				Store("netsave.txt", store);
				return "0<>OK";
			}
			if(md == "hktg_get") {
				// no "<>" in an error: the game shows it whole
				return store.TryGetValue(pswd, out bin) ? "0<>" + bin : "No data for this ID";
			}
			return "Unknown request";
		}

		// a file of the folder: one "key TAB value" line each
		public static Dictionary<string, string> Load(string file)
		{
			Dictionary<string, string> store = new Dictionary<string, string>();
			string path = Path.Combine(Folder, file);
			if(File.Exists(path)) {
				foreach(string line in File.ReadAllLines(path)) {
					int tab = line.IndexOf('\t');
					if(tab > 0) store[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			}
			return store;
		}

		public static void Store(string file, Dictionary<string, string> store)
		{
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> kv in store) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(Path.Combine(Folder, file), lines);
		}
	}
}
