/*
 * Resolves the program's working folders into static path fields and creates any that are missing.
 * searchForBaseDir must run before anything reads these fields, including Config, whose file path
 * is built from baseDir. With a debugger attached the paths point upward from the output folder;
 * otherwise everything sits under the executable's folder, and a default config.json is written
 * there first if none exists.
 */
using System.Diagnostics;
using System.Text.Json;

namespace SocketEngine
{
    public class DirectoryManager
    {
        /// <summary>
        /// Writes default Server and Bots categories to mainDir plus config.json, overwriting any
        /// existing file; it is called only in the release branch, where mainDir and baseDir are
        /// the same folder, so Config finds the file at its own path.
        /// </summary>
        static async Task CreateConfigurationFile()
        {

            Dictionary<string, Dictionary<string, object>> _dict = new();
            _dict.Add("Server", new Dictionary<string, object>() {
                { "Ip", "irc.talknet.example" },
                { "Port", 6667 },
                { "Name", "TalkNetNetwork" },
                { "Shortname", "TalkNet" },
                { "Host", "talknet.example" },
                { "Prefix", new Dictionary<string, string>() {
                        { "Founder", "~" },
                        { "Protect", "&" },
                        { "Op", "@" },
                        { "Halfop", "%" },
                        { "Voice", "+" }
                    }
                }
            });

            // The Bots defaults include an empty Oper block and two command prefixes keyed "1" and
            // "2"; Fullname carries a format placeholder.
            _dict.Add("Bots", new Dictionary<string, object>() { {
                    "Defaults", new Dictionary<string, object>() {
                               { "Ident", "iSec" },
                               { "Fullname", "iSecurity Advanced v{0}" },
                               { "Channels", new Dictionary<string, string> {
                                    { "Join", "#Bots" }
                                }
                            },
                            { "Debug", "Output|Input" },
                            { "Oper", new Dictionary<string, string>() {
                                    { "Nick", "" },
                                    { "Password", "" },
                                    { "Su", "" }
                                }
                            },
                            { "Commandprefix", new Dictionary<string, string>() {
                                    { "1", "!" },
                                    { "2", "." }
                                }
                            }
                        }
                    }
                }
            );

            await Task.Run(() =>
            {
                File.WriteAllText(mainDir + "config.json", JsonSerializer.Serialize(_dict, new JsonSerializerOptions { WriteIndented = true }));
            });
        }

        public static string baseDir;        // Source Directory
        public static string dataDir;        // Datas Directory -> [baseDir + datas\]
        public static string fileDir;        // Files Directory -> [dataDir + files\]
        public static string localizationDir;// Language Files -> [dataDir + localizations\]
        public static string dbDir;          // Database -> [dataDir + db\]
        public static string logDir;         // Logs -> [mainDir + logs\]
        public static string mainDir;        // Work Directory/Base Point -> Local Directory
        public static string iniDir;         // INI Files -> [dataDir + inis\]


        public static async Task searchForBaseDir()
        {
            if (Debugger.IsAttached)
            {
                mainDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                // With a debugger attached, baseDir is four levels above the output folder and
                // dataDir three, so data lives directly in dataDir rather than in a datas
                // subfolder, and no config.json is created.
                baseDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\..\"));
                dataDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\"));

                fileDir = dataDir + @"files\";
                localizationDir = dataDir + @"localizations\";
                dbDir = dataDir + @"db\";
                logDir = mainDir + @"logs\";
                iniDir = dataDir + @"inis\";
            }
            else
            {
                // Release/Publish Version

                mainDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                // Released builds keep everything beside the executable: config.json in baseDir,
                // data under datas and logs under logs.
                baseDir = mainDir;

                if (Directory.Exists(baseDir))
                {
                    // Only a file named exactly config.json in baseDir counts; its absence
                    // triggers writing the defaults before the data paths are set.
                    int configFiles = Directory.GetFiles(baseDir, "config.json").Length;
                    if (configFiles == 0)
                    {
                        Console.WriteLine("Failed to load config file.");
                        Console.WriteLine("Creating an empty configuration file...");
                        await CreateConfigurationFile();
                    }

                    dataDir = baseDir + @"datas\";
                    fileDir = dataDir + @"files\";
                    localizationDir = dataDir + @"localizations\";
                    dbDir = dataDir + @"db\";
                    logDir = mainDir + @"logs\";
                    iniDir = dataDir + @"inis\";
                }
                else
                {
                    // If the executable's folder cannot be found, the process waits 2.5 seconds
                    // and exits with code 0 before any folder is created.
                    await Task.Delay(2500);
                    Environment.Exit(0);
                }
            }

            // CreateDirectory also builds missing parent folders, so each folder exists once these
            // checks have run.
            if (!Directory.Exists(dataDir))
            {
                Directory.CreateDirectory(dataDir);
            }

            if (!Directory.Exists(fileDir))
            {
                Directory.CreateDirectory(fileDir);
            }

            if (!Directory.Exists(localizationDir))
            {
                Directory.CreateDirectory(localizationDir);
            }

            if (!Directory.Exists(dbDir))
            {
                Directory.CreateDirectory(dbDir);
            }

            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            if (!Directory.Exists(iniDir))
            {
                Directory.CreateDirectory(iniDir);
            }
        }
    }
}
