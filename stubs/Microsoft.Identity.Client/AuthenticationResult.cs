// Stand-in for Microsoft.Identity.Client (MSAL.NET): the result of a sign-in, the signed-in account and the
// exceptions a failed sign-in throws. The access token is the account's e-mail address, which the EWS stand-in
// reads as naming the mailbox.
using System;

namespace Microsoft.Identity.Client
{
    public interface IAccount
    {
        string Username { get; }
    }

    internal sealed class Account : IAccount
    {
        public Account(string username) { Username = username; }
        public string Username { get; }
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(IAccount account)
        {
            AccessToken = account.Username;
        }

        public string AccessToken { get; }
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string errorMessage) : base(errorMessage) { ErrorCode = errorCode; }
        public string ErrorCode { get; }
    }

    /// <summary>Thrown when the sign-in fails on this side, e.g. "authentication_canceled" when the user cancels.</summary>
    public class MsalClientException : MsalException
    {
        public MsalClientException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }

    /// <summary>Thrown by a silent request that cannot be served without an interactive sign-in.</summary>
    public class MsalUiRequiredException : MsalException
    {
        public MsalUiRequiredException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }
}
