/*
 * Seeds market segment 19 and user 1919 through Host.Sql, logs the user in, and then sends
 * CommDataFetcher and QueueHandler requests through Host.Post and Host.PostRaw. Each test checks
 * the pipe-delimited answer, the rows the gateway writes to tbl_Orders, or the message files in a
 * queue folder. xUnit builds a new instance for each test, so the constructor runs before every
 * test. The database and the queue folders outlast a test, so each test picks out its own messages
 * by a 59= value and its own orders by a price that no other test uses. Most tests also send a
 * "dead-session" token and expect ResponseCode 1 or a failed status.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>
    /// Comm requests (CommDataFetcher.cs) and the order queue (QueueHandler.cs). Template CMQ sends orders to the
    /// queue commqueue, CMR to the order gateway's stand-in (18-comm.sql); segment 19, tokens 1901-1908, user 1919.
    /// </summary>
    public class CommTests
    {
        /// <summary>
        /// Order-book filter for DataFetcher.GetOrderBook: user 1919 under tag 397 and group G19
        /// under tag 396, with user id tag 67 left empty.
        /// </summary>
        private const string Book = "397=1919|5015=T1|5409=0|396=G19|5410=|5401=C|67=|5411=0|5412=0|5016=9.1|5413=0";
        /// <summary>
        /// Session taken from field "4" of the login answer; every request passes it as tag 4, and
        /// "dead-session" stands in where a test needs a session that does not exist.
        /// </summary>
        private readonly string strToken;

        /// <summary>
        /// REPLACE INTO lets the seeding run again before each test without duplicate-key errors;
        /// the DELETE removes user 1919's earlier orders.
        /// </summary>
        public CommTests()
        {
            Host.AddUser("1919", "G19", "pw", "Comm User");
            // 1905 is the spread whose legs are 1906 and 1907 (see tbl_SpreadLegs below); 1908 is
            // the option with lot 50 and an expiry, which the margin-plus option test uses.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, nRegularLot, dExpiryDate) VALUES " +
                "(19, 1901, 'CMSBIN', 'EQ', 'EQUITIES', 1, NULL), (19, 1902, 'CMTCS', 'EQ', 'EQUITIES', 1, NULL), (19, 1905, 'CMSPRD', '', 'FUTSTK', 1, NULL), " +
                "(19, 1906, 'CMFUT1', '', 'FUTSTK', 1, NULL), (19, 1907, 'CMFUT2', '', 'FUTSTK', 1, NULL), (19, 1908, 'CMNIFTY', '', 'OPTIDX', 50, '2026-12-31')");
            // The LTPs 60000 and 61000 of 1906 and 1907 are the leg prices the spread modification
            // expects; the multi-leg market leg on 1906 is priced at 60000.
            Host.Sql("REPLACE INTO tbl_MarketQuotes (nMarketSegmentId, nToken, nLTP, nOpen, nHigh, nLow, nClose, nVolume) VALUES " +
                "(19, 1901, 50025, 49900, 50500, 49800, 49950, 12000), (19, 1902, 350000, 349000, 352000, 348000, 349500, 800), (19, 1906, 60000, 0, 0, 0, 0, 0), (19, 1907, 61000, 0, 0, 0, 0, 0)");
            // Level 1 gives best bid 50000 and best offer 50050; the market-order and smart-order
            // tests use these values.
            Host.Sql("REPLACE INTO tbl_BestFive (nMarketSegmentId, nToken, nLevel, nBuyQty, nBuyPrice, nBuyOrders, nSellQty, nSellPrice, nSellOrders) VALUES " +
                "(19, 1901, 1, 100, 50000, 3, 80, 50050, 2), (19, 1901, 2, 200, 49990, 5, 150, 50060, 4)");
            Host.Sql("REPLACE INTO tbl_SpreadLegs (nMarketSegmentId, nToken, nLeg1Token, nLeg2Token) VALUES (19, 1905, 1906, 1907)");
            Host.Sql("REPLACE INTO tbl_MarketStatus (nMarketSegmentId, nMarketType, sStatus) VALUES (19, 1, 'Open'), (19, 2, 'Closed')");
            Host.Sql("REPLACE INTO tbl_AuctionStatus (nMarketSegmentId, sAuctionNumber, sStatus) VALUES (19, 'CM1', 'OPEN')");
            // 26000 and 19000 come back from the index-info request; 1903 comes back only when it
            // is asked for by token.
            Host.Sql("REPLACE INTO tbl_IndexTicks (nToken, nLTP, nOpen, nHigh, nLow, nClose) VALUES (26000, 22000.50, 21900, 22100, 21850, 21950), " +
                "(19000, 73000, 72900, 73100, 72800, 72950), (1903, 5000, 4990, 5010, 4980, 4995)");
            // 'B' holds the buy-side parameters and 'MP' the ones a request without a side gets;
            // 1908 has only an 'MP' row.
            Host.Sql("REPLACE INTO tbl_MarginPlusParams (nMarketSegmentId, nToken, sBuySell, fMarginPct, fSLMinPct, fSLMaxPct) VALUES " +
                "(19, 1901, 'B', 20, 1, 5), (19, 1901, 'MP', 25, 2, 6), (19, 1908, 'MP', 30, 3, 9)");
            Host.Sql("DELETE FROM tbl_Orders WHERE nUserId = 1919");
            strToken = Host.Login("1919", "G19", "pw")["4"];
        }

        /// <summary>
        /// Sends a raw comm request string to CommDataFetcher.ProcessCommRequest and returns its
        /// JSON answer.
        /// </summary>
        private static JObject Comm(string strRequest)
        {
            return Host.Post("CommDataFetcher.ProcessCommRequest", strRequest, "NET", "");
        }

        /// <summary>
        /// Example: Order("CMR", "1", "7=1901|12=10") gives
        /// "64=121|22=1|4=&lt;token&gt;|5015=CMR|397=1919|1=19|368=N|7=1901|12=10". Action 1 places
        /// an order, 2 modifies and 3 cancels, going by the answers the tests expect.
        /// </summary>
        private string Order(string strTemplate, string strAction, string strFields, string strSession = null)
        {
            return "64=121|22=" + strAction + "|4=" + (strSession ?? strToken) + "|5015=" + strTemplate + "|397=1919|1=19|368=N|" + strFields;
        }

        /// <summary>The message of a queue folder that holds the text (the folder holds other tests' messages too).</summary>
        private static string QueueMessage(string strQueue, string strText)
        {
            // The folder is four levels above the test binaries, under web/run/queues. The method
            // gives null when the folder is missing or no file contains the text, and otherwise
            // the first matching file in enumeration order.
            string strFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues", strQueue);
            return Directory.Exists(strFolder) ? Directory.GetFiles(strFolder).Select(File.ReadAllText).FirstOrDefault(x => x.Contains(strText)) : null;
        }

        private static void AssertOk(JObject response, string strExpected)
        {
            // The server's ResponseString is the failure message, so a failed status shows the
            // server's own text.
            Assert.True((bool)response["ResponseStatus"], (string)response["ResponseString"]);
            Assert.Equal(strExpected, (string)response["ResponseString"]);
        }

        [Fact]
        public void LogonAnswersTheLogonResponse()
        {
            // Logon (64=255) needs only the session and the template.
            AssertOk(Comm("64=255|4=" + strToken + "|5015=CMQ"), "64=102|70=10000");
        }

        [Fact]
        public void MarketWatchAnswersTheQuotesOfTheScrips()
        {
            // Each 1=/7= pair names one scrip; the answer has one record per scrip, in request
            // order, joined by '$'.
            AssertOk(Comm("64=206|1=19|7=1901|1=19|7=1902|230=1|5015=CMQ"),
                "64=206|1=19|7=1901|8=50025|Open=49900|High=50500|Low=49800|Close=49950|Volume=12000$" +
                "64=206|1=19|7=1902|8=350000|Open=349000|High=352000|Low=348000|Close=349500|Volume=800");
        }

        [Fact]
        public void LimitOrderGoesToTheGatewayAndShowsInTheOrderBook()
        {
            AssertOk(Comm(Order("CMR", "1", "7=1901|11=1|12=10|14=50021|72=1|471=1")), "64=121|5022=Order Submitted");

            // Order-book rows are keyed by tag number: 7 token, 14 price, 12 quantity.
            JArray rows = (JArray)Host.Tables(Host.Post("DataFetcher.GetOrderBook", Book, strToken, "false", "NET", "NET", ""))["dtData"];
            Assert.Contains(rows, r => (string)r["7"] == "1901" && (string)r["14"] == "50021" && (string)r["12"] == "10");
        }

        [Fact]
        public void MarketOrderIsPricedAtTheBestOfferWithMarketProtection()
        {
            // CMQ writes to commqueue, so the test checks the priced message there: best offer
            // 50050 plus 486=2 gives 50050 × 1.02 = 51051.
            AssertOk(Comm(Order("CMQ", "1", "7=1901|11=1|12=4|14=0|486=2|72=2|471=1|59=CMMKT")), "64=121|5022=Order Submitted");

            // best offer 50050, 2% protection for a buy
            Assert.Contains("|14=51051|", QueueMessage("commqueue", "59=CMMKT"));
        }

        [Fact]
        public void SpreadOrderModificationCarriesTheLegPricesOfTheSpreadsLegs()
        {
            // The request sends leg prices 472=0 and 473=0, and the queued message must carry the
            // legs' LTPs instead.
            AssertOk(Comm(Order("CMQ", "2", "25=1|7=1905|11=1|12=6|14=1200|72=1|471=3|472=0|473=0|59=CMSPREAD")), "64=121|5022=Order Submitted for modification");

            Assert.Contains("|472=60000|473=61000|", QueueMessage("commqueue", "59=CMSPREAD"));
        }

        [Fact]
        public void OrderModificationAndCancellationReachTheGatewaysBook()
        {
            // The unique price 350017 lets the query below find this order's number.
            Comm(Order("CMR", "1", "7=1902|11=2|12=3|14=350017|72=1|471=1"));
            string strOrderNo = Host.Scalar("SELECT MAX(nOrderNo) FROM tbl_Orders WHERE nUserId = 1919 AND nPrice = 350017");

            AssertOk(Comm(Order("CMR", "2", "25=" + strOrderNo + "|7=1902|11=2|12=5|14=350019|72=1|471=1")), "64=121|5022=Order Submitted for modification");
            // Modification changes the gateway's row from quantity 3 and price 350017 to quantity
            // 5 and price 350019.
            Assert.Equal("5|350019", Host.Scalar("SELECT CONCAT(nQuantity, '|', nPrice) FROM tbl_Orders WHERE nOrderNo = @p0", strOrderNo));
            AssertOk(Comm(Order("CMR", "3", "25=" + strOrderNo + "|7=1902|11=2|12=5|14=350019|72=1|471=1")), "64=121|5022=Order Submitted for cancellation");
            // After cancellation the gateway's row is gone.
            Assert.Equal("0", Host.Scalar("SELECT COUNT(*) FROM tbl_Orders WHERE nOrderNo = @p0", strOrderNo));
        }

        [Fact]
        public void OrderOnADeadSessionOrRefusedByTheGatewayFails()
        {
            // The three requests fail for different reasons: a dead session, a token (1999) the
            // gateway refuses, and the cancellation of order number 1.
            JObject[] responses =
            {
                Comm(Order("CMQ", "1", "7=1901|11=1|12=10|14=50025|72=1|471=1", "dead-session")),
                Comm(Order("CMR", "1", "7=1999|11=1|12=10|14=50025|72=1|471=1")),
                Comm(Order("CMR", "3", "25=1|7=1901|11=1|12=10|14=50025|72=1|471=1"))
            };

            // Joining status and string checks both in one comparison for each response.
            Assert.All(responses, r => Assert.Equal("False|64=121|5022=Order Failed", (string)r["ResponseStatus"] + "|" + (string)r["ResponseString"]));
        }

        [Fact]
        public void MarketAndAuctionStatusAnswerEachSegment()
        {
            // Market status (64=110) answers segment|market type|status records joined by '$', and
            // auction status (64=265) answers segment|auction number|status.
            Assert.Contains("19|1|Open$19|2|Closed", (string)Comm("64=110|4=" + strToken + "|5015=CMQ")["ResponseString"]);
            Assert.Contains("19|CM1|OPEN", (string)Comm("64=265|4=" + strToken + "|5015=CMQ")["ResponseString"]);
            Assert.Equal(1, (int)Comm("64=110|4=dead-session|5015=CMQ")["ResponseCode"]);
        }

        [Fact]
        public void IndexInfoAnswersTheMainIndicesAndMoreIndexInfoTheAskedOnes()
        {
            // The request without a token answers 19000 and 26000 but not 1903; prices come back
            // with two decimals.
            AssertOk(Comm("64=1002|5015=CMQ"), "7=19000|8=73000.00|Open=72900.00|High=73100.00|Low=72800.00|Close=72950.00$" +
                "7=26000|8=22000.50|Open=21900.00|High=22100.00|Low=21850.00|Close=21950.00");
            // A 1=segment$7=token body asks for one index, here 1903.
            AssertOk(Comm("64=262|5015=CMQ|1=19$7=1903"), "7=1903|8=5000.00|Open=4990.00|High=5010.00|Low=4980.00|Close=4995.00");
        }

        [Fact]
        public void BestFiveAnswersTheDepthLevels()
        {
            // Each depth level becomes one '$'-joined record, in level order.
            AssertOk(Comm("64=127|1=19|7=1901|4=" + strToken + "|5015=CMQ"),
                "64=127|1=19|7=1901|Level=1|BuyQty=100|BuyPrice=50000|BuyOrders=3|SellQty=80|SellPrice=50050|SellOrders=2$" +
                "64=127|1=19|7=1901|Level=2|BuyQty=200|BuyPrice=49990|BuyOrders=5|SellQty=150|SellPrice=50060|SellOrders=4");
            JObject dead = Comm("64=127|1=19|7=1901|4=dead-session|5015=CMQ");
            Assert.False((bool)dead["ResponseStatus"]);
            Assert.Equal(1, (int)dead["ResponseCode"]);
        }

        [Fact]
        public void PositionConversionAndSmartOrderAreQueued()
        {
            // Position conversion (64=250) succeeds only under template CMQ, which queues it. CMR
            // and the unknown template NOSUCH both fail.
            Assert.True((bool)Comm("64=250|4=" + strToken + "|5015=CMQ|1=19|7=1901|12=5|59=CMPOSCONV")["ResponseStatus"]);
            Assert.NotNull(QueueMessage("commqueue", "59=CMPOSCONV"));
            Assert.False((bool)Comm("64=250|4=" + strToken + "|5015=CMR|1=19|7=1901|12=5|59=CMPOSCONV")["ResponseStatus"]);
            Assert.False((bool)Comm("64=250|4=" + strToken + "|5015=NOSUCH|1=19|7=1901|12=5|59=CMPOSCONV")["ResponseStatus"]);
            // Dead-session conversions use their own tag CMDEADCONV, so a message queued by
            // another call cannot satisfy the null check.
            Assert.Equal(1, (int)Comm("64=250|4=dead-session|5015=CMQ|1=19|7=1901|12=5|59=CMDEADCONV")["ResponseCode"]);
            Assert.Null(QueueMessage("commqueue", "59=CMDEADCONV"));

            // The smart-order log entry starts with the level-1 bid 50000 and offer 50050.
            Comm("64=259|4=" + strToken + "|5015=CMQ|1=19|7=1901|12=5|14=0|59=CMSOR");
            Assert.NotNull(QueueMessage("commqueue", "59=CMSOR"));
            Assert.StartsWith("BestBuy=50000|BestSell=50050|", Host.Scalar("SELECT sDetails FROM tbl_SORLogBook WHERE sDetails LIKE '%59=CMSOR%'"));
        }

        [Fact]
        public void MultiLegOrderPricesItsMarketLegsAndIsPlacedWholeOrNotAtAll()
        {
            // Legs are '$'-separated in tags 7, 11 and 14. The first leg's price 0 is filled with
            // 1906's LTP 60000, and the second keeps 61517. The subquery takes the user's two
            // newest 1906/1907 orders, and GROUP_CONCAT lists them oldest first.
            AssertOk(Comm("64=321|22=1|4=" + strToken + "|5015=CMR|397=1919|1=19|7=1906$1907|11=1$2|12=2|14=0$61517|471=5|72=2|59=1"), "64=121|5022=Order Submitted");
            Assert.Equal("1906|60000,1907|61517", Host.Scalar("SELECT GROUP_CONCAT(nToken, '|', nPrice ORDER BY nOrderNo) FROM " +
                "(SELECT nOrderNo, nToken, nPrice FROM tbl_Orders WHERE nUserId = 1919 AND nToken IN (1906, 1907) ORDER BY nOrderNo DESC LIMIT 2) o"));

            // The second leg's token 1999 is refused, and no order at the first leg's price 60013
            // remains, so no leg is placed alone.
            JObject refused = Comm("64=321|22=1|4=" + strToken + "|5015=CMR|397=1919|1=19|7=1906$1999|11=1$2|12=2|14=60013$61519|471=5|72=2|59=1");
            Assert.Equal("64=121|5022=Order Failed", (string)refused["ResponseString"]);
            Assert.Equal("0", Host.Scalar("SELECT COUNT(*) FROM tbl_Orders WHERE nUserId = 1919 AND nPrice = 60013"));

            // With a dead session, neither leg reaches tbl_Orders.
            Assert.Equal(1, (int)Comm("64=321|22=1|4=dead-session|5015=CMR|397=1919|1=19|7=1906$1907|11=1$2|12=2|14=60021$61521|471=5|72=2|59=1")["ResponseCode"]);
            Assert.Equal("0", Host.Scalar("SELECT COUNT(*) FROM tbl_Orders WHERE nUserId = 1919 AND nPrice = 60021"));
        }

        [Fact]
        public void InteractiveMessagesListTheGatewaysMessages()
        {
            // This order gives the gateway a message "accepted: Buy 7 CMSBIN at 50023" to list.
            Comm(Order("CMR", "1", "7=1901|11=1|12=7|14=50023|72=1|471=1"));

            JObject response = Comm("64=198|4=" + strToken + "|5015=CMQ|ForInteractiveMsg=true");
            Assert.True((bool)response["ResponseStatus"], (string)response["ResponseString"]);
            Assert.Contains("|Message=", (string)response["ResponseString"]);
            Assert.Contains("accepted: Buy 7 CMSBIN at 50023|TransactionDateTime=", (string)response["ResponseString"]);
            Assert.False((bool)Comm("64=198|4=dead-session|5015=CMQ")["ResponseStatus"]);
        }

        [Fact]
        public void MarginPlusAnswersTheSidesParametersAndThoseOfAnOption()
        {
            // The request ends in "368=", so each call appends the side ("B" or nothing) before
            // the session.
            const string Request = "7=1901|1=19|29=1919|31=EQ|32=|33=|34=|35=|399=|5015=CMQ|5052=0|5053=|368=";
            // Side B answers the 'B' row (20/1/5); no side answers the 'MP' row (25/2/6). Both
            // answers also carry the LTP 50025 as tag 8.
            AssertOk(Host.Post("CommDataFetcher.SubmitMarginPlus", Request + "B|4=" + strToken, "NET", ""), "MarginPct=20.00|SLMinPct=1.00|SLMaxPct=5.00|8=50025");
            AssertOk(Host.Post("CommDataFetcher.SubmitMarginPlus", Request + "|4=" + strToken, "NET", ""), "MarginPct=25.00|SLMinPct=2.00|SLMaxPct=6.00|8=50025");
            // The option answer echoes the instrument as tag 29 and gives the expiry 31DEC2026 as
            // tag 33.
            AssertOk(Host.Post("CommDataFetcher.GetMarginPlusParamForOptions", "7=1908|1=19|29=OPTIDX|31=31DEC2026|33=19|5015=CMQ|4=" + strToken, "NET", ""),
                "MarginPct=30.00|SLMinPct=3.00|SLMaxPct=9.00|29=OPTIDX|33=31DEC2026");

            Assert.Equal(1, (int)Host.Post("CommDataFetcher.SubmitMarginPlus", Request + "|4=dead-session", "NET", "")["ResponseCode"]);
            Assert.Equal(1, (int)Host.Post("CommDataFetcher.GetMarginPlusParamForOptions", "7=1908|1=19|29=OPTIDX|31=|33=19|5015=CMQ|4=dead-session", "NET", "")["ResponseCode"]);
        }

        [Fact]
        public void UploadFileQueuesTheGoodOrdersAndRejectsABadLine()
        {
            // Header fields come before '#', then one CSV line per order: segment, symbol, series,
            // side, quantity, price. The side X on the third line is rejected.
            JObject tables = Host.Tables(Host.Post("CommDataFetcher.UploadFile", "59=CMBULK|396=N|397=Y#19,CMSBIN,EQ,B,10,500.27\n19,CMTCS,EQ,S,5,3500\n19,CMTCS,EQ,X,5,3500"));

            Assert.Equal(new[] { "Queued", "Queued", "Rejected" }, tables["dtFileOrders"].Select(r => (string)r["Status"]));
            Assert.Equal("Invalid buy/sell", (string)tables["dtFileOrders"][2]["Remarks"]);
            Assert.Equal("3|2|1", string.Join("|", new[] { "TotalOrders", "ValidOrders", "InvalidOrders" }.Select(c => (string)tables["dtHeader"][0][c])));
            // The bulk message resolves CMSBIN to token 1901 and side B to 11=1.
            Assert.Contains("|7=1901|11=1|12=10|14=500.27", QueueMessage("bulkorderqueue", "59=CMBULK|1=19|7=1901"));
            // A body with no order lines fails.
            Assert.False((bool)Host.Post("CommDataFetcher.UploadFile", "59=CMBULK|396=N|397=Y# ")["ResponseStatus"]);
        }

        [Fact]
        public void WriteRequestToQueueWritesTheQueueOrPostsToTheGateway()
        {
            // A FormatName queue path writes the request unchanged into the commqueue folder, and
            // 0 means success.
            Assert.Equal(0, (int)Host.PostRaw("QueueHandler.WriteRequestToQueue", "64=121|59=CMDIRECT", "FormatName:DIRECT=TCP:127.0.0.1\\private$\\commqueue"));
            Assert.Equal("64=121|59=CMDIRECT", QueueMessage("commqueue", "59=CMDIRECT"));

            string strGateway = "http://127.0.0.1:8080/stubs/OrderGateway.ashx";
            Assert.Equal(0, (int)Host.PostRaw("QueueHandler.WriteRequestToQueue", "64=121|22=1|397=1919|1=19|7=1902|11=1|12=1|14=350029", strGateway));
            Assert.Equal("1", Host.Scalar("SELECT COUNT(*) FROM tbl_Orders WHERE nUserId = 1919 AND nPrice = 350029"));
            Assert.Equal(1, (int)Host.PostRaw("QueueHandler.WriteRequestToQueue", "64=121|22=1|397=1919|1=19|7=1902|11=1|12=0|14=350031", strGateway));
        }
    }
}
