/*
 * Tests the market-watch profile jobs of DataFetcher: saving, listing, reading scrips, renaming,
 * removing and reordering profiles for one logged-in user. The constructor clears that user's
 * profiles and their scrips, seeds a column template and logs in. Save creates profiles and
 * answers their ids, which the tests feed back into the other jobs. List reads the list string
 * that each test compares against.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    public class ProfileTests
    {
        private readonly string strToken;

        public ProfileTests()
        {
            Host.AddUser("PT1", "G1", "pw", "Profile User");
            // Scrips are deleted first because they are found through the join with the user's
            // profiles; deleting the profiles first would leave those scrip rows unreachable by
            // this query.
            Host.Sql("DELETE s FROM tbl_ProfileScrips s JOIN tbl_Profiles p ON p.nProfileId = s.nProfileId WHERE p.sUserCode = 'PT1'");
            Host.Sql("DELETE FROM tbl_Profiles WHERE sUserCode = 'PT1'");
            Host.Sql("REPLACE INTO tbl_ColumnTemplates (sTemplateId, sTemplateName, sColumnPreference) VALUES ('C1', 'Standard', '1$2$3')");
            strToken = Host.Login("PT1", "G1", "pw")["4"];
        }

        private JObject Post(string strOp, string strRequest, string strToken = null)
        {
            // The parameter shadows the field, so this.strToken is needed for the fallback to the
            // logged-in token.
            return Host.Post(strOp, "67=x|397=PT1|5015=T1|" + strRequest, strToken ?? this.strToken, "false", "NET", "");
        }

        /// <summary>Saves a new profile; answers its id.</summary>
        private string Save(string strName, string strScrips)
        {
            // 301=-1 asks for a new profile, and the id is the text before the first "|" of the
            // answer.
            return ((string)Post("DataFetcher.SaveMWProfile", "301=-1|302=" + strName + "|306=" + strScrips)["ResponseString"]).Split('|')[0];
        }

        private string List()
        {
            // The list is id|name entries each ended by "$", closing with the fixed 100|Default
            // entry.
            return (string)Post("DataFetcher.GetProfileList", "5016=x")["ResponseString"];
        }

        [Fact]
        public void SavedProfilesAreListedWithTheirScrips()
        {
            string strFirst = Save("Banks", "1$22#1$45");
            string strSecond = Save("Metals", "2$7");

            // 304=C1 picks the Standard template seeded in the constructor, whose columns '1$2$3'
            // appear in 5044. The scrips saved as 1$22#1$45 come back as separate |1$22|1$45
            // fields at the end.
            string strScrips = (string)Post("DataFetcher.GetProfileScrips", "301=" + strFirst + "|304=C1|ColProfileId=0")["ResponseString"];

            Assert.Equal(strFirst + "|Banks$" + strSecond + "|Metals$100|Default", List());
            Assert.StartsWith("301=" + strFirst + "|304=C1|305=2|5043=Standard|5044=1$2$3|", strScrips);
            Assert.Contains("|5081=1003$40$", strScrips);
            Assert.EndsWith("|1$22|1$45", strScrips);
        }

        [Fact]
        public void RenamedProfileIsListedUnderItsNewName()
        {
            string strId = Save("Banks", "1$22");

            JObject renamed = Post("DataFetcher.RenameMWProfile", "301=" + strId + "|302=Banks|303=Lenders");
            // A successful rename answers 0; renaming by an id this test expects not to match
            // answers 1.
            JObject missing = Post("DataFetcher.RenameMWProfile", "301=1|302=Banks|303=Lenders");

            Assert.Equal("0", (string)renamed["ResponseString"]);
            Assert.Equal("1", (string)missing["ResponseString"]);
            Assert.StartsWith(strId + "|Lenders$", List());
        }

        [Fact]
        public void RemovedProfileIsListedNoMore()
        {
            string strKept = Save("Banks", "1$22");
            string strRemoved = Save("Metals", "2$7");

            JObject removed = Post("DataFetcher.RemoveMWProfile", "301=" + strRemoved + "|302=Metals");
            // Removing the same id a second time answers 1 with the id instead of 0.
            JObject again = Post("DataFetcher.RemoveMWProfile", "301=" + strRemoved + "|302=Metals");

            Assert.Equal("0|" + strRemoved, (string)removed["ResponseString"]);
            Assert.Equal("1|" + strRemoved, (string)again["ResponseString"]);
            Assert.Equal(strKept + "|Banks$100|Default", List());
        }

        [Fact]
        public void ProfileSequenceOrdersTheList()
        {
            string strFirst = Save("Banks", "1$22");
            string strSecond = Save("Metals", "2$7");

            // Field 600 lists id#name pairs, each ended by "$", in the new order; the list answer
            // keeps Default at the end.
            Post("DataFetcher.SaveProfileSequence", "600=" + strSecond + "#Metals$" + strFirst + "#Banks$");

            Assert.Equal(strSecond + "|Metals$" + strFirst + "|Banks$100|Default", List());
        }

        [Fact]
        public void ProfilesNeedALiveSession()
        {
            JObject response = Post("DataFetcher.GetProfileList", "5016=x", "dead-session");

            Assert.False((bool)response["ResponseStatus"]);
            Assert.Equal(1, (int)response["ResponseCode"]);
        }
    }
}
