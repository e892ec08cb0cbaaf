/*
 * Exercises the DataFetcher and CommonMethods operations for column templates, scrip and index
 * masters, alerts and filter-watch conditions, driving each through Host against a shared
 * database. The constructor clears user TA7's templates, alerts and conditions, seeds the lookup
 * tables, logs in and keeps the session token that Post puts into every request. Helpers build
 * pipe-separated key=value requests, read ResponseString or the rows of a response's first table,
 * and read the newest file in the alert queue folder so a test can check what reached the engine.
 * Most tests write through one operation and read back through another.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    public class TemplateAlertTests
    {
        /// <summary>
        /// Shared request fragment for alert, condition and filter-watch calls; tests append
        /// "|key=value" pairs to it, so every appended piece must begin with a pipe.
        /// </summary>
        private const string Alert = "5016=9.1|397=TA7|67=TA7|396=G1|5015=T1";
        /// <summary>
        /// Set once in the constructor and read by Post; tests that call Host.Post directly do not
        /// send it.
        /// </summary>
        private readonly string strToken;

        public TemplateAlertTests()
        {
            Host.AddUser("TA7", "G1", "pw", "Alert User");
            // Removing the user's rows first lets exact-list assertions such as "Mine|Wide" hold
            // no matter which tests ran before, since xUnit builds a new instance for each test.
            Host.Sql("DELETE FROM tbl_UserTemplates WHERE sUserCode = 'TA7'");
            Host.Sql("DELETE FROM tbl_Alerts WHERE sUserCode = 'TA7'");
            Host.Sql("DELETE FROM tbl_FWConditions WHERE sUserId = 'TA7'");
            // Template type 3 is rebuilt with three columns; Volume alone has '0' in its fourth
            // value, which GetColumnTemplateDetails echoes as 5056=0.
            Host.Sql("DELETE FROM tbl_TemplateColumns WHERE nTemplateType = 3");
            Host.Sql("INSERT INTO tbl_TemplateColumns VALUES (3, '1', 'Symbol', '1', 1), (3, '8', 'LTP', '1', 2), (3, '12', 'Volume', '0', 3)");
            // Both symbols begin with TACC, which the scrip master test relies on when a TACC
            // search returns both rows.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName) VALUES (1, 7022, 'TACC', 'EQ', 'EQUITY'), (1, 7045, 'TACCEL', 'BE', 'EQUITY')");
            // Cleared so that the index master lists exactly NIFTY and SENSEX.
            Host.Sql("DELETE FROM tbl_IndexScrips");
            Host.Sql("INSERT INTO tbl_IndexScrips VALUES ('NSE', 1, 26000, 'NIFTY'), ('BSE', 3, 1, 'SENSEX')");
            Host.Sql("REPLACE INTO tbl_Memberships VALUES (1, 'NSE', 'M123', 'TM')");
            Host.Sql("REPLACE INTO tbl_MarketTimings VALUES (1, 'NSE', '09:15', '15:30')");
            // The 105 in this row is what GetBhavCopyData reports as fClose for token 7022.
            Host.Sql("REPLACE INTO tbl_BhavCopy VALUES (1, 7022, CURDATE() - INTERVAL 3 DAY, 100, 110, 95, 105, 5000)");
            // The value under key "4" of the login response is the session id that Post sends as
            // the second argument.
            strToken = Host.Login("TA7", "G1", "pw")["4"];
        }

        /// <summary>A job of (request, session id, [extra arguments], false, NET, "").</summary>
        private JObject Post(string strOp, string strRequest, params string[] arrExtra)
        {
            // Example: Post("X", "a", "b") sends the arguments a, token, b, "false", "NET", "".
            return Host.Post(strOp, new[] { strRequest, strToken }.Concat(arrExtra).Concat(new[] { "false", "NET", "" }).ToArray());
        }

        private static string Text(JObject response)
        {
            // Yields null when the response has no ResponseString property.
            return (string)response["ResponseString"];
        }

        private void SaveTemplate(string strName, string strColumns, bool blIsDefault)
        {
            // Column ids are joined by '$', and the bool is concatenated as "True" or "False",
            // which GetColumnTemplateDetails later returns as 5053=True.
            Assert.Equal("Template saved.", Text(Post("DataFetcher.SaveColumnTemplateDetails",
                "397=TA7|3=3|509=" + strName + "|5049=" + strColumns + "|5051=8|5052=1|5053=" + blIsDefault + "|84=NSE|5015=T1")));
        }

        private void AddAlert(int iToken, string strSymbol, int iOperator, string strValue)
        {
            // The 1003 value "r" plus the token is what GetAlertsLog returns as Remarks, for
            // example r7022; the add must report ResponseStatus true.
            Assert.True((bool)Post("DataFetcher.AddAlert", Alert + "|1=1|7=" + iToken + "|31=" + strSymbol + "|32=EQ|Param1=1|Operator=" + iOperator
                + "|Param2=24|Use Value=" + strValue + "|GTC=1|Modes Allowed=1|1003=r" + iToken)["ResponseStatus"]);
        }

        private JArray Alerts(string strOp, string strRequest = "")
        {
            // The first First takes the first property of the tables object and the second takes
            // its value, the array of rows.
            return (JArray)Host.Tables(Post(strOp, Alert + strRequest)).First.First;
        }

        private int AlertNumber(int iToken)
        {
            // Single throws unless exactly one alert has this token, so call it only for tokens
            // with one alert.
            return (int)Alerts("DataFetcher.GetAlertData").Single(x => (int)x["nToken"] == iToken)["nAlertNumber"];
        }

        private static string LastQueueMessage()
        {
            // The folder is found four levels above the test binary directory, so it depends on
            // the build output layout.
            DirectoryInfo queue = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/nesperalertqueue"));
            // The file whose name sorts last is treated as the latest message.
            return File.ReadAllText(queue.GetFiles().OrderBy(x => x.Name).Last().FullName);
        }

        [Fact]
        public void SavedTemplatesAreListed()
        {
            SaveTemplate("Mine", "1$8", true);
            SaveTemplate("Wide", "1$8$12", false);

            // Names come back joined by '|' in the order shown, Mine before Wide.
            Assert.Equal("Mine|Wide", Text(Post("DataFetcher.GetTemplateList", "397=TA7|5015=T1")));
        }

        [Fact]
        public void TemplateDetailsGiveTheColumnsAndTheSavedChoice()
        {
            SaveTemplate("Mine", "8$1", true);

            // The text is '#'-separated: the first part lists every column of type 3, the rest
            // describe the saved template.
            string[] arrParts = Text(Post("DataFetcher.GetColumnTemplateDetails", "397=TA7|3=3|509=Mine|84=NSE|5015=T1")).Split('#');

            Assert.Equal("5047=1|5048=Symbol|5056=1$5047=8|5048=LTP|5056=1$5047=12|5048=Volume|5056=0", arrParts[0]);
            // The saved "8$1" comes back as 8|1 with names LTP|Symbol, keeping the order it was
            // saved in rather than column order.
            Assert.Equal(new[] { "509=Mine", "5049=8|1", "5050=LTP|Symbol", "5051=8", "5052=1", "5053=True", "5056=1|8|" }, arrParts.Skip(1));
        }

        [Fact]
        public void DeletedTemplateIsNoMore()
        {
            SaveTemplate("Mine", "1$8", true);
            SaveTemplate("Wide", "1$8$12", false);

            Assert.Equal("Template deleted.", Text(Post("DataFetcher.DeleteColumnTemplateDetails", "397=TA7|509=Wide|5015=T1")));
            // Repeating the delete fails, so the operation reports whether a row was actually
            // removed.
            Assert.Equal("Unable to delete the template.", Text(Post("DataFetcher.DeleteColumnTemplateDetails", "397=TA7|509=Wide|5015=T1")));
            Assert.Equal("Mine", Text(Post("DataFetcher.GetTemplateList", "397=TA7|5015=T1")));
        }

        [Fact]
        public void ScripMasterAnswersTheSegmentsScripsInEveryForm()
        {
            string strBoth = "<Scrips><Scrip MSID=\"1\" TN=\"7022\" SYM=\"TACC\" SER=\"EQ\" INST=\"EQUITY\" ISIN=\"\" />"
                + "<Scrip MSID=\"1\" TN=\"7045\" SYM=\"TACCEL\" SER=\"BE\" INST=\"EQUITY\" ISIN=\"\" /></Scrips>";

            // A three-part request matches both TACC-prefixed scrips; adding BE as a fourth part
            // still returns both, while the five-part form with EQUITY|BE narrows to TACCEL.
            Assert.Equal(strBoth, Text(Post("DataFetcher.GetScripMaster", "T1|1|TACC")));
            Assert.Equal(strBoth, Text(Post("DataFetcher.GetScripMaster", "T1|1|TACC|BE")));
            Assert.Equal("<Scrips><Scrip MSID=\"1\" TN=\"7045\" SYM=\"TACCEL\" SER=\"BE\" INST=\"EQUITY\" ISIN=\"\" /></Scrips>",
                Text(Post("DataFetcher.GetScripMaster", "T1|1|TACC|EQUITY|BE")));
        }

        [Fact]
        public void IndexScripMasterAnswersInBothForms()
        {
            // The "T1|0" form answers a ResponseList with BSE first; the key=value form filters to
            // the single NIFTY row.
            Assert.Equal(new[] { "BSE|3|1|SENSEX", "NSE|1|26000|NIFTY" }, Post("DataFetcher.GetIndexScripMaster", "T1|0")["ResponseList"].Select(x => (string)x));
            Assert.Equal("NSE|1|26000|NIFTY", Text(Post("DataFetcher.GetIndexScripMaster", "5015=T1|5026=NSE|31=1|5006=NIFTY")));
        }

        [Fact]
        public void MembershipsTimingsAndPTNTypeComeFromTheirTables()
        {
            // These three operations are called without any session arguments.
            Assert.Contains("1|NSE|M123|TM", Text(Host.Post("DataFetcher.GetMemberShipDetails")).Split('$'));
            Assert.Contains("1|NSE|09:15|15:30", Text(Host.Post("DataFetcher.GetMktTimings")).Split('$'));
            Assert.Equal(1, (int)Host.Tables(Host.Post("DataFetcher.GetPTNType"))["Table"][0]["nPTNTypeId"]);
        }

        [Fact]
        public void ServerDateTimeIsTheDatabaseClock()
        {
            // Expects the current year followed by five two-digit fields, all '|'-separated.
            Assert.Matches(@"^" + DateTime.Now.Year + @"\|\d\d\|\d\d\|\d\d\|\d\d\|\d\d$", Text(Post("DataFetcher.GetServerDateTime", "397=TA7|5015=T1")));
        }

        [Fact]
        public void AddedAlertsComeBackInAlertDataAndGoToTheEngine()
        {
            AddAlert(7022, "TACC", 1, "105.5");
            // Checked right after the first add, before the second add writes a newer queue
            // message.
            Assert.Contains("|Token=7022|Symbol=TACC|Param1=1|Operator=1|Param2=24|Val=105.5|", LastQueueMessage());
            AddAlert(7045, "TACCEL", 2, "90");

            JArray alerts = Alerts("DataFetcher.GetAlertData");

            // Operator 1 shows as ">" and 2 as "<", values get two decimals (105.5 becomes
            // 105.50), and PredefinedId counts 1001, 1002 in add order.
            Assert.Equal(new[] { "TACC EQ|LTP > 105.50|GTC|1001", "TACCEL EQ|LTP < 90.00|GTC|1002" },
                alerts.Select(x => x["Scrip Description"] + "|" + x["Alert Condition"] + "|" + x["GTC"] + "|" + x["PredefinedId"]));
        }

        [Fact]
        public void AlertsLogHasTheAlertsAndItsSSFormTheChosenScrips()
        {
            AddAlert(7022, "TACC", 1, "105.5");
            AddAlert(7045, "TACCEL", 2, "90");

            Assert.Equal(new[] { "TACC EQ|r7022", "TACCEL EQ|r7045" }, Alerts("DataFetcher.GetAlertsLog").Select(x => x["Scrip Description"] + "|" + x["Remarks"]));
            // The extra 1111=1$7045 limits the SS form to TACCEL, whose only alert is LTP < 90.00.
            Assert.Equal(new[] { "LTP < 90.00" }, Alerts("DataFetcher.GetAlertsLogSS", "|1111=1$7045").Select(x => (string)x["Alert Condition"]));
        }

        [Fact]
        public void GlobalAndScripAlertDataAnswerTheUsersAlerts()
        {
            AddAlert(7022, "TACC", 1, "105.5");
            AddAlert(7045, "TACCEL", 2, "90");

            Assert.Equal(new[] { 7022, 7045 }, Alerts("DataFetcher.GetGlobalAlertData").Select(x => (int)x["nToken"]));
            Assert.Equal(new[] { "LTP < 90.00" }, Alerts("DataFetcher.GetAlertDataForSpecificScrip", "|1=1|7=7045").Select(x => (string)x["Alert Condition"]));
        }

        [Fact]
        public void UpdatedAlertHasItsNewValues()
        {
            AddAlert(7022, "TACC", 1, "105.5");
            AddAlert(7045, "TACCEL", 2, "90");
            int iFirst = AlertNumber(7022);

            // This update sends no scrip fields; GTC=0 shows as TODAY and the value 120 as 120.00.
            Post("DataFetcher.UpdateAlert", Alert + "|Alert Number=" + iFirst + "|Param1=1|Operator=1|Param2=24|Use Value=120|GTC=0|PredefinedId=1001");
            // Param2=2 without Use Value turns the condition into "LTP > Open" rather than a
            // numeric comparison.
            Post("DataFetcher.UpdateAlert", Alert + "|Alert Number=" + AlertNumber(7045) + "|1=1|7=7045|31=TACCEL|32=EQ|Param1=1|Operator=1|Param2=2|PredefinedId=1002");

            Assert.Equal(new[] { iFirst + "|LTP > 120.00|TODAY", "LTP > Open|TODAY" },
                Alerts("DataFetcher.GetAlertData").Select(x => ((int)x["nAlertNumber"] == iFirst ? iFirst + "|" : "") + x["Alert Condition"] + "|" + x["GTC"]));
        }

        [Fact]
        public void DeletedAlertsAreNoMore()
        {
            AddAlert(7022, "TACC", 1, "105.5");
            AddAlert(7045, "TACCEL", 2, "90");
            AddAlert(7045, "TACCEL", 1, "95");
            string strFirst = Convert.ToString(AlertNumber(7022));
            // Token 7045 has two alerts here, so the one to delete is picked by its condition
            // text.
            JToken second = Alerts("DataFetcher.GetAlertData").Single(x => (string)x["Alert Condition"] == "LTP < 90.00");

            // DeleteAlert answers with the number of the deleted alert; DeleteAlerts takes its
            // entries in a third argument, each ending in '$'.
            Assert.Equal(strFirst, Text(Post("DataFetcher.DeleteAlert", Alert + "|1=1|7=7022|Alert Number=" + strFirst)));
            Assert.True((bool)Post("DataFetcher.DeleteAlerts", Alert, "QueryStampId=" + second["QueryStampId"] + "|PredefinedId=" + second["PredefinedId"] + "|1=1|7=7045$")["ResponseStatus"]);

            Assert.Equal(new[] { "LTP > 95.00" }, Alerts("DataFetcher.GetAlertData").Select(x => (string)x["Alert Condition"]));
            // The last queued message after the deletes carries Action=4.
            Assert.Contains("Action=4|", LastQueueMessage());
            Assert.Equal("", (string)Host.PostRaw("CommonMethods.CreateScripXmlForAlert", "1|7045"));
            Assert.Equal("", (string)Host.PostRaw("CommonMethods.CreateScripXMDetailsXML", "[\"INETA0000011\"]"));
        }

        [Fact]
        public void AlertConditionsSignsAndBhavCopyComeFromTheirTables()
        {
            Assert.Contains("LTP greater than value", Alerts("DataFetcher.GetAlertConditions").Select(x => (string)x["sCondition"]));
            // Signs come back in this fixed order.
            Assert.Equal(new[] { ">", "<", "=" }, Alerts("DataFetcher.GetAlertSign").Select(x => (string)x["sSign"]));
            Assert.Equal(105m, (decimal)Alerts("DataFetcher.GetBhavCopyData", "|1=1|7=7022").Single()["fClose"]);
        }

        [Fact]
        public void SavedFilterWatchConditionsAreListedUntilDeleted()
        {
            Post("DataFetcher.SaveCondition", Alert + "|CONDITIONNAME=Breakout|CONDITIONINFO=1$1$3$0$0|CONDITIONMODE=1");
            Post("DataFetcher.SaveCondition", Alert + "|CONDITIONNAME=Spike|CONDITIONINFO=5$1$6$2$0|CONDITIONMODE=2");

            Assert.Equal(new[] { "Breakout|1$1$3$0$0", "Spike|5$1$6$2$0" }, Alerts("DataFetcher.GetConditionsList").Select(x => x["sConditionName"] + "|" + x["sConditionInfo"]));
            // DeleteFilterWatchCondition answers with the conditions left after the delete.
            Assert.Equal(new[] { "Breakout" }, Alerts("DataFetcher.DeleteFilterWatchCondition", "|CONDITIONNAME=Spike").Select(x => (string)x["sConditionName"]));
            Assert.Single(Alerts("DataFetcher.GetConditionsList"));
        }

        [Fact]
        public void FilterWatchPropertiesComeFromTheirTables()
        {
            // With FWSOURCECOL=1 only Open, High and Low are offered as targets.
            Assert.Equal("2=Open|3=High|4=Low", Text(Post("DataFetcher.GetTargetPropertiesDetails", Alert + "|FWSOURCECOL=1")));
            Assert.Equal("1=LTP|2=Open|3=High|4=Low|5=Volume|6=Avg Volume$1,>|2,<|3,=", Text(Post("DataFetcher.GetAllPropertiesDetails", Alert)));
        }

        [Fact]
        public void FilterWatchAndEventScannerGoToTheEngine()
        {
            // The three extra arguments are condition ids ending in a comma, a token mapping
            // "1$7022=A" and a JSON map of query stamps; the queued text drops the comma and
            // reshapes them into A$1$7022 and 11$q1.
            string strWatch = Text(Post("DataFetcher.StartFilterWatch", Alert + "|Remarks=fw7|5301=7.5|5302=60|5303=true",
                "ConditionIds=1$1$2$0#0$0,", "1$7022=A", "{\"11\":\"q1\"}"));
            // StartFilterWatch answers with the queued message itself, while StartEventScanner
            // below answers with its Remarks.
            Assert.Equal(strWatch, LastQueueMessage());
            Assert.Contains("|Conditions=1$1$2$0#0$0|Tokens=A$1$7022|QueryStampIds=11$q1|Remarks=fw7|", strWatch);

            Assert.Equal("es7", Text(Post("DataFetcher.StartEventScanner", Alert + "|MsgCode=3010|Remarks=es7",
                "Modes Allowed=1|ConditionIds=1001$x,", "1$7045=B", "{}")));
            Assert.StartsWith("MsgCode=3010|DealerCode=TA7|ClientID=TA7|GroupId=G1|ModesAllowed=1|Conditions=1001$x|Tokens=B$1$7045|", LastQueueMessage());
        }

        [Fact]
        public void DeadSessionIsRefused()
        {
            // Each call passes "nosuchsession" where Post would pass the token.
            foreach (JObject response in new[]
            {
                Host.Post("DataFetcher.GetTemplateList", "397=TA7|5015=T1", "nosuchsession", "false", "NET", ""),
                Host.Post("DataFetcher.GetScripMaster", "T1|1|TACC", "nosuchsession", "false", "NET", ""),
                Host.Post("DataFetcher.AddAlert", Alert + "|1=1|7=7022|31=TACC|Param1=1|Operator=1|Param2=24", "nosuchsession", "false", "NET", ""),
                Host.Post("DataFetcher.GetAlertData", Alert, "nosuchsession", "false", "NET", "")
            })
            {
                Assert.False((bool)response["ResponseStatus"]);
                Assert.Equal(1, (int)response["ResponseCode"]);
            }
            // The refused AddAlert stored nothing for the user.
            Assert.Empty(Alerts("DataFetcher.GetAlertData"));
        }

        [Fact]
        public void UnknownAlertNumberIsNeitherUpdatedNorDeleted()
        {
            AddAlert(7022, "TACC", 1, "105.5");

            // Alert number 999999 is taken to belong to no alert of this user.
            JObject updated = Post("DataFetcher.UpdateAlert", Alert + "|Alert Number=999999|Param1=1|Operator=1|Param2=24|Use Value=1|PredefinedId=1001");
            JObject deleted = Post("DataFetcher.DeleteAlert", Alert + "|1=1|7=7022|Alert Number=999999");

            Assert.False((bool)updated["ResponseStatus"]);
            Assert.False((bool)deleted["ResponseStatus"]);
            Assert.Contains("No such alert", (string)deleted["Messages"][0]);
            // The existing alert survives both failed calls unchanged.
            Assert.Equal(new[] { "LTP > 105.50" }, Alerts("DataFetcher.GetAlertData").Select(x => (string)x["Alert Condition"]));
        }

        [Fact]
        public void ScripMasterRequestWithAMissingPartFails()
        {
            // An empty middle part makes the request fail, while a single-part request succeeds
            // with empty text.
            Assert.False((bool)Post("DataFetcher.GetScripMaster", "T1||TACC")["ResponseStatus"]);
            Assert.Equal("", Text(Post("DataFetcher.GetScripMaster", "T1")));
        }
    }
}
