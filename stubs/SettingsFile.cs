// Stand-in for the game's script hook: a settings file of KEY=VALUE lines.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GTA
{
    public class SettingsFile
    {
        readonly string path;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        SettingsFile(string path)
        {
            this.path = path;
        }

        // The script names a Windows path; its backslashes become this machine's separator.
        public static SettingsFile Open(string path)
        {
            return new SettingsFile(path.Replace('\\', Path.DirectorySeparatorChar));
        }

        // A missing file leaves every key at the caller's default.
        public void Load()
        {
            values.Clear();
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        public float GetValueFloat(string key, float defaultValue)
        {
            float value;
            return values.TryGetValue(key, out string text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public int GetValueInteger(string key, int defaultValue)
        {
            int value;
            return values.TryGetValue(key, out string text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetValueBool(string key, bool defaultValue)
        {
            bool value;
            return values.TryGetValue(key, out string text) && bool.TryParse(text, out value) ? value : defaultValue;
        }
    }
}
