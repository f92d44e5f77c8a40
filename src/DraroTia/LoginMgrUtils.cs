/*
 * Provides the login manager's helpers. It maps a language enum to a short web language code,
 * falling back to English. It reads string values from a fixed subkey under the local-machine
 * registry and copies a logged-in user's identity into a response object. LoginResponse carries a
 * status description and user identity strings that start out empty, and it can be overwritten
 * field by field from another instance. Registry key and value names and the default login URLs
 * are kept here as constants.
 */
using loginManagerCore;
using loginManagerUtils;
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace DraroTia
{
    static class LoginMgrUtils
    {
        public const string loginServiceName = "SOLIDWORKSLoginManager";

        public const string SolidworksApplicationKey = @"Software\SolidWorks";
        public const string loginManagerServiceSubKey = "LoginManager";
        public const string loginManagerloginServerURL = @"SolidworksLoginBaseUrl";
        public const string loginManagerResetPwdStrVaL = @"SolidworksLoginResetPasswordUrl";
        public const string loginManagerCreateAccStrVaL = @"SolidworksLoginCreateAccountUrl";
        public const string loginManagerLoginPageUrl = @"SolidworksLoginPageUrl";
        
        public const string loginManagerLoginPageUrlDefault = "https://auth.vendor.example/nidp/app/login?id=YOUR_APP_ID&option=credential&lang=en";
        public const string loginManagerLoginServiceUrlDefault = "https://auth.vendor.example";

        /// <summary>
        /// Languages missing from this table are never an error, because getWebLangCode falls back
        /// to "en" for them.
        /// </summary>
        private static Dictionary<langCode, string> langCodeDict = new Dictionary<langCode, string>
        {
            {langCode.LANG_EN_US, "en"},
            {langCode.LANG_JP, "ja"},
            {langCode.LANG_FR_FR, "fr"},
            {langCode.LANG_ZH_TW, "zhtw"},
            {langCode.LANG_ZH_CN, "zhcn"},
            {langCode.LANG_CS_CZ, "cs"},
            {langCode.LANG_DE_DE, "de"},
            {langCode.LANG_ES_ES, "es"},
            {langCode.LANG_PL_PL, "pl"},
            {langCode.LANG_IT_IT, "it"},
            {langCode.LANG_RU_RU, "ru"},
            {langCode.LANG_KO_KR, "ko"},
            {langCode.LANG_PT_BR, "pt"},
            {langCode.LANG_TR_TR, "tr"},
            {langCode.LANG_NL_NL, "nl"},
        };

        /// <summary>
        /// For example, LANG_JP returns "ja" and any unlisted code returns "en". TryGetValue leaves
        /// the out value null on a miss, so the fallback assignment is what keeps the result
        /// non-null.
        /// </summary>
        public static string getWebLangCode(langCode lCode)
        {
            string langCodeStr = "";
            if (!langCodeDict.TryGetValue(lCode, out langCodeStr))
            {
                langCodeStr = "en";
            }

            return langCodeStr;
        }

        /// <summary>
        /// Opens the application key under HKLM and then the LoginManager subkey beneath it. It
        /// returns null if either key is missing, if the value is absent, or if reading or casting
        /// the value throws, for example when the value is not a string.
        /// </summary>
        static public String getLoginManagerRegStr(string regValStr)
        {
            RegistryKey appKey = Registry.LocalMachine.OpenSubKey(SolidworksApplicationKey);

            RegistryKey regKey = appKey?.OpenSubKey(loginManagerServiceSubKey);
            // Only the subkey is used from here on, so the parent is closed before the value is
            // read.
            appKey?.Close();
            if (regKey == null)
            {
                return null;
            }

            try
            {
                return (string)regKey.GetValue(regValStr);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Runs on both the success and the catch path, so the subkey opened above is
                // released whatever the read does.
                regKey.Close();
            }
        }
        /// <summary>
        /// Copies the five identity fields only and leaves respOut.statusDescription unchanged.
        /// Since LoginResponse is a class, the caller's object is updated even though the parameter
        /// is passed by ref.
        /// </summary>
        static public void copyLoginResponse(LoggedInUser currUser, ref LoginResponse respOut)
        {
            respOut.userName = currUser.strUserName;
            respOut.firstName = currUser.strUserFirstName;
            respOut.lastName = currUser.strUserLastName;
            respOut.rowId = currUser.strUserRowId;
            respOut.aliasName = currUser.strADAliasName;
        }


    }

    public class LoginResponse
    {
        public string statusDescription;
        public string userName;
        public string firstName;
        public string lastName;
        public string rowId;
        public string aliasName;

        /// <summary>
        /// Every field starts as an empty string rather than null.
        /// </summary>
        public LoginResponse()
        {
            statusDescription = "";
            userName = "";
            firstName = "";
            lastName = "";
            rowId = "";
            aliasName = "";
        }

        /// <summary>
        /// Unlike copyLoginResponse, this also copies statusDescription, so all six fields end up
        /// matching respIn.
        /// </summary>
        public void copyFrom(LoginResponse respIn)
        {
            statusDescription = respIn.statusDescription;
            userName = respIn.userName;
            firstName = respIn.firstName;
            lastName = respIn.lastName;
            rowId = respIn.rowId;
            aliasName = respIn.aliasName;
        }
    }


}
