/*
 * Runs the DataFetcher jobs for user preferences, client mails, bulk order lookup, currencies,
 * facility templates, price ranges, pivot points, derivative and options chains, hotkey templates
 * and funds against a live host, and checks the rows or strings they answer. The constructor seeds
 * the tables these jobs read and logs in. xUnit builds a new instance for each test, so every test
 * starts from the same rows with a fresh session token. Most tests go through Post, which adds a
 * fixed prefix and that token. Jobs that read the session from the request body call Host.Post
 * directly with field 4 set. The theories at the end send a session no login issued and expect a
 * failure or, for the pivot-point jobs, no answer.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>Preferences, mailbox, bulk order, currencies, facility templates, pivot points, chains, hotkeys and funds (DataFetcher.PreferencesMailsAndPivotPoints.cs, DataFetcher.OptionsChainAndHotkeys.cs).</summary>
    public class PreferenceChainTests
    {
        /// <summary>
        /// Session token from the login in the constructor, taken from field "4" of its answer;
        /// Post uses it unless a test passes another.
        /// </summary>
        private readonly string strToken;

        public PreferenceChainTests()
        {
            Host.AddUser("PC1", "G1", "pw", "Chain User");
            // Deleting before inserting keeps the insert from adding a second copy of these rows
            // when the constructor runs again for the next test.
            Host.Sql("DELETE FROM tbl_ProductTypeNames WHERE NEW_NAME IN ('CNC', 'NRML')");
            Host.Sql("INSERT INTO tbl_ProductTypeNames VALUES ('D', 'CNC', 1), ('M', 'NRML', 1), ('N', 'NRML', 2)");
            Host.Sql("DELETE FROM tbl_Scrips WHERE sSymbol IN ('PCACME', 'PCBOLT')");
            // One cash row per symbol (9101, 9201). Under PCACME's token 9101 there are two
            // futures, 9111 for 2026-12-31 and 9121 for 2027-01-28, and four options expiring
            // 2026-12-31: 9112 and 9113 at strike 1000 (CE and PE), 9114 at 1100 and 9115 at 1200.
            // The chain tests select from exactly these rows.
            Host.Sql("INSERT INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, dExpiryDate, nStrikePrice, sOptionType, nAssetToken, nRegularLot, nPriceTick) VALUES "
                + "(1, 9101, 'PCACME', 'EQ', '', NULL, 0, '', 0, 1, 5), (1, 9201, 'PCBOLT', 'EQ', '', NULL, 0, '', 0, 1, 10), "
                + "(2, 9111, 'PCACME', '', 'FUTSTK', '2026-12-31', 0, '', 9101, 400, 10), (2, 9112, 'PCACME', '', 'OPTSTK', '2026-12-31', 1000, 'CE', 9101, 400, 5), "
                + "(2, 9113, 'PCACME', '', 'OPTSTK', '2026-12-31', 1000, 'PE', 9101, 400, 5), (2, 9114, 'PCACME', '', 'OPTSTK', '2026-12-31', 1100, 'CE', 9101, 400, 5), "
                + "(2, 9115, 'PCACME', '', 'OPTSTK', '2026-12-31', 1200, 'CE', 9101, 400, 5), (2, 9121, 'PCACME', '', 'FUTSTK', '2027-01-28', 0, '', 9101, 400, 10)");
            Host.Sql("REPLACE INTO tbl_UserTemplates (sUserCode, nTemplateType, sTemplateName, cIsDefault, sAssignedColumns, sSortColumnId, sColumnFreezeId) VALUES ('PC1', 8, 'Chain', 'Y', '1001|2|3', '2', '3'), ('PC1', 6, 'Options', 'Y', '2|601', '601', '2')");
            Host.Sql("REPLACE INTO tbl_ColumnTemplates (sTemplateId, sTemplateName, sDefaultColumnPreference) VALUES ('', 'Options chain', '2$601$602')");
            Host.Sql("REPLACE INTO tbl_PivotPoints VALUES (1, 9101, 1030, 1000, 1020), (1, 9201, 330, 300, 315)");
            strToken = Host.Login("PC1", "G1", "pw")["4"];
        }

        /// <summary>A job of the form (request, session id, encrypted, product, transaction id).</summary>
        private JObject Post(string strOp, string strRequest, string strSession = null)
        {
            // The "|" separator is added only for a non-empty request, so an empty one sends just
            // the two prefix fields with no trailing separator; a null session falls back to the
            // logged-in token.
            return Host.Post(strOp, "5015=T1|67=PC1" + (strRequest.Length > 0 ? "|" + strRequest : ""), strSession ?? strToken, "false", "NET", "");
        }

        /// <summary>
        /// Reads the rows of the named table, "Table" unless another is given, from a job's answer.
        /// </summary>
        private static JArray Table(JObject response, string strTable = "Table")
        {
            return Host.Rows(response, strTable);
        }

        [Fact]
        public void OrderPreferencesAreSavedUnderTheOldProductNameAndRestored()
        {
            // The first save leaves the last field empty and the second gives 0.75; the restores
            // below expect the empty one back as JSON null rather than 0.
            Post("DataFetcher.SaveUserOrderPreferences", "1=1|72=LIMIT|471=CNC|5401=DAY|5402=true|5403=2|5404=3|5405=1|5406=0|5407=1.5|5408=2.5|5409=10|5410=5|5411=");
            Post("DataFetcher.SaveUserOrderPreferences", "1=2|72=MARKET|471=NRML|5401=IOC|5402=false|5403=1|5404=1|5405=0|5406=0|5407=0|5408=0|5409=0|5410=0|5411=0.75");

            // Each restore asks by its field 1 value, and the assertions show the two saves are
            // kept apart rather than the second overwriting the first.
            JObject cash = (JObject)Table(Post("DataFetcher.RestoreUserOrderPreferences", "1=1"))[0];
            JObject derivative = (JObject)Table(Post("DataFetcher.RestoreUserOrderPreferences", "1=2"))[0];

            // The product is sent by its new name and answered by the old one from
            // tbl_ProductTypeNames, chosen by the row's third value. CNC with 1=1 gives D, while
            // NRML with 1=2 gives N, not M, whose row has 1 as its third value.
            Assert.Equal("D", (string)cash["sProductType"]);
            Assert.Equal("LIMIT", (string)cash["sOrderType"]);
            Assert.Equal(2, (int)cash["nQuantityMultiplier"]);
            Assert.Equal(JTokenType.Null, cash["fThreshold"].Type);
            Assert.Equal("N", (string)derivative["sProductType"]);
            Assert.Equal(0.75, (double)derivative["fThreshold"]);
        }

        [Fact]
        public void PivotPointPreferencesAreSavedAndRestored()
        {
            // The "::" sent in the formula is expected back as "/", so (H+L+C)::3 restores as
            // (H+L+C)/3.
            Post("DataFetcher.SaveUserPivotPointPreferences", "CalcMethod=Classic|FormulaType=Custom|Formula=(H+L+C)::3|FibRatio1=0.382|FibRatio2=0.5|FibRatio3=0.618|FibRatio4=1");

            JObject row = (JObject)Table(Post("DataFetcher.RestoreUserPivotPointPreferences", ""))[0];

            Assert.Equal("(H+L+C)/3", (string)row["sFormula"]);
            Assert.Equal("0.618", (string)row["sFibRatio3"]);
        }

        [Fact]
        public void OptionsChainPreferencesAreSavedAndRestored()
        {
            // The true sent in the last field is answered as the integer 1 in bTranspose, while
            // 22.5 and 30 come back as numbers.
            Post("DataFetcher.SaveUserOptionsChainPreferences", "5441=1|5442=22.5|5443=30|5444=6.5|5445=1.2|5446=1|5447=2|5448=true");

            JObject row = (JObject)Table(Post("DataFetcher.RestoreUserOptionsChainPreferences", ""))[0];

            Assert.Equal(22.5, (double)row["fVolatility"]);
            Assert.Equal(30, (int)row["nHistoricalDays"]);
            Assert.Equal(1, (int)row["bTranspose"]);
        }

        [Fact]
        public void MarketWatchPreferencesAreRestored()
        {
            // REPLACE keeps a single preference row for PC1 however often the test runs. This job
            // takes its session from field 4 of the request, so Host.Post gets no separate session
            // argument.
            Host.Sql("REPLACE INTO tbl_NetNetSLUserMWPreferences (sClientId, nMarketDepth, sMarketWatchGroup, bAverageTraded, nClosePriceCalc, sPageId, sExchange) VALUES ('PC1', 5, 'Banks', 1, 2, 'P1', 'NSE')");

            JObject response = Host.Post("DataFetcher.RestoreUserMWPreferences", "5015=T1|67=PC1|4=" + strToken, "NET", "");

            Assert.Equal("Banks", (string)Table(response)[0]["sMarketWatchGroup"]);
        }

        [Fact]
        public void SentMailsAreInTheInboxWithTheUnreadCount()
        {
            // Clearing the mailbox first leaves the inbox holding only the two mails sent here,
            // which the order and count checks depend on.
            Host.Sql("DELETE FROM tbl_ClientMails WHERE sClientId = 'PC1'");
            Host.Sql("REPLACE INTO tbl_MailSubjectCategories VALUES (1, 'Funds'), (2, 'Orders')");
            // The "#$" in this mail's content is expected back as "/" in the inbox.
            Post("DataFetcher.InsertClientMails", "5412=0|396=G1|5416=1|5417=Add 10#$000 funds|5418=Chain User|5419=Desk");
            Post("DataFetcher.InsertClientMails", "5412=0|396=G1|5416=2|5417=Order stuck|5418=Chain User|5419=Desk");

            JObject inbox = Post("DataFetcher.GetClientInboxDetails", "5412=0|396=G1|5413=|5414=|5415=|5416=");
            // The inbox lists the later mail first, so Last() is the first mail sent; its id is
            // then passed in 5412 instead of 0 to open just that mail.
            string strFirstId = (string)Table(inbox).Last()["nMailId"];
            JObject opened = Post("DataFetcher.GetClientInboxDetails", "5412=" + strFirstId + "|396=G1|5413=|5414=|5415=|5416=");

            Assert.Equal(new[] { "Order stuck", "Add 10/000 funds" }, Table(inbox).Select(x => (string)x["sContent"]));
            Assert.Equal("Funds", (string)Table(inbox).Last()["sCategory"]);
            // ResponseCode is expected to be 2 for the two-mail inbox and 1 for the single opened
            // mail.
            Assert.Equal(2, (int)inbox["ResponseCode"]);
            Assert.Single(Table(opened));
            Assert.Equal(1, (int)opened["ResponseCode"]);
        }

        [Fact]
        public void SubjectCategoriesAreListed()
        {
            // Same category rows as the mail test, written with REPLACE so this test passes
            // whether it runs alone or after that one.
            Host.Sql("REPLACE INTO tbl_MailSubjectCategories VALUES (1, 'Funds'), (2, 'Orders')");

            JArray categories = Table(Post("DataFetcher.GetSubjectCategory", ""));

            Assert.Contains(categories, x => (string)x["sCategory"] == "Orders");
        }

        [Fact]
        public void BulkOrderLookupAnswersTokenLotAndTickOrNothingForAnUnknownSymbol()
        {
            // These calls pass no session at all. ResponseList is token, lot and tick in that
            // order. PCBOLT answers 9201, 1, 10 from its scrip row. The PE option at 31DEC2026
            // answers 9113, 400, 5, the expiry text matching the 2026-12-31 column. An unknown
            // symbol answers an empty list rather than a failure.
            JObject equity = Host.Post("DataFetcher.SymbolLookupForBulkOrder", "5015=T1|1=1|5420=NSE|29=EQUITIES|31=PCBOLT|32=EQ|33=|35=|5421=1");
            JObject option = Host.Post("DataFetcher.SymbolLookupForBulkOrder", "5015=T1|1=2|5420=NFO|29=OPTSTK|31=PCACME|32=|33=31DEC2026|35=PE|5421=2");
            JObject unknown = Host.Post("DataFetcher.SymbolLookupForBulkOrder", "5015=T1|1=1|5420=NSE|29=EQUITIES|31=PCNONE|32=EQ|33=|35=|5421=1");

            Assert.Equal(new[] { "9201", "1", "10" }, equity["ResponseList"].Select(x => (string)x));
            Assert.Equal(new[] { "9113", "400", "5" }, option["ResponseList"].Select(x => (string)x));
            Assert.Empty(unknown["ResponseList"]);
        }

        [Fact]
        public void CurrencyListHasTheActiveCurrenciesAndAFailedListReadsAsFailure()
        {
            // XPC has 0 in its last column and is expected to be left out, unlike the rows with 1.
            Host.Sql("REPLACE INTO tbl_Currencies VALUES ('INR', 'Indian Rupee', 1, 1), ('USD', 'US Dollar', 83.25, 1), ('XPC', 'Retired', 1, 0)");

            JArray currencies = Table(Post("DataFetcher.GetMasterCurrencyList", ""));
            // Renaming the table makes the job's query fail. The finally block renames it back
            // even if Post throws, so later tests still find tbl_Currencies. The assertions come
            // after it, so a failing check cannot leave the table renamed.
            Host.Sql("RENAME TABLE tbl_Currencies TO tbl_CurrenciesAway");
            JObject failed;
            try
            {
                failed = Post("DataFetcher.GetMasterCurrencyList", "");
            }
            finally
            {
                Host.Sql("RENAME TABLE tbl_CurrenciesAway TO tbl_Currencies");
            }

            Assert.Contains(currencies, x => (string)x["sCurrencyCode"] == "USD");
            Assert.DoesNotContain(currencies, x => (string)x["sCurrencyCode"] == "XPC");
            Assert.False((bool)failed["ResponseStatus"]);
        }

        [Fact]
        public void FacilityTemplateIsTheClientsTemplate()
        {
            Host.Sql("REPLACE INTO tbl_FacilityTemplates VALUES ('PCBasic', 'Derivatives', 'OFF'), ('PCBasic', 'Equity', 'ON')");
            Host.Sql("REPLACE INTO tbl_ClientFacilityTemplates VALUES ('PC1', 'PCBasic')");

            // Like the market-watch job, this one takes its session from field 4 of the request.
            JObject response = Host.Post("DataFetcher.GetClientFacilityTemplate", "5015=T1|67=PC1|4=" + strToken, "NET", "");

            // Each row is joined as facility:allowed and compared in order, so the answer must
            // keep Derivatives before Equity.
            Assert.Equal(new[] { "Derivatives:OFF", "Equity:ON" }, Table(response).Select(x => x["sFacility"] + ":" + x["sAllowed"]));
        }

        [Fact]
        public void PriceRangesOfTheRequestedScrips()
        {
            Host.Sql("REPLACE INTO tbl_ScripPriceRanges VALUES (1, 9101, 900, 1100, 1990, 1), (1, 9201, 280, 340, 590, 10)");

            // The request repeats the 1= and 7= pair once per scrip. The answer is expected in the
            // same order, giving 1100 and 340, the fourth value of each price-range row.
            JObject response = Host.Post("DataFetcher.GetDPRLifeTimeHighLow", "5015=T1|1=1|7=9101|1=1|7=9201");

            Assert.Equal(new[] { 1100m, 340m }, Table(response).Select(x => (decimal)x["fDPRHigh"]));
        }

        [Fact]
        public void PivotPointsOfTheWholeMarket()
        {
            JObject response = Host.Post("DataFetcher.GetPivotPointData", "5015=T1", strToken, "NET", "");

            JToken acme = Table(response).Single(x => (int)x["nToken"] == 9101);
            // Worked from 9101's pivot row: pivot (1030 + 1000 + 1020) / 3 = 1016.67, and R1 = 2 ×
            // 1016.67 − 1000 = 1033.33, with 1000 the lowest of the three values. Both results are
            // rounded to two places.
            Assert.Equal(1016.67m, (decimal)acme["fPivot"]);
            Assert.Equal(1033.33m, (decimal)acme["fR1"]);
        }

        [Fact]
        public void PivotPointsForNetNetOfTheListedScripsOrTheWholeMarket()
        {
            // A token after 1= limits the answer to that scrip, while an empty field after the
            // trailing separator answers the whole market, 9101 included.
            JObject listed = Host.Post("DataFetcher.GetPivotPointDataForNetNet", "5015=T1|67=PC1|397=PC1|1=9201", strToken, "false", "NET", "");
            JObject all = Host.Post("DataFetcher.GetPivotPointDataForNetNet", "5015=T1|67=PC1|397=PC1|", strToken, "false", "NET", "");

            Assert.Equal(new[] { 9201 }, Table(listed).Select(x => (int)x["nToken"]));
            Assert.Contains(Table(all), x => (int)x["nToken"] == 9101);
        }

        [Fact]
        public void PivotPointsOfOneScrip()
        {
            // Same arithmetic for 9201: (330 + 300 + 315) / 3 = 315.
            JObject response = Post("DataFetcher.GetPPDataForSpecifiedScrip", "1=1|7=9201");

            Assert.Equal(315m, (decimal)Table(response).Single()["fPivot"]);
        }

        [Fact]
        public void DerivativeChainListsTheContractsOfTheUnderlying()
        {
            // The chain string is a run of tag=value fields split by "|". The template's columns,
            // stored as '1001|2|3', come back joined by "$". The contracts in 5453 are split by
            // "#", with each contract's fields split by "$". 9111's entry shows its expiry as
            // 31DEC2026 and lot 400, tick 10 from its row.
            string strChain = (string)Post("DataFetcher.GetDerivativeChain", "1=2|5431=PCACME|5432=EQ|5433=1|5434=1")["ResponseString"];

            Assert.StartsWith("5043=Chain|5044=1001$2$3|5045=True|5046=2|5052=3|5082=1001$", strChain);
            Assert.Contains("|5453=9111$2$PCACME$$FUTSTK$31DEC2026$0$$400$10$", strChain);
            Assert.Equal(5, strChain.Split('#').Length);
            Assert.EndsWith("|5454=1", strChain);
        }

        [Fact]
        public void OptionsChainListsStrikesFromTheLowStrikeAndTheFuture()
        {
            // This job takes the session in field 4 plus an extra "false" argument. With 602=1000
            // and 5452=2 the expected tokens are 9112 and 9113 at strike 1000 and 9114 at 1100,
            // leaving out 9115 at 1200.
            JObject response = Host.Post("DataFetcher.GetOptionsChainScrips", "5015=T1|67=PC1|4=" + strToken + "|1=2|5435=9101|5452=2|602=1000|5431=31DEC2026|5436=", "false", "NET", "");
            string strChain = (string)response["ResponseString"];

            // The columns come from the user's type-6 template ('2|601', sort 601, freeze 2), and
            // 5081 comes from the default preference in tbl_ColumnTemplates.
            Assert.StartsWith("5043=Options|5044=2$601|5045=True|5046=601|5052=2|5081=2$601$602|5453=9112$", strChain);
            Assert.Equal(new[] { "9112", "9113", "9114" }, strChain.Split('|').Single(x => x.StartsWith("5453=")).Substring(5).Split('#').Select(x => x.Split('$')[0]));
            // 5455 names 9111, the future sharing the 2026-12-31 expiry, not 9121, which expires
            // later.
            Assert.EndsWith("|5454=1|5455=9111", strChain);
        }

        [Fact]
        public void OptionsScripListsTheOptionsOfASymbol()
        {
            JObject response = Host.Post("DataFetcher.GetOptionsScrip", "5015=T1|5431=PCACME|1=2|5435=");

            // Only the four OPTSTK rows of PCACME are expected, in token order, with both futures
            // left out.
            Assert.Equal(new[] { 9112, 9113, 9114, 9115 }, Table(response).Select(x => (int)x["nToken"]));
        }

        [Fact]
        public void HotkeyTemplatesAreSavedAndReadAndADuplicateIsRefused()
        {
            // Clearing the user's templates first lets the mode=A add succeed on every run; the
            // later mode=A under the same name is expected to be refused.
            Host.Sql("DELETE FROM tbl_HotkeyTemplates WHERE sUserId = 'PC1'");

            JObject added = Host.Post("DataFetcher.HotkeyTemplate", "5015=T1|67=PC1|4=" + strToken + "|mode=A|TemplateName=Trader|MenuKeys=F1:Buy", "NET", "");
            // HotkeyTemplate took its session in field 4; this job goes through Post. Mode U
            // replaces F1:Buy with F2:Sell under the same name, so the read finds one row with the
            // new keys.
            JObject updated = Post("DataFetcher.GetSetHotkeyTemplate", "mode=U|TemplateName=Trader|MenuKeys=F2:Sell");
            JObject read = Post("DataFetcher.GetHotkeyTemplate", "");
            JObject duplicate = Post("DataFetcher.GetSetHotkeyTemplate", "mode=A|TemplateName=Trader|MenuKeys=F3:Book");

            Assert.True((bool)added["ResponseStatus"]);
            Assert.Equal("F1:Buy", (string)Table(added)[0]["sMenuKeys"]);
            Assert.True((bool)updated["ResponseStatus"]);
            Assert.True((bool)read["ResponseStatus"]);
            Assert.Equal("F2:Sell", (string)Table(read).Single()["sMenuKeys"]);
            Assert.False((bool)duplicate["ResponseStatus"]);
        }

        [Fact]
        public void FundsOfAllPeriodicitiesFollowTheRiskServerRequest()
        {
            Host.Sql("REPLACE INTO tbl_RMSMargins VALUES ('PC1', 'RETAIL', 1, 'Intraday', 1000, 250, 750), ('PC1', 'RETAIL', 2, 'Settlement', 500, 100, 400)");
            Host.Sql("REPLACE INTO tbl_RMSClientLimits VALUES ('PC1', 1, 'Intraday', 2000, 0), ('PC1', 1, 'Settlement', 1500, 200), ('PC1', 2, 'Expiry', 800, 50)");
            // A fresh broker code for each run lets the check below find the one queue file this
            // request wrote, among files left by earlier runs.
            string strBroker = Guid.NewGuid().ToString("N");

            JObject response = Host.Post("DataFetcher.GetFundsSummaryForAllPeriodicities", "5015=T1|4=" + strToken + "|397=PC1|5451=RETAIL|67=PC1|5449=" + strBroker + "|5016=10.0.0.5", "NET", "");

            // The queue folder is reached four levels up from the test's base directory, and
            // exactly one file there must hold this user with this broker code.
            string strQueue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/rmsqueue");
            Assert.Single(Directory.GetFiles(strQueue).Where(x => File.ReadAllText(x).Contains("|67=PC1|BrokerCode=" + strBroker + "|")));
            // Margins are compared in order: 750 and 400, the last values of the two margin rows.
            Assert.Equal(new[] { 750m, 400m }, Table(response).Select(x => (decimal)x["fAvailableMargin"]));
            // Of the three limit rows, only Intraday, whose last value is 0, is expected to be
            // missing.
            Assert.Equal(new[] { "Settlement", "Expiry" }, Table(response, "TableClientLimits").Select(x => (string)x["Periodicity"]));
            Assert.NotNull(Table(response, "TablePeriodicityMappings"));
        }

        [Theory]
        [InlineData("DataFetcher.SaveUserOrderPreferences", "1=1|72=L|471=CNC|5401=DAY|5402=true|5403=1|5404=1|5405=0|5406=0|5407=0|5408=0|5409=0|5410=0|5411=")]
        [InlineData("DataFetcher.RestoreUserOrderPreferences", "1=1")]
        [InlineData("DataFetcher.SaveUserPivotPointPreferences", "Formula=x")]
        [InlineData("DataFetcher.RestoreUserPivotPointPreferences", "")]
        [InlineData("DataFetcher.SaveUserOptionsChainPreferences", "5441=1|5442=1|5443=1|5444=1|5445=1|5446=1|5447=1|5448=true")]
        [InlineData("DataFetcher.RestoreUserOptionsChainPreferences", "")]
        [InlineData("DataFetcher.GetClientInboxDetails", "5412=0|396=G1")]
        [InlineData("DataFetcher.GetSubjectCategory", "")]
        [InlineData("DataFetcher.InsertClientMails", "5412=0|396=G1|5417=x")]
        [InlineData("DataFetcher.GetMasterCurrencyList", "")]
        [InlineData("DataFetcher.GetDerivativeChain", "1=2|5431=PCACME|5432=EQ|5433=1|5434=1")]
        [InlineData("DataFetcher.GetHotkeyTemplate", "")]
        [InlineData("DataFetcher.GetSetHotkeyTemplate", "mode=A|TemplateName=Dead|MenuKeys=F1:Buy")]
        public void JobsNeedALiveSession(string strOp, string strRequest)
        {
            // "dead-session" was never issued by a login, so each job must answer status false
            // with code 1.
            JObject response = Post(strOp, strRequest, "dead-session");

            Assert.False((bool)response["ResponseStatus"]);
            Assert.Equal(1, (int)response["ResponseCode"]);
        }

        [Theory]
        [InlineData("DataFetcher.RestoreUserMWPreferences", "5015=T1|67=PC1|4=dead-session", "NET", "")]
        [InlineData("DataFetcher.GetClientFacilityTemplate", "5015=T1|67=PC1|4=dead-session", "NET", "")]
        [InlineData("DataFetcher.GetOptionsChainScrips", "5015=T1|67=PC1|4=dead-session|1=2|5435=9101|5452=2|602=0|5431=31DEC2026|5436=", "false", "NET", "")]
        [InlineData("DataFetcher.HotkeyTemplate", "5015=T1|67=PC1|4=dead-session|mode=A|TemplateName=Dead|MenuKeys=F1:Buy", "NET", "")]
        [InlineData("DataFetcher.GetFundsSummaryForAllPeriodicities", "5015=T1|4=dead-session|397=PC1|5451=RETAIL|67=PC1|5449=B1|5016=1", "NET", "")]
        public void JobsTakingTheSessionInTheRequestNeedALiveOne(string strOp, params string[] arrArgs)
        {
            // params passes each row's own argument list straight to Host.Post, since these jobs
            // take the session in field 4 and differ in their trailing arguments.
            JObject response = Host.Post(strOp, arrArgs);

            Assert.False((bool)response["ResponseStatus"]);
            Assert.Equal(1, (int)response["ResponseCode"]);
        }

        /// <summary>The pivot-point jobs set no failure for a dead session; they answer no rows.</summary>
        [Theory]
        [InlineData("DataFetcher.GetPivotPointData", "5015=T1", "dead-session", "NET", "")]
        [InlineData("DataFetcher.GetPivotPointDataForNetNet", "5015=T1|67=PC1|397=PC1|1=9101", "dead-session", "false", "NET", "")]
        [InlineData("DataFetcher.GetPPDataForSpecifiedScrip", "5015=T1|1=1|7=9101", "dead-session", "false", "NET", "")]
        public void PivotPointsAreNotGivenToADeadSession(string strOp, params string[] arrArgs)
        {
            // These are checked by a null ResponseString instead of the status and code the other
            // session tests read.
            Assert.Equal(JTokenType.Null, Host.Post(strOp, arrArgs)["ResponseString"].Type);
        }
    }
}
