// Stand-in for loginManagerUtils.SWHttpService of the larger program: the proxy credentials
// come from the user info of the proxy that the environment names (https_proxy, else http_proxy).
using System;

namespace loginManagerUtils
{
    public static class SWHttpService
    {
        public static string GetProxyUsername()
        {
            return proxyUserInfo(0);
        }

        public static string GetProxyPassword()
        {
            return proxyUserInfo(1);
        }

        // Part 0 is the user name, part 1 the password; empty where the environment names none.
        private static string proxyUserInfo(int part)
        {
            string proxy = Environment.GetEnvironmentVariable("https_proxy");
            if (string.IsNullOrEmpty(proxy))
            {
                proxy = Environment.GetEnvironmentVariable("http_proxy");
            }
            Uri proxyUri;
            if (string.IsNullOrEmpty(proxy) || !Uri.TryCreate(proxy, UriKind.Absolute, out proxyUri))
            {
                return "";
            }
            string[] userInfo = proxyUri.UserInfo.Split(new[] { ':' }, 2);
            return part < userInfo.Length ? Uri.UnescapeDataString(userInfo[part]) : "";
        }
    }
}
