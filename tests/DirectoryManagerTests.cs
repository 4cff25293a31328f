/*
 * Checks that searchForBaseDir, with no config.json and the datas folder removed, writes default
 * settings (Commandprefix among them). It also sets logDir and creates the four datas subfolders
 * under the output folder. The finally block restores the test settings for later tests, which
 * IrcPeer's assembly attribute runs one at a time.
 */
using Xunit;

namespace SocketEngine.Tests;

public class DirectoryManagerTests
{
    [Fact]
    public async Task SearchForBaseDir_WithoutSettingsWritesDefaultsAndMakesTheFolders()
    {
        var main = AppContext.BaseDirectory;
        File.Delete(Path.Combine(main, "config.json"));
        if (Directory.Exists(Path.Combine(main, "datas"))) Directory.Delete(Path.Combine(main, "datas"), true);
        // The static folder paths are cleared so the search must set them again.
        Manager.DirectoryManager.dataDir = Manager.DirectoryManager.fileDir = Manager.DirectoryManager.localizationDir = null;
        Manager.DirectoryManager.dbDir = Manager.DirectoryManager.logDir = Manager.DirectoryManager.iniDir = null;
        try
        {
            await Manager.DirectoryManager.searchForBaseDir();
            Assert.Contains("\"Commandprefix\"", File.ReadAllText(Path.Combine(main, "config.json")));
            Assert.Equal(Path.Combine(main, "logs"), Manager.DirectoryManager.logDir);
            foreach (var folder in new[] { "files", "localizations", "db", "inis" })
                Assert.True(Directory.Exists(Path.Combine(main, "datas", folder)), folder);
        }
        finally
        {
            await IrcPeer.Load();
        }
    }
}
