// A caller of the library: each job once. Tokens given on the command line are checked for expiry.
// The sign-in goes to the stand-in sign-in service of stubs/ on a loopback port.
using System;
using DraroTia;
using loginManagerCore;
using loginManagerUtils;

static class Program
{
    static void Main(string[] args)
    {
        Console.WriteLine("web language codes: {0} {1}", LoginMgrUtils.getWebLangCode(langCode.LANG_FR_FR), LoginMgrUtils.getWebLangCode(langCode.LANG_ZH_TW));

        // getLoginManagerRegStr gives null when the setting is absent: the caller applies the default.
        string serverUrl = LoginMgrUtils.getLoginManagerRegStr(LoginMgrUtils.loginManagerloginServerURL) ?? LoginMgrUtils.loginManagerLoginServiceUrlDefault;
        Console.WriteLine("login server URL: {0}", serverUrl);

        LoggedInUser user = new LoggedInUser { strUserName = "jdoe", strUserFirstName = "John", strUserLastName = "Doe", strUserRowId = "1-ABC", strADAliasName = "jdoe@corp" };
        LoginResponse response = new LoginResponse();
        LoginMgrUtils.copyLoginResponse(user, ref response);
        LoginResponse copy = new LoginResponse();
        copy.copyFrom(response);
        Console.WriteLine("login response: {0} {1} {2} {3} {4}", copy.userName, copy.firstName, copy.lastName, copy.rowId, copy.aliasName);

        string signInServer = "http://127.0.0.1:59699";
        Stubs.SignInService service = new Stubs.SignInService(signInServer + "/");
        service.start();
        HomeByMeUtils.HomeByMeLoginBrowser(signInServer, "example-client");
        service.stop();
        string accessToken = HomeByMeUtils.getHBMAccessToken();
        Console.WriteLine("access token: {0}", accessToken);
        Console.WriteLine("access token expired: {0}", HomeByMeUtils.isByMePlatformTokenExpired(accessToken));

        foreach (string token in args)
        {
            Console.WriteLine("token {0} expired: {1}", token, HomeByMeUtils.isByMePlatformTokenExpired(token));
        }
    }
}
