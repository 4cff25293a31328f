namespace SocketEngine.Manager
{
    /// <summary>
    /// The kinds of entry Logger writes.
    /// </summary>
    public enum LOGTYPE
    {
        ERROR,
        WARNING,
        INFO
    }
}
