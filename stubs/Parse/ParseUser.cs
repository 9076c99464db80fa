// Stand-in for the Parse SDK (Unity): ParseUser (sign-up with unique username and email, log-in, current user).
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    [ParseClassName("_User")]
    public class ParseUser : ParseObject
    {
        /// <summary>
        /// Kept only in memory, so it is null again after a restart, unlike the Parse SDK, which
        /// keeps the current user on the device between sessions.
        /// </summary>
        private static ParseUser _currentUser;
        private string _password;

        public ParseUser()
        {
        }

        public static ParseUser CurrentUser
        {
            get { lock (ParseStore.Sync) return _currentUser; }
        }

        public static ParseQuery<ParseUser> Query
        {
            get { return new ParseQuery<ParseUser>(); }
        }

        [ParseFieldName("username")]
        public string Username
        {
            get { return GetProperty<string>("Username"); }
            set { SetProperty<string>(value, "Username"); }
        }

        [ParseFieldName("email")]
        public string Email
        {
            get { return GetProperty<string>("Email"); }
            set { SetProperty<string>(value, "Email"); }
        }

        public string Password
        {
            set { _password = value; }
        }

        /// <summary>
        /// Checks and saves synchronously under the store lock and returns a finished or faulted
        /// task, unlike the Parse SDK, which signs up through the server.
        /// </summary>
        public Task SignUpAsync()
        {
            try
            {
                lock (ParseStore.Sync)
                {
                    if (ObjectId != null)
                        throw new InvalidOperationException("Cannot sign up a user that already exists.");
                    if (string.IsNullOrEmpty(Username))
                        throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
                    if (string.IsNullOrEmpty(_password))
                        throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");

                    var users = ParseStore.All(ClassName).ToList();
                    var username = Username;
                    if (users.Any(u => FieldOf(u, "username") == username))
                        throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
                    var email = Email;
                    if (!string.IsNullOrEmpty(email) && users.Any(u => string.Equals(FieldOf(u, "email"), email, StringComparison.OrdinalIgnoreCase)))
                        throw new ParseException(ParseException.ErrorCode.EmailTaken, "Account already exists for this email address.");

                    SaveCore();

                    var record = ParseStore.Find(ClassName, ObjectId);
                    if (record.ACL == null)
                    {
                        var acl = new ParseACL(this);
                        acl.PublicReadAccess = true;
                        record.ACL = acl;
                        SetStoredACL(acl.Clone());
                    }

                    _currentUser = this;
                }
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            try
            {
                lock (ParseStore.Sync)
                {
                    var record = ParseStore.All("_User").FirstOrDefault(u => FieldOf(u, "username") == username && u.Password != null && u.Password == password);
                    if (record == null)
                        throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters");

                    var user = (ParseUser)ParseStore.Instantiate("_User", typeof(ParseUser));
                    user.LoadFrom(record);
                    _currentUser = user;
                    return Task.FromResult(user);
                }
            }
            catch (Exception e)
            {
                return Task.FromException<ParseUser>(e);
            }
        }

        public static void LogOut()
        {
            lock (ParseStore.Sync)
            {
                _currentUser = null;
            }
        }

        internal static void ClearCurrentUser()
        {
            lock (ParseStore.Sync)
                _currentUser = null;
        }

        internal override void OnSaved(ParseStoredObject record)
        {
            if (_password != null)
                record.Password = _password;
            _password = null;
        }

        private static string FieldOf(ParseStoredObject record, string key)
        {
            object value;
            return record.Fields.TryGetValue(key, out value) ? value as string : null;
        }
    }
}
