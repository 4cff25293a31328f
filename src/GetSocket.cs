/*
 * Fetches one URL by HTTP GET and passes the body, decoded as UTF-8, to subclass hooks. The
 * constructor sets the name and base address, calls OnCreated, then starts Get if an address is
 * set, so OnCreated can supply or replace the address. Get calls OnRead, then disposes the client
 * and calls OnClosed, so an instance serves one fetch.
 */
using System.Net.Http;
using System.Net.Sockets;
using SocketEngine.Manager;
using System;
using System.Text;

#nullable disable
namespace SocketEngine
{
    public abstract class GetSocket
    {
        public HttpClient _client;
        private Guid _uid;
        public string _name;
        public string[] _mark;

        public GetSocket(string url = null, string name = null, params string[] mark)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            _uid = Guid.NewGuid();
            _client = new HttpClient();
            _client.BaseAddress = null;
            _name = _uid.ToString();
            if (name != null)
            {
                _name = name;
            }
            _mark = mark;
            if (url != null)
            {
                _client.BaseAddress = new Uri(url);
                // OnCreated runs from the base constructor, before the subclass constructor body,
                // so an override must not rely on fields the subclass constructor sets.
                OnCreated(url);
            } else
            {
                OnCreated();
            }
            // Tested after OnCreated rather than on url, so a subclass that passes no url but sets
            // BaseAddress in OnCreated still fetches, as Test does.
            if(_client.BaseAddress != null)
            {
                Get();
            }
        }
        /// <summary>
        /// Fire-and-forget: the constructor returns before the body arrives, and the client is
        /// disposed after a single read. A failed fetch or read is shown as an error, and the
        /// client is closed all the same.
        /// </summary>
        public async void Get()
        {
            try
            {
                var response = await _client.GetByteArrayAsync(_client.BaseAddress);
                string result = Encoding.UTF8.GetString(response);
                if (response != null)
                {
                    OnRead(result);
                }
            }
            catch (Exception e)
            {
                new Logger().ShowError("GetSocket(" + _name + ") Error: " + e.Message, false);
            }
            _client.Dispose();
            OnClosed();
        }
        protected virtual void OnCreated(string url = null)
        {
        }
        protected virtual void OnRead(string data)
        {
        }
        protected virtual void OnClosed()
        {
        }
    }
}
