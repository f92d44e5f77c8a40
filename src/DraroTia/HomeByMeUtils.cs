using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Diagnostics;
using System.IO;

namespace DraroTia
{
    /// <summary>
    /// All state is static: one listener and one token are shared by every caller.
    /// </summary>
    static class HomeByMeUtils
    {
        //After successful login, this property contains the valid token
        private static string sHBMAccessToken;

        //HTTP server listening for responses at home address
        private static HttpListener http;

        public static byte[] sha256(string inputString)
        {
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(inputString);
            SHA256Managed hash = new SHA256Managed();
            return hash.ComputeHash(bytes);
        }

        /// <summary>
        /// length counts random bytes, not output characters. The result is about 4/3 longer with
        /// padding stripped, e.g. 32 bytes -&gt; 44 base64 chars minus one '=' -&gt; 43.
        /// </summary>
        public static string randomDataBase64url(uint length)
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] bytes = new byte[length];
            rng.GetBytes(bytes);
            return base64urlencodeNoPadding(bytes);
        }

        public static string base64urlencodeNoPadding(byte[] buffer)
        {
            string base64 = Convert.ToBase64String(buffer);

            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", "");

            return base64;
        }

        /// <summary>
        /// Checks if the token is expired or not
        /// </summary>
        /// <param name="token">Token to be checked</param>
        /// <returns>True if the token is expired, false otherwise</returns>
        public static bool isByMePlatformTokenExpired(string token)
        {
            // Starts as expired so any failure (null token, missing "exp", unparseable date)
            // reports expired rather than valid.
            bool isExpired = true;
            try
            {
                dynamic jsonHBM = getDecodedJWTPayload(token);
                var expiry = jsonHBM["exp"];
                // A numeric exp is the standard JWT NumericDate: seconds since 1970-01-01 UTC.
                DateTime exp = expiry is string ? DateTime.ParseExact(expiry, "yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.InvariantCulture)
                    : DateTimeOffset.FromUnixTimeSeconds((long)expiry).LocalDateTime;

                // Equal times count as not expired.
                isExpired = exp < DateTime.Now;
            }
            catch (Exception)
            {
            }

            return isExpired;
        }

        /// <summary>
        /// Stops the HTTP server of the HBM login process
        /// </summary>
        public static void stopHBMListener()
        {
            //stop possible listener from other thread
            try
            {
                // Stop on a null listener throws and is swallowed, so this can be called before
                // any login. Stopping also makes a GetContext blocked on another thread throw,
                // which ends that login through its catch.
                http.Stop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get the global property sHBMAccessToken containing the token
        /// </summary>
        public static string getHBMAccessToken()
        {
            return sHBMAccessToken;
        }

        /// <summary>
        /// Opens the browser to start the login process.
        /// After successful login (or failure), a local HTTP server listens for responses
        /// and stores the token in the global variable sHBMAccessToken
        /// </summary>
        public static void HomeByMeLoginBrowser(string serverHBM, string clientId)
        {
            try
            {
                // Cleared first so a failed or abandoned login leaves an empty token rather than
                // the previous one.
                sHBMAccessToken = "";
                // Sets the protocols process-wide, for every later ServicePointManager request,
                // not just this login.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                //HTTP listener port
                int portByMe = 59698;

                //URI of the HTTP server
                string redirectByMe = string.Format("http://{0}:{1}/", IPAddress.Loopback, portByMe);

                //HBM auth endpoint
                string authEndpoint = string.Format("{0}/auth", serverHBM);

                //random string
                string state = randomDataBase64url(32);

                //Create code_verifier code_challenge for safe login (PKCE)
                var code_verifier = randomDataBase64url(32);
                // PKCE S256 challenge: SHA-256 of the verifier's bytes, base64url without padding.
                // 32 random bytes give a 43-character verifier, and the 32-byte hash gives a
                // 43-character challenge.
                var code_challenge = base64urlencodeNoPadding(sha256(code_verifier));

                //Pointer for HTTP listener
                if (http == null)
                {
                    // One listener is kept across logins; only the first call creates it.
                    http = new HttpListener();
                }

                try
                {
                    //add hearing prefix and activate server
                    // A listener kept from an earlier login has the prefix already; adding it again throws.
                    if (!http.Prefixes.Contains(redirectByMe))
                    {
                        http.Prefixes.Add(redirectByMe);
                    }
                    // Throws if the port is taken; the catch below absorbs it and the token stays
                    // empty.
                    http.Start();

                    //Launch browser with login page
                    Process.Start(string.Format("{0}?response_type=code&scope=openid%20email&redirect_uri={1}&client_id={2}&state={3}&code_challenge={4}&code_challenge_method={5}&prompt=login",
                        authEndpoint, Uri.EscapeDataString(redirectByMe), clientId, state, code_challenge, "S256"));

                    //Listen for responses and send a success page in the browser
                    HttpListenerContext context = http.GetContext();

                    // Sends an HTML success response to the browser
                    HttpListenerResponse response = context.Response;
                    string responseString = "<html><body><p><b>Login Successful!</b></p><p>You can close this window and continue using SOLIDWORKS.</p></body></html>";
                    var buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                    response.ContentLength64 = buffer.Length;
                    var responseOutput = response.OutputStream;

                    // The page is written asynchronously and the listener stops only after the
                    // stream closes, so the browser gets the page while the code exchange goes on
                    // here.
                    responseOutput.WriteAsync(buffer, 0, buffer.Length).ContinueWith(task =>
                    {
                        responseOutput.Close();
                        http.Stop();
                    });
                    // Any early return here leaves the token empty.
                    if (context.Request.QueryString.Get("error") != null)
                    {
                        return;
                    }

                    if (context.Request.QueryString.Get("code") == null || context.Request.QueryString.Get("state") == null)
                    {
                        return;
                    }

                    //The returned state must match the one sent with the login request
                    if (!string.Equals(context.Request.QueryString.Get("state"), state, StringComparison.Ordinal))
                    {
                        return;
                    }

                    var code = context.Request.QueryString.Get("code");

                    // Starts the code exchange at the Token Endpoint.
                    // Builds the request
                    var tokenEndpoint = string.Format("{0}/token", serverHBM);
                    // redirect_uri must match the one sent to the auth endpoint. The base64url
                    // verifier needs no form escaping.
                    var postData = string.Format("code={0}&redirect_uri={1}&client_id={2}&code_verifier={3}&grant_type=authorization_code",
                             code, Uri.EscapeDataString(redirectByMe), clientId, code_verifier);
                    var accessHBM = (HttpWebRequest)WebRequest.Create(tokenEndpoint);

                    //fix proxy
                    if (accessHBM.Proxy != null)
                    {
                        accessHBM.Proxy.Credentials = new System.Net.NetworkCredential(loginManagerUtils.SWHttpService.GetProxyUsername(), loginManagerUtils.SWHttpService.GetProxyPassword());
                    }

                    accessHBM.Method = "POST";
                    accessHBM.ContentType = "application/x-www-form-urlencoded";
                    accessHBM.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

                    // ContentLength must equal the encoded byte count.
                    var postDataBytes = System.Text.Encoding.ASCII.GetBytes(postData);
                    accessHBM.ContentLength = postDataBytes.Length;

                    Stream stream = accessHBM.GetRequestStream();
                    stream.Write(postDataBytes, 0, postDataBytes.Length);
                    stream.Close();

                    //Sends the HttpWebRequest and waits for a response.
                    //Send Request and wait for response
                    try
                    {
                        using (StreamReader res = new StreamReader(accessHBM.GetResponse().GetResponseStream()))
                        {
                            //Interpret Response as JSON
                            var resString = res.ReadToEnd();
                            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                            var respObj = javaScriptSerializer.Deserialize<dynamic>(resString);

                            //Success! Collect token
                            if (respObj != null)
                            {
                                // A reply without "access_token" throws KeyNotFoundException,
                                // which the outer catch absorbs, leaving the token empty.
                                sHBMAccessToken = respObj["access_token"];
                            }
                        }
                    }
                    catch (WebException e)
                    {
                        // HTTP error statuses from the token endpoint arrive as ProtocolError with
                        // a readable response body; the token stays empty.
                        if (e.Status == WebExceptionStatus.ProtocolError)
                        {
                            var errorResponse = e.Response as System.Net.HttpWebResponse;
                            if (errorResponse != null)
                            {
                                using (StreamReader r = new StreamReader(errorResponse.GetResponseStream()))
                                {
                                    r.ReadToEnd();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }


        private static object getDecodedJWTPayload(string token)
        {
            // Returns claims data from JWT token
            dynamic json = null;
            string[] tokenData = token.Split('.');
            // Only a three-part token is decoded; anything else returns null. A null token throws
            // on Split.
            if (tokenData.Length == 3)
            {
                /** normalize the base64url encoded string get byte.
                   - -> +
                   _ -> /
                   (missing padding) -> =
                */

                string normalizedBase64url = tokenData[1].Replace('-', '+').Replace('_', '/');
                // Restores stripped padding: remainder 2 adds "==", remainder 3 adds "=".
                // Remainder 1 is never valid base64, so FromBase64String throws and the exception
                // reaches the caller.
                var paddingCount = normalizedBase64url.Length % 4;
                if (paddingCount > 0) // add padding
                {
                    normalizedBase64url += new string('=', 4 - paddingCount);
                }

                // JWT token data is base64 encoded
                byte[] data = Convert.FromBase64String(normalizedBase64url);

                // convert byte to string
                string decodedString = System.Text.Encoding.UTF8.GetString(data);

                // Convert JSON string to dynamic object
                try
                {

                    json = new JavaScriptSerializer().DeserializeObject(decodedString);

                }
                catch (ArgumentException)
                {
                    return null;

                }

            }

            return json;
        }

    }
}
