/*
 * Keeps settings as string pairs in a dictionary and saves them as key=value lines. Add stores
 * values in invariant-culture form, and the typed getters parse them back. Each getter returns
 * null, false or 0 when a key is absent or its value does not parse.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DrateVan
{
    /// <summary>
    /// 配置文件：每行一个 key=value
    /// </summary>
    public class Configuration
    {
        private Dictionary<string, string> items = new Dictionary<string, string>();

        /// <summary>
        /// 读取配置，文件不存在时返回 null
        /// </summary>
        public static Configuration Read(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            Configuration config = new Configuration();
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                // split > 0 skips lines that have no '=' or that start with '=', so no key is
                // empty; only the first '=' splits the line, so a value may contain more.
                if (split > 0)
                {
                    // Keys and values are trimmed, and a repeated key keeps its last value.
                    config.items[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return config;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public static void Save(Configuration config, string path)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> item in config.items)
            {
                lines.Add(item.Key + "=" + item.Value);
            }
            File.WriteAllLines(path, lines);
        }

        public void Add(string key, object value)
        {
            items[key] = System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public string GetString(string key)
        {
            string value;
            return items.TryGetValue(key, out value) ? value : null;
        }

        public bool GetBool(string key)
        {
            bool value;
            return bool.TryParse(GetString(key), out value) && value;
        }

        public double GetDouble(string key)
        {
            double value;
            return double.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
