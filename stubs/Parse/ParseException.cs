// Stand-in for the Parse SDK (Unity): ParseException and its error codes.
using System;

namespace Parse
{
    public class ParseException : Exception
    {
        public enum ErrorCode
        {
            ConnectionFailed = 100,
            ObjectNotFound = 101,
            InvalidQuery = 102,
            UsernameMissing = 200,
            PasswordMissing = 201,
            UsernameTaken = 202,
            EmailTaken = 203,
            MustCreateUserThroughSignup = 207
        }

        public ParseException(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        public ErrorCode Code { get; private set; }
    }
}
