/*
 * Holds the program's settings as one JSON object read from config.json into a static dictionary,
 * and lets callers test, read and change values by a path of keys under a top-level category. Each
 * public method loads the file on first use, and set writes the whole dictionary back after every
 * change. The Socket overloads search under "Bots" with the value of socket.getID() as the first
 * key. Nested levels are reached by turning each value back into text and parsing that text again
 * as a JSON object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using SocketEngine.Manager;
using SocketEngine.Extensions;

namespace SocketEngine.Manager
{
    public static class Config
    {
        /// <summary>
        /// Fixed when the class is first used, by plain string joining, so
        /// DirectoryManager.searchForBaseDir must already have set baseDir, ending in a separator,
        /// before any call here.
        /// </summary>
        private static string _file = DirectoryManager.baseDir + "config.json";
        /// <summary>
        /// After load the values are JsonElement instances. An empty dictionary counts as not
        /// loaded, so a file holding {} is read again on every call.
        /// </summary>
        private static Dictionary<string, dynamic> _config = new();

        /// <summary>
        /// A parse error is printed and a missing file is reported; either way the current
        /// dictionary is kept.
        /// </summary>
        public static void load()
        {
            if (File.Exists(_file))
            {
                try
                {
                    _config = JsonSerializer.Deserialize<Dictionary<string, dynamic>>(File.ReadAllText(_file));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
            else
            {
                Console.WriteLine(_file + " not exists.");
            }
        }

        /// <summary>
        /// has(s, "Nick") asks whether Bots, then the socket's ID, then Nick exists.
        /// </summary>
        public static bool has(Socket socket, params string[] keys)
        {
            var temp = keys.ToList();
            temp.Insert(0, socket.getID());
            keys = temp.ToArray();
            return has("Bots", keys);
        }

        /// <summary>
        /// False when nothing loads or the category is missing, and true for a bare category with
        /// no keys. With {"Bots":{"Defaults":{"Ident":"iSec"}}}, has("Bots","Defaults","Ident") is
        /// true, but adding a further key "X" gives false, because "iSec" is not an object.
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
                if (keys.Length != 0)
                {
                    if (isDictionary(_config[category]))
                    {
                        dynamic temp = _config[category];
                        bool hasData = true;
                        // A key below a level that is not an object is missing.
                        for (int i = 0; i < keys.Length; i++)
                        {
                            Dictionary<string, dynamic> data = isDictionary(temp) ? JsonSerializer.Deserialize<Dictionary<string, dynamic>>(temp.ToString()) : new Dictionary<string, dynamic>();
                            if (!data.ContainsKey(keys[i]))
                            {
                                hasData = false;
                                break;
                            }
                            temp = data[keys[i]];
                        }
                        return hasData;
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        public static dynamic get(Socket socket, params string[] keys)
        {
            var temp = keys.ToList();
            temp.Insert(0, socket.getID());
            keys = temp.ToArray();
            return get("Bots", keys);
        }

        /// <summary>
        /// Returns string.Empty when nothing loads or a lookup throws, for example on a missing
        /// category or key. Without keys, or when the category is not an object, the whole category
        /// value is returned.
        /// </summary>
        public static dynamic get(string category, params string[] keys)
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
                    // Descends while the current key holds an object and another key follows, so x
                    // ends at the key whose value is returned. With the Defaults example,
                    // ("Bots","Defaults","Ident") returns "iSec". ("Bots","Defaults") steps back
                    // with x-- and returns the Defaults object. ("Bots","Defaults","Ident","X")
                    // stops at "iSec" and returns it, with "X" unused.
                    int x = 0;
                    Dictionary<string, dynamic> dict = JsonSerializer.Deserialize<Dictionary<string, dynamic>>(_config[category].ToString());
                    while (isDictionary(dict[keys[x]]))
                    {
                        x++;
                        if (x < keys.Length)
                        {
                            dict = JsonSerializer.Deserialize<Dictionary<string, dynamic>>(dict[keys[x - 1]].ToString());
                        }
                        else
                        {
                            x--;
                            break;
                        }
                    }
                    return dict[keys[x]];
                }
                else
                {
                    return _config[category];
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// The last argument is the value and the rest form the key path below category, each key
        /// taken through ToString. With no arguments nothing changes and nothing is saved; with
        /// only a value, the category itself is replaced.
        /// </summary>
        public static void set(string category, params dynamic[] keys)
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

            if(keys.Length != 0)
            {
                dynamic value = keys.Last();
                var temp = keys.ToList();
                temp.RemoveAt(keys.Length - 1);
                keys = temp.ToArray();
                if (keys.Length != 0)
                {
                    // dataList gathers, from the category down, one-entry dictionaries that pair
                    // each existing object level's name with its current contents.
                    List<dynamic> dataList = new();
                    int x = 0;
                    bool fromConfig = false;
                    if (_config.ContainsKey(category))
                    {
                        fromConfig = true;
                        // An existing category is parsed as a JSON object here, so when a key path
                        // is given it must hold one.
                        Dictionary<string, dynamic> conf = JsonSerializer.Deserialize<Dictionary<string, dynamic>>(_config[category].ToString());
                        dataList.Add(new Dictionary<string, dynamic>() { { category, _config[category] } });
                        // Stops at the first key that is missing or not an object, or at the last
                        // key, which is always overwritten rather than descended into.
                        while (conf.ContainsKey(keys[x].ToString()) && isDictionary(conf[keys[x].ToString()]))
                        {
                            if (x == keys.Length - 1)
                            {
                                break;
                            }
                            dataList.Add(new Dictionary<string, dynamic>() { { keys[x].ToString(), conf[keys[x].ToString()] } });
                            conf = JsonSerializer.Deserialize<Dictionary<string, dynamic>>(conf[keys[x].ToString()].ToString());
                            x++;
                        }
                    }
                    
                    // Builds the part of the path below the deepest existing object from the
                    // bottom up, replacing any non-object value in the way. For keys ["a","b"] and
                    // value 5, mergeList becomes [{b:5},{a:{b:5}}], each entry wrapping the
                    // previous one found at index (keys.Length-1)-(i+1). A new category gets one
                    // more wrapper, {category: chain}.
                    List<dynamic> mergeList = new();
                    if (x < keys.Length - 1 || !fromConfig)
                    {
                        for (int i = keys.Length - 1; i >= x; i--)
                        {
                            dynamic valueData = value;
                            if (i < keys.Length - 1)
                            {
                                valueData = mergeList[(keys.Length - 1) - (i + 1)];
                            }
                            mergeList.Add(new Dictionary<string, dynamic>() { { keys[i].ToString(), valueData } });
                        }

                        if(!fromConfig)
                        {
                            mergeList.Add(new Dictionary<string, dynamic>() { { category, mergeList.Last() } });
                        }
                    }

                    // Rebuilds the levels from the deepest outward. Each level takes, in rising
                    // priority, {lastKey: value}, the new chain, or the rebuilt level below it.
                    // Setting Bots.Defaults.Ident to "X" gives level 1 Ident="X", and level 0 then
                    // receives that new Defaults.
                    if(dataList.Count > 0)
                    {
                        for (x = dataList.Count - 1; x >= 0; x--)
                        {
                            Dictionary<string, dynamic> innerData = toDictionary(dataList[x]);
                            Dictionary<string, dynamic> innerInnerData = toDictionary(innerData.First().Value);
                            Dictionary<string, dynamic> setData = new() { { keys.Last().ToString(), value } };
                            if (mergeList.Count > 0)
                            {
                                setData = toDictionary(mergeList.Last());
                            }
                            if (x < dataList.Count - 1)
                            {
                                setData = toDictionary(dataList[x+1]);
                            }
                            // Remove then Add replaces a key that is present and adds one that is
                            // missing.
                            if (innerInnerData.ContainsKey(setData.First().Key))
                            {
                                innerInnerData.Remove(setData.First().Key);
                            }
                            innerInnerData.Add(setData.First().Key, setData.First().Value);
                            dataList[x] = new Dictionary<string, dynamic>() { { innerData.First().Key, innerInnerData } };
                        }
                    }

                    Dictionary<string, dynamic> mergedDictionary = new();
                    // The rebuilt {category: object} replaces the old entry; for a new category
                    // dataList is empty and the wrapper from mergeList is added instead.
                    if (dataList.Count > 0)
                    {
                        mergedDictionary = toDictionary(dataList.First());

                        if (_config.ContainsKey(mergedDictionary.First().Key))
                        {
                            _config.Remove(mergedDictionary.First().Key);
                        }
                        _config.Add(mergedDictionary.First().Key, mergedDictionary.First().Value);
                    }
                    else if(mergeList.Count > 0)
                    {
                        mergedDictionary = toDictionary(mergeList.Last());

                        _config.Add(mergedDictionary.First().Key, mergedDictionary.First().Value);
                    }
                }
                else
                {
                    if (_config.ContainsKey(category))
                    {
                        _config[category] = value;
                    }
                    else
                    {
                        _config.Add(category, value);
                    }
                }
                save();
            }
        }

        /// <summary>
        /// Does nothing while the dictionary is empty; otherwise it replaces the whole file with
        /// indented JSON of every category.
        /// </summary>
        private static void save()
        {
            if (!isLoaded())
            {
                load();
                if (!isLoaded())
                {
                    return;
                }
            }

            var JsonOption = new JsonSerializerOptions();
            JsonOption.WriteIndented = true;
            File.WriteAllText(_file, JsonSerializer.Serialize(_config, JsonOption));
        }

        /// <summary>
        /// True when the value's text parses as a JSON object. A JsonElement gives its raw JSON
        /// text, so numbers, arrays and plain strings give false; set also passes the raw file text
        /// here.
        /// </summary>
        private static bool isDictionary(dynamic _object)
        {
            try
            {
                JsonSerializer.Deserialize<Dictionary<string, dynamic>>(_object.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Round-trips the value through JSON text, giving a Dictionary whose values are
        /// JsonElements; anything that is not a JSON object yields an empty dictionary.
        /// </summary>
        private static Dictionary<string, dynamic> toDictionary(dynamic obj)
        {
            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, dynamic>>(JsonSerializer.Serialize(obj).ToString());
            }
            catch (Exception)
            {
                return new();
            }
        }

        private static bool isLoaded()
        {
            return _config.Count > 0;
        }
    }
}
