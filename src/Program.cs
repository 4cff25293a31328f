namespace SocketEngine
{
    public static class Program
    {
        /// <summary>
        /// Without "no-restart", SocketManager.Init relaunches the program in the background on
        /// Linux and this copy exits; the folders and settings come next, then the bots.
        /// </summary>
        public static async Task Main(string[] args)
        {
            Manager.SocketManager.Init();
            await Manager.DirectoryManager.searchForBaseDir();
            Manager.Config.load();
            new TestBot1(nameof(TestBot1));
            new TestBot2(nameof(TestBot2));
            new TestBot3(nameof(TestBot3));
            Manager.SocketManager.KeepAlive();
        }
    }
}
