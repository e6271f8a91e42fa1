// Stand-in for UnityEngine's PlayerPrefs (kept in <data folder>/PlayerPrefs.txt; see README).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Dropped by Engine.DataFolder when the folder changes, so the next use reads that folder's file.
		internal static Dictionary<string, object> values;
		static bool changed;

		static string FilePath
		{
			get { return Path.Combine(Engine.DataFolder, "PlayerPrefs.txt"); }
		}

		// Loaded on first use; one line a key: type, key and value, tab-separated and escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				// Unity keeps these values in the Windows registry or a platform preferences file.
				// Here they live in one text file per data folder, so a folder with no file starts
				// with every key missing.
				if (!File.Exists(FilePath)) return values;
				foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3) continue;
					string key = Unescape(parts[1]);
					string value = Unescape(parts[2]);
					if (parts[0] == "i") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
					else if (parts[0] == "f") values[key] = float.Parse(value, CultureInfo.InvariantCulture);
					else values[key] = value;
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) changed = true;
		}

		public static void Save()
		{
			changed = true;
			WriteIfChanged();
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			changed = true;
		}

		// Called by Save and at the end of every frame.
		internal static void WriteIfChanged()
		{
			// Unity writes pending values on quit or Save. Here a change reaches the file at the
			// end of the frame it was made in.
			if (!changed) return;
			changed = false;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
					: pair.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : (string)pair.Value;
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length)
				{
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
