/*
 * Turns encoded mailbox folder names into readable text, and rebuilds the Exchange Web Services
 * client used against a source Office 365 mailbox. CheckEncodedFolder rewrites a folder path in
 * place through a ref parameter with fixed string replacements: either for a name marked
 * '=?UTF-8?Q?' that carries '=XX=YY' pairs, or for a name carrying '&...-' groups. The two refresh
 * methods dispose the client they are given, may first fetch a new OAuth token silently from
 * publicClientAppBkpSource, and then assign a new client back through ref. They share the wizard's
 * state: iListViewSelectedIndex, credentialsSource, strOffice365URIName and the stored user name
 * and password. The token step overwrites credentialsSource, and later refreshes reuse it.
 * RefreshOffice365SourceToken also impersonates a given SMTP address when
 * checkBoxOffice365Impersonation is ticked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;


namespace QuadeRio
{
    public partial class Wizard
    {
        /// <summary>
        /// A property cannot be passed as a ref argument in C#, so a caller that wants a client
        /// rebuilt by the refresh methods must pass a local or a field and then assign the result
        /// back here itself.
        /// </summary>
        public IEWSClient Client { get; set; }

        /// <summary>
        /// Rewrites strFolderPath in place through a chain of ordinal Replace calls, not a general
        /// decoder, so only the sequences listed below change and everything else passes through as
        /// it is. The UTF-8 branch and the '&amp;' branch exclude each other: a path containing
        /// 'UTF-8' never reaches the '&amp;' table, even when it also holds '&amp;' groups. Every
        /// exception is swallowed. A null path makes IndexOf throw, and the reference stays null.
        /// </summary>
        private void CheckEncodedFolder(ref string strFolderPath)
        {
            try
            {
                // Both tests ignore case, and 'UTF-8' can match anywhere in the path, so the
                // second operand covers every path that the first one matches. A plain name such
                // as 'Archive UTF-8 notes' therefore also enters this branch.
                if (strFolderPath.IndexOf("=?UTF-8?Q?", 0, StringComparison.OrdinalIgnoreCase) >= 0 || strFolderPath.IndexOf("UTF-8", 0, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Without any '=' there is nothing to decode, and the path comes back
                    // unchanged, with its underscores and question marks kept.
                    if (strFolderPath.IndexOf("=", 0) >= 0)
                    {
                        // Each pair, such as '=C3=A9', is swapped for the single character written
                        // beside it. String.Replace compares ordinally and is case-sensitive, so a
                        // lowercase form such as '=c3=a9' is not decoded, and neither is any pair
                        // missing from this table. Both stay in the result after the marker text
                        // is stripped.
                        strFolderPath = strFolderPath.Replace("=C2=A1", "¡");
                        strFolderPath = strFolderPath.Replace("=C2=A2", "¢");
                        strFolderPath = strFolderPath.Replace("=C2=A3", "£");
                        strFolderPath = strFolderPath.Replace("=C2=A4", "¤");
                        strFolderPath = strFolderPath.Replace("=C2=A5", "¥");
                        strFolderPath = strFolderPath.Replace("=C2=A6", "¦");
                        strFolderPath = strFolderPath.Replace("=C2=A7", "§");
                        strFolderPath = strFolderPath.Replace("=C2=A8", "¨");
                        strFolderPath = strFolderPath.Replace("=C2=A9", "©");
                        strFolderPath = strFolderPath.Replace("=C2=AA", "ª");
                        strFolderPath = strFolderPath.Replace("=C2=AB", "«");
                        strFolderPath = strFolderPath.Replace("=C2=AC", "¬");
                        // An empty replacement deletes the pair from the name instead of producing
                        // a character, so the result is six characters shorter for each such pair.
                        strFolderPath = strFolderPath.Replace("=C2=AD", "");
                        strFolderPath = strFolderPath.Replace("=C2=AE", "®");
                        strFolderPath = strFolderPath.Replace("=C2=AF", "¯");
                        strFolderPath = strFolderPath.Replace("=C2=B0", "°");
                        strFolderPath = strFolderPath.Replace("=C2=B1", "±");
                        strFolderPath = strFolderPath.Replace("=C2=B2", "²");
                        strFolderPath = strFolderPath.Replace("=C2=B3", "³");
                        strFolderPath = strFolderPath.Replace("=C2=B4", "´");
                        strFolderPath = strFolderPath.Replace("=C2=B5", "µ");
                        strFolderPath = strFolderPath.Replace("=C2=B6", "¶");
                        strFolderPath = strFolderPath.Replace("=C2=B7", "·");
                        strFolderPath = strFolderPath.Replace("=C2=B8", "¸");
                        strFolderPath = strFolderPath.Replace("=C2=B9", "¹");
                        strFolderPath = strFolderPath.Replace("=C2=BA", "º");
                        strFolderPath = strFolderPath.Replace("=C2=BB", "»");
                        strFolderPath = strFolderPath.Replace("=C2=BC", "¼");
                        strFolderPath = strFolderPath.Replace("=C2=BD", "½");
                        strFolderPath = strFolderPath.Replace("=C2=BE", "¾");
                        strFolderPath = strFolderPath.Replace("=C2=BF", "¿");
                        strFolderPath = strFolderPath.Replace("=C3=80", "À");
                        strFolderPath = strFolderPath.Replace("=C3=81", "Á");
                        strFolderPath = strFolderPath.Replace("=C3=82", "Â");
                        strFolderPath = strFolderPath.Replace("=C3=83", "Ã");
                        strFolderPath = strFolderPath.Replace("=C3=84", "Ä");
                        strFolderPath = strFolderPath.Replace("=C3=85", "Å");
                        strFolderPath = strFolderPath.Replace("=C3=86", "Æ");
                        strFolderPath = strFolderPath.Replace("=C3=87", "Ç");
                        strFolderPath = strFolderPath.Replace("=C3=88", "È");
                        strFolderPath = strFolderPath.Replace("=C3=89", "É");
                        strFolderPath = strFolderPath.Replace("=C3=8A", "Ê");
                        strFolderPath = strFolderPath.Replace("=C3=8B", "Ë");
                        strFolderPath = strFolderPath.Replace("=C3=8C", "Ì");
                        strFolderPath = strFolderPath.Replace("=C3=8D", "Í");
                        strFolderPath = strFolderPath.Replace("=C3=8E", "Î");
                        strFolderPath = strFolderPath.Replace("=C3=8F", "Ï");
                        strFolderPath = strFolderPath.Replace("=C3=90", "Ð");
                        strFolderPath = strFolderPath.Replace("=C3=91", "Ñ");
                        strFolderPath = strFolderPath.Replace("=C3=92", "Ò");
                        strFolderPath = strFolderPath.Replace("=C3=93", "Ó");
                        strFolderPath = strFolderPath.Replace("=C3=94", "Ô");
                        strFolderPath = strFolderPath.Replace("=C3=95", "Õ");
                        strFolderPath = strFolderPath.Replace("=C3=96", "Ö");
                        strFolderPath = strFolderPath.Replace("=C3=97", "");
                        strFolderPath = strFolderPath.Replace("=C3=98", "Ø");
                        strFolderPath = strFolderPath.Replace("=C3=99", "Ù");
                        strFolderPath = strFolderPath.Replace("=C3=9A", "Ú");
                        strFolderPath = strFolderPath.Replace("=C3=9B", "Û");
                        strFolderPath = strFolderPath.Replace("=C3=9C", "Ü");
                        strFolderPath = strFolderPath.Replace("=C3=9D", "Ý");
                        strFolderPath = strFolderPath.Replace("=C3=9E", "Þ");
                        strFolderPath = strFolderPath.Replace("=C3=9F", "ß");
                        strFolderPath = strFolderPath.Replace("=C3=A0", "à");
                        strFolderPath = strFolderPath.Replace("=C3=A1", "á");
                        strFolderPath = strFolderPath.Replace("=C3=A2", "â");
                        strFolderPath = strFolderPath.Replace("=C3=A3", "ã");
                        strFolderPath = strFolderPath.Replace("=C3=A4", "ä");
                        strFolderPath = strFolderPath.Replace("=C3=A5", "å");
                        strFolderPath = strFolderPath.Replace("=C3=A6", "æ");
                        strFolderPath = strFolderPath.Replace("=C3=A7", "ç");
                        strFolderPath = strFolderPath.Replace("=C3=A8", "è");
                        strFolderPath = strFolderPath.Replace("=C3=A9", "é");
                        strFolderPath = strFolderPath.Replace("=C3=AA", "ê");
                        strFolderPath = strFolderPath.Replace("=C3=AB", "ë");
                        strFolderPath = strFolderPath.Replace("=C3=AC", "ì");
                        strFolderPath = strFolderPath.Replace("=C3=AD", "í");
                        strFolderPath = strFolderPath.Replace("=C3=AE", "î");
                        strFolderPath = strFolderPath.Replace("=C3=AF", "ï");
                        strFolderPath = strFolderPath.Replace("=C3=B0", "ð");
                        strFolderPath = strFolderPath.Replace("=C3=B1", "ñ");
                        strFolderPath = strFolderPath.Replace("=C3=B2", "ò");
                        strFolderPath = strFolderPath.Replace("=C3=B3", "ó");
                        strFolderPath = strFolderPath.Replace("=C3=B4", "ô");
                        strFolderPath = strFolderPath.Replace("=C3=B5", "õ");
                        strFolderPath = strFolderPath.Replace("=C3=B6", "ö");
                        strFolderPath = strFolderPath.Replace("=C3=B7", "÷");
                        strFolderPath = strFolderPath.Replace("=C3=B8", "ø");
                        strFolderPath = strFolderPath.Replace("=C3=B9", "ù");
                        strFolderPath = strFolderPath.Replace("=C3=BA", "ú");
                        strFolderPath = strFolderPath.Replace("=C3=BB", "û");
                        strFolderPath = strFolderPath.Replace("=C3=BC", "ü");
                        strFolderPath = strFolderPath.Replace("=C3=BD", "ý");
                        strFolderPath = strFolderPath.Replace("=C3=BE", "þ");
                        strFolderPath = strFolderPath.Replace("=C3=BF", "ÿ");
                        // This runs after decoding and removes the marker with its leading '='
                        // and the "?=" terminator. For example, "=?UTF-8?Q?Caf=C3=A9?=" becomes
                        // "=?UTF-8?Q?Café?=" and then "Café".
                        strFolderPath = strFolderPath.Replace("=?UTF-8?Q?", "");
                        strFolderPath = strFolderPath.Replace("?=", "");
                        // This removes every remaining '?', including any that were part of the
                        // folder name itself.
                        strFolderPath = strFolderPath.Replace("?", "");
                        // Every underscore becomes a space, including underscores that were
                        // literal in the name. Trace: '=?UTF-8?Q?Ma=C3=B1ana_Notes?=' becomes
                        // '=?UTF-8?Q?Mañana_Notes?=' after the table, then 'Mañana_Notes' once the
                        // marker is removed, and finally 'Mañana Notes'.
                        strFolderPath = strFolderPath.Replace("_", " ");
                    }
                }
                else if (strFolderPath.IndexOf("&", 0) >= 0)
                {
                    // Replacements run top to bottom and each works on the result of the one
                    // before. The "&" from "&ACY-" is produced last, so it cannot combine with the
                    // text after it into a group that a later entry would match. Keep the order in
                    // mind when adding or moving entries.
                    strFolderPath = strFolderPath.Replace("&ANA-", "Ð");
                    strFolderPath = strFolderPath.Replace("&ANE-", "Ñ");
                    strFolderPath = strFolderPath.Replace("&ANI-", "Ò");
                    strFolderPath = strFolderPath.Replace("&ANM-", "Ó");
                    strFolderPath = strFolderPath.Replace("&ANQ-", "Ô");
                    strFolderPath = strFolderPath.Replace("&ANU-", "Õ");
                    strFolderPath = strFolderPath.Replace("&ANY-", "Ö");
                    strFolderPath = strFolderPath.Replace("&ANg-", "Ø");
                    strFolderPath = strFolderPath.Replace("&ANk-", "Ù");
                    strFolderPath = strFolderPath.Replace("&ANo-", "Ú");
                    strFolderPath = strFolderPath.Replace("&ANs-", "Û");
                    strFolderPath = strFolderPath.Replace("&ANw-", "Ü");
                    // A group mapped to an empty string is dropped, so the folder name loses that
                    // group with nothing put in its place.
                    strFolderPath = strFolderPath.Replace("&AN8-", "");
                    strFolderPath = strFolderPath.Replace("&AOA-", "à");
                    strFolderPath = strFolderPath.Replace("&AOE-", "á");
                    strFolderPath = strFolderPath.Replace("&AOI-", "â");
                    strFolderPath = strFolderPath.Replace("&AOM-", "ã");
                    strFolderPath = strFolderPath.Replace("&AOQ-", "ä");
                    strFolderPath = strFolderPath.Replace("&AOU-", "å");
                    strFolderPath = strFolderPath.Replace("&AOY-", "");
                    strFolderPath = strFolderPath.Replace("&AOc-", "ç");
                    strFolderPath = strFolderPath.Replace("&AOg-", "è");
                    strFolderPath = strFolderPath.Replace("&AMk-", "É");
                    strFolderPath = strFolderPath.Replace("&AOk-", "é");
                    strFolderPath = strFolderPath.Replace("&AOo-", "ê");
                    strFolderPath = strFolderPath.Replace("&AOs-", "ë");
                    strFolderPath = strFolderPath.Replace("&AOw-", "ì");
                    strFolderPath = strFolderPath.Replace("&AO0-", "í");
                    strFolderPath = strFolderPath.Replace("&AO4-", "î");
                    strFolderPath = strFolderPath.Replace("&AO8-", "ï");
                    strFolderPath = strFolderPath.Replace("&APA-", "ð");
                    strFolderPath = strFolderPath.Replace("&APE-", "ñ");
                    strFolderPath = strFolderPath.Replace("&API-", "ò");
                    strFolderPath = strFolderPath.Replace("&APM-", "ó");
                    strFolderPath = strFolderPath.Replace("&APQ-", "ô");
                    strFolderPath = strFolderPath.Replace("&APU-", "õ");
                    strFolderPath = strFolderPath.Replace("&APY-", "ö");
                    strFolderPath = strFolderPath.Replace("&APc-", "");
                    strFolderPath = strFolderPath.Replace("&APg-", "ø");
                    strFolderPath = strFolderPath.Replace("&APk-", "ù");
                    strFolderPath = strFolderPath.Replace("&APo-", "ú");
                    strFolderPath = strFolderPath.Replace("&APs-", "û");
                    strFolderPath = strFolderPath.Replace("&APw-", "ü");
                    strFolderPath = strFolderPath.Replace("&AP8-", "ÿ");
                    // The groups from here to '&AL8-' map to symbols. Most of them map to an empty
                    // string and are simply removed. Only '&AKo-', '&AK0-' and '&ALo-' produce a
                    // character.
                    strFolderPath = strFolderPath.Replace("&AKE-", "");
                    strFolderPath = strFolderPath.Replace("&AKI-", "");
                    strFolderPath = strFolderPath.Replace("&AKM-", "");
                    strFolderPath = strFolderPath.Replace("&AKU-", "");
                    strFolderPath = strFolderPath.Replace("&AKc-", "");
                    strFolderPath = strFolderPath.Replace("&AKg-", "");
                    strFolderPath = strFolderPath.Replace("&AKk-", "");
                    strFolderPath = strFolderPath.Replace("&AKo-", "ª");
                    strFolderPath = strFolderPath.Replace("&AKs-", "");
                    strFolderPath = strFolderPath.Replace("&AKw-", "");
                    strFolderPath = strFolderPath.Replace("&AK0-", "-");
                    strFolderPath = strFolderPath.Replace("&AK4-", "");
                    strFolderPath = strFolderPath.Replace("&AK8-", "");
                    strFolderPath = strFolderPath.Replace("&ALA-", "");
                    strFolderPath = strFolderPath.Replace("&ALE-", "");
                    strFolderPath = strFolderPath.Replace("&ALQ-", "");
                    strFolderPath = strFolderPath.Replace("&ALU-", "");
                    strFolderPath = strFolderPath.Replace("&ALY-", "");
                    strFolderPath = strFolderPath.Replace("&ALc-", "");
                    strFolderPath = strFolderPath.Replace("&ALg-", "");
                    strFolderPath = strFolderPath.Replace("&ALo-", "º");
                    strFolderPath = strFolderPath.Replace("&ALs-", "");
                    strFolderPath = strFolderPath.Replace("&AL0-", "");
                    strFolderPath = strFolderPath.Replace("&AL8-", "");
                    // The ASCII punctuation groups follow. Each must match its exact mixed-case
                    // spelling, for example '&AFs-' but not '&AFS-'. Trace: 'Folder&AFs-1&AF0-'
                    // becomes 'Folder[1]' after these two entries.
                    strFolderPath = strFolderPath.Replace("&AFs-", "[");
                    strFolderPath = strFolderPath.Replace("&AFw-", "\\");
                    strFolderPath = strFolderPath.Replace("&AF0-", "]");
                    strFolderPath = strFolderPath.Replace("&AF4-", "^");
                    strFolderPath = strFolderPath.Replace("&AF8-", "_");
                    strFolderPath = strFolderPath.Replace("&AGA-", " `");
                    strFolderPath = strFolderPath.Replace("&ACE-", "!");
                    strFolderPath = strFolderPath.Replace("&ACI-", "\"");
                    strFolderPath = strFolderPath.Replace("&ACM-", "#");
                    strFolderPath = strFolderPath.Replace("&ACQ-", "$");
                    strFolderPath = strFolderPath.Replace("&ACU-", "%");
                    strFolderPath = strFolderPath.Replace("&ACo-", "*");
                    strFolderPath = strFolderPath.Replace("&ADs-", ";");
                    strFolderPath = strFolderPath.Replace("&ADw-", "<");
                    strFolderPath = strFolderPath.Replace("&AD0-", "=");
                    strFolderPath = strFolderPath.Replace("&AD4-", ">");
                    strFolderPath = strFolderPath.Replace("&AHs-", "{");
                    strFolderPath = strFolderPath.Replace("&AHw-", "|");
                    strFolderPath = strFolderPath.Replace("&AH0-", "}");
                    strFolderPath = strFolderPath.Replace("&AH4-", "");
                    // This produces a literal '&', after every other group has been replaced.
                    strFolderPath = strFolderPath.Replace("&ACY-", "&");
                }
            }
            catch { }
        }
        /// <summary>
        /// Throws away the current client and builds a new one for the source Office 365 mailbox.
        /// Any failure is passed on to the caller, whose reference may then still be the client
        /// that was just disposed.
        /// </summary>
        private void RefreshOffice365SourceOnlyClient(ref IEWSClient objEwsClient)
        {
            try
            {
                // Disposal runs first. Any error it raises is ignored, including the
                // NullReferenceException from a null reference, so the rebuild below still runs.
                try { objEwsClient.Dispose(); } catch { }
                // A new token is fetched only when iListViewSelectedIndex is 5. For any other
                // value, the current credentialsSource, which may be null, decides how the client
                // logs in below.
                if (iListViewSelectedIndex == 5)
                {
                    string[] scopes = new string[1];
                    // A single delegated scope that asks for Exchange Web Services access as the
                    // signed-in user.
                    scopes[0] = "https://outlook.office.com/EWS.AccessAsUser.All";
                    // This blocks on the async call through .Result. FirstOrDefault gives null
                    // when the app holds no cached account. In that case the silent acquire is
                    // expected to fail, and the outer catch passes the failure on.
                    IEnumerable<Microsoft.Identity.Client.IAccount> accounts = publicClientAppBkpSource.GetAccountsAsync().Result;
                    // AcquireTokenSilent works from the account's cached tokens and never shows a
                    // prompt. WithForceRefresh(true) makes MSAL skip a cached access token that is
                    // still valid and request a new one, so the rebuilt client starts with a newly
                    // issued token. Each call to this method therefore makes a round trip to the
                    // identity service.
                    Microsoft.Identity.Client.AuthenticationResult tokenSilently = publicClientAppBkpSource.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result;
                    string accessToken = tokenSilently.AccessToken;
                    // This overwrites the shared credentialsSource field, so later refreshes with
                    // any other index value, and other code that reads the field, get this token
                    // too.
                    credentialsSource = new OAuthNetworkCredential(accessToken);
                }
                // An OAuth credential takes priority whenever one is set. Only when
                // credentialsSource is null does the client log in with strMailUserName and
                // strMailPassword. Both forms connect to the same strOffice365URIName endpoint.
                if (credentialsSource != null)
                    objEwsClient = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                else
                    objEwsClient = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
            }
            catch { throw; }
        }
        /// <summary>
        /// Does the same reconnect as RefreshOffice365SourceOnlyClient, then optionally switches
        /// the client to act for strUserEmailAdd. Failures are passed on in the same way, the
        /// failed impersonation included.
        /// </summary>
        private void RefreshOffice365SourceToken(ref IEWSClient objEwsClient, string strUserEmailAdd)
        {
            // Follows the same steps as RefreshOffice365SourceOnlyClient: dispose, optional silent
            // token refresh, new client. The only addition is the impersonation step at the end,
            // so a change to the token or login logic usually needs to be made in both methods.
            try
            {
                // As above, disposal errors and a null reference are ignored, so the method always
                // goes on to build a new client.
                try { objEwsClient.Dispose(); } catch { }
                if (iListViewSelectedIndex == 5)
                {
                    string[] scopes = new string[1];
                    scopes[0] = "https://outlook.office.com/EWS.AccessAsUser.All";
                    // Blocking async call. A missing cached account leads to an exception, and the
                    // outer catch passes it on.
                    IEnumerable<Microsoft.Identity.Client.IAccount> accounts = publicClientAppBkpSource.GetAccountsAsync().Result;
                    // The forced refresh asks the identity service each time, so a session with
                    // many refreshes sends one token request for each of them.
                    Microsoft.Identity.Client.AuthenticationResult tokenSilently = publicClientAppBkpSource.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result;
                    string accessToken = tokenSilently.AccessToken;
                    // This writes the same field as the sibling method, so the two refresh paths
                    // share one current token between them.
                    credentialsSource = new OAuthNetworkCredential(accessToken);
                }
                // The credential choice matches the sibling method: OAuth when a credential is
                // set, the stored user name and password otherwise.
                if (credentialsSource != null)
                    objEwsClient = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                else
                    objEwsClient = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
                // The checkbox is read each time the method runs. Because the client was just
                // built, an impersonation set on the disposed client does not carry over and has
                // to be applied again here. With the box clear, the client acts as the signed-in
                // account, and strUserEmailAdd has no effect.
                if (this.checkBoxOffice365Impersonation.Checked)
                {
                    // The target mailbox is identified by its SMTP address. If impersonation
                    // fails, the error is passed on, so the caller is not left believing that the
                    // client, still acting for the signed-in user, now acts for strUserEmailAdd.
                    try { objEwsClient.ImpersonateUser(ItemChoice.SmtpAddress, strUserEmailAdd); }
                    catch (System.Exception)
                    { throw; }
                }
            }
            catch { throw; }
        }
    }
}
