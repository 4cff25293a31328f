/*
 * Offers line-based access to plain text files, plus a small INI reader and writer. Reads pick a
 * line by 1-based number, by prefix, wildcard or regex from a starting line, or at random, and
 * they record the chosen index in the shared readn field. Writes load every line into a list,
 * apply one change chosen by a flag string, and write the list back. The INI methods parse the
 * file into sections of key-value pairs and, on write, rebuild the file from that data.
 */
using System.Text.RegularExpressions;
using SocketEngine.Extensions;
using System.Threading.Tasks;

namespace SocketEngine.Manager
{
    public static class FileManager
    {
        /// <summary>
        /// Zero-based index of the line returned by the last successful read, shared by all
        /// callers. A search that finds nothing leaves it unchanged, while an out-of-range line
        /// number sets it to null.
        /// </summary>
        public static int? readn;

        /// <summary>
        /// Returns 0 for a missing or unreadable file, otherwise the number of lines
        /// File.ReadAllLines yields.
        /// </summary>
        public static int lines(string file)
        {
            if (File.Exists(file))
            {
                string[] lines = Array.Empty<string>();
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
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns a random line, or null for a missing, unreadable or empty file.
        /// </summary>
        public static string read(string file)
        {
            return readBase(file);
        }

        /// <summary>
        /// Takes a 1-based line number: 1 returns the first line, while 0 or a number past the end
        /// returns null.
        /// </summary>
        public static string read(string file, int line)
        {
            return readBase(file, line);
        }

        /// <summary>
        /// parameters picks the search: "s" for a case-insensitive prefix, "w" for a wildcard that
        /// must match the whole line, and "r" for a regular expression found anywhere in the line.
        /// The search starts at line startPoint, counted from 1, and returns the first hit or null.
        /// </summary>
        public static string read(string file, string parameters, string match, int startPoint = 1)
        {
            return readBase(file, parameters, match, startPoint);
        }

        /// <summary>
        /// The first extra argument decides the mode. Text accepted by isNumeric means a line
        /// number. A single character means a search, with the next argument as the pattern and an
        /// optional third as the start line. No arguments means a random line. Any other form,
        /// including an unknown single-character mode, reaches the final return null.
        /// </summary>
        private static string readBase(string file, params dynamic[] extra)
        {
            if (File.Exists(file))
            {
                string[] lines = Array.Empty<string>();
                try
                {
                    lines = File.ReadAllLines(file);
                }
                catch
                {
                    // ignored
                }

                if (lines.Length != 0)
                {
                    if (extra.Length != 0)
                    {
                        if (((string) extra[0].ToString()).isNumeric())
                        {
                            // Line 0 or below is out of range. Line 1 maps to index 0. Convert
                            // takes an int or a numeric string alike.
                            if (Convert.ToInt32(extra[0]) <= 0)
                            {
                                readn = null;
                                return null;
                            }

                            if (Convert.ToInt32(extra[0]) <= lines.Length)
                            {
                                readn = Convert.ToInt32(extra[0]) - 1;
                                return lines[(int) readn];
                            }

                            readn = null;
                            return null;
                        }
                        else
                        {
                            if (extra[0].ToString().Length == 1)
                            {
                                if (extra.Length > 1)
                                {
                                    int i = 0;
                                    if (extra.Length > 2 && ((string) extra[2].ToString()).isNumeric())
                                    {
                                        // A start of 1 or below begins at index 0; a start of 3
                                        // begins at index 2.
                                        i = Math.Max(extra[2] - 1, 0);
                                    }

                                    string r = extra[0].ToString();
                                    if (Regex.IsMatch(r, "^s$"))
                                    {
                                        for (; i < lines.Length; i++)
                                        {
                                            if (lines[i].StartsWith(extra[1].ToString(),
                                                    StringComparison.OrdinalIgnoreCase))
                                            {
                                                readn = i;
                                                return lines[(int) readn];
                                            }
                                        }
                                    }
                                    else if (Regex.IsMatch(r, "^w$"))
                                    {
                                        for (; i < lines.Length; i++)
                                        {
                                            if (Regex.IsMatch(lines[i], WildCardToRegular(extra[1].ToString()),
                                                    RegexOptions.IgnoreCase))
                                            {
                                                readn = i;
                                                return lines[(int) readn];
                                            }
                                        }
                                    }
                                    else if (Regex.IsMatch(r, "^r$"))
                                    {
                                        for (; i < lines.Length; i++)
                                        {
                                            if (Regex.IsMatch(lines[i], extra[1].ToString(),
                                                    RegexOptions.IgnoreCase))
                                            {
                                                readn = i;
                                                return lines[(int) readn];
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
                    }
                    else
                    {
                        // Random.Next's upper bound is exclusive, so every index from 0 to
                        // Length-1 can be chosen.
                        readn = new Random().Next(0, lines.Length);
                        return lines[(int) readn];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each character of parameters is read as a flag. "c" clears the file. "d" deletes and "i"
        /// inserts. "l", "s", "w" and "r" select a line using the rest of the string as their
        /// argument. Any other flag, such as "a", just appends text. The file is written before
        /// the method returns, and a failed read or write throws.
        /// </summary>
        public static void write(string parameters, string file, string text = null)
        {
            // Flag sets by role: selectors that end the flag scan, the clear flag, and the delete
            // and insert flags. Characters in none of them are skipped, so "a" leads to a plain
            // append.
            List<string> pMode = new() {"s", "w", "l", "r"};
            List<string> oMode = new() {"c"};
            List<string> lMode = new() {"d", "i"};
            List<string> _lines = new();
            if (File.Exists(file))
            {
                try
                {
                    _lines = File.ReadAllLines(file).ToList();
                }
                catch
                {
                    // Writing on would replace the unread lines.
                    throw;
                }
            }

            bool delete = false, insert = false;
            int _selectedLine = -1;
            // Flags are read left to right, so a selector must come last, after d or i. For
            // example, "dsfoo" deletes the first line starting with "foo".
            for (int i = 0; i < parameters.Length; i++)
            {
                string t = parameters.Substring(i, 1);
                if (oMode.Contains(t))
                {
                    if(t.Equals("c"))
                    {
                        // Empties the list and removes the file at once; the final write creates
                        // it again, holding only the new text if one is given.
                        _lines = new();
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
                else if (lMode.Contains(t))
                {
                    if (t.Equals("d"))
                    {
                        insert = false;
                        delete = true;
                        // Without a selector, d and i act on the last line. With lines [a,b,c],
                        // "i" and text "x" give [a,b,x,c], while "d" removes c.
                        _selectedLine = _lines.Count - 1;
                    }
                    else if (t.Equals("i"))
                    {
                        delete = false;
                        insert = true;
                        _selectedLine = _lines.Count - 1;
                    }
                }
                else if (pMode.Contains(t))
                {
                    // A selector that finds no line leaves nothing selected.
                    _selectedLine = -1;
                    if (t.Equals("l"))
                    {
                        if (parameters.Length >= i + 1)
                        {
                            string d = parameters.Substring(i + 1);
                            if (d.isNumeric())
                            {
                                // The number is used directly as a zero-based index, unlike read's
                                // 1-based numbers, so "dl0" deletes the first line.
                                int.TryParse(d, out _selectedLine);
                            }
                        }
                    }
                    else if (t.Equals("s"))
                    {
                        if (parameters.Length >= i + 1)
                        {
                            // Unlike read's s, this prefix test is case-sensitive. An empty
                            // argument matches at once, so "ds" deletes the first line.
                            string d = parameters.Substring(i + 1);
                            for (int l = 0; l < _lines.Count; l++)
                            {
                                if (_lines[l].StartsWith(d))
                                {
                                    _selectedLine = l;
                                    break;
                                }
                            }
                        }
                    }
                    else if (t.Equals("w"))
                    {
                        if (parameters.Length >= i + 1)
                        {
                            string d = parameters.Substring(i + 1);
                            for (int l = 0; l < _lines.Count; l++)
                            {
                                if (Regex.IsMatch(_lines[l], WildCardToRegular(d), RegexOptions.IgnoreCase))
                                {
                                    _selectedLine = l;
                                    break;
                                }
                            }
                        }
                    }
                    else if (t.Equals("r"))
                    {
                        if (parameters.Length >= i + 1)
                        {
                            // The argument is a regular expression matched anywhere in the line,
                            // ignoring case; an empty one matches the first line.
                            string d = parameters.Substring(i + 1);
                            for (int l = 0; l < _lines.Count; l++)
                            {
                                if (Regex.IsMatch(_lines[l], d, RegexOptions.IgnoreCase))
                                {
                                    _selectedLine = l;
                                    break;
                                }
                            }
                        }
                    }
                    // The rest of the string was the selector's argument, not more flags.
                    break;
                }
            }

            // With no line selected, or one at or beyond the line count, d deletes nothing and i
            // appends the text.
            if (delete && _selectedLine >= 0 && _selectedLine < _lines.Count)
            {
                _lines.RemoveAt(_selectedLine);
            }
            else if(insert && _selectedLine >= 0 && _selectedLine < _lines.Count && text != null)
            {
                _lines.Insert(_selectedLine, text);
            }
            else if(text != null)
            {
                // Also reached by d with a failed selection: when a text is given, it is appended
                // instead.
                _lines.Add(text);
            }
            try
            {
                // With no text and no effective d, the lines are written back unchanged, which
                // creates an empty file when none existed.
                File.WriteAllLines(file, _lines);
            }catch
            {
                throw;
            }
        }

        public static void write(string file, string text)
        {
            // Appends text as a new last line, creating the file if needed.
            write("a", file, text);
        }

        private static string WildCardToRegular(string value)
        {
            // Escapes the pattern, turns * into .* and ? into . and anchors both ends, so "ab*c?"
            // becomes "^ab.*c.$", which must match the whole line.
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

        public static string readini(string file, string section, string item)
        {
            // Section names match without regard to case, but item names are case-sensitive, since
            // parseini builds each section with the default comparer. Returns null when either is
            // missing; an unreadable file throws.
            Dictionary<string, Dictionary<string, string>> extra =
                new(parseini(file), StringComparer.OrdinalIgnoreCase);

            if (extra.ContainsKey(section) && extra[section].ContainsKey(item))
            {
                return extra[section][item];
            }

            return null;
        }

        /// <summary>
        /// Rewrites the whole file from the parsed data. Comments, blank lines and lines outside a
        /// section are lost. The new text is written beside the file first, so a failed write
        /// throws and leaves the old file in place.
        /// </summary>
        public static void writeini(string file, string section, string item, string value)
        {
            Dictionary<string, Dictionary<string, string>> extra =
                new(parseini(file), StringComparer.OrdinalIgnoreCase);

            // Because item names are case-sensitive, "Key" and "key" become two entries. A value
            // containing ';' is read back cut at that point, as parseini ends a value at the first
            // ';'.
            if (extra.ContainsKey(section))
            {
                if (extra[section].ContainsKey(item))
                {
                    extra[section][item] = value;
                }
                else
                {
                    extra[section].Add(item, value);
                }
            }
            else
            {
                extra.Add(section, new() { { item, value } });
            }

            // Each section is written as [name] followed by name=value lines, in the dictionary's
            // enumeration order.
            List<string> lines = new();
            foreach (var outer in extra)
            {
                lines.Add("[" + outer.Key + "]");
                foreach (var inner in outer.Value)
                {
                    lines.Add(inner.Key + "=" + inner.Value);
                }
            }

            try
            {
                File.WriteAllLines(file + ".tmp", lines);
            }
            catch
            {
                // Removes a partly written temporary file before passing the error on.
                File.Delete(file + ".tmp");
                throw;
            }

            // File.Move here does not overwrite, so the old file is deleted first.
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            File.Move(file + ".tmp", file);
        }

        private static Dictionary<string, Dictionary<string, string>> parseini(string file)
        {
            // Sections map to their entries, with case-insensitive section names, and a missing
            // file gives an empty result. Lines starting with ';', lines before the first section
            // and lines matching neither pattern are skipped. A repeated key keeps its last value,
            // and a repeated section adds to the earlier one.
            if (File.Exists(file))
            {
                string[] lines = Array.Empty<string>();
                try
                {
                    lines = File.ReadAllLines(file);
                }
                catch
                {
                    // An empty result would let writeini replace the unread settings.
                    throw;
                }

                Dictionary<string, Dictionary<string, string>> _result =
                    new(StringComparer.OrdinalIgnoreCase);
                string thisSegment = null;
                foreach (string line in lines)
                {
                    if (!line.StartsWith(";"))
                    {
                        // Matches a bracketed name, optionally followed by text containing ';', so
                        // "[Main] ; note" gives section "Main". A line is tried as a section
                        // first, so "[a=b]" is a section, not a key.
                        Match section = Regex.Match(line, @"^\[(.+)\](.*;.*|)$");
                        // The key runs to the first '=', so "a=b=c" gives key "a" and value "b=c".
                        // The value may be empty, and a trailing ';' comment is left out of it.
                        Match variable = Regex.Match(line, @"^([^=]+)=([^;]*?)(\s*;.*|)$");
                        if (section.Success)
                        {
                            thisSegment = section.Groups[1].Value;
                        }
                        else if (thisSegment != null && variable.Success)
                        {
                            // Spaces around '=' are kept, so "k = v" gives key "k " and value "
                            // v".
                            Dictionary<string, string> entries = new();
                            entries.Add(variable.Groups[1].Value, variable.Groups[2].Value);
                            if (_result.ContainsKey(thisSegment))
                            {
                                if (_result[thisSegment].ContainsKey(variable.Groups[1].Value))
                                {
                                    _result[thisSegment][variable.Groups[1].Value] = variable.Groups[2].Value;
                                }
                                else
                                {
                                    _result[thisSegment].Add(variable.Groups[1].Value, variable.Groups[2].Value);
                                }
                            }
                            else
                            {
                                // A section is recorded only once it has its first entry, so a
                                // header with no entries is dropped.
                                _result.Add(thisSegment, entries);
                            }
                        }
                    }
                }

                return _result;
            }
            else
            {
                return new();
            }
        }
    }
}
