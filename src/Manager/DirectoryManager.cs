/*
 * Works out where the program's folders are and creates any that are missing, choosing one of two
 * layouts by whether a debugger is attached. With a debugger, the base and data folders sit above
 * the build output. Otherwise everything lives under the executable's folder, and a default
 * config.json is written there when none exists. The results are kept in public static fields that
 * other code, such as Config's file path, reads, so searchForBaseDir must finish before those
 * fields are used.
 */
using System.Diagnostics;
using System.Text.Json;

namespace SocketEngine.Manager
{
    public class DirectoryManager
    {
        /// <summary>
        /// Folder that holds config.json; Config reads it only once, when that class is first used.
        /// </summary>
        public static string baseDir;
        public static string dataDir;
        public static string fileDir;
        public static string localizationDir;
        public static string dbDir;
        public static string logDir;
        public static string mainDir;
        public static string iniDir;

        /// <summary>
        /// Builds default Server and Bots.Defaults settings and writes them as indented JSON to
        /// mainDir, replacing any file of that name. It runs only when no config.json was found in
        /// baseDir, which equals mainDir in that branch.
        /// </summary>
        private static async Task CreateConfigurationFile()
        {
            var _dict = new Dictionary<string, Dictionary<string, dynamic>>();
            _dict.Add("Server",new Dictionary<string, dynamic>()
            {
                { "Ip","203.0.113.10"},
                { "Port", 6667 },
                { "Name", "IRCd Bots" },
                { "Shortname", "iRCd" },
                { "Host", "ircd.example" },
                { "Prefix", new Dictionary<string,string>()
                {
                    { "Founder", "~" },
                    { "Protect", "&" },
                    { "Op", "@" },
                    { "Halfop", "%" },
                    { "Voice", "+" }
                } }
            });
            _dict.Add("Bots",new Dictionary<string, dynamic>()
            {
                { "Defaults",new Dictionary<string, dynamic>()
                {
                    { "Ident","iSec"},
                    { "Fullname", "iSecurity Advanced v{0}" },
                    { "Channels", new Dictionary<string,string>()
                    {
                        { "Join", "#Bots" }
                    } },
                    { "Debug", "Output|Input" },
                    { "Oper", new Dictionary<string,string>()
                    {
                        { "Nick", "" },
                        { "Password", "" },
                        { "Su", "" }
                    } },
                    { "Commandprefix", new Dictionary<string,string>()
                    {
                        { "1", "!" },
                        { "2", "." }
                    } }
                } }
            });
            await Task.Run(() =>
            {
                var jsonOption = new JsonSerializerOptions();
                jsonOption.WriteIndented = true;
                File.WriteAllText(Path.Combine(mainDir, "config.json"), JsonSerializer.Serialize(_dict, jsonOption));
            });
        }

        public static async Task searchForBaseDir()
        {
            if (Debugger.IsAttached)
            {
                mainDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                // For an output folder /a/b/c/d/e/, dataDir becomes /a/b (three levels up) and
                // baseDir becomes /a (four levels up), while logs stay under the output folder
                // itself.
                baseDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..", @"..", @"..", ".."));
                dataDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..", @"..", @"..", @""));
                await EnsureDirectoryExists(baseDir);
                await EnsureDirectoryExists(dataDir);

                fileDir = Path.Combine(dataDir, "files");
                localizationDir = Path.Combine(dataDir, "localizations");
                dbDir = Path.Combine(dataDir, "db");
                logDir = Path.Combine(mainDir, "logs");
                iniDir = Path.Combine(dataDir, "inis");

                await EnsureDirectoryExists(fileDir);
                await EnsureDirectoryExists(localizationDir);
                await EnsureDirectoryExists(dbDir);
                await EnsureDirectoryExists(logDir);
                await EnsureDirectoryExists(iniDir);
            }
            else
            {
                mainDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                baseDir = mainDir;
                // If the folder is missing, the program prints a message, waits 2.5 seconds and
                // exits with code 0.
                if (Directory.Exists(baseDir))
                {
                    if(Directory.GetFiles(baseDir, "config.json").Length == 0)
                    {
                        Console.WriteLine("Failed to load config file.");
                        Console.WriteLine("Creating an empty configuration file...");
                        // The folders are set after the file is written, as when it is found.
                        await CreateConfigurationFile();
                    }
                    {
                        // This block is not an else: it runs whether the file was found or just
                        // created, and it places data under baseDir/datas.
                        dataDir = Path.Combine(baseDir, "datas");
                        await EnsureDirectoryExists(dataDir);

                        fileDir = Path.Combine(dataDir, "files");
                        localizationDir = Path.Combine(dataDir, "localizations");
                        dbDir = Path.Combine(dataDir, "db");
                        logDir = Path.Combine(mainDir, "logs");
                        iniDir = Path.Combine(dataDir, "inis");
                    }
                }
                else
                {
                    Console.WriteLine("Directory does not exist in your system.");
                    await Task.Delay(2500);
                    Environment.Exit(0);
                }
            }
            // Runs for both layouts; in the debugger branch the folders already exist, so these
            // calls do nothing.
            await EnsureDirectoryExists(dataDir);
            await EnsureDirectoryExists(fileDir);
            await EnsureDirectoryExists(localizationDir);
            await EnsureDirectoryExists(dbDir);
            await EnsureDirectoryExists(logDir);
            await EnsureDirectoryExists(iniDir);
        }

        private static async Task EnsureDirectoryExists(string path)
        {
            // Skips null or empty paths and existing folders; Directory.CreateDirectory also
            // creates any missing parent folders.
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                await Task.Run(() =>
                {
                    return Directory.CreateDirectory(path);
                });
            }
        }
    }
}
