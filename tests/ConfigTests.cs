using Xunit;

namespace SocketEngine.Tests;

public class ConfigTests
{
    [Fact]
    public async Task Set_OneKeyUnderANewCategoryIsSaved()
    {
        await IrcPeer.Load();
        Manager.Config.set("NewCat", "k", 5);
        Manager.Config.load();
        Assert.True(Manager.Config.has("NewCat", "k"));
        Assert.Equal("5", Manager.Config.get("NewCat", "k").ToString());
    }
}
