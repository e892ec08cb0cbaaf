/*
 * xUnit tests that call EQSIPDataFetcher through a Host test harness using pipe-separated
 * tag=value request strings. The constructor seeds one user, two scrips with last traded prices
 * and one holiday, removes that user's earlier SIP orders, message-log rows and queued notice
 * files, and logs in to get the session token and transaction id that Post sends by default. Save
 * submits an order and reads back the newest SIP id for its basket, which most tests then use to
 * query order books, change status or check details. Assertions compare response text, rows read
 * with Host.Scalar, and notice files found in the eBuzz SIP queue directory.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>Equity SIP: settings, frequencies, order entry and its checks, order books, status changes, details, scrips, LTPs, holidays (EQSIPDataFetcher.cs).</summary>
    public class EQSIPTests
    {
        /// <summary>
        /// Base request prefix naming the test user, group and template T1; other tests append
        /// order or filter fields.
        /// </summary>
        private const string User = "67=EQ20U1|396=EQ20G|5015=T1";
        /// <summary>
        /// Request prefix used for the eDiet product, which carries the user and group in extra
        /// tags as well.
        /// </summary>
        private const string DietUser = "67=EQ20U1|396=EQ20G|5601=EQ20U1|5602=EQ20G";
        /// <summary>
        /// Same date as the seeded non-business day, written in the dd-MM-yyyy form the order entry
        /// takes.
        /// </summary>
        private const string Holiday = "25-12-2099";
        private readonly string strToken;
        private readonly string strTransactionId;
        /// <summary>
        /// A start date a week ahead keeps saved orders in the future and off the seeded 2099
        /// holiday.
        /// </summary>
        private readonly string strStartDate = DateTime.Today.AddDays(7).ToString("dd-MM-yyyy");

        public EQSIPTests()
        {
            Host.AddUser("EQ20U1", "EQ20G", "pw", "SIP User");
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName) VALUES (1, 92001, 'EQ20ALPHA', 'EQ', 'EQUITIES'), (1, 92002, 'EQ20BETA', 'EQ', 'EQUITIES')");
            // Prices are stored scaled by the decimal locator, so 123450 with locator 100 reads as
            // 1234.50, which LastTradedPriceInRupees expects.
            Host.Sql("REPLACE INTO tbl_MarketWatch (nMarketSegmentId, nToken, sSymbol, sSeries, nDecimalLocator, nLastTradedPrice) VALUES (1, 92001, 'EQ20ALPHA', 'EQ', 100, 123450), (1, 92002, 'EQ20BETA', 'EQ', 100, 5025)");
            Host.Sql("REPLACE INTO tbl_EQSIPNonBusinessDays (dtNonBusinessDate, sDescription) VALUES ('2099-12-25', 'EQ20 holiday')");
            // Details are deleted first because the join needs the parent order rows to find them.
            Host.Sql("DELETE d FROM tbl_EQSIPOrderDetails d JOIN tbl_EQSIPOrders o ON o.sSIPId = d.sSIPId WHERE o.sUserId = 'EQ20U1'");
            Host.Sql("DELETE FROM tbl_EQSIPOrders WHERE sUserId = 'EQ20U1'");
            Host.Sql("DELETE FROM tbl_EQSIPMessageLog WHERE sEbuzzMsg LIKE '%|EQ20U1|EQ20G|%'");
            // Stale notice files for this user are removed so that QueueMessage only finds notices
            // written by the current test.
            foreach (FileInfo file in Queue().Where(f => File.ReadAllText(f.FullName).Contains("|EQ20U1|EQ20G|")))
            {
                file.Delete();
            }
            // The login response supplies the token (key "4") and transaction id (key "5055") used
            // by every later Post.
            var login = Host.Login("EQ20U1", "EQ20G", "pw");
            strToken = login["4"];
            strTransactionId = login["5055"];
        }

        /// <summary>A job taking (request, session, encrypted, product, transaction id).</summary>
        private JObject Post(string strOp, string strRequest, string strProduct = "NET", string strSession = null, string strTxn = null)
        {
            // Session and transaction id fall back to the constructor's login, so tests override
            // them only to test refusals.
            return Host.Post("EQSIPDataFetcher." + strOp, strRequest, strSession ?? strToken, "false", strProduct, strTxn ?? strTransactionId);
        }

        private static string Text(JObject response)
        {
            return (string)response["ResponseString"];
        }

        /// <summary>Saves a SIP in EQ20ALPHA (quantity) or EQ20BETA (value) and answers the response and the new SIP id.</summary>
        private string Save(string strBasket, string strOrder, out JObject response, string strStartDate = null)
        {
            // Adds the start date, instalment count and basket name to the order fields; the fixed
            // tail is the same for every saved order.
            response = Post("SaveEQSIPOrderDetails", User + strOrder + "|5611=" + (strStartDate ?? this.strStartDate) + "|5612=12|5613=1|5614=" + strBasket + "|5620=10.0.0.1|5622=D");
            // The newest row for the basket is read back, and the refusal tests expect an empty
            // string when no order was saved.
            return Host.Scalar("SELECT sSIPId FROM tbl_EQSIPOrders WHERE sUserId = 'EQ20U1' AND sBasketName = @p0 ORDER BY nId DESC LIMIT 1", strBasket);
        }

        /// <summary>
        /// A quantity order of 10 EQ20ALPHA as an Investment, with a weekly frequency.
        /// </summary>
        private const string Alpha = "|7=92001|31=EQ20ALPHA|1=NSEEQ|32=EQ|5604=1|5621=Investment|5605=1234.50|5606=1|5607=10|5608=1300|5603=2|5609=1";
        /// <summary>
        /// A value order of 5000 in EQ20BETA as a Withdrawal, with a monthly frequency on date 15.
        /// </summary>
        private const string Beta = "|7=92002|31=EQ20BETA|1=NSEEQ|32=EQ|5604=2|5621=Withdrawal|5605=50.25|5606=2|5607=5000|5603=4|5618=2|5617=15";
        /// <summary>
        /// Order book filter fields shared by the book requests.
        /// </summary>
        private const string Book = "|5623=0|5613=0|5604=0|5624=|5625=|5626=1";

        /// <summary>The notices of the eBuzz SIP queue.</summary>
        private static FileInfo[] Queue()
        {
            DirectoryInfo queue = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/ebuzzeqsip"));
            // A missing queue directory yields no files instead of an exception.
            return queue.Exists ? queue.GetFiles() : new FileInfo[0];
        }

        private static string QueueMessage(string strContent)
        {
            // Returns the text of the first queued notice containing the given fragment, or null
            // when none does.
            return Queue().Select(f => File.ReadAllText(f.FullName)).FirstOrDefault(x => x.Contains(strContent));
        }

        [Fact]
        public void SettingsListTransactionTypesAndFrequencies()
        {
            string strText = Text(Post("GetSettingDetails", User));
            Assert.Contains("|Investment|", strText);
            Assert.Contains("|Withdrawal|", strText);
            Assert.Contains("4|Monthly|", strText);
        }

        [Fact]
        public void FrequencyDetailsOfWeekly()
        {
            string strText = Text(Post("GetFrequencyDetails", User + "|5603=2"));
            Assert.Contains("2|DAY|1|Monday|", strText);
            // Weekly frequency details list days only, with no week-based options.
            Assert.DoesNotContain("WEEK", strText);
        }

        [Fact]
        public void SavedInvestmentAndWithdrawalComeBackInTheBookWithANotice()
        {
            JObject response;
            string strAlpha = Save("EQ20INV", Alpha, out response);
            Assert.True((bool)response["ResponseStatus"]);
            Assert.Equal("Systematic order request submitted successfully.", Text(response));
            string strBeta = Save("EQ20WDL", Beta, out response);
            Assert.True((bool)response["ResponseStatus"]);
            string strBook = Text(Post("GetSystematicOrderBook", User + Book));
            // Alpha is shown as a quantity order on every Monday, Beta as a value order on date
            // 15; both are still Pending.
            Assert.Contains(strAlpha + "|EQ20INV|EQ20ALPHA|Pending|Investment|Equity|Quantity|Weekly|Every Monday|12|", strBook);
            Assert.Contains(strBeta + "|EQ20WDL|EQ20BETA|Pending|Withdrawal|Equity|Value|Monthly|Date 15|12|", strBook);
            // The withdrawal notice is written as a file in the queue.
            Assert.NotNull(QueueMessage("1|EQ20U1|EQ20G|Withdrawal|EQ20BETA|Value|5000|"));
            // The investment notice is recorded once in the message log rather than looked up in
            // the queue.
            Assert.Equal("1", Host.Scalar("SELECT COUNT(*) FROM tbl_EQSIPMessageLog WHERE sEbuzzMsg LIKE '1|EQ20U1|EQ20G|Investment|EQ20ALPHA|Quantity|10|%'"));
        }

        [Fact]
        public void OrderBookFilters()
        {
            string strText = Text(Post("GetSystematicOrderBookFilter", User));
            Assert.Contains("1|Equity|", strText);
            Assert.Contains("5|CAA_Stopped|", strText);
            Assert.Contains("2|Start Date|", strText);
        }

        [Fact]
        public void OrderBookValuesTradesAtTheLastPrice()
        {
            JObject response;
            string strSIPId = Save("EQ20VAL", Alpha, out response);
            Host.Sql("INSERT INTO tbl_EQSIPOrderDetails (sSIPId, nInstallmentNo, sSymbol, sExchangeName, nOrderQty, nTradedQty, nTradedPrice, nAmount) VALUES (@p0, 1, 'EQ20ALPHA', 'NSE', 10, 10, 120000, 1200000)", strSIPId);
            // Traded 10 at 120000, stored in hundredths, gives 12000.00 invested; 10 at the
            // 1234.50 LTP gives 12345.00, a gain of 345.00.
            Assert.Contains("|12000.00|12345.00|345.00|", Text(Post("GetSystematicOrderBook", User + Book)));
        }

        [Fact]
        public void StatusChangesPauseResumeAndCancel()
        {
            JObject response;
            string strSIPId = Save("EQ20STS", Alpha, out response);
            string strChange = User + "|5619=" + strSIPId + "|5623=0|5629=0|5630=0|5626=1|5604=1|5606=1|5607=10|31=EQ20ALPHA|5613=";
            Host.AddUser("EQ20U2", "EQ20G", "pw", "Other User");
            // Another user's request to change this SIP is refused.
            Assert.False((bool)Post("ModifyOrderStatus", strChange.Replace("67=EQ20U1", "67=EQ20U2") + "3", "NET", Host.Login("EQ20U2", "EQ20G", "pw")["4"])["ResponseStatus"]);
            // The refused change leaves status 1 and the original modifier in place.
            Assert.Equal("1|EQ20U1", Host.Scalar("SELECT CONCAT(nStatus, '|', sModifiedBy) FROM tbl_EQSIPOrders WHERE sSIPId = @p0", strSIPId));
            // Status value 3 stops the SIP, and the notice sent for it starts with 5.
            Assert.Contains(strSIPId + "|EQ20STS|EQ20ALPHA|Stopped|", Text(Post("ModifyOrderStatus", strChange + "3")));
            Assert.StartsWith("5|EQ20U1|EQ20G|1|EQ20ALPHA|Quantity|10|", QueueMessage("|" + strSIPId + "|"));
            // Status value 4 resumes to Running and 2 cancels; the cancel notice starts with 4.
            Assert.Contains(strSIPId + "|EQ20STS|EQ20ALPHA|Running|", Text(Post("ModifyOrderStatus", strChange + "4")));
            Assert.Contains(strSIPId + "|EQ20STS|EQ20ALPHA|Cancelled|", Text(Post("ModifyOrderStatus", strChange + "2")));
            Assert.NotNull(QueueMessage("4|EQ20U1|EQ20G|1|EQ20ALPHA|Quantity|10|"));
        }

        [Fact]
        public void DetailedOrderBookListsInstalments()
        {
            JObject response;
            string strSIPId = Save("EQ20DET", Alpha, out response);
            Host.Sql("INSERT INTO tbl_EQSIPOrderDetails (sSIPId, nInstallmentNo, sSymbol, sExchangeName, nOrderQty, nTradedQty, nTradedPrice, nAmount, sRemarks) VALUES (@p0, 1, 'EQ20ALPHA', 'NSE', 10, 10, 120000, 1200000, 'Traded')", strSIPId);
            string strText = Text(Post("GetSystematicDetailedOrderBook", User + "|5619=" + strSIPId + "|5628=0"));
            Assert.Contains(strSIPId + "|EQ20DET|Investment|Weekly|12|", strText);
            Assert.Contains("|EQ20ALPHA|NSE|10|10|", strText);
            // The stored price 120000 and amount 1200000 come back divided by 100 as 1200.00 and
            // 12000.00.
            Assert.Contains("|Traded|1200.00|12000.00|", strText);
            Host.AddUser("EQ20U2", "EQ20G", "pw", "Other User");
            string strOther = Host.Login("EQ20U2", "EQ20G", "pw")["4"];
            // Both detail calls refuse a SIP that belongs to another user.
            Assert.False((bool)Post("GetSystematicDetailedOrderBook", User.Replace("EQ20U1", "EQ20U2") + "|5619=" + strSIPId + "|5628=0", "NET", strOther)["ResponseStatus"]);
            Assert.False((bool)Post("GetSIPRequestDetails", User.Replace("EQ20U1", "EQ20U2") + "|5619=" + strSIPId + "|5628=0", "NET", strOther)["ResponseStatus"]);
        }

        [Fact]
        public void RequestDetailsInRupees()
        {
            JObject response;
            string strSIPId = Save("EQ20REQ", Beta, out response);
            // The withdrawal's price 50.25 and value 5000 come back as saved, in rupees.
            Assert.Contains(strSIPId + "|EQ20REQ|EQ20BETA|EQ|92002|1|Withdrawal|50.25|0|5000|2|Monthly|12|", Text(Post("GetSIPRequestDetails", User + "|5619=" + strSIPId + "|5628=0")));
        }

        [Fact]
        public void ScripSymbolsOfASegment()
        {
            // Scrips matching the symbol prefix are joined with '$' between records.
            Assert.Equal("1|92001|EQ20ALPHA|EQ|EQUITIES$1|92002|EQ20BETA|EQ|EQUITIES", Text(Post("GetScripSymbols", User + "|1=NSEEQ|31=EQ20|32=EQ")));
        }

        [Fact]
        public void LastTradedPriceInRupees()
        {
            // 123450 over the locator of 100 gives 1234.50.
            Assert.Equal("1234.50", Text(Post("GetLTPDetails", User + "|1=NSEEQ|7=92001")));
        }

        [Fact]
        public void OtherProductChecksItsSessionByTransactionId()
        {
            JObject response;
            string strSIPId = Save("EQ20DIET", Alpha, out response);
            // With the eDiet product the session is checked by transaction id, and the book
            // includes its header row and the saved SIP.
            Assert.Contains("|SIP Unique ID|", Text(Post("GetSystematicOrderBook", DietUser + Book, "eDiet")));
            Assert.Contains(strSIPId + "|EQ20DIET|", Text(Post("GetSystematicOrderBook", DietUser + Book, "eDiet")));
            // An unknown transaction id is refused for this product.
            Assert.False((bool)Post("GetSystematicOrderBook", DietUser + Book, "eDiet", strTxn: "EQ20NOTXN")["ResponseStatus"]);
        }

        [Fact]
        public void DeadSessionIsRefused()
        {
            JObject response = Post("GetSettingDetails", User, strSession: "EQ20DEAD");
            Assert.False((bool)response["ResponseStatus"]);
            // An unknown session is refused with response code 1 and a log-in message.
            Assert.Equal(1, (int)response["ResponseCode"]);
            Assert.Equal("Session expired. Please log in again.", Text(response));
        }

        [Theory]
        [InlineData(Alpha, Holiday, "Start date should not be a holiday")]
        [InlineData("|7=92099|31=EQ20NONE|1=NSEEQ|32=EQ|5604=1|5605=10|5606=1|5607=10|5603=1", null, "Invalid Scrip")]
        [InlineData("|7=92001|31=EQ20ALPHA|1=NSEEQ|32=EQ|5604=1|5605=10|5606=1|5607=1.5|5603=1", null, "Quantity should not contain decimal")]
        public void OrderEntryChecksRefuseTheOrder(string strOrder, string strStartDate, string strMessage)
        {
            JObject response;
            // Each invalid order is refused and no row is saved, so Save finds no SIP id.
            Assert.Equal(string.Empty, Save("EQ20BAD", strOrder, out response, strStartDate));
            Assert.False((bool)response["ResponseStatus"]);
            Assert.Equal(strMessage, Text(response));
        }

        [Fact]
        public void ChecksOfTheOrderEntry()
        {
            string strTemplate = "{\"TemplateId\":\"T1\",\"OMConString\":\"om\"}";
            // The symbol match ignores case, and a symbol that belongs to another token is
            // refused.
            Assert.True((bool)Host.PostRaw("EQSIPDataFetcher.IsValidScrip", "1", "92001", "eq20alpha", "om"));
            Assert.False((bool)Host.PostRaw("EQSIPDataFetcher.IsValidScrip", "1", "92001", "EQ20BETA", "om"));
            // An empty string from ValidateOrderEntry means the order passed every check.
            Assert.Equal("", (string)Host.PostRaw("EQSIPDataFetcher.ValidateOrderEntry", "92001", "1", "EQ", "EQ20ALPHA", "10", "1", "10", "", "1", "0", "0",
                strStartDate, "12", "1", "B", "", "", "", "", "1", strTemplate, ""));
            Assert.Equal("Start date should not be a holiday", (string)Host.PostRaw("EQSIPDataFetcher.ValidateOrderEntry", "92001", "1", "EQ", "EQ20ALPHA", "10", "1", "10", "", "1", "0", "0",
                Holiday, "12", "1", "B", "", "", "", "", "1", strTemplate, ""));
        }

        [Fact]
        public void HolidayMovesToTheNextBusinessDay()
        {
            // A holiday moves to the next day; a business day comes back unchanged.
            Assert.Equal(new DateTime(2099, 12, 26), (DateTime)Host.PostRaw("EQSIPDataFetcher.GetHolidaysStatus", "2099-12-25"));
            Assert.Equal(new DateTime(2099, 12, 24), (DateTime)Host.PostRaw("EQSIPDataFetcher.GetHolidaysStatus", "2099-12-24"));
            Assert.Contains(Host.PostRaw("EQSIPDataFetcher.GetNonBusinessDays"), x => (string)x["sDescription"] == "EQ20 holiday");
        }

        [Fact]
        public void DateAndSegmentConversions()
        {
            // The first two date parts swap places, so 12-05-2026 becomes 05-12-2026.
            Assert.Equal("05-12-2026", (string)Host.PostRaw("EQSIPDataFetcher.ConvertToNormalDate", "12-05-2026"));
            Assert.Equal("512", (string)Host.PostRaw("EQSIPDataFetcher.ConvertToMappedSegmentId", "15"));
            Assert.Equal(8, (int)Host.PostRaw("EQSIPDataFetcher.GetMarketSegmentId", "BSEEQ"));
        }

        [Fact]
        public void MessageLogKeepsEachNotice()
        {
            Host.Sql("DELETE FROM tbl_EQSIPMessageLog WHERE sSIPId LIKE 'EQ20LOG%'");
            // One call with an XML list of two SIP elements stores one log row per element.
            Host.PostRaw("EQSIPDataFetcher.LogMessage", "<EQSIPList><SIP sSIPId=\"EQ20LOG1\" dtMessageDateTime=\"2026-12-13 10:00:00\" sEbuzzMsg=\"a|b\" sMsgType=\"Test\"/>"
                + "<SIP sSIPId=\"EQ20LOG2\" dtMessageDateTime=\"2026-12-13 10:00:01\" sEbuzzMsg=\"c|d\" sMsgType=\"Test\"/></EQSIPList>");
            // Ordering by SIP id makes the concatenated messages come back in a fixed order.
            Assert.Equal("a|b,c|d", Host.Scalar("SELECT GROUP_CONCAT(sEbuzzMsg ORDER BY sSIPId) FROM tbl_EQSIPMessageLog WHERE sSIPId LIKE 'EQ20LOG%'"));
        }
    }
}
