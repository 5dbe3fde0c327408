using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace velraren.SDK.Helper
{
    /// <summary>
    /// Reads the Firefox profiles.ini file: "[Section]" lines, each followed by "Name=Value" lines.
    /// Names are compared without regard to case; the file is read on every call.
    /// </summary>
    public class FireFox_Profile
    {
        private readonly string path;

        public FireFox_Profile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Reads the sections in file order, each with its entries in file order; null when the file is missing.
        /// </summary>
        private List<KeyValuePair<string, List<KeyValuePair<string, string>>>> ReadSections()
        {
            if (!File.Exists(path))
            {
                return null;
            }

            var sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
            List<KeyValuePair<string, string>> entries = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    entries = new List<KeyValuePair<string, string>>();
                    sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(line.Substring(1, line.Length - 2).Trim(), entries));
                }
                else if (entries != null && line.IndexOf('=') > 0)
                {
                    var separator = line.IndexOf('=');
                    entries.Add(new KeyValuePair<string, string>(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim()));
                }
            }

            return sections;
        }

        private List<KeyValuePair<string, string>> ReadEntries(string section)
        {
            return ReadSections()?.FirstOrDefault(s => string.Equals(s.Key, section, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>
        /// Gets the section names in file order; null when the file is missing.
        /// </summary>
        public string[] GetSectionNames()
        {
            return ReadSections()?.Select(s => s.Key).ToArray();
        }

        /// <summary>
        /// Gets the entry names of a section in file order; null when the section is missing.
        /// </summary>
        public string[] GetEntryNames(string section)
        {
            return ReadEntries(section)?.Select(e => e.Key).ToArray();
        }

        /// <summary>
        /// Gets the value of an entry; null when the section or the entry is missing.
        /// </summary>
        public object GetEntryValue(string section, string entry)
        {
            return ReadEntries(section)?.FirstOrDefault(e => string.Equals(e.Key, entry, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }
}
