// Stand-in for the Parse SDK (Unity): ParseACL.
using System.Collections.Generic;

namespace Parse
{
    public class ParseACL
    {
        private readonly Dictionary<string, bool> _read = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _write = new Dictionary<string, bool>();

        public ParseACL()
        {
        }

        public ParseACL(ParseUser owner)
        {
            SetReadAccess(owner, true);
            SetWriteAccess(owner, true);
        }

        public bool PublicReadAccess { get; set; }

        public bool PublicWriteAccess { get; set; }

        public void SetReadAccess(string userId, bool allowed)
        {
            if (userId != null)
                _read[userId] = allowed;
        }

        public void SetReadAccess(ParseUser user, bool allowed)
        {
            SetReadAccess(user == null ? null : user.ObjectId, allowed);
        }

        public void SetWriteAccess(string userId, bool allowed)
        {
            if (userId != null)
                _write[userId] = allowed;
        }

        public void SetWriteAccess(ParseUser user, bool allowed)
        {
            SetWriteAccess(user == null ? null : user.ObjectId, allowed);
        }

        public bool GetReadAccess(string userId)
        {
            bool allowed;
            return userId != null && _read.TryGetValue(userId, out allowed) && allowed;
        }

        public bool GetWriteAccess(string userId)
        {
            bool allowed;
            return userId != null && _write.TryGetValue(userId, out allowed) && allowed;
        }

        internal ParseACL Clone()
        {
            var copy = new ParseACL();
            copy.PublicReadAccess = PublicReadAccess;
            copy.PublicWriteAccess = PublicWriteAccess;
            foreach (var pair in _read)
                copy._read[pair.Key] = pair.Value;
            foreach (var pair in _write)
                copy._write[pair.Key] = pair.Value;
            return copy;
        }
    }
}
