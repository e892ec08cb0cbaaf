/*
 * Tests second-level authentication, captcha checks, localised client pages, DP mapping, menu
 * filtering and error logging by posting DataFetcher jobs through Host. The token tests seed a
 * tbl_SLATokens row for each user, generate a cipher, then read it back with Cipher to present it
 * as an OTP. Call order matters: authenticating uses up the cipher, and a new cipher asked for
 * straight afterwards falls inside the cooling period. Several answers are encrypted strings that
 * the tests decrypt through Host before splitting on "|". Each token test uses its own user and
 * group, so no two tests share a token row.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>DataFetcher.SecondLevelAuthAndCaptcha.cs: second-level authentication through the vendor's stand-in, captcha, client pages, DP mapping and menus.</summary>
    public class SecondLevelAuthTests
    {
        private static string Cipher(string strUserId)
        {
            // Reads the current cipher straight from the token row, so it only holds a value after
            // a generate call.
            return Host.Scalar("SELECT sCipher FROM tbl_SLATokens WHERE sUserId = @p0", strUserId);
        }

        private static string Answer(JObject response)
        {
            return (string)response["ResponseString"];
        }

        [Fact]
        public void CipherAuthenticatesOnceAndCoolsDown()
        {
            Host.AddUser("SA1", "G1", "pw", "Token User");
            // The row starts with no cipher; GenerateCipher below fills it.
            Host.Sql("REPLACE INTO tbl_SLATokens (sUserId, sGroupId, nVendorId) VALUES ('SA1', 'G1', 3)");

            Assert.Equal("0|Cipher generated", Answer(Host.Post("DataFetcher.GenerateCipher", "67=SA1|396=G1|5103=1")));
            // AuthenticateUser expects the OTP encrypted the same way as a password.
            string strOtp = Host.EncryptPassword(Cipher("SA1"));
            // The last two tags are flags; the answer is encrypted and must be decrypted before
            // checking its tail.
            string strFirst = Host.Decrypt(Answer(Host.Post("DataFetcher.AuthenticateUser", "67=SA1|396=G1|68=" + strOtp + "|5104=true|5105=false")));
            string strAgain = Host.Decrypt(Answer(Host.Post("DataFetcher.AuthenticateUser", "67=SA1|396=G1|68=" + strOtp + "|5104=true|5105=false")));

            Assert.EndsWith("|0|Authenticated", strFirst);
            // The same OTP sent a second time is rejected, so a cipher authenticates only once.
            Assert.EndsWith("|1|Invalid OTP", strAgain);
            // After a successful authentication the status answer is "1|1".
            Assert.Equal("1|1", Answer(Host.Post("DataFetcher.GetAuthenticationStatus", "67=SA1|396=G1")));
            Assert.Equal("60", Answer(Host.Post("DataFetcher.GetCipherCoolingPeriod")));
            // Asking for a new cipher right after the first one is refused with "Retry after"
            // during the 60-unit cooling period.
            Assert.StartsWith("2|Retry after", Answer(Host.Post("DataFetcher.GenerateNewCipher", "67=SA1|396=G1|5035=3")));
        }

        [Fact]
        public void StatusIsStampedWithMonthAndDayAndTheVendor()
        {
            Host.AddUser("SA2", "G2", "pw", "Status User");
            // Vendor 7 and status 1 are seeded so both show up in the answer.
            Host.Sql("REPLACE INTO tbl_SLATokens (sUserId, sGroupId, nVendorId, nAuthStatus) VALUES ('SA2', 'G2', 7, 1)");

            JObject status = Host.Post("DataFetcher.SetSecondLevelAuthenticationStatus", "67=SA2|396=G2|5101=1");
            string[] arrParts = Host.Decrypt(Answer(status)).Split('|');

            // ResponseObject carries the vendor id taken from the token row.
            Assert.Equal("7", (string)status["ResponseObject"]);
            // The decrypted text starts with today's month and day, two digits each, as formatted
            // by MMdd.
            Assert.Equal(DateTime.Now.ToString("MMdd"), arrParts[0].Substring(0, 4));
            Assert.Equal("1|1", arrParts[1] + "|" + arrParts[2]);
        }

        [Fact]
        public void SynchronizeNeedsTheCurrentCipherTwice()
        {
            Host.AddUser("SA3", "G3", "pw", "Sync User");
            Host.Sql("REPLACE INTO tbl_SLATokens (sUserId, sGroupId) VALUES ('SA3', 'G3')");
            // Creates the cipher that Cipher reads on the next line.
            Host.Post("DataFetcher.GenerateNewCipher", "67=SA3|396=G3|5035=3");
            string strCipher = Cipher("SA3");

            // Tag 68 takes the plain current cipher, and tag 5102 must equal it as well; 000000
            // fails.
            Assert.Equal("1|Invalid OTP", Answer(Host.Post("DataFetcher.SynchronizeToken", "67=SA3|396=G3|68=" + strCipher + "|5102=000000")));
            Assert.Equal("0|Token synchronized", Answer(Host.Post("DataFetcher.SynchronizeToken", "67=SA3|396=G3|68=" + strCipher + "|5102=" + strCipher)));
            // A user with no token row gets "1|No token".
            Assert.Equal("1|No token", Answer(Host.Post("DataFetcher.GenerateCipher", "67=NOBODY|396=G3|5103=1")));
        }

        [Fact]
        public void CaptchaDrawsEveryAllowedCharacterAndIsChecked()
        {
            // Five captchas drawn from the allowed set "A,B" are concatenated; 30 characters in
            // total means six per captcha.
            string strDrawn = string.Concat(Enumerable.Range(0, 5).Select(i => Answer(Host.Post("DataFetcher.GetCaptcha", "A,B"))));
            // The request pairs the encrypted captcha text with the typed answer after "|".
            string strCaptcha = Host.Encrypt("K7P2QX");
            JObject right = Host.Post("DataFetcher.ValidateCaptcha", strCaptcha + "|K7P2QX");
            // Sending the same encrypted captcha again fails, so each one validates only once.
            JObject replayed = Host.Post("DataFetcher.ValidateCaptcha", strCaptcha + "|K7P2QX");
            // A fresh encryption of the same text, with the answer missing its last character.
            JObject wrong = Host.Post("DataFetcher.ValidateCaptcha", Host.Encrypt("K7P2QX") + "|K7P2Q");

            Assert.Equal(30, strDrawn.Length);
            Assert.Contains("B", strDrawn);
            Assert.Contains("A", strDrawn);
            Assert.True((bool)right["ResponseStatus"]);
            Assert.False((bool)replayed["ResponseStatus"]);
            Assert.False((bool)wrong["ResponseStatus"]);
            Assert.Equal("The captcha does not match.", Answer(wrong));
        }

        [Fact]
        public void ClientPagesAreLocalisedFromTheDictionary()
        {
            // The request is page name, wrapper id and culture.
            string strLogin = Answer(Host.Post("DataFetcher.LoadHTML", "login.html|loginWrapper|hi-IN"));
            string strCaptcha = Answer(Host.Post("DataFetcher.LoadHTML", "login.html|captchaWrapper|hi-IN"));
            JObject missing = Host.Post("DataFetcher.LoadHTML", "login.html|noSuchWrapper|hi-IN");

            // The heading, placeholders, button values and labels are replaced with words from the
            // hi-IN dictionary.
            Assert.Contains(">Pravesh</h1>", strLogin);
            Assert.Contains("placeholder=\"Upayogkarta Id\"", strLogin);
            Assert.Contains("value=\"Aage\"", strLogin);
            Assert.Contains("label=\"Naya\"", strCaptcha);
            // The search wrapper uses the same dictionary words as the login wrapper.
            string strSearch = Answer(Host.Post("DataFetcher.LoadHTML", "login.html|searchWrapper|hi-IN"));
            Assert.Contains("placeholder=\"Upayogkarta Id\"", strSearch);
            Assert.Contains("value=\"Aage\"", strSearch);
            Assert.False((bool)missing["ResponseStatus"]);
            // An unknown wrapper fails with a message asking to check the client URL.
            Assert.StartsWith("Kindly check the client URL", Answer(missing));
            // The cache returns the wrapper's markup for the given culture.
            Assert.StartsWith("<div id=\"loginWrapper\">", (string)Host.PostRaw("DataFetcher.GetHTMLPageFromCache", "login.html", "loginWrapper", "en-US"));
            Assert.Equal("Pravesh", (string)Host.PostRaw("DataFetcher.GetSLDictionaryFromCache", "hi-IN")["LOGIN_TITLE"]);
        }

        [Fact]
        public void DPMappingNeedsAnAllowedActiveBank()
        {
            Host.Sql("REPLACE INTO tbl_DPBanks (sDPBankId, sDPId, sBankName, bActive) VALUES ('DPB1', 'IN300', 'First Bank', 1), ('DPB3', 'IN302', 'Third Bank', 1)");
            Host.Sql("REPLACE INTO tbl_DPBeneficiaries (sUserId, sGroupId, sDPId, nBeneficiaryAccountNumber, sDPBankId) VALUES ('SA4', 'G1', 'IN300', 1201, 'DPB1'), ('SA5', 'G1', 'IN302', 1202, 'DPB3')");

            // SA4 maps to DPB1 and passes; SA5 maps to the active DPB3 yet fails, and SA6 has no
            // beneficiary row.
            Assert.True((bool)Host.PostRaw("DataFetcher.checkUserHasDPMapping", "SA4", "G1", "T1"));
            Assert.False((bool)Host.PostRaw("DataFetcher.checkUserHasDPMapping", "SA5", "G1", "T1"));
            Assert.False((bool)Host.PostRaw("DataFetcher.checkUserHasDPMapping", "SA6", "G1", "T1"));
        }

        [Fact]
        public void MenusLoseTheSecondLevelMenuWhileItIsOff()
        {
            // The menu list goes in as JSON with ids 294 and 1, and only 1 comes back for SA1.
            JToken menus = Host.PostRaw("DataFetcher.GetVendorandPTNType", "[{\"nMenuId\":294},{\"nMenuId\":1}]", "SA1", "G1", Host.Setting("WEBADMIN_CONN_STRING"));
            JToken backOffice = Host.PostRaw("DataFetcher.GetAllBackOfficeMenuId");

            Assert.Equal(new[] { 1 }, menus[0].Select(x => (int)x["nMenuId"]));
            // The keys run from 4 to 20, seventeen in all, in order.
            Assert.Equal(Enumerable.Range(4, 17).Select(i => i.ToString()), ((JObject)backOffice).Properties().Select(x => x.Name));
            // The first and last keys map to 504 and 520.
            Assert.Equal(504, (int)backOffice["4"]);
            Assert.Equal(520, (int)backOffice["20"]);
        }

        [Fact]
        public void ClientErrorsAreLogged()
        {
            string strText = "order pad failed " + Guid.NewGuid().ToString("N");
            // The client error is passed as tagged fields: message, function name, file name and
            // info flag.
            Host.PostRaw("DataFetcher.LogError", "MESSAGE=" + strText + "|FUNCTIONNAME=placeOrder|FILENAME=oe.js|INFOFLAG=E");

            // The log folder is resolved four levels up from the test binaries, into
            // web/Logs/ErrorLog.
            string strLogs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/Logs/ErrorLog");
            // The Guid makes the message unique, so a matching line that also names placeOrder
            // shows this call wrote it.
            Assert.Contains(Directory.GetFiles(strLogs, "ErrorLog*.csv").SelectMany(File.ReadAllLines), x => x.Contains(strText) && x.Contains("placeOrder"));
        }
    }
}
