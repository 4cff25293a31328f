/*
 * Subclass of Socket whose constructor and Load hand straight to the base, leaving the
 * channel-command handler and the start and end hooks empty.
 */
namespace SocketEngine.Manager;

public class GSocket:Socket
{
    public GSocket(string ID, int tries=99):base(ID, tries)
    {
        
    }

    protected override void Load(string ID, int tries=99)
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
