/*
 * Three test bots subclass Socket, pass their ID and retry count to the base constructor, register
 * command keys in cmd, and override ReceiveCommand with the same reply logic. Each reply echoes
 * the bot's me and meUser values.
 */
using SocketEngine.Extensions;

namespace SocketEngine
{
    public class TestBot1 : Socket
    {
        public TestBot1(string ID, int tries = 99) : base(ID, tries)
        {
            // The second argument is the command's cooldown in seconds;
            // each bot registers its own keys, and "test" is registered by both TestBot1 and
            // TestBot2 with different values.
            cmd.Add("test", 10);
            cmd.Add("robin", 60);
        }
        protected override void ReceiveCommand(IRCUser user, string target, string key, string command, params string[] args)
        {
            var to = target;
            // When target fails isValidChannel, the reply goes to the sender's nick instead.
            if (!to.isValidChannel()) to = user.getNick();
            // key, command and args are ignored, so every registered command gets this same reply.
            SendMessage(to, $"Me: {me} - U: {meUser.ToString()}");
        }
    }    
    public class TestBot2 : Socket
    {
        public TestBot2(string ID, int tries = 99) : base(ID, tries)
        {
            cmd.Add("test", 15);
            cmd.Add("test2", 100);
        }
        protected override void ReceiveCommand(IRCUser user, string target, string key, string command, params string[] args)
        {
            var to = target;
            if (!to.isValidChannel()) to = user.getNick();
            SendMessage(to, $"Me: {me} - U: {meUser.ToString()}");
        }
    }
    public class TestBot3 : Socket
    {
        public TestBot3(string ID, int tries = 99) : base(ID, tries)
        {
            // TestBot3 registers only "robbo", so it shares no key with the other two bots.
            cmd.Add("robbo", 20);
        }

        protected override void ReceiveCommand(IRCUser user, string target, string key, string command, params string[] args)
        {
            var to = target;
            if (!to.isValidChannel()) to = user.getNick();
            SendMessage(to, $"Me: {me} - U: {meUser.ToString()}");
        }
    }
}
