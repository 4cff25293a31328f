/*
 * Scans a fetched body for IPv4:port pairs and appends each one not yet stored to proxies.lst in
 * the manager's file directory, once per fetch.
 */
using System.Text.RegularExpressions;
using SocketEngine.Manager;
using SocketEngine.Extensions;

namespace SocketEngine
{
    public class GetProxy : GetSocket
    {
        public GetProxy(string url) : base(url)
        {
        }
        protected override void OnRead(string data)
        {
            string fileName = Path.Combine(Manager.DirectoryManager.fileDir, "proxies.lst");
            // This looser test only gates the scan, and the stricter pattern below decides what is
            // saved, so "1.2:80" passes here but yields no match.
            if (Regex.IsMatch(data, "[0-9.]+:[0-9]{2,5}"))
            {
                foreach (var match in Regex.Matches(data, "[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}:[0-9]{2,5}"))
                {
                    if (Manager.FileManager.read(fileName, "w", match.ToString(), 1).isNull())
                    {
                        Manager.FileManager.write(fileName, match.ToString());
                    }
                }
            }
        }
    }
}
