/*
 * Derives from Socket and passes the ID and tries values through to the base constructor and Load;
 * channel commands are received and ignored, and start and end are empty virtual hooks.
 */
namespace SocketEngine
{
    public class GSocket : Socket
    {
        public GSocket(string ID, int tries = 99) : base(ID, tries)
        {
        }

        protected override void Load(string ID, int tries = 99)
        {
            base.Load(ID, tries);
        }

        protected override void ReceiveChannelCommand(IRCUser user, string channel, string key, string command, params string[] args)
        {
            
        }

        protected virtual async void start()
        {

        }

        protected virtual async void end() 
        { 
        }
    }
}
