/*
 * Drives the DataFetcher jobs for risk limits, order messages, broker info, market reports,
 * histories, funds, cipher, password reset and settings, account unlock, links, indices, charts
 * and the session check through Host against a shared database. Each test asserts on the answered
 * tables and strings, and often on the rows the job stored. The constructor seeds two users, their
 * tokens, limits, scrips, quotes and fund rows, then logs I9T1 in, and Post and Chart run jobs
 * under that session unless a test passes another. The string I9DEAD is used as a session id that
 * no login issued, and jobs given it are expected to refuse with ResponseCode 1.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>Limits, reports, funds, passwords, cipher, links, indices, charts and the session check (DataFetcher.LimitsMarketMovementAndHistory.cs, DataFetcher.PasswordsLinksAndCharts.cs).</summary>
    public class LimitPasswordTests
    {
        /// <summary>
        /// Request prefix naming user I9T1 in group I9TG. The trailing pipe lets a test append
        /// further tag=value pairs directly, without adding a separator of its own.
        /// </summary>
        private const string Account = "67=I9T1|396=I9TG|5601=C|5015=T1|";
        /// <summary>
        /// Session taken from the constructor's login. Post and Chart use it whenever a test passes
        /// no other session.
        /// </summary>
        private readonly string strToken;

        /// <summary>
        /// xUnit builds a new instance for each test, so this seeding runs again before every test.
        /// REPLACE INTO overwrites a row with the same key instead of failing on the duplicate,
        /// which lets the same rows be written on every run.
        /// </summary>
        public LimitPasswordTests()
        {
            Host.AddUser("I9T1", "I9TG", "pw1", "Limits One");
            Host.AddUser("I9T2", "I9TG", "pw2", "Limits Two");
            // Clearing the password history gives the reset and settings tests a known list of
            // recent passwords to check against.
            Host.Sql("DELETE FROM tbl_PasswordHistory WHERE sUserId IN ('I9T1', 'I9T2')");
            // I9T1 and I9T2 get different vendor ids so that UnlockAccount is tried with both.
            // I9T2 also gets status 0, which ResetPassword answers with "The user is not active."
            Host.Sql("UPDATE tbl_Users SET sVendorId = '3' WHERE sUserId = 'I9T1'");
            Host.Sql("UPDATE tbl_Users SET sVendorId = '1', nStatus = 0 WHERE sUserId = 'I9T2'");
            // Both tokens start with status 0, so the unlock test can see each of them change to
            // 1.
            Host.Sql("REPLACE INTO tbl_SLATokens (sUserId, sGroupId, nVendorId, nTokenStatus, nAuthStatus, sTokenId) VALUES " +
                "('I9T1', 'I9TG', 3, 0, 1, 'I9TK1'), ('I9T2', 'I9TG', 1, 0, 0, 'I9TK2')");
            // NSE has two limits, 1000 with 200 used and 500 with 100 used. BSE has one limit of
            // 300 with nothing used. GetLimitsSet totals these per exchange.
            Host.Sql("REPLACE INTO tbl_RMSLimitsSet (sAccount, sTMCode, sExchange, nMarketSegmentId, sLimitName, fLimit, fUtilized) VALUES " +
                "('I9T1', 'I9TG', 'NSE', 1, 'Cash', 1000, 200), ('I9T1', 'I9TG', 'NSE', 2, 'Margin', 500, 100), ('I9T1', 'I9TG', 'BSE', 3, 'Cash', 300, 0)");
            // Two equity scrips with previous closes of 100 and 200, and two I9TFUT futures that
            // differ only in expiry. The continuous chart test reads the two futures.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, dExpiryDate, nPrevClose) VALUES (1, 90921, 'I9TAAA', 'EQ', NULL, 100), " +
                "(1, 90922, 'I9TBBB', 'EQ', NULL, 200), (2, 90923, 'I9TFUT', 'FUT', '2026-12-24', 0), (2, 90924, 'I9TFUT', 'FUT', '2027-01-28', 0)");
            // I9TAAA trades at 110 against its previous close of 100, on volume 5000. I9TBBB
            // trades at 190 against 200, on volume 800. The market report test relies on both
            // moves.
            Host.Sql("REPLACE INTO tbl_MarketQuotes (nMarketSegmentId, nToken, nExchange, fLTP, nVolume) VALUES (1, 90921, 1, 110, 5000), (1, 90922, 1, 190, 800)");
            // Four fund rows in sequence: trading power 5000, deposit 4000, utilization 1200 and
            // 3800 for trading. GetFundsSummary picks its TF value from either of the first two
            // rows.
            Host.Sql("REPLACE INTO tbl_RMSFunds (sAccount, sTMCode, nPeriodicity, nSequence, sDescription, fTotal) VALUES ('I9T1', 'I9TG', 1, 1, 'Total Trading Power Limit', 5000), " +
                "('I9T1', 'I9TG', 1, 2, 'Total Deposit', 4000), ('I9T1', 'I9TG', 1, 3, 'Total Utilization', 1200), ('I9T1', 'I9TG', 1, 4, 'For Trading', 3800)");
            // Item "4" of the login answer is kept as the session for the jobs below.
            strToken = Host.Login("I9T1", "I9TG", "pw1")["4"];
        }

        /// <summary>A job of (request, session, encrypted, product, transaction id).</summary>
        private JObject Post(string strOp, string strRequest, string strSession = null)
        {
            // A null session falls back to the logged-in one, so tests pass a session only when
            // trying a dead one.
            return Host.Post(strOp, strRequest, strSession ?? strToken, "false", "NET", "");
        }

        [Fact]
        public void LimitsSetAsksTheRiskServerAndAnswersTheExchangesTotalsOrTheirLimits()
        {
            // Each run builds a fresh account number, so the queue check below can find this run's
            // file among the files left by earlier runs.
            string strAccountNumber = "I9Q" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Expected per exchange is limit minus used, summed over its rows. NSE gives
            // (1000-200)+(500-100)=1200 and BSE gives 300-0=300. BSE is expected first.
            JArray rows = Host.Rows(Post("DataFetcher.GetLimitsSet", Account + "5602=" + strAccountNumber + "|5016=10.0.0.1|EA=NSE,BSE"), "dtLimitSet");
            Assert.Equal(new[] { "BSE:300.00", "NSE:1200.00" }, rows.Select(x => x["sExchange"] + ":" + ((decimal)x["fAvailable"]).ToString("0.00")));
            // The risk-server queue folder is reached by going four levels up from the folder of
            // the test binaries.
            string strQueue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/rmsqueue");
            // The job must have written a queue file whose text starts with the user, the group
            // and this run's account number.
            Assert.Contains(Directory.GetFiles(strQueue), x => File.ReadAllText(x).StartsWith("64=10|67=I9T1|396=I9TG|397=C|4=" + strAccountNumber + "|"));
            // With LT=2 and only NSE requested, the rows are expected to be NSE's limit names,
            // Cash and Margin, rather than per-exchange totals.
            rows = Host.Rows(Post("DataFetcher.GetLimitsSet", Account + "5602=A1|5016=10.0.0.1|EA=NSE|LT=2"), "dtLimitSet");
            Assert.Equal(new[] { "Cash", "Margin" }, rows.Select(x => (string)x["sLimitName"]));
        }

        [Fact]
        public void LimitsSetDetailsAnswerTheLimitsOfTheExchangesOrADeadSession()
        {
            // Only BSE is requested, so the single expected row is segment 3 with its limit of
            // 300.
            JArray rows = Host.Rows(Post("DataFetcher.GetLimitsSetDetails", Account + "5602=A1|5016=10.0.0.1|EA=BSE"), "dtLimitSet");
            Assert.Equal("3:300.00", rows.Single()["nMarketSegmentId"] + ":" + ((decimal)rows.Single()["fLimit"]).ToString("0.00"));
            // Same request as above, but under a session that no login issued.
            JObject dead = Post("DataFetcher.GetLimitsSetDetails", Account + "5602=A1|5016=10.0.0.1|EA=BSE", "I9DEAD");
            Assert.False((bool)dead["ResponseStatus"]);
            Assert.Equal(1, (int)dead["ResponseCode"]);
        }

        [Fact]
        public void OrderMessagesAnswerTheLatestBuyAndSellMessagesAfterTheLastSeen()
        {
            // Keeps the highest message id from before this test's inserts. Passing it as
            // nLastUpdated keeps rows from other tests out of the exact comparison below.
            string strLast = Host.Scalar("SELECT IFNULL(MAX(nMessageId), 0) FROM tbl_OrderMessages");
            // Inserts two plain buys, then a plain sell, then one buy with bInteractive set.
            Host.Sql("INSERT INTO tbl_OrderMessages (nBuySell, sMessage, bInteractive) VALUES (1, 'I9T buy A', 0), (1, 'I9T buy B', 0), (2, 'I9T sell A', 0), (1, 'I9T buy I', 1)");
            // Expected are the later buy B, not buy A, together with the one sell. The interactive
            // buy is left out.
            JArray rows = Host.Rows(Post("DataFetcher.GetOrderMessages", "5611=1|5612=5|5016=1|5015=T1|nLastUpdated=" + strLast), "dtOrderMessages");
            Assert.Equal(new[] { "I9T buy B", "I9T sell A" }, rows.Select(x => (string)x["Message Details"]));
            // With ForInteractiveMsg=true, the interactive buy must be the only row starting with
            // I9T. The prefix filter skips other rows of the shared table.
            rows = Host.Rows(Post("DataFetcher.GetOrderMessages", "5015=T1|ForInteractiveMsg=true|nLastUpdated=" + strLast), "dtOrderMessages");
            Assert.Equal("I9T buy I", (string)rows.Single(x => ((string)x["Message Details"]).StartsWith("I9T"))["Message Details"]);
        }

        [Fact]
        public void BrokerInfoAnswersTheBrokersRowsOrADeadSession()
        {
            // Two broker rows with I9TX exchanges. The prefix filter below ignores any other rows
            // of the shared table.
            Host.Sql("REPLACE INTO tbl_BrokerInfo (sExchange, sBrokerName, sMemberCode) VALUES ('I9TX1', 'I9T Broker', 'M1'), ('I9TX2', 'I9T Broker', 'M2')");
            // This job takes the session where other jobs take a request string.
            JArray rows = Host.Rows(Host.Post("DataFetcher.GetBrokerInfo", strToken, "T1", "NET", ""), "dtBrokerInfo");
            Assert.Equal(new[] { "M1", "M2" }, rows.Where(x => ((string)x["sExchange"]).StartsWith("I9TX")).Select(x => (string)x["sMemberCode"]));
            Assert.Equal(1, (int)Host.Post("DataFetcher.GetBrokerInfo", "I9DEAD", "T1", "NET", "")["ResponseCode"]);
        }

        [Fact]
        public void MarketReportsAnswerTheMovementTheMostActiveAndTheTopGainersAndLosers()
        {
            // Of the two quoted I9T scrips, only I9TAAA is expected here, the one that rose and
            // traded 5000.
            JArray rows = Host.Rows(Post("DataFetcher.GetMarketMovement", "5604=1|1=1|5605=1000|5015=T1"), "dtMarketMovement");
            Assert.Equal("I9TAAA", (string)rows.Single(x => ((string)x["sSymbol"]).StartsWith("I9T"))["sSymbol"]);
            // This job takes no arguments. I9TAAA, with volume 5000, is expected ahead of I9TBBB,
            // with 800.
            rows = Host.Rows(Host.Post("DataFetcher.GetMostActiveSecurities"), "dtMostActiveSecurities");
            Assert.Equal(new[] { "I9TAAA", "I9TBBB" }, rows.Select(x => (string)x["sSymbol"]).Where(x => x.StartsWith("I9T")));
            // I9TAAA rose 10 from its previous close and is expected as a gainer, G. I9TBBB fell
            // 10 and is expected as a loser, L.
            rows = Host.Rows(Host.Post("DataFetcher.GetTopGainersLosers"), "dtTopGainersLosers");
            Assert.Contains(rows, x => (string)x["sType"] == "G" && (string)x["sSymbol"] == "I9TAAA");
            Assert.Contains(rows, x => (string)x["sType"] == "L" && (string)x["sSymbol"] == "I9TBBB");
        }

        [Fact]
        public void ConnectionInfoAnswersTheUsersLiveSessions()
        {
            // The constructor's login gives I9T1 at least one live session. Every row answered
            // must belong to that user.
            JArray rows = Host.Rows(Post("DataFetcher.GetMyConnectionInfo", "67=I9T1|396=I9TG|5015=T1"), "dtMyConnectionInfo");
            Assert.NotEmpty(rows);
            Assert.All(rows, x => Assert.Equal("I9T1", (string)x["sUserId"]));
        }

        [Fact]
        public void HistoriesAnswerTheTradesAndOrdersOfTheDaysAndFilters()
        {
            // Four trades: two on NSE within the requested days, 909203 on BSE, and 909204 on a
            // day after the range.
            Host.Sql("REPLACE INTO tbl_TradeHistory (nTradeNo, nOrderNo, sAccount, sTMCode, sExchange, nMarketSegmentId, nToken, sSymbol, nBuySell, nQuantity, fPrice, dTradeTime) VALUES " +
                "(909201, 909301, 'I9T1', 'I9TG', 'NSE', 1, 90921, 'I9TAAA', 1, 10, 105, '2026-11-01 10:00:00'), " +
                "(909202, 909302, 'I9T1', 'I9TG', 'NSE', 1, 90922, 'I9TBBB', 2, 5, 195, '2026-11-03 11:00:00'), " +
                "(909203, 909303, 'I9T1', 'I9TG', 'BSE', 3, 90925, 'I9TCCC', 1, 1, 50, '2026-11-03 12:00:00'), " +
                "(909204, 909304, 'I9T1', 'I9TG', 'NSE', 1, 90921, 'I9TAAA', 1, 2, 107, '2026-11-04 09:00:00')");
            // Orders 909301 and 909302 are Traded on NSE. 909305 is Cancelled.
            Host.Sql("REPLACE INTO tbl_OrderHistory (nOrderNo, sAccount, sTMCode, sExchange, nMarketSegmentId, nToken, sSymbol, nBuySell, nQuantity, fPrice, sStatus, dOrderTime) VALUES " +
                "(909301, 'I9T1', 'I9TG', 'NSE', 1, 90921, 'I9TAAA', 1, 10, 105, 'Traded', '2026-11-01 09:59:00'), " +
                "(909302, 'I9T1', 'I9TG', 'NSE', 1, 90922, 'I9TBBB', 2, 5, 195, 'Traded', '2026-11-03 10:59:00'), " +
                "(909305, 'I9T1', 'I9TG', 'NSE', 1, 90922, 'I9TBBB', 1, 5, 180, 'Cancelled', '2026-11-03 11:30:00')");
            // The from and to days are written with $ separators here. 909203 must drop out as BSE
            // and 909204 as outside the range.
            JArray rows = Host.Rows(Post("DataFetcher.GetTradeHistory", Account + "1=0|5606=2026$11$01|5607=2026$11$03|5608=NSE|5016=10.0.0.1"), "dtData");
            Assert.Equal(new[] { 909201L, 909202L }, rows.Select(x => (long)x["nTradeNo"]));
            // This job takes the same days as plain digits. Filtering on Traded drops the
            // cancelled 909305.
            rows = Host.Rows(Post("DataFetcher.GetOrderBookHistory", Account + "1=1|5606=20261101|5607=20261103|5609=Traded|5610=|7=|5608=NSE"), "dtOrderBookHistory");
            Assert.Equal(new[] { 909301L, 909302L }, rows.Select(x => (long)x["nOrderNo"]));
        }

        [Fact]
        public void FundsSummaryAnswersTheAdvancedOrThePlainViewByManagerVersionOrADeadSession()
        {
            Assert.Equal("TF=5000.00|TU=1200.00|TA=3800.00", (string)Post("DataFetcher.GetFundsSummary", Account + "5602=A1|5016=10.0.0.2|5603=1")["ResponseString"]);
            Assert.Equal("TF=4000.00|TU=1200.00|TA=3800.00", (string)Post("DataFetcher.GetFundsSummary", Account + "5602=A1|5016=10.0.0.1|5603=1")["ResponseString"]);
            Assert.Equal(1, (int)Post("DataFetcher.GetFundsSummary", Account + "5602=A1|5016=10.0.0.1|5603=1", "I9DEAD")["ResponseCode"]);
        }

        [Fact]
        public void ValidateCipherAnswersNoMessageWhileSecondLevelAuthIsOffAndFailsOnABadRequest()
        {
            // A request with the user, group and a 5030 tag is expected to succeed with an empty
            // message.
            JObject response = Host.Post("DataFetcher.ValidateCipher", "67=I9T1|396=I9TG|5030=99");
            Assert.True((bool)response["ResponseStatus"]);
            Assert.Equal(string.Empty, (string)response["ResponseString"]);
            // A request with no = sign in it is expected to fail.
            Assert.False((bool)Host.Post("DataFetcher.ValidateCipher", "67I9T1")["ResponseStatus"]);
        }

        [Fact]
        public void ResetPasswordChecksTheSecretAnswerTheRecentPasswordsAndTheUsersStatus()
        {
            // The answer is stored through Host.Encrypt with a slash. The requests below spell
            // that slash as #@@#, and the test expects this spelling to match the stored answer.
            Host.Sql("UPDATE tbl_Users SET nSecretQuestionId = 2, sSecretAnswer = @p0 WHERE sUserId = 'I9T1'", Host.Encrypt("Blue/Sky"));
            // The checks come in this order. A wrong answer fails first. The right answer with the
            // current password pw1 is then rejected, and only then does new1 succeed.
            Assert.Equal("Invalid secret question or answer", (string)Host.Post("DataFetcher.ResetPassword", "67=I9T1|396=I9TG|69=new1|5030=3|5613=2|5614=Green")["ResponseString"]);
            Assert.Equal("The new password must differ from the recent passwords",
                (string)Host.Post("DataFetcher.ResetPassword", "67=I9T1|396=I9TG|69=pw1|5030=3|5613=2|5614=Blue#@@#Sky")["ResponseString"]);
            Assert.Equal("Password reset successfully", (string)Host.Post("DataFetcher.ResetPassword", "67=I9T1|396=I9TG|69=new1|5030=3|5613=2|5614=Blue#@@#Sky")["ResponseString"]);
            // After the reset to new1, the stored password column must hold exactly this value.
            Assert.Equal("6E657731", Host.Scalar("SELECT sPassword FROM tbl_Users WHERE sUserId = 'I9T1'"));
            // I9T2 was given status 0 in the constructor, so it is refused before anything else is
            // checked.
            Assert.Equal("The user is not active.", (string)Host.Post("DataFetcher.ResetPassword", "67=I9T2|396=I9TG|69=new2|5030=1|5613=0|5614=x")["ResponseString"]);
        }

        [Fact]
        public void UnlockAccountActivatesTheTokenByVendor()
        {
            // I9T1 has vendor 3 and I9T2 has vendor 1. The unlock must succeed for both.
            Assert.True((bool)Host.Post("DataFetcher.UnlockAccount", "67=I9T1|396=I9TG")["ResponseStatus"]);
            Assert.True((bool)Host.Post("DataFetcher.UnlockAccount", "67=I9T2|396=I9TG")["ResponseStatus"]);
            // GROUP_CONCAT ordered by user id lists I9T1's token status, then I9T2's. Both must
            // now be 1.
            Assert.Equal("1,1", Host.Scalar("SELECT GROUP_CONCAT(nTokenStatus ORDER BY sUserId) FROM tbl_SLATokens WHERE sUserId IN ('I9T1', 'I9T2')"));
            // A user with no token row must fail.
            Assert.False((bool)Host.Post("DataFetcher.UnlockAccount", "67=I9TNONE|396=I9TG")["ResponseStatus"]);
        }

        [Fact]
        public void CipherTypeAnswersTheRulesCType()
        {
            // MySQL's ExtractValue reads the CTYPE element from the rules of the lowest nRuleId.
            // The job is expected to answer that same value.
            string strType = Host.Scalar("SELECT ExtractValue(sRules, '//CTYPE') FROM tbl_ECipherRules ORDER BY nRuleId LIMIT 1");
            Assert.Equal(strType, (string)Host.Post("DataFetcher.GetCipherType")["ResponseString"]);
            // Requires a non-empty value, so the equality above cannot pass with both sides empty.
            Assert.NotEqual(string.Empty, strType);
        }

        [Fact]
        public void SavePasswordSettingsChecksTheOldPasswordAndStoresTheSettings()
        {
            // Before the settings are saved, the check answers false for I9T1.
            Assert.False((bool)Post("DataFetcher.CheckPasswordSettings", "I9T1|I9TG|T1")["ResponseStatus"]);
            // A wrong old password is rejected before anything is stored.
            Assert.Equal("The old password is not correct.", (string)Post("DataFetcher.SavePasswordSettings", "67=I9T1|396=I9TG|68=wrong|69=np1|5613=2|5614=Sky|5015=T1")["ResponseString"]);
            Assert.Equal("Password settings saved.", (string)Post("DataFetcher.SavePasswordSettings", "67=I9T1|396=I9TG|68=pw1|69=np1|5613=2|5614=Sky|5015=T1")["ResponseString"]);
            // After saving, the row holds the new password value, question 2 and cFirstLogin N.
            Assert.Equal("6E7031|2|N", Host.Scalar("SELECT CONCAT_WS('|', sPassword, nSecretQuestionId, cFirstLogin) FROM tbl_Users WHERE sUserId = 'I9T1'"));
            Assert.True((bool)Post("DataFetcher.CheckPasswordSettings", "I9T1|I9TG|T1")["ResponseStatus"]);
            // The job also accepts a positional request: user, group, old password, T1, new
            // password, question and answer, here for I9T2.
            Assert.Equal("Password settings saved.", (string)Post("DataFetcher.SavePasswordSettings", "I9T2|I9TG|pw2|T1|np2|3|Red")["ResponseString"]);
            Assert.Equal(1, (int)Post("DataFetcher.SavePasswordSettings", "I9T2|I9TG|np2|T1|np3|3|Red", "I9DEAD")["ResponseCode"]);
        }

        [Fact]
        public void LinksAnswerTheDesktopOrMobileLinksAndTheLinksMenu()
        {
            // One link of type D and one of type M, with fixed ids so that reruns replace them.
            Host.Sql("REPLACE INTO tbl_WALinks (nLinkId, sLinkType, sLinkName, sUrl, nSequence) VALUES (9291, 'D', 'I9T Research', 'http://r.example/', 1), " +
                "(9292, 'M', 'I9T Mobile', 'http://m.example/', 1)");
            Host.Sql("REPLACE INTO tbl_WAMenus (nMenuId, sPlatform, sMenuName, sUrl, nSequence) VALUES (9293, 'LINKS', 'I9T Links', 'links.aspx', 1)");
            // With no request, the type D link is listed.
            Assert.Contains(Host.Rows(Host.Post("DataFetcher.GetLinksDetail"), "Table"), x => (string)x["sLinkName"] == "I9T Research");
            // With 5615=6, the type M link is listed and the type D link is not.
            JArray rows = Host.Rows(Host.Post("DataFetcher.GetLinksDetail", "5615=6"), "Table");
            Assert.Contains(rows, x => (string)x["sLinkName"] == "I9T Mobile");
            Assert.DoesNotContain(rows, x => (string)x["sLinkName"] == "I9T Research");
            // The row added for platform LINKS is expected in the menu table.
            Assert.Contains(Host.Rows(Post("DataFetcher.GetLinksMenuDetails", "x=T1"), "Table"), x => (string)x["sMenuName"] == "I9T Links");
            // Under a dead session, ResponseString is expected to stay null.
            Assert.Null((string)Post("DataFetcher.GetLinksMenuDetails", "T1", "I9DEAD")["ResponseString"]);
        }

        [Fact]
        public void IndicesAreSavedAndReadByType()
        {
            // Records are split by | and fields by commas: type, name, value and change. The
            // answer is the count saved, 2.
            Assert.Equal("2", (string)Host.Post("DataFetcher.InsertIndicesData", "I9T1", "x", "I9TMORE,I9T IDX A,1000.5,2.5|I9TMORE,I9T IDX B,2000,-3")["ResponseString"]);
            // Read back by type, each record is name|value|change with four decimals, and records
            // are joined by $.
            Assert.Equal("I9T IDX A|1000.5000|2.5000$I9T IDX B|2000.0000|-3.0000", (string)Host.Post("DataFetcher.GetIndicesData", "I9TMORE", "x")["ResponseString"]);
            // A record with only two fields makes the insert fail.
            Assert.False((bool)Host.Post("DataFetcher.InsertIndicesData", "I9T1", "x", "I9TMORE,bad")["ResponseStatus"]);
        }

        [Fact]
        public void ChartDataAnswersIntradayHistoricAndContinuousDataOrNothingForAnUnknownScrip()
        {
            // Two I9TAAA ticks, 60 apart.
            Host.Sql("REPLACE INTO tbl_ChartTicks (nMarketSegmentId, nToken, nLastUpdateTime, nLastTradedPrice, nLastTradedQuantity) VALUES " +
                "(1, 90921, 1480000000, 101.5, 10), (1, 90921, 1480000060, 102, 5)");
            // Daily rows: one for I9TAAA, one for the nearer future 90923, and two for 90924 on
            // consecutive days.
            Host.Sql("REPLACE INTO tbl_BhavCopy (nMarketSegmentId, nToken, dTradeDate, fOpen, fHigh, fLow, fClose, nVolume) VALUES (1, 90921, '2026-12-01', 100, 110, 95, 105, 5000), " +
                "(2, 90923, '2026-12-01', 200, 210, 195, 205, 100), (2, 90924, '2026-12-01', 201, 211, 196, 206, 50), (2, 90924, '2026-12-02', 206, 215, 204, 214, 70)");
            // Intraday data after 1480000000. The tick at exactly that time is left out, so only
            // the later tick remains, as time|price|quantity.
            Assert.Equal("1480000060|102.0000|5\r\n", Chart("{'DataType':1,'MarketSegmentId':'1','TokenId':'90921','LastUpdatedTime':'1480000000','IntraDayDays':'0'}"));
            // ChartType 2 answers a key paired with the volume, here I9TAAA's 5000.
            Assert.Equal("1480550400=5000\r\n", Chart("{'DataType':2,'MarketSegmentId':'1','TokenId':'90921','LastUpdatedTime':'','ChartType':'2','Records':'5'}"));
            // Continuous data for 90924. The first day takes 90923's row (200/210/195/205) rather
            // than 90924's own row opening at 201. The second day takes 90924's row. The two keys
            // differ by 86400, one day in seconds.
            Assert.Equal("1480550400=200.0000|210.0000|195.0000|205.0000\r\n1480636800=206.0000|215.0000|204.0000|214.0000\r\n",
                Chart("{'DataType':3,'MarketSegmentId':'2','TokenId':'90924','LastUpdatedTime':'','Symbol':'I9TFUT','ContinusousFlag':'1','ChartType':'1','Records':'5'}"));
            // An unknown token still succeeds but carries no data, so the text is empty.
            Assert.Equal(string.Empty, Chart("{'DataType':1,'MarketSegmentId':'1','TokenId':'90999','LastUpdatedTime':'0','IntraDayDays':'0'}"));
            Assert.Equal(1, (int)Host.Post("DataFetcher.GetChartData", "{'DataType':1}", "I9DEAD", "T1", "false", "NET", "")["ResponseCode"]);
        }

        /// <summary>
        /// Runs one chart request under the live session and requires success. It then turns the
        /// Base64 ByteData into ASCII text; a null ByteData yields an empty string.
        /// </summary>
        private string Chart(string strParameters)
        {
            JObject response = Host.Post("DataFetcher.GetChartData", strParameters, strToken, "T1", "false", "NET", "");
            Assert.True((bool)response["ResponseStatus"]);
            return System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)response["ByteData"] ?? string.Empty));
        }

        [Fact]
        public void CheckSessionAnswersALiveOrADeadSession()
        {
            // This job takes the session as its first argument and no request string.
            Assert.True((bool)Host.Post("DataFetcher.CheckSession", strToken, "T1", "false", "NET", "")["ResponseStatus"]);
            JObject dead = Host.Post("DataFetcher.CheckSession", "I9DEAD", "T1", "false", "NET", "");
            Assert.False((bool)dead["ResponseStatus"]);
            Assert.Equal(1, (int)dead["ResponseCode"]);
        }
    }
}
