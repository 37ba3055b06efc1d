// Stand-in replacement for the maker's Valmebex.Utilities library: only the members this project calls.
// Settings live in a plain text file of sections and keys:
//   [Section]
//   Key=Value
// Its path is the environment variable VALMEBEX_CONFIG when set, else
// <ApplicationData>/Valmebex/Valmebex.ini. Section and key names ignore case; numbers use the
// invariant culture; lines starting with ';' are comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Valmebex.Utilities
{
	/// <summary>
	/// The program's settings file. The file is read when the object is made, and every Set
	/// writes the whole file again at once.
	/// </summary>
	public class ConfigFile
	{
		private readonly string m_Path;
		private readonly Dictionary<string, Dictionary<string, string>> m_Sections =
			new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Reads the settings file; a file that does not exist gives no settings.
		/// </summary>
		public ConfigFile()
		{
			string path = Environment.GetEnvironmentVariable("VALMEBEX_CONFIG");
			if (string.IsNullOrEmpty(path))
			{
				path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valmebex"), "Valmebex.ini");
			}
			m_Path = Path.GetFullPath(path);
			Load();
		}

		public byte GetByte(string section, string key, byte defaultValue)
		{
			string text;
			byte value;
			if (TryGetValue(section, key, out text) && byte.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}

		public int GetInteger(string section, string key, int defaultValue)
		{
			string text;
			int value;
			if (TryGetValue(section, key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}

		public string GetString(string section, string key, string defaultValue)
		{
			string text;
			if (TryGetValue(section, key, out text))
			{
				return text;
			}
			return defaultValue;
		}

		public bool GetBoolean(string section, string key, bool defaultValue)
		{
			string text;
			bool value;
			if (TryGetValue(section, key, out text) && bool.TryParse(text, out value))
			{
				return value;
			}
			return defaultValue;
		}

		public void SetByte(string section, string key, byte value)
		{
			SetValue(section, key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void SetInteger(string section, string key, int value)
		{
			SetValue(section, key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void SetString(string section, string key, string value)
		{
			SetValue(section, key, value);
		}

		public void SetBoolean(string section, string key, bool value)
		{
			SetValue(section, key, value.ToString());
		}

		private bool TryGetValue(string section, string key, out string value)
		{
			Dictionary<string, string> keys;
			if (m_Sections.TryGetValue(section, out keys))
			{
				return keys.TryGetValue(key, out value);
			}
			value = null;
			return false;
		}

		private void SetValue(string section, string key, string value)
		{
			Dictionary<string, string> keys;
			if (!m_Sections.TryGetValue(section, out keys))
			{
				keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				m_Sections[section] = keys;
			}
			keys[key] = value;
			Save();
		}

		/// <summary>
		/// Keys that come before any section are ignored.
		/// </summary>
		private void Load()
		{
			if (!File.Exists(m_Path))
			{
				return;
			}

			Dictionary<string, string> keys = null;
			foreach (string rawLine in File.ReadAllLines(m_Path, Encoding.UTF8))
			{
				string line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith(";"))
				{
					continue;
				}

				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					string section = line.Substring(1, line.Length - 2).Trim();
					if (!m_Sections.TryGetValue(section, out keys))
					{
						keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						m_Sections[section] = keys;
					}
					continue;
				}

				int idx = line.IndexOf('=');
				if (idx > 0 && keys != null)
				{
					keys[line.Substring(0, idx).Trim()] = line.Substring(idx + 1).Trim();
				}
			}
		}

		private void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, Dictionary<string, string>> section in m_Sections)
			{
				text.AppendLine("[" + section.Key + "]");
				foreach (KeyValuePair<string, string> entry in section.Value)
				{
					text.AppendLine(entry.Key + "=" + entry.Value);
				}
				text.AppendLine();
			}

			Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
			File.WriteAllText(m_Path, text.ToString(), new UTF8Encoding(false));
		}
	}
}
