/*
 * Provides line-oriented text-file helpers and a small INI reader and writer. read returns a
 * random line, a line by 1-based number, or the first line matching a prefix, wildcard or regex,
 * and records where it found it in the shared static readn. write edits a file through a string of
 * one-letter flags and then rewrites it whole. readini and writeini both go through parseini,
 * which maps sections to key and value pairs, and writeini regenerates the file from that map.
 */
using System.Text.RegularExpressions;
using SocketEngine.Extensions;

namespace SocketEngine
{
    public static class FileManager
    {
        /// <summary>
        /// Shared by all callers and holding the position of the last successful read: a 1-based
        /// line number for numbered reads but a 0-based index for searches and random picks. A
        /// search with no match leaves it unchanged.
        /// </summary>
        public static int? readn;
        /// <summary>
        /// A missing or unreadable file counts as 0 lines, the same as an empty file.
        /// </summary>
        public static int lines(string file)
        {
            if (File.Exists(file))
            {
                string[] lines = new string[0];

                try
                {
                    lines = File.ReadAllLines(file);
                }
                catch
                {
                    return 0;
                }

                return lines.Length;
            }
            return 0;
        }

        public static string read(string file)
        {
            return readBase(file);
        }

        public static string read(string file, int line)
        {
            return readBase(file, line);
        }

        /// <summary>
        /// parameters is one of "s", "w" or "r" for prefix, wildcard or regex; startPoint is the
        /// 1-based line where the search begins.
        /// </summary>
        public static string read(string file, string parameters, string match, int startPoint = 1)
        {
            return readBase(file, parameters, match, startPoint);
        }

