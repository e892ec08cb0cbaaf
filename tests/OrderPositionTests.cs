/*
 * Runs DataFetcher's book, position, holding, scrip, message, index and event scanner jobs through
 * Host, under user 8101 logged in by the constructor. It asserts on the answered tables and
 * strings and on stored rows. Before each test, the constructor clears and reseeds the shared
 * tables these jobs read, so expected rows can be listed exactly. The request constants carry the
 * tags each job family needs. Post adds the session and one or two product arguments, and Rows
 * fails with the server's own message before reading a table. AddScanners seeds the scanners that
 * the list, stop and stamp tests work on.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>Event scanners, indices, order and trade books, positions, holdings, scrip info and messages (DataFetcher.EventScannerIndicesAndBooks.cs, DataFetcher.NetPositionAndStockView.cs, DataFetcher.HoldingsAndMessages.cs).</summary>
    public class OrderPositionTests
    {
        /// <summary>
        /// Book has no trailing pipe and is sent as it stands.
        /// </summary>
        private const string Book = "397=8101|5015=T1|5409=0|396=G1|5410=|5401=C|67=|5411=0|5412=0|5016=9.1|5413=0";
        /// <summary>
        /// Position and Stock end with a pipe, so tests append job-specific tags directly.
        /// </summary>
        private const string Position = "67=OPA|396=OPN|397=8101|5004=x|5023=|368=|1=|7=|5016=9.1|5015=T1|";
        private const string Stock = "67=OPA|396=OPN|397=8101|5004=x|31=|5016=OPC1|EA=NSE,BSE|465=0|5015=T1|";
        /// <summary>
        /// Ends with an empty 5405=, so an appended scanner name becomes that tag's value, for
        /// example 5405=Breakout.
        /// </summary>
        private const string Scanner = "397=8101|5015=T1|5403=U|5404=8101|5405=";
        private readonly string strToken;

        public OrderPositionTests()
        {
            Host.AddUser("8101", "G1", "pw", "Book User");
            // Gives names to the column ids that the templates below use.
            Host.Sql("REPLACE INTO tbl_NetNetColumns VALUES ('1', 'Exchange'), ('7', 'Token'), ('11', 'Buy/Sell'), ('12', 'Qty'), ('14', 'Price'), ('25', 'Order No'), " +
                "('31', 'Symbol'), ('8', 'LTP'), ('999', 'Net Qty'), ('5002', 'ISIN'), ('5308', 'Qty Held')");
            // Default templates OB, TB, NP and SV, of types 1, 2, 4 and 5. Tests expect their
            // column lists back from the book, position and sell-off jobs.
            Host.Sql("REPLACE INTO tbl_UserTemplates (sUserCode, nTemplateType, sTemplateName, cIsDefault, sAssignedColumns) VALUES " +
                "('8101', 1, 'OB', 'Y', '25|31|12|14'), ('8101', 2, 'TB', 'Y', '25|31|12'), ('8101', 4, 'NP', 'Y', '1|31|999|8'), ('8101', 5, 'SV', 'Y', '1|31|5002|5308')");
            Host.Sql("DELETE FROM tbl_Orders WHERE nOrderNo BETWEEN 81000 AND 81099");
            // 81001 and 81002 belong to 8101. 81003 belongs to 8199 and must not appear in 8101's
            // book.
            Host.Sql("INSERT INTO tbl_Orders VALUES (81001, 8101, 1, 22, 'SBIN', 1, 10, 50025), (81002, 8101, 3, 500, 'TCS', 2, 5, 350000), (81003, 8199, 1, 22, 'SBIN', 1, 1, 100)");
            Host.Sql("DELETE FROM tbl_Trades WHERE nTradeNo BETWEEN 81000 AND 81099");
            // 81013 has user 0, and only GetTradeBookTest is expected to list it.
            Host.Sql("INSERT INTO tbl_Trades VALUES (81011, 81001, 8101, 1, 22, 'SBIN', 1, 10, 50025), (81012, 81002, 8101, 3, 500, 'TCS', 2, 5, 350000), " +
                "(81013, 81009, 0, 1, 22, 'SBIN', 1, 3, 100)");
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, sISIN) VALUES (1, 22, 'SBIN', 'EQ', 'EQUITIES', 'INE062A01020'), " +
                "(3, 500, 'TCS', 'A', 'EQUITIES', 'INE467B01029'), (1, 11536, 'TCS', 'EQ', 'EQUITIES', 'INE467B01029')");
            Host.Sql("DELETE FROM tbl_NetPositions WHERE sAccount = 'OPA'");
            // SBIN buys 10 and sells 4. TCS only sells 5. That gives net quantities of 6 and -5.
            Host.Sql("INSERT INTO tbl_NetPositions (sAccount, sAccountNumber, nMarketSegmentId, nToken, sSymbol, nBuyQty, nSellQty, fBuyAvg, fSellAvg, fLTP, sExchange, nPositionType) " +
                "VALUES ('OPA', 'OPN', 1, 22, 'SBIN', 10, 4, 500, 510, 505, 'NSE', 1), ('OPA', 'OPN', 3, 500, 'TCS', 0, 5, 0, 3500, 3490, 'BSE', 2)");
            Host.Sql("DELETE FROM tbl_Holdings WHERE sAccount = 'OPA'");
            // Three holdings: SBIN, 125 at 10.5; TCS on BSE, 10 at 3000; and TCS on NSE, 4 at
            // 3100. The two TCS rows share one ISIN.
            Host.Sql("INSERT INTO tbl_Holdings (sAccount, sAccountNumber, nMarketSegmentId, nToken, sSymbol, nQuantity, fAvgPrice, fLTP, sExchange, nDPQty, nRecvQty, nPoolQty) " +
                "VALUES ('OPA', 'OPN', 1, 22, 'SBIN', 125, 10.5, 12, 'NSE', 100, 20, 5), ('OPA', 'OPN', 3, 500, 'TCS', 10, 3000, 3490, 'BSE', 8, 2, 0), " +
                "('OPA', 'OPN', 1, 11536, 'TCS', 4, 3100, 3495, 'NSE', 4, 0, 0)");
            Host.Sql("REPLACE INTO tbl_ColumnTemplates (sTemplateId, sTemplateName, sColumnPreference) VALUES ('OPHoldings', 'Standard', '1$2$3')");
            // OPC1 has two sell-off rows and OPC2 has one.
            Host.Sql("REPLACE INTO tbl_SellOffStocks VALUES ('OPC1', 'NSE', 'SBIN', 'INE062A01020', 25), ('OPC1', 'BSE', 'TCS', 'INE467B01029', 3), ('OPC2', 'NSE', 'INFY', '', 1)");
            Host.Sql("DELETE FROM tbl_BrokerMessages");
            // The row with a blank account goes to everyone. OPB's row must stay out of OPA's
            // answer.
            Host.Sql("INSERT INTO tbl_BrokerMessages (sAccount, sAccountNumber, sMessage) VALUES ('OPA', 'OPN', 'Margin call'), ('', '', 'Holiday on Friday'), ('OPB', 'OPN', 'Other')");
            Host.Sql("DELETE FROM tbl_ExchangeMessages");
            Host.Sql("INSERT INTO tbl_ExchangeMessages (nMarketSegmentId, sMessage) VALUES (1, 'NSE open'), (1, 'NSE circular'), (3, 'BSE open')");
            Host.Sql("DELETE FROM tbl_Indices WHERE sIndexType IN ('MAIN', 'GLOBAL')");
            Host.Sql("INSERT INTO tbl_Indices (sIndexType, sIndexName, nMarketSegmentId, nToken, fValue, fChange) VALUES ('MAIN', 'NIFTY 50', 1, 26000, 22000.5, 110.25), ('GLOBAL', 'NIKKEI', 0, 0, 39000, -12)");
            // Queries are deleted before scanners, so each test starts with no scanners or queries
            // for 8101.
            Host.Sql("DELETE q FROM tbl_EventScannerQueries q WHERE sUserId = '8101'");
            Host.Sql("DELETE FROM tbl_EventScanners WHERE sUserId = '8101'");
            strToken = Host.Login("8101", "G1", "pw")["4"];
        }

        /// <summary>A job of (request, session, encrypted, product, transaction id); a book or position job takes the product twice.</summary>
        private JObject Post(string strOp, string strRequest, string strToken = null, bool blTwoProducts = false)
        {
            // Book and position jobs get a second NET product argument.
            string[] arrArgs = blTwoProducts ? new[] { strRequest, strToken ?? this.strToken, "false", "NET", "NET", "" } : new[] { strRequest, strToken ?? this.strToken, "false", "NET", "" };
            return Host.Post(strOp, arrArgs);
        }

        private static JArray Rows(JObject response, string strTable)
        {
            // The server's ResponseString becomes the assertion message, so a failed job shows its
            // own reason.
            Assert.True((bool)response["ResponseStatus"], (string)response["ResponseString"]);
            return Host.Rows(response, strTable);
        }

        [Fact]
        public void OrderBookListsTheUsersOrdersWithTheTemplatesColumns()
        {
            JObject response = Post("DataFetcher.GetOrderBook", Book, null, true);

            // Rows are keyed by column id, and column 25 holds the order numbers. 8199's order
            // 81003 is absent.
            Assert.Equal(new[] { "81001", "81002" }, Rows(response, "dtData").Select(r => (string)r["25"]));
            // The answer inserts column 250 after 31 in the template's 25|31|12|14.
            Assert.Equal("25|31|250|12|14", (string)Rows(response, "dtAssignedColumns")[0]["AssignedColumns"]);
            Assert.Contains(Rows(response, "dtAllColumns"), r => (string)r["sColumnId"] == "14");
        }

        [Fact]
        public void OrderBookNewFormatsTheOrders()
        {
            JArray rows = Rows(Post("DataFetcher.GetOrderBookNew", Book, null, true), "dtInfo");

            Assert.Equal(2, rows.Count);
            // SBIN's stored price 50025 comes back as 500.25, and side 1 comes back as B.
            Assert.Equal(new[] { "SBIN", "B", "500.25" }, new[] { "Symbol", "BuySell", "Price" }.Select(c => (string)rows[0][c]));
            // TCS's stored 350000 comes back as 3500.00.
            Assert.Equal("3500.00", (string)rows[1]["Price"]);
        }

        [Fact]
        public void TradeBookListsTheUsersTrades()
        {
            JObject response = Post("DataFetcher.GetTradeBook", Book, null, true);

            Assert.Equal(new[] { "81011", "81012" }, Rows(response, "dtData").Select(r => (string)r["25"]));
            // Trade book columns come back exactly as the TB template has them.
            Assert.Equal("25|31|12", (string)Rows(response, "dtAssignedColumns")[0]["AssignedColumns"]);
        }

        [Fact]
        public void TradeBookTestReadsTheDemoTradesFromTheOneDatabase()
        {
            // Takes no request or session. It must list 81013, of user 0, but not 8101's 81011.
            JArray rows = Rows(Host.Post("DataFetcher.GetTradeBookTest"), "Table");

            Assert.Contains(rows, r => (string)r["25"] == "81013");
            Assert.DoesNotContain(rows, r => (string)r["25"] == "81011");
        }

        [Fact]
        public void NetPositionFillsTheTemplateAfterAskingTheRiskServer()
        {
            // Counts the queue files before the call, so the last assertion can see that the job
            // wrote at least one more.
            string strQueue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/rmsqueue");
            int iBefore = Directory.Exists(strQueue) ? Directory.GetFiles(strQueue).Length : 0;

            JObject response = Post("DataFetcher.GetNetPosition", Position + "465=0|-1=0", null, true);

            JArray rows = Rows(response, "dtData");
            // Net quantity is 10-4=6 for SBIN and 0-5=-5 for TCS, each shown with its LTP in
            // column 8.
            Assert.Equal(new[] { "SBIN|6|505.0000", "TCS|-5|3490.0000" }, rows.Select(r => r["31"] + "|" + r["999"] + "|" + r["8"]));
            Assert.Equal("1|31|999|8", (string)Rows(response, "dtAssignedColumns")[0]["AssignedColumns"]);
            Assert.True(Directory.GetFiles(strQueue).Length > iBefore);
        }

        [Fact]
        public void NetPositionModesTakeTheirFixedColumns()
        {
            // 465=5 and 465=6 replace the NP template with fixed column lists.
            JObject mwTrades = Post("DataFetcher.GetNetPosition", Position + "465=5|-1=1", null, true);
            JObject myTrades = Post("DataFetcher.GetNetPosition", Position + "465=6|-1=0", null, true);

            Assert.Equal("1111|900900|368|999|998|8|991", (string)Rows(mwTrades, "dtAssignedColumns")[0]["AssignedColumns"]);
            // Only SBIN, the row with nPositionType 1, is expected in this mode.
            Assert.Equal(new[] { "SBIN" }, Rows(mwTrades, "dtData").Select(r => (string)r["31"]));
            Assert.Equal("900900|31|999|8|991|998", (string)Rows(myTrades, "dtAssignedColumns")[0]["AssignedColumns"]);
            // Column 991 carries SBIN's buy average of 500.
            Assert.Equal("500.0000", (string)Rows(myTrades, "dtData")[0]["991"]);
        }

        [Fact]
        public void NetPositionNeedsItsPositionType()
        {
            // This call lacks the -1 tag that the other position calls send.
            JObject response = Post("DataFetcher.GetNetPosition", Position + "465=0", null, true);

            Assert.False((bool)response["ResponseStatus"]);
            Assert.Equal("Unable to fetch the configuration.", (string)response["ResponseString"]);
        }

        [Fact]
        public void StockViewAnswersOnePage()
        {
            // With 100=2 and 110=2, only the third holding comes back: TCS on NSE, 4 held.
            // TotalRecords still counts all 3. dtSellOff holds OPC1's two rows.
            JObject response = Post("DataFetcher.GetStockView", Stock + "ISIN=|100=2|110=2");

            Assert.Equal(3, (int)response["TotalRecords"]);
            Assert.Equal(new[] { "TCS|NSE|4" }, Rows(response, "dtData").Select(r => r["31"] + "|" + r["1"] + "|" + r["5308"]));
            Assert.Equal(2, Rows(response, "dtSellOff").Count);
        }

        [Fact]
        public void StockViewOfAnISINIsSplitByExchange()
        {
            // With an ISIN, the answer has five tables: TCS held on NSE, TCS held on BSE, then
            // three empty ones.
            JObject tables = Host.Tables(Post("DataFetcher.GetStockView", Stock + "ISIN=INE467B01029|100=0|110=0"));

            Assert.Equal(5, tables.Count);
            Assert.Equal(new[] { "NSE|4", "BSE|10", "", "", "" }, tables.Properties().Select(t => string.Join(",", t.Value.Select(r => r["1"] + "|" + r["5308"]))));
        }

        [Fact]
        public void StockViewOfAnISINNeedsNoExchangeColumnInTheTemplate()
        {
            // 8102's template lacks exchange column 1, yet the split by exchange still happens.
            Host.Sql("REPLACE INTO tbl_UserTemplates (sUserCode, nTemplateType, sTemplateName, cIsDefault, sAssignedColumns) VALUES ('8102', 5, 'SV2', 'Y', '31|5308')");

            JObject tables = Host.Tables(Post("DataFetcher.GetStockView", Stock.Replace("397=8101", "397=8102") + "ISIN=INE467B01029|100=0|110=0"));

            Assert.Equal(new[] { "TCS|4", "TCS|10", "", "", "" }, tables.Properties().Select(t => string.Join(",", t.Value.Select(r => r["31"] + "|" + r["5308"]))));
        }

        [Fact]
        public void StockViewNewNamesTheColumns()
        {
            JObject response = Post("DataFetcher.GetStockViewNew", Stock + "ISIN=");

            JArray rows = Rows(response, "dtData");
            Assert.Equal(3, rows.Count);
            Assert.Equal("INE062A01020", (string)rows[0]["ISIN"]);
            // The ISIN comes as a named column, not as column id 5002.
            Assert.Null(rows[0]["5002"]);
        }

        [Fact]
        public void MWStockViewUpdateSumsTheQuantities()
        {
            JObject response = Post("DataFetcher.GetMWStockViewUpdate", Stock + "ISIN=");

            // Records are joined by #. nBUYVAL is quantity times average: 125×10.5=1312.5,
            // 10×3000=30000 and 4×3100=12400.
            Assert.Equal("nISINCode=INE062A01020|nBODQTY=125|nBUYVAL=1312.5#nISINCode=INE467B01029|nBODQTY=10|nBUYVAL=30000#nISINCode=INE467B01029|nBODQTY=4|nBUYVAL=12400",
                (string)response["ResponseString"]);
        }

        [Fact]
        public void MyHoldingScriptIsAProfileOfTheHeldScrips()
        {
            JObject response = Post("DataFetcher.GetMyHoldingScript", "301=77|302=OPHoldings|ColProfileId=0|" + Stock + "ISIN=");

            // The answer echoes 301 and 302 and adds the name and preference of the OPHoldings
            // column template. It ends with segment$token for each holding.
            Assert.StartsWith("301=77|302=OPHoldings|305=3|5043=Standard|5044=1$2$3|", (string)response["ResponseString"]);
            Assert.EndsWith("|1$22|3$500|1$11536", (string)response["ResponseString"]);
        }

        [Fact]
        public void SellOffStocksAreListedWithTheirColumns()
        {
            JObject response = Post("DataFetcher.GetSellOfStocksList", "5016=OPC1|5015=T1");

            // OPC1's two rows. The columns follow 8101's type 5 template, 1|31|5002|5308.
            Assert.Equal(new[] { "SBIN", "TCS" }, Rows(response, "dtSellOff").Select(r => (string)r["31"]));
            Assert.Equal(new[] { "1", "31", "5002", "5308" }, Rows(response, "dtStockListColumns").Select(r => (string)r["sColumnId"]));
        }

        [Fact]
        public void SecurityInfoNeedsItsTags()
        {
            // Segment 3 with token 500 is TCS on BSE, series A. Without the token tag, the job
            // fails.
            JObject found = Post("DataFetcher.GetSecurityInfo", "5015=T1|1=3|7=500");
            JObject missing = Post("DataFetcher.GetSecurityInfo", "5015=T1|1=3");

            Assert.Equal("INE467B01029", (string)found["ResponseDictionary"]["sISIN"]);
            Assert.Equal("A", (string)found["ResponseDictionary"]["sSeries"]);
            Assert.False((bool)missing["ResponseStatus"]);
            Assert.Equal("Unable to fetch the security info.", (string)missing["ResponseString"]);
        }

        [Fact]
        public void ContractInfoIsTheScripsRow()
        {
            // Looking up SBIN answers the fields of its tbl_Scrips row.
            JObject response = Post("DataFetcher.GetContractInfo", "5015=T1|1=1|7=22|31=SBIN|33=|29=EQUITIES|34=0|35=|399=100");

            Assert.Equal("INE062A01020", (string)response["ResponseDictionary"]["sISIN"]);
        }

        [Fact]
        public void BrokerMessagesAreTheAccountsAndEveryonesMessages()
        {
            JObject response = Post("DataFetcher.GetBrokerMessages", "67=OPA|396=OPN|5015=T1");

            // OPA's own message and then the blank-account one; OPB's message is left out.
            Assert.Equal(new[] { "Margin call", "Holiday on Friday" }, Rows(response, "dtBrokerMessages").Select(r => (string)r["sMessage"]));
        }

        [Fact]
        public void ExchangeMessagesAreTheSegments()
        {
            // Segment 1 gives both NSE messages; segment 3's message is left out.
            JObject response = Post("DataFetcher.GetExchangeMessages", "1=1|5420=1|5015=T1");

            Assert.Equal(new[] { "NSE open", "NSE circular" }, Rows(response, "dtExchangeMessages").Select(r => (string)r["sMessage"]));
        }

        [Fact]
        public void EventScannerConditionsAreRegisteredForTheEngine()
        {
            // Each call registers one scanner, with query ids 7 and 8. Rows go into both the
            // scanners table and the queries table.
            JObject first = Post("DataFetcher.SetEventScannerConditions", Scanner + "Breakout|5402=7|Modes Allowed=1|CONDITION=LTP>100");
            JObject second = Post("DataFetcher.SetEventScannerConditions", Scanner + "Volume|5402=8|Modes Allowed=2|CONDITION=VOL>1000");

            Assert.True((bool)first["ResponseStatus"]);
            Assert.True((bool)second["ResponseStatus"]);
            Assert.Equal("7,8", Host.Scalar("SELECT GROUP_CONCAT(nQueryId ORDER BY nQueryId) FROM tbl_EventScanners WHERE sUserId = '8101'"));
            Assert.Equal("LTP>100,VOL>1000", Host.Scalar("SELECT GROUP_CONCAT(sCondition ORDER BY nQueryId) FROM tbl_EventScannerQueries WHERE sUserId = '8101'"));
        }

        /// <summary>Two running scanners (ids in the answer) and a stopped one, saved under remarks R1.</summary>
        private string[] AddScanners()
        {
            // Scanners 7 and 8 are active and 9 is stopped.
            Host.Sql("INSERT INTO tbl_EventScanners (nQueryId, sUserId, sInitiatorType, sInitiatorId, sMiscDispName, nModes, sCondition, bActive) VALUES " +
                "(7, '8101', 'U', '8101', 'Breakout', 1, 'LTP>100', 1), (8, '8101', 'U', '8101', 'Volume', 2, 'VOL>1000', 1), (9, '8101', 'U', '8101', 'Old', 1, 'X', 0)");
            // Copies each scanner's stamp id, query id, user, condition and modes into the queries
            // table, with remarks R1.
            Host.Sql("INSERT INTO tbl_EventScannerQueries SELECT nQueryStampId, nQueryId, sUserId, 'R1', sCondition, nModes FROM tbl_EventScanners WHERE sUserId = '8101'");
            // Stamp ids come in query-id order, so the first two belong to 7 and 8.
            return Host.Scalar("SELECT GROUP_CONCAT(nQueryStampId ORDER BY nQueryId) FROM tbl_EventScanners WHERE sUserId = '8101'").Split(',');
        }

        [Fact]
        public void EventScannerConditionsOfTheUserAreListed()
        {
            AddScanners();

            JObject response = Post("DataFetcher.GetEventScannerConditions", Scanner + "Breakout");

            // The stopped scanner Old is not listed.
            Assert.Equal(new[] { "Breakout", "Volume" }, Rows(response, "Table").Select(r => (string)r["sMiscDispName"]));
        }

        [Fact]
        public void StoppedEventScannerStopsOnce()
        {
            AddScanners();

            JObject stopped = Post("DataFetcher.StopEventScanner", Scanner + "Breakout");
            JObject again = Post("DataFetcher.StopEventScanner", Scanner + "Breakout");

            // The first stop answers 1. The second finds nothing active and fails.
            Assert.Equal("1", (string)stopped["ResponseString"]);
            Assert.False((bool)again["ResponseStatus"]);
            // The stop leaves Breakout's row in place, marked inactive.
            Assert.Equal("0", Host.Scalar("SELECT bActive FROM tbl_EventScanners WHERE sUserId = '8101' AND sMiscDispName = 'Breakout'"));
        }

        [Fact]
        public void QueryStampIdsAreThoseOfTheRunningScanners()
        {
            string[] arrIds = AddScanners();

            // The remarks R1 take the session's place among the arguments, while the session goes
            // in tag 4.
            JObject response = Host.Post("DataFetcher.GetQueryStampIds", "397=8101|5015=T1|4=" + strToken + "|5406=1|5402=7", "R1", "false", "NET", "");

            Assert.Equal(2, (int)response["SucessRecords"]);
            // Maps each running scanner's stamp id to its query id; the stopped 9 is absent.
            Assert.Equal(arrIds[0] + "=7," + arrIds[1] + "=8", string.Join(",", ((JObject)response["ResponseDictionary"]).Properties().Select(p => p.Name + "=" + p.Value)));
        }

        [Fact]
        public void UserPasswordIsAuthenticated()
        {
            // pw is 8101's password and px is not.
            JObject right = Post("DataFetcher.AuthenticateUserPassword", "5401=C|5015=T1|68=pw|397=8101|396=G1");
            JObject wrong = Post("DataFetcher.AuthenticateUserPassword", "5401=C|5015=T1|68=px|397=8101|396=G1");

            Assert.True((bool)right["ResponseStatus"]);
            Assert.False((bool)wrong["ResponseStatus"]);
        }

        [Fact]
        public void IndexInfoIsTheIndexMaster()
        {
            JObject response = Host.Post("DataFetcher.GetIndexInfoDetails", "5015=T1", strToken, "NET", "");

            // Each record split on $ loses its first field. Only the MAIN and GLOBAL records
            // seeded here are then compared.
            Assert.Equal(new[] { "NIFTY 50|MAIN|1|26000", "NIKKEI|GLOBAL|0|0" }, ((string)response["ResponseString"]).Split('$')
                .Select(x => x.Substring(x.IndexOf('|') + 1)).Where(x => x.Contains("|MAIN|") || x.Contains("|GLOBAL|")));
        }

        [Fact]
        public void SavedGlobalIndicesAreListedByType()
        {
            // Records are split on $ and fields by commas. A record with only two fields is
            // rejected.
            JObject saved = Post("DataFetcher.SaveMoreAndGlobalIndexInfoDetails", "5015=T1|397=8101|5408=GLOBAL,DOW JONES,38000.5,120.25$GLOBAL,NIKKEI,39100,88");
            JObject wrong = Post("DataFetcher.SaveMoreAndGlobalIndexInfoDetails", "5015=T1|397=8101|5408=GLOBAL,DOW JONES");

            JObject listed = Post("DataFetcher.GetMoreAndGlobalIndexInfoDetails", "5015=T1|5407=GLOBAL");

            Assert.Equal("2", (string)saved["ResponseString"]);
            Assert.False((bool)wrong["ResponseStatus"]);
            // Only one NIKKEI row is expected, holding the saved 39100 rather than the seeded
            // 39000. Values show four decimals.
            Assert.Equal("NIKKEI|39100.0000|88.0000$DOW JONES|38000.5000|120.2500", (string)listed["ResponseString"]);
        }

        [Fact]
        public void IndexDetailsHoldTheValues()
        {
            JObject response = Host.Post("DataFetcher.GetIndexDetails", "T1", strToken, "NET", "");

            // fValue is read as a double, so 22000.5 and 39000 print without trailing zeros.
            Assert.Equal(new[] { "NIFTY 50|22000.5", "NIKKEI|39000" }, Rows(response, "dtIndexDetails")
                .Where(r => (string)r["sIndexType"] == "MAIN" || (string)r["sIndexType"] == "GLOBAL").Select(r => r["sIndexName"] + "|" + (double)r["fValue"]));
        }

        [Fact]
        public void JobsNeedALiveSession()
        {
            // Nine jobs, each under a session that no login issued.
            JObject[] responses =
            {
                Post("DataFetcher.GetOrderBook", Book, "dead-session", true),
                Post("DataFetcher.GetTradeBook", Book, "dead-session", true),
                Post("DataFetcher.GetNetPosition", Position + "465=0|-1=0", "dead-session", true),
                Post("DataFetcher.GetStockView", Stock + "ISIN=|100=0|110=0", "dead-session"),
                Post("DataFetcher.GetSecurityInfo", "5015=T1|1=3|7=500", "dead-session"),
                Post("DataFetcher.GetBrokerMessages", "67=OPA|396=OPN|5015=T1", "dead-session"),
                Post("DataFetcher.SetEventScannerConditions", Scanner + "Breakout|5402=7|Modes Allowed=1|CONDITION=LTP>100", "dead-session"),
                Host.Post("DataFetcher.GetQueryStampIds", "397=8101|5015=T1|4=dead-session|5406=1|5402=7", "R1", "false", "NET", ""),
                Host.Post("DataFetcher.GetIndexInfoDetails", "5015=T1", "dead-session", "NET", "")
            };

            Assert.All(responses, r => Assert.False((bool)r["ResponseStatus"]));
            Assert.All(responses, r => Assert.Equal(1, (int)r["ResponseCode"]));
            // The refused SetEventScannerConditions call must not have stored a scanner.
            Assert.Equal("0", Host.Scalar("SELECT COUNT(*) FROM tbl_EventScanners WHERE sUserId = '8101'"));
        }
    }
}
