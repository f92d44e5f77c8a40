/*
 * Checks LoginMgrUtils' language mapping, its registry string lookup and its login-response
 * copying. The registry fact writes two values under HKEY_LOCAL_MACHINE at the path built from two
 * LoginMgrUtils constants, so it needs rights to write there, and its finally removes both values
 * even when an assertion fails, while the key itself stays. The copy facts compare all six fields
 * as one array in a single assertion.
 */
using DraroTia;
using loginManagerCore;
using loginManagerUtils;
using Microsoft.Win32;
using Xunit;

public class LoginMgrUtilsTests
{
    [Fact]
    public void webLangCodeMapsListedLanguagesAndFallsBackToEnglish()
    {
        Assert.Equal("ja", LoginMgrUtils.getWebLangCode(langCode.LANG_JP));
        // 99 lies past the last langCode member, whose value is 14, so this reaches the fallback.
        Assert.Equal("en", LoginMgrUtils.getWebLangCode((langCode)99));
    }

    [Fact]
    public void loginManagerRegStrReadsStringsAndGivesNullOtherwise()
    {
        string keyPath = LoginMgrUtils.SolidworksApplicationKey + @"\" + LoginMgrUtils.loginManagerServiceSubKey;
        // CreateSubKey opens the key when it already exists.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
        {
            try
            {
                key.SetValue("TestString", "http://127.0.0.1:8080");
                key.SetValue("TestDword", 5, RegistryValueKind.DWord);

                Assert.Equal("http://127.0.0.1:8080", LoginMgrUtils.getLoginManagerRegStr("TestString"));
                Assert.Null(LoginMgrUtils.getLoginManagerRegStr("TestMissing"));
                // A DWORD value is not a string, so it gives null just like a missing one.
                Assert.Null(LoginMgrUtils.getLoginManagerRegStr("TestDword"));
            }
            finally
            {
                // With false, a value that is already gone raises no exception.
                key.DeleteValue("TestString", false);
                key.DeleteValue("TestDword", false);
            }
        }
    }

    [Fact]
    public void copyLoginResponseCopiesUserFieldsButNotStatus()
    {
        LoggedInUser user = new LoggedInUser { strUserName = "jdoe", strUserFirstName = "John", strUserLastName = "Doe", strUserRowId = "42", strADAliasName = "DOMAIN\\jdoe" };
        // statusDescription is preset to show that copyLoginResponse leaves it as it was.
        LoginResponse resp = new LoginResponse { statusDescription = "kept" };

        LoginMgrUtils.copyLoginResponse(user, ref resp);

        Assert.Equal(new[] { "kept", "jdoe", "John", "Doe", "42", "DOMAIN\\jdoe" },
            new[] { resp.statusDescription, resp.userName, resp.firstName, resp.lastName, resp.rowId, resp.aliasName });
    }

    [Fact]
    public void copyFromCopiesEveryField()
    {
        LoginResponse source = new LoginResponse { statusDescription = "ok", userName = "jdoe", firstName = "John", lastName = "Doe", rowId = "42", aliasName = "alias" };
        LoginResponse target = new LoginResponse();

        target.copyFrom(source);

        Assert.Equal(new[] { "ok", "jdoe", "John", "Doe", "42", "alias" },
            new[] { target.statusDescription, target.userName, target.firstName, target.lastName, target.rowId, target.aliasName });
    }
}