        /// <summary>
        /// extra decides the mode: nothing gives a random line, a numeric first value a 1-based
        /// line number, and any other single character a search. A missing, unreadable or empty
        /// file, an unknown mode letter or a search with no match returns null.
        /// </summary>
        static string readBase(string file, params object[] extra)
        {
            if (File.Exists(file))
            {
                string[] lines = new string[0];
                try
                {
                    lines = File.ReadAllLines(file);
                }
                catch { }

                if (lines.Length > 0)
                {
                    if (extra.Length > 0)
                    {
                        // A numeric string such as "1" is read as a line number before the
                        // one-letter test, so it never selects a search.
                        if (extra[0].ToString().isNumeric())
                        {
                            // Convert takes a boxed int or a numeric string alike.
                            if (Convert.ToInt32(extra[0]) <= 0)
                            {
                                readn = null;
                                return null;
                            }

                            // Example: on a 5-line file, 5 returns the last line and sets readn to
                            // 5, while 6 returns null and clears readn.
                            if (Convert.ToInt32(extra[0]) <= lines.Length)
                            {
                                readn = Convert.ToInt32(extra[0]);
                                return lines[(int)readn - 1];
                            }
                            readn = null;
                            return null;
                        }
                        else if (extra[0].ToString().Length == 1)
                        {
                            if (extra.Length > 1)
                            {
                                int startPoint = 0;
                                if (extra.Length > 2 && extra[2].ToString().isNumeric())
                                {
                                    // The 1-based start becomes an index: 1 and 0 both start at
                                    // the first line, 3 at the third.
                                    startPoint = Math.Max((int)extra[2] - 1, 0);
                                }

                                string parameters = extra[0].ToString();

                                if (Regex.IsMatch(parameters, "^s$"))
                                {
                                    for (; startPoint < lines.Length; startPoint++)
                                    {
                                        // This prefix test ignores case, while write's s selector
                                        // compares case-sensitively.
                                        if (lines[startPoint].StartsWith(extra[1].ToString(), StringComparison.OrdinalIgnoreCase))
                                        {
                                            readn = startPoint;
                                            return lines[startPoint];
                                        }
                                    }
                                }
                                else if (Regex.IsMatch(parameters, "^w$"))
                                {
                                    for (; startPoint < lines.Length; startPoint++)
                                    {
                                        if (Regex.IsMatch(lines[startPoint], WildCardToRegular(extra[1].ToString()), RegexOptions.IgnoreCase))
                                        {
                                            readn = startPoint;
                                            return lines[startPoint];
                                        }
                                    }
                                }
                                else if (Regex.IsMatch(parameters, "^r$"))
                                {
                                    for (; startPoint < lines.Length; startPoint++)
                                    {
                                        if (Regex.IsMatch(lines[startPoint], extra[1].ToString(), RegexOptions.IgnoreCase))
                                        {
                                            readn = startPoint;
                                            return lines[startPoint];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                        var random = new Random();
                        // Next's upper bound is exclusive, so every line can be picked.
                        readn = random.Next(0, lines.Length);
                        return lines[(int)readn];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The file is written before the method returns, and a failed read or write throws.
        /// Letters in parameters are handled in order. "c" clears. "d"
        /// or "i" delete or insert at the selected line, which defaults to the last line. "l", "s",
        /// "w" and "r" select a line by number, prefix, wildcard or regex, and take the rest of the
        /// string as their argument.
        /// </summary>
        public static void write(string parameters, string file, string? text = null)
        {
            List<string> pMode = new()
            {
                "s",     // Start with
                "w",     // Wildcard
                "l",     // On line
                "r",     // Regex
            };

            List<string> oMode = new()
            {
                "c"      // Clear
            };

            List<string> lMode = new()
            {
                "d",     // Delete
                "i"      // Insert
            };

            // A missing file starts as an empty list and is created by the final write.
            List<string> _lines = new();
            if (File.Exists(file))
            {
                try
                {
                    _lines = File.ReadAllLines(file).ToList();
                }
                catch { throw; }
            }

            bool delete = false;
            bool insert = false;

            // -1 means no line is selected; d and i then fall back to appending the text.
            int _selectedLine = -1;

            for (int i = 0; i < parameters.Length; i++)
            {
                // Letters outside the three lists, such as the "a" used by the two-argument
                // overload, are skipped.
                string pm = parameters.Substring(i, 1);
                if (oMode.Contains(pm))
                {
                    if (pm.Equals("c"))
                    {
                        _lines = new();
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
                else if (lMode.Contains(pm))
                {
                    if (pm.Equals("d"))
                    {
                        insert = false;
                        delete = true;
                        // d and i select the last line. Example: lines a, b, c with "i" and text x
                        // become a, b, x, c, since Insert puts the text before the selected line;
                        // on an empty file nothing is selected and x is appended.
                        _selectedLine = _lines.Count - 1;
                    }
                    else if (pm.Equals("i"))
                    {
                        delete = false;
                        insert = true;
                        _selectedLine = _lines.Count - 1;
                    }
                }
                else if (pMode.Contains(pm))
                {
                    // A selector that finds no line leaves nothing selected.
                    _selectedLine = -1;
                    if (pm.Equals("l"))
                    {
                        if (parameters.Length >= i + 1)
                        {
                            // The selector's argument is everything after its letter; an "l"
                            // argument that is not numeric leaves nothing selected.
                            string next = parameters.Substring(i + 1);
                            if (next.isNumeric())
                            {
                                // An "l" number is used as a 0-based index; past the end, d
                                // deletes nothing and i appends.
                                int.TryParse(next, out _selectedLine);
                            }
                        }
                    }
                    else if (pm.Equals("s"))
                    {
                        if (parameters.Length >= i + 1)
                        {
                            string next = parameters.Substring(i + 1);
                            for (int si = 0; si < _lines.Count; si++)
                            {
                                if (_lines[si].StartsWith(next))
                                {
                                    _selectedLine = si;
                                    break;
                                }
                            }
                        }
                    }
                    else if (pm.Equals("w"))
                    {
                        if (parameters.Length >= i + 1)
                        {
                            string next = parameters.Substring(i + 1);
                            for (int si = 0; si < _lines.Count; si++)
                            {
                                if (Regex.IsMatch(_lines[si], WildCardToRegular(next), RegexOptions.IgnoreCase))
                                {
                                    _selectedLine = si;
                                    break;
                                }
                            }
                        }
                    }
                    else if (pm.Equals("r"))
                    {
                        if (parameters.Length >= i + 1)
                        {
                            string next = parameters.Substring(i + 1);
                            for (int si = 0; si < _lines.Count; si++)
                            {
                                if (Regex.IsMatch(_lines[si], next, RegexOptions.IgnoreCase))
                                {
                                    _selectedLine = si;
                                    break;
                                }
                            }
                        }
                    }
                    // The rest of the string was the selector's argument, not more flags.
                    break;
                }
            }

            // Only one edit happens: an in-range delete runs and the text is dropped; otherwise an
            // in-range insert runs; otherwise the text is appended, including when d or i found no
            // line. Example: "dl0" removes the first line.
            if (delete && _selectedLine >= 0 && _selectedLine < _lines.Count)
            {
                _lines.RemoveAt(_selectedLine);
            }
            else if (insert && _selectedLine >= 0 && _selectedLine < _lines.Count && text != null)
            {
                _lines.Insert(_selectedLine, text);
            }
            else if(text != null)
            {
                _lines.Add(text);
            }

            try
            {
                // The file is rewritten even when nothing changed.
                File.WriteAllLines(file, _lines);
            }
            catch { throw; }
        }

        public static void write(string file, string text)
        {
            write("a", file, text);
        }

        static string WildCardToRegular(string value)
        {
            // Example: "ab*?" escapes to ab\*\?, which becomes ^ab.*.$, so * matches any run, ?
            // one character, and the whole line must match.
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

        #region INI
        /// <summary>
        /// Each call re-parses the whole file. Section names match ignoring case, but item names
        /// match exactly because parseini's inner dictionaries use the default comparer; a missing
        /// section or item gives null.
        /// </summary>
        public static string readini(string file, string section, string item)
        {
            Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>(parseini(file), StringComparer.OrdinalIgnoreCase);
            if (data.ContainsKey(section) && data[section].ContainsKey(item))
            {
                return data[section][item];
            }

            return null;
        }

        public static void writeini(string file, string section, string item, string value)
        {
            Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>(parseini(file), StringComparer.OrdinalIgnoreCase);
            if (data.ContainsKey(section))
            {
                if (data[section].ContainsKey(item))
                {
                    data[section][item] = value;
                }
                else
                {
                    data[section].Add(item, value);
                }
            }
            else
            {
                data.Add(section, new Dictionary<string, string>() { { item, value } });
            }


            List<string> _lines = new();
            // The file is regenerated from the parsed map, so sections that held no items are
            // dropped as well.
            foreach (var entries in data)
            {
                _lines.Add("[" + entries.Key + "]");
                foreach (var entry in entries.Value)
                {
                    _lines.Add(entry.Key + "=" + entry.Value);
                }
            }

            // The new text is written beside the file first, so a failed write throws and leaves
            // the old file in place. Comments and blank lines are not written back.
            try
            {
                File.WriteAllLines(file + ".tmp", _lines);
            }
            catch { File.Delete(file + ".tmp"); throw; }
            // The two-argument File.Move does not overwrite, so the old file is deleted first.
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            File.Move(file + ".tmp", file);
        }

        /// <summary>
        /// Section headers switch the current section; key lines before the first header are
        /// ignored, as are lines starting with ";". A repeated header continues the same section
        /// and a repeated key keeps its last value. Example: "Nick=iSec ;main" gives key Nick and
        /// value iSec, while spaces around "=" stay in the key and the value.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> parseini(string file)
        {
            if (File.Exists(file))
            {
                string[] lines = new string[0];

                try
                {
                    lines = File.ReadAllLines(file);
                }
                catch { throw; }

                Dictionary<string, Dictionary<string, string>> dictionarys = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                string current = null;
                foreach (var line in lines)
                {
                    if (!line.StartsWith(";"))
                    {
                        var section = Regex.Match(line, @"^\[(.+)\](.*;.*|)$");
                        // The key runs to the first "=", the value may be empty, and a trailing
                        // "; comment" is left out of it.
                        var keyValue = Regex.Match(line, @"^([^=]+)=([^;]*?)(\s*;.*|)$");

                        if (section.Success)
                        {
                            current = section.Groups[1].Value;
                        }
                        else if (current != null)
                        {
                            if (keyValue.Success)
                            {
                                if (dictionarys.ContainsKey(current))
                                {
                                    if (dictionarys[current].ContainsKey(keyValue.Groups[1].Value))
                                    {
                                        dictionarys[current][keyValue.Groups[1].Value] = keyValue.Groups[2].Value;
                                    }
                                    else
                                    {
                                        dictionarys[current].Add(keyValue.Groups[1].Value, keyValue.Groups[2].Value);
                                    }
                                }
                                else
                                {
                                    // A section gets an entry only when its first item is read, so
                                    // an empty section never appears in the result.
                                    dictionarys.Add(current, new Dictionary<string, string>() { { keyValue.Groups[1].Value, keyValue.Groups[2].Value } });
                                }
                            }
                        }
                    }
                }
                return dictionarys;
            }
            return new();
        }
        #endregion
    }
}
