/*
 * Tests the DataFetcher jobs for scrip look-ups, index profiles, menus, PTN changes, reference
 * rates, bans and GTD order books. Each test seeds the database through Host.Sql, then posts a
 * named job with a pipe-delimited tag=value request and checks the JSON answer. The checks cover
 * ResponseString, ResponseStatus, ResponseCode or the tables Host.Tables extracts. The constructor
 * runs before every test: it seeds scrips, contracts and spread symbols, then logs in SG1 and
 * keeps that session for Post and Post4. Post and Post4 forward different argument lists to
 * Host.Post, matching jobs that take an encrypted flag and jobs that do not. The GTD tests share
 * AddGTDOrders, which deletes and reinserts SG1's orders so each test starts from the same three
 * rows.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>Scrip look-ups, index profiles, NetNet menus, PTN, reference rates, bans and GTD books (DataFetcher.ScripSearchAndMenus.cs, DataFetcher.OrderChecksAndGTDBooks.cs).</summary>
    public class ScripGTDTests
    {
        /// <summary>
        /// Session id from SG1's login in the constructor; Post and Post4 send it whenever a test
        /// passes no other session.
        /// </summary>
        private readonly string strToken;

        /// <summary>
        /// xUnit builds a new instance for each Fact, so this seeding and login repeat before every
        /// test; REPLACE INTO keeps reruns from doubling the rows.
        /// </summary>
        public ScripGTDTests()
        {
            Host.AddUser("SG1", "G1", "pw", "Scrip User");
            Host.AddUser("SG2", "G1", "pw", "Dealer User");
            // Seven scrips: one equity in segment 1, two futures and three options of TNIFTY in
            // segment 2, and one spot in segment 5; the options give the expiry, strike and type
            // combinations the look-up tests query.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName) VALUES (1, 77022, 'GTAC', 'EQ', 'EQUITIES'), " +
                "(2, 77101, 'TNIFTY', '', 'FUTIDX'), (2, 77102, 'TNIFTY', '', 'FUTIDX'), (2, 77201, 'TNIFTY', '', 'OPTIDX'), (2, 77202, 'TNIFTY', '', 'OPTIDX'), " +
                "(2, 77203, 'TNIFTY', '', 'OPTIDX'), (5, 77301, 'TGOLD', '', 'SPOT')");
            // One contract row per scrip, keyed by segment and token; the last column comes back
            // as the final answer field and as the decimal-locator answer, e.g. 10000 for token
            // 77301.
            Host.Sql("REPLACE INTO tbl_ScripContracts VALUES (1, 77022, 'NSE', '', 0, '', 'GTAC-EQ', 100), " +
                "(2, 77101, 'NSE', '29JAN2026', 0, '', 'TNIFTY26JANFUT', 100), (2, 77102, 'NSE', '26FEB2026', 0, '', 'TNIFTY26FEBFUT', 100), " +
                "(2, 77201, 'NSE', '29JAN2026', 18000, 'CE', 'TNIFTY26JAN18000CE', 100), (2, 77202, 'NSE', '29JAN2026', 18000, 'PE', 'TNIFTY26JAN18000PE', 100), " +
                "(2, 77203, 'NSE', '29JAN2026', 18500, 'CE', 'TNIFTY26JAN18500CE', 100), (5, 77301, 'MCX', '', 0, '', 'TGOLDSPOT', 10000)");
            // Two spread symbols of type TFUTSPD, each pointing at one future token in segment 2.
            Host.Sql("REPLACE INTO tbl_SpreadSymbols VALUES ('TNIFTY JAN-FEB', 'NSE', 'TFUTSPD', 2, 77101), ('TNIFTY FEB-MAR', 'NSE', 'TFUTSPD', 2, 77102)");
            // The "4" entry of the login answer is the session id used by the other posts.
            strToken = Host.Login("SG1", "G1", "pw")["4"];
        }

        /// <summary>A job taking (request, session, encrypted, product, transaction id).</summary>
        private JObject Post(string strOp, string strRequest, string strSession = null)
        {
            // Adds "false" for the encrypted flag, product "NET" and an empty transaction id.
            return Host.Post(strOp, strRequest, strSession ?? strToken, "false", "NET", "");
        }

        /// <summary>A job taking (request, session, product, transaction id).</summary>
        private JObject Post4(string strOp, string strRequest, string strSession = null)
        {
            // Same call as Post without the encrypted flag, for jobs that take four arguments.
            return Host.Post(strOp, strRequest, strSession ?? strToken, "NET", "");
        }

        private static string Text(JObject response)
        {
            // Most of these jobs answer in ResponseString; the cast yields null when the key is
            // absent.
            return (string)response["ResponseString"];
        }

        [Fact]
        public void ExpiriesAndOptionTypesOfASymbol()
        {
            // Only one expiry has OPTIDX rows, so the answer is that expiry, then "|", then its
            // option types joined by "$" with CE before PE.
            Assert.Equal("29JAN2026|CE$PE", Text(Post("DataFetcher.GetScripExpiryDateNOptionType", "5015=T1|29=TNIFTY|32=OPTIDX|1=NSE")));
        }

        [Fact]
        public void StrikePricesOfAnExpiry()
        {
            // The two strikes on that expiry come back with two decimals, 18000 as 18000.00,
            // joined by "$".
            Assert.Equal("18000.00$18500.00", Text(Post("DataFetcher.GetScripStrikePrice", "5015=T1|29=TNIFTY|32=OPTIDX|1=NSE|33=29JAN2026")));
        }

        [Fact]
        public void FutureOfAnExpiry()
        {
            // Tag 33 names the later expiry, so token 77102 is picked; the fields are segment,
            // token, symbol, empty series, instrument, expiry, strike 0.00, empty option type and
            // the contract's last column.
            Assert.Equal("2|77102|TNIFTY||FUTIDX|26FEB2026|0.00||100", Text(Post("DataFetcher.GetScripForFutures", "5015=T1|29=TNIFTY|32=FUTIDX|1=NSE|33=26FEB2026")));
        }

        [Fact]
        public void OptionOfAnExpiryStrikeAndType()
        {
            // Strike 18000 with type PE selects 77202, not 77201 (CE) or 77203 (strike 18500).
            Assert.Equal("2|77202|TNIFTY||OPTIDX|29JAN2026|18000.00|PE|100",
                Text(Post("DataFetcher.GetScripforOptions", "5015=T1|29=TNIFTY|32=OPTIDX|1=NSE|33=29JAN2026|35=PE|34=18000")));
        }

        [Fact]
        public void SpotOfASymbol()
        {
            // A spot has no expiry or option type, so those fields are empty and the strike reads
            // 0.00.
            Assert.Equal("5|77301|TGOLD||SPOT||0.00||10000", Text(Post("DataFetcher.GetScripforSPOT", "5015=T1|29=TGOLD|32=SPOT|1=MCX")));
        }

        [Fact]
        public void ContractCodeOfAnExpiry()
        {
            // Only the contract-code column of the matching future comes back.
            Assert.Equal("TNIFTY26JANFUT", Text(Post4("DataFetcher.GetScripContractCode", "5015=T1|29=TNIFTY|32=FUTIDX|1=NSE|33=29JAN2026")));
        }

        [Fact]
        public void AnUnknownScripFindsNothing()
        {
            // The expiry look-up still answers with its "|" separator and two empty halves,
            // whereas the option and contract-code look-ups answer with an empty string.
            Assert.Equal("|", Text(Post("DataFetcher.GetScripExpiryDateNOptionType", "5015=T1|29=NOSUCH|32=OPTIDX|1=NSE")));
            Assert.Equal("", Text(Post("DataFetcher.GetScripforOptions", "5015=T1|29=NOSUCH|32=OPTIDX|1=NSE|33=29JAN2026|35=CE|34=18000")));
            Assert.Equal("", Text(Post4("DataFetcher.GetScripContractCode", "5015=T1|29=NOSUCH|32=FUTIDX|1=NSE|33=29JAN2026")));
        }

        [Fact]
        public void ADeadSessionGetsNoAnswer()
        {
            // A second login gives a session separate from strToken, so killing it leaves the
            // other posts working.
            string strDead = Host.Login("SG1", "G1", "pw")["4"];
            // bLive = 0 keeps the session row but marks it not live.
            Host.Sql("UPDATE tbl_Sessions SET bLive = 0 WHERE sSessionId = @p0", strDead);
            JObject scrip = Post("DataFetcher.GetScripStrikePrice", "5015=T1|29=TNIFTY|32=OPTIDX|1=NSE|33=29JAN2026", strDead);
            // The GTD book job takes one more argument, so "NET" is passed twice.
            JObject gtd = Host.Post("DataFetcher.GetGTDOrderBook", "397=SG1|1=1|7=1|72=1|5028=1|5015=T1", strDead, "false", "NET", "NET", "");
            // This session id has no row at all.
            JObject unknown = Post4("DataFetcher.GetPredefinedIndexProfiles", "5015=T1", "NO-SUCH-SESSION");

            // A known but dead session fails with code 2 and empty text; the unknown session below
            // gets code 1 instead.
            Assert.False((bool)scrip["ResponseStatus"]);
            Assert.Equal(2, (int)scrip["ResponseCode"]);
            Assert.Equal("", Text(scrip));
            Assert.False((bool)gtd["ResponseStatus"]);
            Assert.Equal(2, (int)gtd["ResponseCode"]);
            Assert.Equal(1, (int)unknown["ResponseCode"]);
        }

        [Fact]
        public void SpreadSymbolsAndTheirScrip()
        {
            // The spread request is positional (template, then type); FEB-MAR is listed before
            // JAN-FEB.
            Assert.Equal("TNIFTY FEB-MAR$TNIFTY JAN-FEB", Text(Post4("DataFetcher.GetSpreadSymbols", "T1|TFUTSPD")));
            // The spread symbol resolves to its stored token 77101, answered in the same field
            // layout as the futures look-up.
            Assert.Equal("2|77101|TNIFTY||FUTIDX|29JAN2026|0.00||100", Text(Post4("DataFetcher.GetScripFromSpreadSymbol", "T1|TNIFTY JAN-FEB|NSE|TFUTSPD")));
        }

        [Fact]
        public void DecimalLocatorOfAScrip()
        {
            // Here tag 1 carries the segment id 5 and tag 7 the token, unlike the look-ups above,
            // where tag 1 is the exchange name.
            Assert.Equal("10000", Text(Post4("DataFetcher.GetScripDecimalLocator", "5015=T1|1=5|7=77301")));
        }

        [Fact]
        public void IndexTickOfAnIndex()
        {
            // The five stored numbers come back in column order with two decimals each, e.g. 18000
            // as 18000.00.
            Host.Sql("REPLACE INTO tbl_IndexTicks VALUES (77900, 18120.50, 18000, 18200, 17950.25, 18010)");
            Assert.Equal("18120.50|18000.00|18200.00|17950.25|18010.00", Text(Post4("DataFetcher.GetIndexTickInforForSL", "5015=T1|7=77900")));
        }

        [Fact]
        public void PredefinedIndexProfilesAndTheirScrips()
        {
            Host.Sql("REPLACE INTO tbl_PredefinedIndexProfiles VALUES ('TIDX1', 'Test Index One', -2), ('TIDX2', 'Test Index Two', -1)");
            // Deleting first leaves each index holding exactly the scrips inserted next, whatever
            // earlier runs left.
            Host.Sql("DELETE FROM tbl_PredefinedIndexScrips WHERE sIndexCode IN ('TIDX1', 'TIDX2')");
            Host.Sql("INSERT INTO tbl_PredefinedIndexScrips VALUES ('TIDX1', 1, 22, 1), ('TIDX1', 1, 2885, 2), ('TIDX1', 1, 1594, 3), ('TIDX2', 1, 1333, 1)");
            // TIDX2's template has a last column of "7$8$9", returned as tag 5081; TIDX1's NULL
            // there gets a long default column list instead.
            Host.Sql("REPLACE INTO tbl_ColumnTemplates VALUES ('TIDX1', 'Index view', '1$2$3', 'Y', '2', '1', NULL), ('TIDX2', 'Bank view', '1$5', 'N', '1', '1', '7$8$9')");

            string strList = Text(Post4("DataFetcher.GetPredefinedIndexProfiles", "5015=T1|67=SG1"));
            // With 5032=1 and 5033=2, TIDX1 reports 305=3 for its three scrips but lists only the
            // first two by sequence, tokens 22 and 2885; 1594 is left out.
            string strFirst = Text(Post4("DataFetcher.GetPredefinedIndexProfileDetails", "5015=T1|67=SG1|84=TIDX1|5032=1|5033=2"));
            string strSecond = Text(Post4("DataFetcher.GetPredefinedIndexProfileDetails", "5015=T1|67=SG1|84=TIDX2|5032=1|5033=2"));

            // StartsWith, because other profiles already in the table may follow the two inserted
            // here.
            Assert.StartsWith("Test Index One|Test Index Two", strList);
            Assert.Equal("305=3|5043=Index view|5044=1$2$3|5045=Y|5046=2|5052=1|5081=1003$40$Remove$TrendIndicator$1001$2$3$5$6$8$9$73$74$75$77$78$76$79$88$99$80$81$82$380$393|1$22|1$2885", strFirst);
            // TIDX2 has one scrip, so 305=1 and a single segment$token pair.
            Assert.Equal("305=1|5043=Bank view|5044=1$5|5045=N|5046=1|5052=1|5081=7$8$9|1$1333", strSecond);
        }

        [Fact]
        public void ExchangeDataListsTheExchanges()
        {
            JObject response = Host.Post("DataFetcher.GetExchangeData");
            Assert.Equal("NSE|BSE|MCX|NCDEX", (string)response["ResponseDictionary"]["Exchange"]);
        }

        [Fact]
        public void NetNetMenusOfTwoUserTypesWithoutTheLicensedOnes()
        {
            // Removes the test menus and ids 241, 239, 246 and 247 so the insert below does not
            // clash with rows from earlier runs.
            Host.Sql("DELETE FROM tbl_NetNetMenus WHERE nMenuId IN (7701, 7702, 7703, 7704, 241, 239, 246, 247)");
            // 7701 has no user type, 7702 is for type C, 7703 for type M, 7704 is under product
            // 10, and the four low ids have no template.
            Host.Sql("INSERT INTO tbl_NetNetMenus (nMenuId, sMenuName, sDisplayName, nSequence, nProductId, sUserType, sTemplateId) VALUES " +
                "(7701, 'Watch', 'Watch', 1, 1, '', 'T1'), (7702, 'Orders', 'Orders', 2, 1, 'C', 'T1'), (7703, 'Dealer', 'Dealer', 3, 1, 'M', 'T1'), " +
                "(7704, 'DPHold', 'DP Hold', 4, 10, '', 'T1'), (241, 'Bulk', 'Bulk Order Entry', 5, 1, '', ''), (239, 'Mail', 'Mailbox', 6, 1, '', ''), " +
                "(246, 'BO', 'Back Office', 7, 1, '', ''), (247, 'BO2', 'Back Office Ledger', 8, 1, '', '')");
            Host.Sql("REPLACE INTO tbl_FavMenus VALUES ('SG1', 'G1', '7701,7702')");

            // This job takes the session as tag 4 inside the request rather than as a separate
            // argument.
            JObject client = Host.Post("DataFetcher.GetNetNetMenus", "5015=T1|67=SG1|396=G1|5031=C|4=" + strToken + "|397=SG1|5216=en-US", "NET", "");
            JObject dealer = Host.Post("DataFetcher.GetNetNetMenus", "5015=T1|67=SG2|396=G1|5031=M|4=" + Host.Login("SG2", "G1", "pw")["4"] + "|397=SG2|5216=en-US", "NET", "");

            JObject tables = Host.Tables(client);
            // The filter keeps only ids this test inserted, since other menus come back too; the
            // client gets 7701 and 7702, while 7703, 7704 and the four low ids are absent.
            Assert.Equal(new[] { 7701, 7702 }, tables["Table"].Select(row => (int)row["nMenuId"]).Where(id => id >= 7700 || id == 241 || id == 239 || id == 246 || id == 247).ToArray());
            // Table1 returns SG1's favourites string exactly as stored.
            Assert.Equal("7701,7702", (string)tables["Table1"][0]["sMenuIds"]);
            // The type M dealer gets 7701 and 7703 but not the C-only 7702.
            Assert.Equal(new[] { 7701, 7703 }, Host.Tables(dealer)["Table"].Select(row => (int)row["nMenuId"]).Where(id => id >= 7700 || id == 241 || id == 239 || id == 246 || id == 247).ToArray());
        }

        [Fact]
        public void EncryptedUserIdDecryptsToTheUser()
        {
            // Round trip: the job's text decrypts back to the user id it was given.
            Assert.Equal("SG1", Host.Decrypt(Text(Host.Post("DataFetcher.ReturnEncryptedUserId", "SG1", "504"))));
        }

        [Fact]
        public void OTSCutOffParamsOfASymbol()
        {
            Host.Sql("REPLACE INTO tbl_OTSCutOffParams VALUES ('NSE', 'GTAC', 2500, 2000, 2250, 1, 1, 0)");
            // The three prices come back with two decimals and the three flags unchanged, joined
            // by "|".
            Assert.Equal("2500.00|2000.00|2250.00|1|1|0", Text(Post("DataFetcher.GetOTSCutOffParams", "5015=T1|1=NSE|7=GTAC")));
        }

        [Fact]
        public void PTNChangesOnlyWithTheRightOldOne()
        {
            // HEX stores the PTN's ASCII codes, so "1234" is kept as 31323334.
            Host.Sql("REPLACE INTO tbl_UserPTN (sUserId, sGroupId, sPTN) VALUES ('SG1', 'G1', HEX('1234'))");

            JObject wrong = Post("DataFetcher.ChangePTN", "5015=T1|67=SG1|396=G1|OLDPTN=" + Host.EncryptPassword("9999") + "|NEWPTN=" + Host.EncryptPassword("5678"));
            // Read between the two calls to show the rejected change wrote nothing.
            string strAfterWrong = Host.Scalar("SELECT sPTN FROM tbl_UserPTN WHERE sUserId = 'SG1'");
            JObject right = Post("DataFetcher.ChangePTN", "5015=T1|67=SG1|396=G1|OLDPTN=" + Host.EncryptPassword("1234") + "|NEWPTN=" + Host.EncryptPassword("5678"));

            Assert.False((bool)wrong["ResponseStatus"]);
            Assert.Equal("The old PTN is wrong", (string)wrong["Messages"][0]);
            Assert.Equal("31323334", strAfterWrong);
            Assert.True((bool)right["ResponseStatus"]);
            // The accepted change stores the hex of "5678", which is 35363738.
            Assert.Equal("35363738", Host.Scalar("SELECT sPTN FROM tbl_UserPTN WHERE sUserId = 'SG1'"));
        }

        [Fact]
        public void ReferenceRatesOfTheScrips()
        {
            Host.Sql("REPLACE INTO tbl_ReferenceRates VALUES (13, 77001, 'TUSDINR', 83.1234), (13, 77002, 'TEURINR', 90.5)");
            // Tag 306 lists segment$token pairs separated by "#", here the two scrips seeded
            // above.
            JObject response = Host.Post("DataFetcher.GetRefRates", "5015=T1|64=1|306=13$77001#13$77002", strToken, "false", "");
            // Rows come back in request order; each becomes symbol:rate for the comparison.
            Assert.Equal(new[] { "TUSDINR:83.1234", "TEURINR:90.5" },
                Host.Tables(response)["Table"].Select(row => (string)row["sSymbol"] + ":" + (decimal)row["nReferenceRate"]).ToArray());
        }

        [Fact]
        public void OrderScriptIsValidatedAgainstTheContracts()
        {
            // Lower-case symbol, instrument, expiry and type still match the 18000 CE option, so
            // its token 77201 is returned.
            Assert.Equal("77201", Text(Post("DataFetcher.ValidateOrderScript", "5015=T1|1=NSE|7=2|29=tnifty|31=|32=optidx|33=29jan2026|34=18000|35=ce")));
            // No contract has strike 18100, so the job answers "0".
            Assert.Equal("0", Text(Post("DataFetcher.ValidateOrderScript", "5015=T1|1=NSE|7=2|29=tnifty|31=|32=optidx|33=29jan2026|34=18100|35=ce")));
        }

        [Fact]
        public void BannedAndGSMScripsAreReported()
        {
            Host.Sql("REPLACE INTO tbl_BannedScrips VALUES (1, 77022)");
            Host.Sql("REPLACE INTO tbl_GSMScrips (nMarketSegmentId, nToken, sGSMStage, sGSMDescription) VALUES (1, 77022, 'Stage I', 'Graded surveillance')");

            // A true status marks a banned scrip; 77101 in segment 2 has no ban row.
            Assert.True((bool)Post("DataFetcher.CheckBanSecurity", "77022|1|T1")["ResponseStatus"]);
            Assert.False((bool)Post("DataFetcher.CheckBanSecurity", "77101|2|T1")["ResponseStatus"]);
            JObject gsm = Post("DataFetcher.GetGSMInfo", "77022|1|T1");
            // A scrip with a GSM row gets sData "1" along with its stage text.
            Assert.Equal("1", (string)gsm["ResponseDictionary"]["sData"]);
            Assert.Equal("Stage I", (string)gsm["ResponseDictionary"]["sGSMStage"]);
        }

        [Fact]
        public void MarketSegmentsAllowedToTheUser()
        {
            Host.Sql("REPLACE INTO tbl_MarketSegments VALUES (1, 'NSE Cash'), (2, 'NSE F&O')");
            // PostRaw returns the job's value itself, here an object keyed by segment id.
            JToken segments = Host.PostRaw("DataFetcher.GetMarketSegmentAllowed", "SG1", "G1", "T1");
            Assert.Equal("NSE Cash", (string)segments["1"]);
            Assert.Equal("NSE F&O", (string)segments["2"]);
        }

        [Fact]
        public void AllowedProductsAddNetNetForAnOdinLogin()
        {
            Host.Sql("REPLACE INTO tbl_Products VALUES (1, 'NetNet'), (2, 'Mobile'), (3, 'API')");
            Host.Sql("DELETE FROM tbl_UserProducts WHERE sUserId = 'SG1'");
            Host.Sql("INSERT INTO tbl_UserProducts VALUES ('SG1', 'G1', 2), ('SG1', 'G1', 3)");

            // With the last flag false, only the products SG1 holds, 2 and 3, are listed.
            Assert.Equal(new[] { "2", "3" }, ((JObject)Host.PostRaw("DataFetcher.GetAllowedProducts", "SG1", "G1", "true", "false")).Properties().Select(p => p.Name).ToArray());
            // With the last flag true, product 1 is added even though SG1 has no row for it.
            Assert.Equal("NetNet", (string)Host.PostRaw("DataFetcher.GetAllowedProducts", "SG1", "G1", "true", "true")["1"]);
        }

        private static void AddGTDOrders()
        {
            // Clears SG1's earlier orders so only the three rows below exist.
            Host.Sql("DELETE FROM tbl_GTDOrders WHERE sClientId = 'SG1'");
            // GTAC is a segment-1 buy, TSBIN a segment-1 closing MARGIN sell, and TNIFTY a
            // segment-2 conditional MARGIN order already traded.
            Host.Sql("INSERT INTO tbl_GTDOrders (sUserCode, sClientId, nMarketSegmentId, nExchange, sExchange, sSymbol, sSeries, cBuySell, nTotalQty, nPrice, " +
                "sGTDStatus, sStatus, nQtyOpen, nQtyExecuted, nPrevTradedQty, sProductType, dOrderDate, dValidTill, bClosing, bConditional) VALUES " +
                "('SG1', 'SG1', 1, 1, 'NSE', 'GTAC', 'EQ', 'B', 10, 2200, 'Pending', 'Open', 10, 0, 0, 'DELIVERY', '2026-01-05', '2026-02-05', 0, 0), " +
                "('SG1', 'SG1', 1, 1, 'NSE', 'TSBIN', 'EQ', 'S', 5, 640, 'Pending', 'Open', 5, 0, 0, 'MARGIN', '2026-01-06', '2026-02-06', 1, 0), " +
                "('SG1', 'SG1', 2, 1, 'NSE', 'TNIFTY', '', 'B', 50, 18000, 'Triggered', 'Traded', 0, 50, 0, 'MARGIN', '2026-01-07', '2026-01-29', 0, 1)");
        }

        [Fact]
        public void GTDOrderBookOfASegmentWithItsColumns()
        {
            AddGTDOrders();
            // The first request has 465=0 and the second 465=5; the second book holds only the
            // closing order, and each gets its own assigned-column list.
            JObject tables = Host.Tables(Host.Post("DataFetcher.GetGTDOrderBook", "397=SG1|1=1|7=1|28=|31=|18=|465=0|5016=12.0|72=1|5028=1|5015=T1", strToken, "false", "NET", "NET", ""));
            JObject closing = Host.Tables(Host.Post("DataFetcher.GetGTDOrderBook", "397=SG1|1=1|7=1|465=5|5016=12.0|72=1|5028=1|5015=T1", strToken, "false", "NET", "NET", ""));

            // Column "31" holds the symbol; the segment-2 TNIFTY order is not in this segment-1
            // book.
            Assert.Equal(new[] { "GTAC", "TSBIN" }, tables["dtData"].Select(row => (string)row["31"]).ToArray());
            Assert.Contains(tables["dtAllColumns"], row => (string)row["sColumnId"] == "7000" && (string)row["sColumnName"] == "GTD Order Status");
            Assert.Equal("383|1|31|32|11|250|12|7009|14|7000|7001", (string)tables["dtAssignedColumns"][0]["AssignedColumns"]);
            Assert.Equal(new[] { "TSBIN" }, closing["dtData"].Select(row => (string)row["31"]).ToArray());
            Assert.Equal("383|1|31|11|14|7000|7002|7009", (string)closing["dtAssignedColumns"][0]["AssignedColumns"]);
        }

        [Fact]
        public void GTDOrderHistoryOfAProductBetweenTwoDates()
        {
            AddGTDOrders();
            // The positional request carries product MARGIN, two dates written day:month:year and
            // exchange NSE.
            JObject response = Host.Post("DataFetcher.GetGTDOrderHistoryTable", "SG1|1|false|false|T1||MARGIN|0||01:01:2026|31:01:2026|NSE", strToken, "false", "");

            // Of the two MARGIN orders only TSBIN comes back: a numeric id, then its fields, then
            // "#1".
            Assert.Matches(@"^\d+\|NSE\|TSBIN\|EQ\|S\|5\|640\.00\|Pending\|Open\|5\|0\|0#1$", (string)response["ResponseObject"]);
            // A session id with no row fails with code 1 and an empty ResponseObject.
            JObject dead = Host.Post("DataFetcher.GetGTDOrderHistoryTable", "SG1|1|false|false|T1||MARGIN|0||01:01:2026|31:01:2026|NSE", "dead-session", "false", "");
            Assert.Equal("False|1|", (string)dead["ResponseStatus"] + "|" + (string)dead["ResponseCode"] + "|" + (string)dead["ResponseObject"]);
        }

        [Fact]
        public void GTDOrderSummaryPagesTheClientsOrders()
        {
            AddGTDOrders();
            // The answer splits on "#" into a header, rows joined by "$" with fields separated by
            // "|&|", and a total.
            string[] arrParts = ((string)Host.Post("DataFetcher.GetGTDOrderSummary", "0|SG1|1|3|T1|", strToken, "")["ResponseObject"]).Split('#');

            Assert.StartsWith("GTD Order ID|&|Order Date|&|Exchange|&|Symbol|&|", arrParts[0]);
            // The fourth field is the symbol, matching the header order; only TSBIN and TNIFTY
            // appear as rows.
            Assert.Equal(new[] { "TSBIN", "TNIFTY" }, arrParts[1].Split('$').Select(row => row.Split(new[] { "|&|" }, System.StringSplitOptions.None)[3]).ToArray());
            // The total counts all three of SG1's orders even though only two rows are listed.
            Assert.Equal("3", arrParts[2]);
            JObject dead = Host.Post("DataFetcher.GetGTDOrderSummary", "0|SG1|1|3|T1|", "dead-session", "");
            Assert.Equal("False|1|", (string)dead["ResponseStatus"] + "|" + (string)dead["ResponseCode"] + "|" + (string)dead["ResponseObject"]);
        }
    }
}
