// Stand-in for Microsoft.Identity.Client (MSAL.NET): the public client application, its builder and the
// token request builders. The Microsoft sign-in service cannot be reached here, so nothing goes to the network:
// the interactive sign-in asks for the account in a small local window (SignInForm), and the token it gives is
// the account's e-mail address (the EWS stand-in reads it as naming the mailbox). A silent refresh gives a new
// result for an account signed in through the same application object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public enum AzureCloudInstance
    {
        AzurePublic,
    }

    public interface IPublicClientApplication
    {
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        Task<IEnumerable<IAccount>> GetAccountsAsync();
    }

    public sealed class PublicClientApplicationBuilder
    {
        // Client id, redirect URI and authority only matter to the real service, so they are not kept.
        private PublicClientApplicationBuilder() { }

        public static PublicClientApplicationBuilder Create(string clientId) => new PublicClientApplicationBuilder();

        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri) => this;

        public PublicClientApplicationBuilder WithAuthority(AzureCloudInstance azureCloudInstance, string tenant, bool validateAuthority = true) => this;

        public IPublicClientApplication Build() => new PublicClientApplication();
    }

    internal sealed class PublicClientApplication : IPublicClientApplication
    {
        // Accounts signed in through this object (the stand-in of MSAL's token cache).
        private readonly List<Account> accounts = new List<Account>();

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes) =>
            new AcquireTokenInteractiveParameterBuilder(this);

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account) =>
            new AcquireTokenSilentParameterBuilder(this, account);

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            lock (accounts) return Task.FromResult<IEnumerable<IAccount>>(accounts.ToArray());
        }

        internal AuthenticationResult SignInInteractively()
        {
            string username = SignInForm.Ask();
            if (username == null)
                throw new MsalClientException("authentication_canceled", "User canceled authentication.");
            var account = new Account(username);
            lock (accounts)
            {
                accounts.RemoveAll(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
                accounts.Add(account);
            }
            return new AuthenticationResult(account);
        }

        internal AuthenticationResult SignInSilently(IAccount account)
        {
            if (account == null)
                throw new MsalUiRequiredException("user_null", "No account was given for a silent token request.");
            Account known;
            lock (accounts)
                known = accounts.FirstOrDefault(a => string.Equals(a.Username, account.Username, StringComparison.OrdinalIgnoreCase));
            if (known == null)
                throw new MsalUiRequiredException("no_tokens_found", "The account has not signed in through this application.");
            return new AuthenticationResult(known);
        }
    }

    public sealed class AcquireTokenInteractiveParameterBuilder
    {
        private readonly PublicClientApplication app;
        internal AcquireTokenInteractiveParameterBuilder(PublicClientApplication app) { this.app = app; }

        /// <summary>Shows the sign-in window (modal) and completes when it closes.</summary>
        public Task<AuthenticationResult> ExecuteAsync()
        {
            try { return Task.FromResult(app.SignInInteractively()); }
            catch (Exception e) { return Task.FromException<AuthenticationResult>(e); }
        }
    }

    public sealed class AcquireTokenSilentParameterBuilder
    {
        private readonly PublicClientApplication app;
        private readonly IAccount account;
        internal AcquireTokenSilentParameterBuilder(PublicClientApplication app, IAccount account) { this.app = app; this.account = account; }

        /// <summary>Every result is new here, so forcing a refresh changes nothing.</summary>
        public AcquireTokenSilentParameterBuilder WithForceRefresh(bool forceRefresh) => this;

        public Task<AuthenticationResult> ExecuteAsync()
        {
            try { return Task.FromResult(app.SignInSilently(account)); }
            catch (Exception e) { return Task.FromException<AuthenticationResult>(e); }
        }
    }
}
