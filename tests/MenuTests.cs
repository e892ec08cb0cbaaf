/*
 * Checks two menu jobs against rows the tests put into tbl_WAMenus. WinRT menus are listed from
 * rows of platform WINRT. SL menus are answered only when the session's row in tbl_Sessions is
 * live. Fixed menu ids are deleted before they are inserted, so reruns do not clash.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    public class MenuTests
    {
        [Fact]
        public void WinRTMenusComeFromTheMenusTable()
        {
            Host.Sql("DELETE FROM tbl_WAMenus WHERE nMenuId IN (9001, 9002)");
            Host.Sql("INSERT INTO tbl_WAMenus (nMenuId, sPlatform, sMenuName, nSequence) VALUES (9001, 'WINRT', 'Watch', 1), (9002, 'WINRT', 'Orders', 2)");

            JObject response = Host.Post("DataFetcher.GetWinRTMenus");

            Assert.True((bool)response["ResponseStatus"]);
            // Uses Contains rather than an exact list, since other WINRT rows may exist in the
            // shared table.
            string[] names = Host.Tables(response)["Table"].Select(row => (string)row["sMenuName"]).ToArray();
            Assert.Contains("Watch", names);
            Assert.Contains("Orders", names);
        }

        [Fact]
        public void SLMenusAnswerOnlyALiveSession()
        {
            Host.Sql("DELETE FROM tbl_WAMenus WHERE nMenuId = 9003");
            Host.Sql("INSERT INTO tbl_WAMenus (nMenuId, sPlatform, sTemplateId, sMenuName) VALUES (9003, 'SL', 'TMENU', 'Reports')");
            Host.Sql("REPLACE INTO tbl_Sessions (sSessionId, sUserId, sGroupId, bLive) VALUES ('S-LIVE', 'U1', 'G1', 1), ('S-ENDED', 'U1', 'G1', 0)");

            // These calls take no separate session argument; the session id travels in the
            // request's 4 tag.
            JObject live = Host.Post("DataFetcher.GetSLMenus", "5015=TMENU|4=S-LIVE", "NET", "");
            JObject ended = Host.Post("DataFetcher.GetSLMenus", "5015=TMENU|4=S-ENDED", "NET", "");
            JObject unknown = Host.Post("DataFetcher.GetSLMenus", "5015=TMENU|4=S-NONE", "NET", "");

            Assert.True((bool)live["ResponseStatus"]);
            Assert.Equal("Reports", (string)Host.Tables(live)["Table"].Single()["sMenuName"]);
            Assert.False((bool)ended["ResponseStatus"]);
            // An ended session answers code 2, and a session with no row answers code 1.
            Assert.Equal(2, (int)ended["ResponseCode"]);
            Assert.Equal(1, (int)unknown["ResponseCode"]);
        }
    }
}
