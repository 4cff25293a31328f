/*
 * Holds the JSON settings file in memory as a dictionary of categories and reads, checks and
 * writes nested values by key path. Values parsed from the file are JSON elements, so each level
 * is re-parsed from its JSON text before the next key is looked up. The public readers and set
 * load the file on first use, and since loading is judged by the dictionary having entries, a file
 * holding an empty object is re-read each time. The Socket overloads put the socket's ID in front
 * of the keys under "Bots", and set rebuilds the changed branch and rewrites the whole file
 * through save.
 */
using System.Text.Json;

namespace SocketEngine
{
    public static class Config
    {
        /// <summary>
        /// Built once when the class is first touched, so DirectoryManager.searchForBaseDir must
        /// already have set baseDir; with baseDir still null the path is plain "config.json" in the
        /// current directory.
        /// </summary>
        static string _file = DirectoryManager.baseDir + "config.json";
        static Dictionary<string, object> _config = new();

        public static void load()
        {
            if (File.Exists(_file))
            {
                try
                {
                    // System.Text.Json turns each value of an object-typed dictionary into a
                    // JsonElement, which is why nested levels are later reached through their
                    // ToString text.
                    _config = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(_file));
                }
                catch (Exception exception)
                {
                    // A parse failure is only printed and leaves _config as it was, so an empty
                    // config stays unloaded and the next call tries again.
                    Console.WriteLine(exception);
                }
            }
            else
            {
                Console.WriteLine(_file + " not exists.");
            }
        }

        public static bool has(Socket socket, params string[] keys)
        {
            var _keys = keys.ToList();
            // Example: has(socket, "Nick") checks Bots, then the socket's ID, then Nick.
            _keys.Insert(0, socket.getID());

            keys = _keys.ToArray();
            return has("Bots", keys);
        }

