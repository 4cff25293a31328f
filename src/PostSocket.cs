using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using SocketEngine.Manager;
using System;

#nullable disable
namespace SocketEngine
{
    /// <summary>
    /// Base for form posts. Pairs gathered with Push are sent together as url-encoded content.
    /// Subclasses override the On* hooks.
    /// </summary>
    public abstract class PostSocket
    {
        public HttpClient _client;
        private Guid _uid;
        public string _name;
        public string[] _mark;
        public string _page;
        public List<KeyValuePair<string, string>> _postData;

        public PostSocket(string url = null, string name = null, params string[] mark)
        {
            _postData = new List<KeyValuePair<string, string>>();
            _uid = Guid.NewGuid();
            _client = new HttpClient();
            _client.BaseAddress = null;
            // The name falls back to a fresh GUID, so every instance has a non-empty name.
            _name = _uid.ToString();
            if (name != null)
            {
                _name = name;
            }
            _mark = mark;
            if(url != null)
            {
                _client.BaseAddress = new Uri(url);
                // OnCreated runs inside the base constructor, before any constructor body in a
                // subclass has run.
                OnCreated(url);
            } else
            {
                OnCreated();
            }
        }
        public void Push(KeyValuePair<string, string> kvp)
        {
            _postData.Add(kvp);
        }
        /// <summary>
        /// A GET follows only when the post succeeds and getPage is set. Otherwise the client is
        /// disposed here, so the object cannot send again afterwards. A failed post closes it too,
        /// then throws.
        /// </summary>
        public void Post(string page, string getPage = null)
        {
            var kv = new FormUrlEncodedContent(_postData);
            HttpResponseMessage response;
            try
            {
                // .Result blocks the caller until the response arrives.
                response = _client.PostAsync(page, kv).Result;
            }
            catch
            {
                _client.Dispose();
                OnClosed();
                throw;
            }
            if (response.IsSuccessStatusCode)
            {
                if (getPage != null)
                {
                    Get(getPage);
                    return;
                }
            }
            _client.Dispose();
            OnClosed();
        }
        /// <summary>
        /// async void: a failed read is shown as an error, not returned to the caller. Dispose and
        /// OnClosed run after the read completes or fails.
        /// </summary>
        public async void Get(string page)
        {
            try
            {
                var response = await _client.GetStringAsync(_client.BaseAddress?.ToString() + page);
                if (response != null)
                {
                    OnRead(response);
                }
            }
            catch (Exception e)
            {
                new Logger().ShowError("PostSocket(" + _name + ") Error: " + e.Message, false);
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
