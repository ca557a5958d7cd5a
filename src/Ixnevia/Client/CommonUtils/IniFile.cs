using System;
using System.Collections.Generic;
using System.IO;

namespace IxneVia.Client.CommonUtils
{
    /// <summary>
    /// A plain "[Section]" / "key=value" text file. It is read once when created (a missing file
    /// reads as empty) and rewritten whole on every write. Names match regardless of case.
    /// </summary>
    public class IniFile
    {
        private readonly string _path;
        private readonly List<string> _lines;

        public IniFile(string path)
        {
            _path = path;
            try
            {
                _lines = new List<string>(File.ReadAllLines(path));
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                _lines = new List<string>();
            }
        }

        /// <summary>
        /// Returns an empty string when the section or key is missing; with trim set, the white
        /// space around the value is removed.
        /// </summary>
        public string IniReadValue(string section, string key, bool trim)
        {
            var line = FindKey(section, key, out _, out _);
            if (line < 0)
            {
                return string.Empty;
            }
            var value = _lines[line].Substring(_lines[line].IndexOf('=') + 1);
            return trim ? value.Trim() : value;
        }

        /// <summary>
        /// A null key removes the whole section; a null value removes the key.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            var line = FindKey(section, key, out var start, out var end);
            if (key == null)
            {
                if (start >= 0)
                {
                    _lines.RemoveRange(start, end - start);
                }
            }
            else if (line >= 0)
            {
                if (value == null)
                {
                    _lines.RemoveAt(line);
                }
                else
                {
                    _lines[line] = key + "=" + value;
                }
            }
            else if (value != null)
            {
                if (start < 0)
                {
                    _lines.Add("[" + section + "]");
                    end = _lines.Count;
                }
                _lines.Insert(end, key + "=" + value);
            }
            File.WriteAllLines(_path, _lines);
        }

        /// <summary>
        /// Returns the key's line, or -1. start is the section's header line (-1 when missing) and
        /// end the line after the section.
        /// </summary>
        private int FindKey(string section, string key, out int start, out int end)
        {
            start = _lines.FindIndex(l => l.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
            end = start + 1;
            var found = -1;
            while (start >= 0 && end < _lines.Count && !_lines[end].TrimStart().StartsWith("["))
            {
                var equals = _lines[end].IndexOf('=');
                if (found < 0 && key != null && equals > 0 &&
                    _lines[end].Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    found = end;
                }
                end++;
            }
            return found;
        }
    }
}