        /// <summary>
        /// Reports whether the key path exists under the category; with no keys, the category alone
        /// is enough. A key below a non-object value is missing.
        /// </summary>
        public static bool has(string category, params string[] keys)
        {
            if (!isLoaded())
            {
                load();
                if (!isLoaded())
                {
                    return false;
                }
            }

            if (_config.ContainsKey(category))
            {
                if (keys.Length > 0)
                {
                    if (isDictionary(_config[category]))
                    {
                        object _object = _config[category];
                        bool exists = true;
                        for (int i = 0; i < keys.Length; i++)
                        {
                            // A scalar reached before the last key parses as an empty dictionary
                            // here, so the lookup below fails and the path counts as missing.
                            Dictionary<string, object> obj = isDictionary(_object) ? JsonSerializer.Deserialize<Dictionary<string, object>>(_object.ToString()) : new();
                            if (!obj.ContainsKey(keys[i]))
                            {
                                exists = false;
                                break;
                            }
                            else
                            {
                                _object = obj[keys[i]];
                            }
                        }
                        return exists;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        public static object get(Socket socket, params string[] keys)
        {
            var _keys = keys.ToList();
            _keys.Insert(0, socket.getID());

            keys = _keys.ToArray();
            return get("Bots", keys);
        }

        /// <summary>
        /// With no keys, or a category that is not an object, the whole category value is returned.
        /// A missing category or key throws inside the try and gives string.Empty, the same as an
        /// unloadable file.
        /// </summary>
        public static object get(string category, params string[] keys)
        {
            if (!isLoaded())
            {
                load();
                if (!isLoaded())
                {
                    return string.Empty;
                }
            }

            try
            {
                if (isDictionary(_config[category]) && keys.Length != 0)
                {
                    int section = 0;

                    Dictionary<string, object> _object = JsonSerializer.Deserialize<Dictionary<string, object>>(_config[category].ToString());
                    // Descends while the value under the current key is an object. Example: keys
                    // A, B with A an object and B a string: section becomes 1, _object becomes A,
                    // B is not an object, so A["B"] is returned. If the last key holds an object,
                    // section runs past the end, steps back and returns that object; keys after a
                    // scalar are ignored.
                    while (isDictionary(_object[keys[section]]))
                    {
                        section++;
                        if (section < keys.Length)
                        {
                            _object = JsonSerializer.Deserialize<Dictionary<string, object>>(_object[keys[section - 1]].ToString());
                        }
                        else
                        {
                            section--;
                            break;
                        }
                    }

                    return _object[keys[section]];
                }
                else
                {
                    return _config[category];
                }
            }
            catch(Exception exception)
            {
                Console.WriteLine(exception);
                return string.Empty;
            }
        }

        /// <summary>
        /// The last argument is the value and the ones before it are the path below category:
        /// set("Bots", "Main", "Nick", "x") stores "x" at Bots, Main, Nick, creating any levels
        /// that are missing.
        /// </summary>
        public static void set(string category, params object[] keys)
        {
            if (!isLoaded())
            {
                load();
                // A missing file or an empty object takes the first entry; unreadable settings
                // are not overwritten.
                if (!isLoaded() && File.Exists(_file) && !isDictionary(File.ReadAllText(_file)))
                {
                    return;
                }
            }

            if (keys.Length > 0)
            {
                object _endValue = keys.Last();

                List<object> _keys = keys.ToList();
                _keys.RemoveAt(keys.Length - 1);

                keys = _keys.ToArray();
                if (keys.Length > 0)
                {
                    List<object> comparedKeys = new();
                    int depth = 0, i = 0;
                    bool categoryExists = false;

                    if (_config.ContainsKey(category))
                    {
                        Dictionary<string, object> _object = JsonSerializer.Deserialize<Dictionary<string, object>>(_config[category].ToString());
                        categoryExists = true;
                        // comparedKeys records each existing level on the path as a one-entry
                        // dictionary from its key to its current value, outermost first; the merge
                        // below rebuilds them innermost first.
                        comparedKeys.Add(new Dictionary<string, object> { { category, _config[category] } });

                        // A scalar on the path is not descended into; the new chain replaces it.
                        while (_object.ContainsKey(keys[depth].ToString()) && isDictionary(_object[keys[depth].ToString()]))
                        {
                            // When the last key already holds an object, the walk stops at it so
                            // that object is replaced by the value rather than entered.
                            if (depth == keys.Length - 1)
                            {
                                break;
                            }

                            comparedKeys.Add(new Dictionary<string, object> { { keys[depth].ToString(), _object[keys[depth].ToString()] } });

                            _object = JsonSerializer.Deserialize<Dictionary<string, object>>(_object[keys[depth].ToString()].ToString());

                            depth++;
                        }
                    }

                    List<object> newLevels = new();

                    // New levels are needed only when the walk stopped short of the last key or
                    // the category is absent. Example: set("Bots", "New", "A", "v") with no New
                    // stops at depth 0 and builds {A: v}, then {New: {A: v}}.
                    if (depth < keys.Length - 1 || !categoryExists)
                    {
                        // Builds the missing tail of the path from the innermost key outward, each
                        // new level wrapping the previous one. newLevels.Last() ends up as the
                        // outermost new node.
                        for (i = keys.Length - 1; i >= depth; i--)
                        {
                            object inner = _endValue;
                            if (i < keys.Length - 1)
                            {
                                // Entries are appended starting from the last key, so the one
                                // built for key i+1 sits at index keys.Length-1-(i+1); with three
                                // keys, key 1 wraps entry 0 and key 0 wraps entry 1.
                                inner = newLevels[keys.Length - 1 - (i + 1)];
                            }

                            newLevels.Add(new Dictionary<string, object>() { { keys[i].ToString(), inner } });
                        }

                        if (!categoryExists)
                        {
                            // A missing category gets one more wrapping level, which becomes the
                            // whole new top-level entry.
                            newLevels.Add(new Dictionary<string, object>() { { category, newLevels.Last() } });
                        }
                    }

                    if (comparedKeys.Count > 0)
                    {
                        // Rebuilds the existing levels innermost first: the deepest receives the
                        // new branch, or the final key with the value, and each outer level
                        // receives the level just rebuilt beneath it, replacing any entry with the
                        // same key.
                        i = comparedKeys.Count - 1;
                        while (i >= 0)
                        {
                            Dictionary<string, object> level = toDictionary(comparedKeys[i]);
                            Dictionary<string, object> children = toDictionary(level.First().Value);
                            Dictionary<string, object> child = new();
                            child.Add(keys.Last().ToString(), _endValue);

                            if (newLevels.Count > 0)
                            {
                                child = toDictionary(newLevels.Last());
                            }

                            if (i < comparedKeys.Count - 1)
                            {
                                // For outer levels the just-rebuilt inner level overrides the
                                // choice made above.
                                child = toDictionary(comparedKeys[i + 1]);
                            }

                            if (children.ContainsKey(child.First().Key))
                            {
                                children.Remove(child.First().Key);
                            }

                            children.Add(child.First().Key, child.First().Value);
                            comparedKeys[i] = new Dictionary<string, object>() { { level.First().Key, children } };
                            i--;
                        }

                        // comparedKeys[0] now holds the category with all changes, so it replaces
                        // the old top-level entry.
                        Dictionary<string, object> merged = toDictionary(comparedKeys.First());
                        if (_config.ContainsKey(merged.First().Key))
                        {
                            _config.Remove(merged.First().Key);
                        }

                        _config.Add(merged.First().Key, merged.First().Value);
                    }
                    else
                    {
                        // The category did not exist, so the fully built chain from newLevels is
                        // added as a new category.
                        if (newLevels.Count > 0)
                        {
                            Dictionary<string, object> merged = toDictionary(newLevels.Last());
                            _config.Add(merged.First().Key, merged.First().Value);
                        }
                    }
                }
                else
                {
                    if (_config.ContainsKey(category))
                    {
                        _config[category] = _endValue;
                    }
                    else
                    {
                        _config.Add(category, _endValue);
                    }
                }
                save();
            }
            else
            {
                // Called with no value, set changes and saves nothing.
                return;
            }
        }


        /// <summary>
        /// Writes the whole dictionary as indented JSON over the file, and writes nothing if no
        /// settings are loaded even after a reload.
        /// </summary>
        static void save()
        {
            if (!isLoaded())
            {
                load();
                if (!isLoaded())
                {
                    return;
                }
            }
            File.WriteAllText(_file, JsonSerializer.Serialize(_config, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// Judges a value by whether its text parses as a JSON object; a JsonElement object prints
        /// as its raw JSON, while numbers, arrays and ordinary strings fail to parse and give
        /// false.
        /// </summary>
        static bool isDictionary(object _object)
        {
            try
            {
                Dictionary<string, object> obj = JsonSerializer.Deserialize<Dictionary<string, object>>(_object.ToString());

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static Dictionary<string, object> toDictionary(object obj)
        {
            try
            {
                // Round-trips any value through JSON, so a Dictionary or a JsonElement alike
                // becomes a fresh dictionary of JsonElement values; anything that is not an object
                // gives an empty dictionary.
                return JsonSerializer.Deserialize<Dictionary<string, object>>(JsonSerializer.Serialize(obj).ToString());
            }
            catch (Exception)
            {
                return new();
            }
        }

        static bool isLoaded()
        {
            return _config.Count > 0;
        }
    }
}
