// Stand-in for the game's net-save server (hktgAdd / hktgGet): backups kept per id in netsave.txt under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace WWWKit
{
	public static class SaveServer
	{
		// one line per id: pswd TAB bin
		public static string StorePath { get { return Path.Combine(Application.persistentDataPath, "netsave.txt"); } }

		// answers the posted form as the server would: "0<>OK" after a store, "0<>bin" for a held id, else an error text
		public static string Handle(Dictionary<string, string> form)
		{
			string md = form["md"], pswd = form["pswd"], bin;
			Dictionary<string, string> store = Load();
			if(md == "hktg_add") {
				store[pswd] = form["bin"];
				List<string> lines = new List<string>();
				foreach(KeyValuePair<string, string> kv in store) lines.Add(kv.Key + "\t" + kv.Value);
				File.WriteAllLines(StorePath, lines);
				return "0<>OK";
			}
			if(md == "hktg_get") {
				// no "<>" in an error: the game shows it whole
				return store.TryGetValue(pswd, out bin) ? "0<>" + bin : "No data for this ID";
			}
			return "Unknown request";
		}

		static Dictionary<string, string> Load()
		{
			Dictionary<string, string> store = new Dictionary<string, string>();
			if(File.Exists(StorePath)) {
				foreach(string line in File.ReadAllLines(StorePath)) {
					int tab = line.IndexOf('\t');
					if(tab > 0) store[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			}
			return store;
		}
	}
}
