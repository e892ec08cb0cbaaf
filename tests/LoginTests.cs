/*
 * Checks login and session handling end to end. Users are seeded through Host, requests go out as
 * pipe-separated tag=value strings, and answers come back keyed by numeric tags. The token in tag
 * 4 of a login answer is what later menu, user-object and logout calls send back as 4=. So each
 * test logs in before it uses a session and, where it matters, checks when that token stops
 * working.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginOpensASessionOnlyForTheRightPassword()
        {
            Host.AddUser("LT1", "G1", "secret1", "Asha Rao");
            Host.AddUser("LT2", "G2", "secret2", "Ravi Iyer");

            var first = Host.Login("LT1", "G1", "secret1");
            var second = Host.Login("LT2", "G2", "secret2");
            // Same user and group as the first login but the second user's password, so only the
            // password is wrong.
            var wrong = Host.Login("LT1", "G1", "secret2");

            // A matching password gives tag 5007 "True", tag 5003 echoes the display name given to
            // AddUser, and LA reads "1$2" for a newly added user.
            Assert.Equal("True", first["5007"]);
            Assert.Equal("Asha Rao", first["5003"]);
            Assert.Equal("Ravi Iyer", second["5003"]);
            Assert.Equal("1$2", first["LA"]);
            // An unrelated operation accepts the token from tag 4, which shows the login opened a
            // live session.
            Assert.True((bool)Host.Post("DataFetcher.GetSLMenus", "5015=T1|4=" + first["4"], "NET", "")["ResponseStatus"]);
            // A wrong password gives "False", tag 70 "2" and an empty tag 4, so no token is handed
            // out.
            Assert.Equal("False", wrong["5007"]);
            Assert.Equal("2", wrong["70"]);
            Assert.Equal("", wrong["4"]);
        }

        [Fact]
        public void EncryptedLoginIsDecrypted()
        {
            Host.AddUser("LT3", "G1", "p=|/x", "Encrypted User");
            // The password holds '=', '|' and '/', which clash with the tag=value|tag=value
            // layout. It is encrypted on its own first, then the whole request is encrypted again
            // before posting.
            string strRequest = "64=101|67=LT3|68=" + Host.EncryptPassword("p=|/x") + "|396=G1|400=1|5005=0|5035=1|4=APP|Encrypted Pwd=true";
            string strEncrypted = Host.Encrypt(strRequest);

            var fields = Host.Fields(Host.Post("DataFetcher.GetLoginResponse", strEncrypted));

            Assert.Equal("True", fields["5007"]);
            Assert.Equal("Encrypted User", fields["5003"]);
        }

        [Fact]
        public void UserObjectAnswersForTheSessionsUser()
        {
            Host.AddUser("LT4", "G4", "pw4", "Object User");
            string strToken = Host.Login("LT4", "G4", "pw4")["4"];

            var live = Host.Fields(Host.Post("DataFetcher.GetUserObject", "67=LT4|4=" + strToken, "false"));
            // A token that no login issued must not return the user's data.
            var stranger = Host.Fields(Host.Post("DataFetcher.GetUserObject", "67=LT4|4=not-a-session", "false"));

            Assert.Equal("True", live["5007"]);
            Assert.Equal("Object User", live["5003"]);
            Assert.Equal("G4", live["300"]);
            Assert.Equal("False", stranger["5007"]);

            // Both permission columns are turned off in the database while the session stays open,
            // and LA and EA must then come back empty; joining them with '|' checks both at once.
            Host.Sql("UPDATE tbl_UserSegments SET sLoginAllowed = 'OFF', sExchangeAllowed = 'OFF' WHERE sUserId = 'LT4'");
            var none = Host.Fields(Host.Post("DataFetcher.GetUserObject", "67=LT4|4=" + strToken, "false"));
            Assert.Equal("|", none["LA"] + "|" + none["EA"]);
        }

        [Fact]
        public void AuthenticationChecksAndChangesThePassword()
        {
            Host.AddUser("LT5", "G5", "old5", "Auth User");

            var changed = Host.Fields(Host.Post("DataFetcher.GetAuthenticationResponse", "67=LT5|68=old5|69=new5|5030=V|400=0|5060=0|5062=0"));
            // Sends the old password again after the first call changed it, so this attempt fails
            // with tag 70 "2".
            var stale = Host.Fields(Host.Post("DataFetcher.GetAuthenticationResponse", "67=LT5|68=old5|69=|5030=V|400=0|5060=0|5062=0"));

            Assert.Equal("0", changed["70"]);
            Assert.Equal("G5", changed["300"]);
            Assert.Equal("2", stale["70"]);
            // Login now succeeds with the new password set by the first call.
            Assert.Equal("True", Host.Login("LT5", "G5", "new5")["5007"]);
        }

        [Fact]
        public void LoginGroupIdIsTheUsersGroup()
        {
            Host.AddUser("LT6", "G6", "pw6", "Group User");

            Assert.Equal("G6", (string)Host.Post("DataFetcher.GetLoginGroupId", "LT6")["ResponseString"]);
            // An unknown user gives an empty group rather than a failed status.
            Assert.Equal("", (string)Host.Post("DataFetcher.GetLoginGroupId", "NOBODY")["ResponseString"]);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            Host.AddUser("LT7", "G7", "pw7", "Leaving User");
            string strToken = Host.Login("LT7", "G7", "pw7")["4"];

            JObject logout = Host.Post("DataFetcher.GetLogOutResponse", "67=LT7|396=G7|4=" + strToken + "|5061=0|5015=T1", "NET", "");
            JObject after = Host.Post("DataFetcher.GetSLMenus", "5015=T1|4=" + strToken, "NET", "");

            Assert.Equal("0", (string)logout["ResponseString"]);
            // The token is unchanged, but after logout the menu call is refused with code 2.
            Assert.False((bool)after["ResponseStatus"]);
            Assert.Equal(2, (int)after["ResponseCode"]);
        }
    }
}
