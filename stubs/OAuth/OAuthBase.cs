// Stand-in for OAuth.OAuthBase, a third-party source file that no package registry serves: OAuth
// 1.0 request signing with HMAC-SHA1, written from RFC 5849 section 3.4.
namespace OAuth
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public class OAuthBase
    {
        private const string Unreserved = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";
        private readonly List<KeyValuePair<string, string>> queryParameters = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// A request parameter that the url does not carry; it is signed and comes back in the
        /// normalized request parameters.
        /// </summary>
        public void AddQueryParameter(string name, string value)
        {
            queryParameters.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// Returns the base64 signature of the request; token and tokenSecret may be null.
        /// </summary>
        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
            string httpMethod, string timeStamp, string nonce, out string normalizedUrl, out string normalizedRequestParameters)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>(queryParameters);
            foreach (string pair in url.Query.TrimStart('?').Split('&'))
            {
                if (pair == "") continue;
                int eq = pair.IndexOf('=');
                parameters.Add(new KeyValuePair<string, string>(FormDecode(eq < 0 ? pair : pair.Substring(0, eq)),
                    eq < 0 ? "" : FormDecode(pair.Substring(eq + 1))));
            }
            parameters.Add(new KeyValuePair<string, string>("oauth_consumer_key", consumerKey));
            parameters.Add(new KeyValuePair<string, string>("oauth_nonce", nonce));
            parameters.Add(new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"));
            parameters.Add(new KeyValuePair<string, string>("oauth_timestamp", timeStamp));
            if (!String.IsNullOrEmpty(token)) parameters.Add(new KeyValuePair<string, string>("oauth_token", token));
            parameters.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));

            // 3.4.1.3.2: names and values encoded, sorted by name then value, joined with "=" and "&".
            normalizedRequestParameters = String.Join("&", parameters
                .Select(p => new KeyValuePair<string, string>(UrlEncode(p.Key), UrlEncode(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            // 3.4.1.2: scheme and host in lower case, the port only when it is not the scheme's default.
            normalizedUrl = url.Scheme.ToLowerInvariant() + "://" + url.Host.ToLowerInvariant()
                + (url.IsDefaultPort ? "" : ":" + url.Port) + url.AbsolutePath;
            string signatureBase = httpMethod.ToUpperInvariant() + "&" + UrlEncode(normalizedUrl) + "&" + UrlEncode(normalizedRequestParameters);
            string key = UrlEncode(consumerSecret) + "&" + UrlEncode(tokenSecret ?? "");
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public string GenerateTimeStamp()
        {
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
        }

        public string GenerateNonce()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Percent-encodes the UTF-8 bytes of value, all but the unreserved characters (3.6).
        /// </summary>
        public string UrlEncode(string value)
        {
            StringBuilder encoded = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                if (Unreserved.IndexOf((char)b) >= 0) encoded.Append((char)b);
                else encoded.Append('%').Append(b.ToString("X2"));
            }
            return encoded.ToString();
        }

        private static string FormDecode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }
    }
}
