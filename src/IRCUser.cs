/*
 * Holds one user's nick, ident, IP and real name plus a registered flag, all changeable through
 * the update methods. Identity is the nick alone: Equals, == and GetHashCode look only at the
 * nick, so two objects whose ident or IP differ are equal if their nicks match. Masks are built as
 * nick!ident@ip, with the real name after a colon when asked for.
 */
using System.Linq;
using System.Net.Sockets;
using SocketEngine.Manager;
using SocketEngine.Extensions;

namespace SocketEngine
{  
    public class IRCUser
    {
        private string _nick;
        private string _ident;
        private string _ip;
        private string _fullname;
        private bool _registered = false;

        /// <summary>
        /// Every part but the nick defaults to "*", so new IRCUser("bob") gives the mask bob!*@*.
        /// </summary>
        public IRCUser(string nick, string ident = "*", string ip = "*", string fullname = "*")
        {
            _nick = nick;
            _ident = ident;
            _ip = ip;
            _fullname = fullname;
        }

        public override string ToString()
        {
            return $"{_nick}!{_ident}@{_ip}:{_fullname}";
        }

        public string getNick()
        {
            return _nick;
        }

        public string getIdent()
        {
            return _ident;
        }

        public string getIp()
        {
            return _ip;
        }

        public string getHost()
        {
            return _ip;
        }

        public string getFullname()
        {
            return _fullname;
        }

        public void setRegistered(bool registered)
        {
            _registered = registered;
        }

        public bool isRegistered()
        {
            return _registered;
        }

        public void update(string nick = null, string ident = null, string ip = null, string fullname = null)
        {
            if (nick != null)
            {
                _nick = nick;
            }
            if (ident != null)
            {
                _ident = ident;
            }
            if (ip != null)
            {
                _ip = ip;
            }
            if (fullname != null)
            {
                _fullname = fullname;
            }
        }

        /// <summary>
        /// The nick drives equality and the hash, so an instance held in a hash set or used as a
        /// dictionary key must be taken out before this call and put back after, or lookups miss
        /// it.
        /// </summary>
        public void updateNick(string nick)
        {
            _nick = nick;
        }

        public void updateIdent(string ident)
        {
            _ident = ident;
        }

        public void updateIP(string ip)
        {
            _ip = ip;
        }

        public void updateFullname(string fullname)
        {
            _fullname = fullname;
        }

        /// <summary>
        /// Unlike update, assigns every argument, nulls included, and also sets the registered
        /// flag, while the nick is left as it is.
        /// </summary>
        public void updateData(string ident, string ip, string fullname, bool registered)
        {
            _ident = ident;
            _ip = ip;
            _fullname = fullname;
            _registered = registered;
        }

        /// <summary>
        /// Two nulls are equal through ReferenceEquals, and a null on one side only is unequal, so
        /// Equals is never called on null.
        /// </summary>
        public static bool operator ==(IRCUser obj1, IRCUser obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (ReferenceEquals(obj1, null))
            {
                return false;
            }

            if (ReferenceEquals(obj2, null))
            {
                return false;
            }

            //Call the .Equals method you implement which contains your logic to determine equality
            return obj1.Equals(obj2);
        }

        public static bool operator !=(IRCUser obj1, IRCUser obj2)
        {
            //Just re-use the logic from ==
            return !(obj1 == obj2);
        }

        /// <summary>
        /// The is test also accepts subclasses, and the nick comparison is ordinal and
        /// case-sensitive, so "Bob" and "bob" are different users.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || !(obj is IRCUser))
            {
                return false;
            }

            IRCUser u = (IRCUser)obj;

            return _nick == u._nick;
        }

        public string getMask(bool full = false)
        {
            string mask = $"{_nick}!{_ident}@{_ip}";
            if (full)
            {
                mask += $":{_fullname}";
            }
            return mask;
        }

        /// <summary>
        /// Hashes the nick alone, as Equals compares it alone, so users equal by nick are the same
        /// key in a hash-based collection. A null nick makes this call throw.
        /// </summary>
        public override int GetHashCode()
        {
            return _nick.GetHashCode();
        }
    }
}
