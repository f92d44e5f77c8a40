// Stand-in for the sign-in service that HomeByMeUtils.HomeByMeLoginBrowser talks to: a small
// HttpListener server on a loopback prefix that its caller gives. GET /auth hands out one-time
// codes bound to a PKCE S256 challenge; POST /token trades a code and its verifier for a token.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace Stubs
{
    /// <summary>
    /// The exp claim is written as a compact UTC date string, where a standard JWT exp is a number
    /// of seconds since 1970, and the token's header says alg none while its third part is random
    /// bytes, not a signature.
    /// </summary>
    public class SignInService
    {
        private readonly HttpListener listener = new HttpListener();

        // code -> { code_challenge, client_id, redirect_uri } of the /auth request that made it
        private readonly Dictionary<string, string[]> codes = new Dictionary<string, string[]>();

        public SignInService(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void start()
        {
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void stop()
        {
            listener.Stop();
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                using (HttpListenerResponse response = context.Response)
                {
                    if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/auth")
                    {
                        response.Redirect(authorize(context.Request.QueryString));
                    }
                    else if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/token")
                    {
                        string body = new StreamReader(context.Request.InputStream, Encoding.ASCII).ReadToEnd();
                        string json = token(HttpUtility.ParseQueryString(body));
                        response.StatusCode = json == null ? 400 : 200;
                        response.ContentType = "application/json";
                        byte[] bytes = Encoding.UTF8.GetBytes(json ?? "{\"error\": \"invalid_grant\"}");
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        response.StatusCode = 404;
                    }
                }
            }
        }

        // Returns where the browser is sent back to.
        private string authorize(NameValueCollection query)
        {
            string redirectUri = query["redirect_uri"];
            string state = "&state=" + Uri.EscapeDataString(query["state"] ?? "");
            if (string.IsNullOrEmpty(query["client_id"]))
            {
                return redirectUri + "?error=invalid_request" + state;
            }
            string code = base64url(randomBytes(32));
            lock (codes)
            {
                codes[code] = new[] { query["code_challenge"], query["client_id"], redirectUri };
            }
            return redirectUri + "?code=" + code + state;
        }

        // Returns the JSON reply to a valid code exchange, or null.
        private string token(NameValueCollection form)
        {
            string code = form["code"] ?? "";
            string[] issued;
            lock (codes)
            {
                if (!codes.TryGetValue(code, out issued))
                {
                    return null;
                }
                codes.Remove(code);
            }
            string challenge = base64url(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(form["code_verifier"] ?? "")));
            if (issued[0] != challenge || issued[1] != form["client_id"] || issued[2] != form["redirect_uri"])
            {
                return null;
            }
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string header = serializer.Serialize(new Dictionary<string, string> { { "alg", "none" }, { "typ", "JWT" } });
            string payload = serializer.Serialize(new Dictionary<string, string> { { "exp", DateTime.UtcNow.AddHours(1).ToString("yyyyMMddTHHmmssZ") } });
            string accessToken = base64url(Encoding.UTF8.GetBytes(header)) + "." + base64url(Encoding.UTF8.GetBytes(payload)) + "." + base64url(randomBytes(32));
            return serializer.Serialize(new Dictionary<string, string> { { "access_token", accessToken }, { "token_type", "Bearer" } });
        }

        private static byte[] randomBytes(int count)
        {
            byte[] bytes = new byte[count];
            new RNGCryptoServiceProvider().GetBytes(bytes);
            return bytes;
        }

        private static string base64url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
