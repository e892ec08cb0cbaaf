/*
 * Exercises DataFetcher's payout, fund-movement, margin, purchase-power, holdings and scrip-list
 * operations end to end. Each test seeds database rows for user PO1, posts requests through Host,
 * then checks the replies and the rows left behind. xUnit builds a new instance for each test, so
 * the constructor runs again before every test: it clears PO1's earlier payouts, withdrawals and
 * allocations, resets the reference rows and logs in again, so every test starts from the same
 * balances. Requests are pipe-separated key=value strings, and the session token travels either as
 * a 4= field or as a separate argument. The fund tests also read the database or the queue
 * directory directly to confirm the side effects.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>
    /// CRP margins, SPOS status, payouts, bank and product lists, allocation and withdrawal with cancellation,
    /// hold/release checks, exchange master, multi-leg book, manager time, purchase power, holdings, trade ticker
    /// and scrip lists (DataFetcher.PayoutAndPaymentGateway.cs, DataFetcher.OrderBooksAndPurchasePower.cs).
    /// </summary>
    public class PayoutTests
    {
        /// <summary>
        /// Common request prefix for PO1 in group G1; tests append product, amount and other fields
        /// to it as further |key=value pairs.
        /// </summary>
        private const string User = "67=PO1|396=G1|5015=T1";
        /// <summary>
        /// Session token taken from field 4 of the login reply; the refusal tests send the
        /// never-issued PODEAD instead.
        /// </summary>
        private readonly string strToken;

        public PayoutTests()
        {
            Host.AddUser("PO1", "G1", "pw", "Payout User");
            // Removing PO1's earlier payouts, withdrawals and allocations keeps report contents
            // and transaction lookups independent of previous runs, while the REPLACE INTO rows
            // below reset balances to the same starting values.
            Host.Sql("DELETE FROM tbl_PGPayouts WHERE sUserId = 'PO1'");
            Host.Sql("DELETE FROM tbl_PGFundWithdrawals WHERE sDealerId = 'PO1'");
            Host.Sql("DELETE FROM tbl_PGFundAllocations WHERE sDealerId = 'PO1'");
            Host.Sql("REPLACE INTO tbl_PGProducts (nProductId, sProductName, bAllocation) VALUES (1201, 'PO Equity', 1), (1202, 'PO Derivatives', 0)");
            Host.Sql("REPLACE INTO tbl_PGBanks (sBankId, sBankName) VALUES ('POB1', 'PO Bank One'), ('POB2', 'PO Bank Two'), ('SIBHOLD', 'South Indian Bank Hold')");
            Host.Sql("REPLACE INTO tbl_PGProductBanks (nProductId, sBankId) VALUES (1201, 'POB1'), (1202, 'POB2')");
            Host.Sql("REPLACE INTO tbl_UserBanks (sUserId, sGroupId, sBankId, sBankName) VALUES ('PO1', 'G1', 'POB1', 'PO Bank One'), ('PO1', 'G1', 'POB2', 'PO Bank Two')");
            // Starting balances the fund tests work from: product 1201 holds 5000, 1202 holds 800,
            // PONSE 3000 and POBSE 0.
            Host.Sql("REPLACE INTO tbl_PGBalances (sUserId, sGroupId, sAccount, nBalance) VALUES ('PO1', 'G1', '1201', 5000), ('PO1', 'G1', '1202', 800), ('PO1', 'G1', 'PONSE', 3000), ('PO1', 'G1', 'POBSE', 0)");
            // Bank account POA1 has 1000 with 200 already held; the hold/release test brackets
            // both figures.
            Host.Sql("REPLACE INTO tbl_PGBankAccounts (sClientId, sBankId, sAccountNo, nBalance, nHeld) VALUES ('PO1', 'POB1', 'POA1', 1000, 200)");
            Host.Sql("REPLACE INTO tbl_Disclaimers (sDisclaimerId, sDisclaimerContent) VALUES ('PODISC', 'Funds move at your own risk')");
            // Two margin rows for scrip 1222 that differ in buy/sell, product type and market
            // type, so each CRP query can match only one of them.
            Host.Sql("REPLACE INTO tbl_MarginInfo (sClientCode, sExchange, sScripId, nBuySell, nProductType, nMarketType, nThreshold, nDefaultMargin, nMaxExposure)"
                + " VALUES ('PO1', 'NSE', '1222', 1, 2, 1, 10, 20, 300), ('PO1', 'NSE', '1222', 2, 1, 2, 11, 21, 310)");
            Host.Sql("REPLACE INTO tbl_MCXSXStatus (sClientCode, sExchange, sSPOSStatus, sPreOpenStatus) VALUES ('PO1', 'MCXSX', 'Y', 'N')");
            Host.Sql("REPLACE INTO tbl_ExchangeMaster (cExchange, cExchDesc, nBrokeragePercent, nFlatValue, nMinFlatValue) VALUES ('POX', 'PO Exchange', 2500, 10000, 50000)");
            Host.Sql("REPLACE INTO tbl_MultiLegOrders (sClientCode, nOrderNo, nLegNo, nMarketSegmentId, nToken, sSymbol, nBuySell, nQuantity, nPrice, sStatus)"
                + " VALUES ('PO1', 1201, 1, 2, 101, 'POFUT1', 1, 50, 100, 'Open'), ('PO1', 1201, 2, 2, 102, 'POFUT2', 2, 50, 101, 'Open')");
            Host.Sql("REPLACE INTO tbl_BookColumns (sClientCode, sBook, sAssignedColumns) VALUES ('PO1', 'MULTILEG', '1,31,12')");
            Host.Sql("REPLACE INTO tbl_PurchasePower (sAccount, nCash, nCollateral, nUtilized) VALUES ('PO1', 10000, 2000, 1500)");
            // Holdings are added with plain INSERT, so this delete keeps PO1 to exactly the two
            // rows below.
            Host.Sql("DELETE FROM tbl_Holdings WHERE sAccount = 'PO1'");
            // The DFM row has 10 of its 100 in the pool and a four-decimal average price; the
            // holdings test checks both.
            Host.Sql("INSERT INTO tbl_Holdings (sAccount, sAccountNumber, nMarketSegmentId, nToken, sSymbol, nQuantity, fAvgPrice, fLTP, sExchange, nPoolQty)"
                + " VALUES ('PO1', 'G1', 60, 1201, 'POEMAAR', 100, 5.1234, 5.5, 'DFM', 10), ('PO1', 'G1', 1, 1202, 'POINFY', 10, 1500, 1600, 'NSE', 0)");
            Host.Sql("REPLACE INTO tbl_TradeTicker (nTradeNo, nMarketSegmentId, nToken, sSymbol, nQuantity, nPrice, dtTradeTime) VALUES (1201, 1, 1203, 'POTICK', 10, 99.5, NOW())");
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, sISIN) VALUES (1, 1211, 'POSQA', 'EQ', 'EQUITIES', 'INPO1'),"
                + " (1, 1212, 'POSQB', 'BE', 'EQUITIES', 'INPO2')");
            strToken = Host.Login("PO1", "G1", "pw")["4"];
        }

        /// <summary>
        /// Prefixes the operation with DataFetcher. and passes the arguments to Host.Post in the
        /// same order.
        /// </summary>
        private static JObject Post(string strOp, params string[] arrArgs)
        {
            return Host.Post("DataFetcher." + strOp, arrArgs);
        }

        [Fact]
        public void CRPMarginsAndSPOSStatusOfTheClient()
        {
            string strScrip = "5015=T1|4=" + strToken + "|397=PO1|-106=NSE|7=1222|";
            // BUY, DELIVERY and EQUITIES select the row with nBuySell 1, nProductType 2 and
            // nMarketType 1, whose 10, 20 and 300 come back as two-decimal values joined by pipes;
            // SELL, MARGIN and FUTSTK select the other row.
            Assert.Equal("10.00|20.00|300.00", (string)Post("GetCRPMarginsForScrip", strScrip + "5601=BUY|5602=DELIVERY|5603=EQUITIES", "NET", "")["ResponseString"]);
            Assert.Equal("11.00|21.00|310.00", (string)Post("GetCRPMarginsForScrip", strScrip + "5601=SELL|5602=MARGIN|5603=FUTSTK", "NET", "")["ResponseString"]);
            // The reply joins the SPOS status and the pre-open status of the MCXSX row.
            Assert.Equal("Y|N", (string)Post("GetSPOSStatusForMCXSXEQ", "5015=T1|4=" + strToken + "|397=PO1|-106=MCXSX", "NET", "")["ResponseString"]);
        }

        [Fact]
        public void ADeadSessionGetsNoData()
        {
            // PODEAD was never issued by a login, so these requests carry a session the server
            // does not know.
            JObject margins = Post("GetCRPMarginsForScrip", "5015=T1|4=PODEAD|397=PO1|-106=NSE|7=1222|5601=BUY|5602=DELIVERY|5603=EQUITIES", "NET", "");
            JObject holdings = Post("GetUserHoldingsByToken", User + "|4=PODEAD", "NET", "");

            // A dead session is reported as status false with response code 1, not as an empty
            // result.
            Assert.False((bool)margins["ResponseStatus"]);
            Assert.Equal(1, (int)margins["ResponseCode"]);
            Assert.False((bool)holdings["ResponseStatus"]);
            Assert.Equal(1, (int)holdings["ResponseCode"]);
            // The payout report takes the token as a separate argument and answers a dead session
            // with no response string at all.
            Assert.Null((string)Post("GetPayoutReportData", User, "PODEAD", "NET", "")["ResponseString"]);
        }

        [Fact]
        public void PayoutsShowInTheReportAndStayWithinTheBalance()
        {
            // Exchange, remarks and amount go inside the request here and as separate arguments in
            // the next two calls, so both forms are covered.
            JObject first = Post("SubmitPayoutRequest", User + "|5604=1201|-106=NSE|6021=To bank|6018=1200", strToken);
            JObject second = Post("SubmitPayoutRequest", User + "|5604=1202", strToken, "BSE", "Second", "300");
            // After the 300 payout, product 1202 has 500 left, so 900 is refused.
            JObject tooMuch = Post("SubmitPayoutRequest", User + "|5604=1202", strToken, "BSE", "Too much", "900");
            JArray all = Host.Rows(Post("GetPayoutReportData", User, strToken, "NET", ""), "dtPayoutReport");
            // The 5604 filter narrows the report to product 1202.
            JArray one = Host.Rows(Post("GetPayoutReportData", User + "|5604=1202", strToken, 1.ToString(), "NET", ""), "dtPayoutReport");

            Assert.True((bool)first["ResponseStatus"]);
            Assert.StartsWith("Payout request submitted", (string)second["ResponseString"]);
            Assert.False((bool)tooMuch["ResponseStatus"]);
            Assert.Equal("Amount exceeds the available balance", (string)tooMuch["ResponseString"]);
            // The rows are sorted before comparing, so the report's own row order does not affect
            // the result.
            Assert.Equal(new[] { "PO Derivatives|300.00|Second", "PO Equity|1200.00|To bank" }, all.Select(r => r["Product"] + "|" + r["Amount"] + "|" + r["Remarks"]).OrderBy(x => x));
            Assert.Equal("PO Derivatives", (string)one.Single()["Product"]);
            // 800 − 300 = 500 shows that the accepted payout was debited and the refused 900 was
            // not.
            Assert.Equal("500.00", Host.Scalar("SELECT nBalance FROM tbl_PGBalances WHERE sUserId = 'PO1' AND sAccount = '1202'"));
        }

        [Fact]
        public void EncryptedFilesAreRefused()
        {
            Assert.False((bool)Post("ReadEncryptedFile", "App_Data/help.htm")["ResponseStatus"]);
        }

        [Fact]
        public void DisclaimerBanksAndProducts()
        {
            Assert.Equal("Funds move at your own risk", (string)Post("GetPGDiscalimer", "PODISC")["ResponseString"]);
            // Allowed banks include SIBHOLD but not POB1, although both are seeded in tbl_PGBanks.
            Assert.Contains(Host.Rows(Post("GetAllowedBankDetails"), "Table"), r => (string)r["sBankId"] == "SIBHOLD");
            Assert.DoesNotContain(Host.Rows(Post("GetAllowedBankDetails"), "Table"), r => (string)r["sBankId"] == "POB1");
            // User and group can be sent as two arguments or as 67 and 396 fields; both forms give
            // each product with its linked bank, each entry ending in $.
            Assert.Equal("1201|PO Equity|POB1|PO Bank One$1202|PO Derivatives|POB2|PO Bank Two$", (string)Post("GetPGProductBankDetails", "PO1", "G1")["ResponseString"]);
            Assert.Equal("1201|PO Equity|POB1|PO Bank One$1202|PO Derivatives|POB2|PO Bank Two$", (string)Post("GetPGProductBankDetails", "67=PO1|396=G1")["ResponseString"]);
            Assert.Contains("POB1|PO Bank One$POB2|PO Bank Two$", (string)Post("GetBanksForTransReport")["ResponseString"]);
            Assert.Contains("1201|PO Equity$1202|PO Derivatives$", (string)Post("GetProducts", User + "|SA=SA|1234=1|5609=true|5610=true", strToken)["ResponseString"]);
            // Only product 1202 is asked for, and its 800 balance comes back formatted to two
            // decimals.
            Assert.Equal("1202|PO Derivatives|800.00$", (string)Post("GetWithdrawalProducts", User + "|1234=1|5604=1202")["ResponseString"]);
            // Product 1201 has bAllocation 1 and is listed with its 5000 balance; 1202 has
            // bAllocation 0 and must be absent.
            Assert.Contains("1201|PO Equity|5000.00$", (string)Post("GetAllocationProducts", User + "|1234=1")["ResponseString"]);
            Assert.DoesNotContain("PO Derivatives", (string)Post("GetAllocationProducts", User + "|1234=1")["ResponseString"]);
        }

        [Fact]
        public void AllocationMovesFundsAndTellsTheManager()
        {
            // Moves 700 from PONSE (3000) to POBSE (0); the second request for 7000 exceeds
            // PONSE's 3000 and is refused.
            JObject done = Post("SubmitAllocationRequest", User + "|5611=PONSE|5612=POBSE|6018=700");
            JObject tooMuch = Post("SubmitAllocationRequest", User + "|5611=PONSE|5612=POBSE|6018=7000");
            // The transaction reference is the last space-separated word of the success message.
            string strTxn = ((string)done["ResponseString"]).Split(' ').Last();

            Assert.True((bool)done["ResponseStatus"]);
            Assert.False((bool)tooMuch["ResponseStatus"]);
            // The allocation row stores 70000 for the 700 requested, a hundred times larger, while
            // the balance below reads in plain two-decimal form.
            Assert.Equal("70000", Host.Scalar("SELECT nAmount FROM tbl_PGFundAllocations WHERE sTxnRefNo = @p0 AND sFromProduct = 'PONSE' AND sToProduct = 'POBSE'", strTxn));
            Assert.Equal("700.00", Host.Scalar("SELECT nBalance FROM tbl_PGBalances WHERE sUserId = 'PO1' AND sAccount = 'POBSE'"));
            // The queue directory sits four levels above the test binaries, and each queued
            // message is a separate file.
            string strQueue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/pgqueue");
            // The manager is told through a pipe-joined ALLOCATION message carrying reference,
            // user, group, source, target and amount.
            Assert.Contains(Directory.GetFiles(strQueue).Select(File.ReadAllText), x => x == "ALLOCATION|" + strTxn + "|PO1|G1|PONSE|POBSE|700");
        }

        [Fact]
        public void WithdrawalIsPendingUntilCancelled()
        {
            // Withdraws 400 from product 1201's 5000; the request for 4000 from 1202's 800 is
            // refused.
            JObject done = Post("SubmitWithdrawalRequest", User + "|5605=1201|6018=400");
            JObject tooMuch = Post("SubmitWithdrawalRequest", User + "|5605=1202|6018=4000");
            string strTxn = ((string)done["ResponseString"]).Split(' ').Last();

            Assert.True((bool)done["ResponseStatus"]);
            Assert.False((bool)tooMuch["ResponseStatus"]);
            // The withdrawal is recorded as pending, P, and the balance is already debited to
            // 4600.
            Assert.Equal("P|400.00", Host.Scalar("SELECT CONCAT(sStatus, '|', nAmount) FROM tbl_PGFundWithdrawals WHERE sTxnRefNo = @p0 AND sDealerId = 'PO1'", strTxn));
            Assert.Equal("4600.00", Host.Scalar("SELECT nBalance FROM tbl_PGBalances WHERE sUserId = 'PO1' AND sAccount = '1201'"));
            // Cancelling marks the row C and returns the 400, bringing 1201 back to 5000.
            Assert.True((bool)Post("CancelWithdrawalRequest", "5622=" + strTxn + "|5621=POB1|5623=0")["ResponseStatus"]);
            Assert.Equal("C", Host.Scalar("SELECT sStatus FROM tbl_PGFundWithdrawals WHERE sTxnRefNo = @p0", strTxn));
            Assert.Equal("5000.00", Host.Scalar("SELECT nBalance FROM tbl_PGBalances WHERE sUserId = 'PO1' AND sAccount = '1201'"));
            // A second cancel of the same reference fails, and so does a cancel of an unknown
            // reference.
            Assert.False((bool)Post("CancelWithdrawalRequest", "5622=" + strTxn + "|5621=POB1|5623=0")["ResponseStatus"]);
            Assert.False((bool)Post("CancelWithdrawalRequest", "5622=PONONE|5621=POB1|5623=0")["ResponseStatus"]);
        }

        [Fact]
        public void HoldsAndReleasesStayWithinTheBankBalance()
        {
            // POA1 has 1000 with 200 held, leaving 800: a 700 hold passes and a 900 hold is
            // refused.
            Assert.True((bool)Post("ValidateHoldReleaseTran", "67=PO1|396=1|5624=POB1|5625=1201|6018=700|5626=H")["ResponseStatus"]);
            JObject tooMuch = Post("ValidateHoldReleaseTran", "67=PO1|396=1|5624=POB1|5625=1201|6018=900|5626=H");
            Assert.Equal("Amount exceeds the available balance", (string)tooMuch["ResponseString"]);
            // The positional form passes with 150 and fails with 250, bracketing the 200 already
            // held.
            Assert.True((bool)Post("ValidateHoldReleaseTran", "67=PO1|396=1", "POB1", "1201", "150", "false", "true", "")["ResponseStatus"]);
            Assert.False((bool)Post("ValidateHoldReleaseTran", "67=PO1|396=1", "POB1", "1201", "250", "false", "true", "")["ResponseStatus"]);
        }

        [Fact]
        public void ExchangeMasterMultiLegBookAndManagerTime()
        {
            // The exchange master row is picked out of Table1 by its code, POX.
            JObject exchange = (JObject)Host.Rows(Post("GetExchangeMasterReportData", User, strToken, "NET", ""), "Table1").Single(r => (string)r["Exchange"] == "POX");
            JObject book = Host.Tables(Post("GetMultiLegOrderBook", "397=PO1|5015=T1", strToken, "NET", ""));

            // Stored integers are divided by 10000 and shown to four places: 2500 becomes 0.2500,
            // 10000 becomes 1.0000 and 50000 becomes 5.0000.
            Assert.Equal("AED|0.2500|1.0000|5.0000", exchange["Exchange Currency"] + "|" + exchange["%Brokerage"] + "|" + exchange["Flat Value"] + "|" + exchange["Min. Flat Value"]);
            // Legs come back in leg order, POFUT1 then POFUT2, and the saved column list comes
            // back in its own table.
            Assert.Equal(new[] { "POFUT1", "POFUT2" }, ((JArray)book["dtMultiLegOrderBook"]).Select(r => (string)r["sSymbol"]));
            Assert.Equal("1,31,12", (string)book["dtAssignedColumns"].Single()["AssignedColumns"]);
            // The manager date-time is pipe-separated and starts with the year.
            Assert.Equal(DateTime.Now.Year.ToString(), ((string)Post("GetCurrentManagerDateTime", "397=PO1|5015=T1", strToken, "NET", "")["ResponseString"]).Split('|')[0]);
        }

        [Fact]
        public void PurchasePowerAndHoldings()
        {
            // Balance is cash plus collateral less utilized: 10000 + 2000 − 1500 = 10500; the
            // order-entry call returns the same figure as a two-decimal string.
            Assert.Equal(10500m, (decimal)Host.Rows(Post("GetPurchasePowerForUser", User + "|4=" + strToken, "NET", ""), "Table").Single()["Balance"]);
            Assert.Equal("10500.00", (string)Post("GetPurchasePowerForOE", User + "|4=" + strToken, "NET", "")["ResponseString"]);

            JArray holdings = Host.Rows(Post("GetUserHoldingsByToken", User + "|4=" + strToken, "NET", ""), "Table1");
            // The NSE holding comes first and shows its average price to two decimals, while the
            // DFM price 5.1234 shows to three as 5.123.
            Assert.Equal(new[] { "NSE|POINFY|1500.00", "DFM|POEMAAR|5.123" }, holdings.Select(r => r["Exchange"] + "|" + r["Symbol"] + "|" + r["Hold Avg. Price"]));
            // The DFM holding's free balance is its 100 less the 10 in the pool.
            Assert.Equal("90", (string)holdings[1]["Free balance"]);
        }

        [Fact]
        public void TradeTickerAndScripLists()
        {
            // 31=POSQ is a prefix that both seeded scrips share.
            string strRequest = "5015=T1|1=1|397=PO1|31=POSQ";
            // The table name is spelled exactly as the server returns it.
            Assert.Contains(Host.Rows(Post("GetTradeTickerDetails", "T1", strToken, "NET", ""), "dtTradeTicekrDetails"), r => (string)r["sSymbol"] == "POTICK");
            Assert.Equal("POSQA$POSQB", (string)Post("GetScripSymbols", strRequest, strToken, "false", "NET", "")["ResponseString"]);
            // Adding series EQ narrows the symbols to POSQA; the unfiltered series list comes back
            // sorted, BE before EQ.
            Assert.Equal("POSQA", (string)Post("GetScripSymbols", strRequest + "|5628=EQ", strToken, "false", "NET", "")["ResponseString"]);
            Assert.Equal("BE$EQ", (string)Post("GetScripSeries", strRequest, strToken, "false", "NET", "")["ResponseString"]);
            // Each scrip is segment, token, symbol, series, instrument and ISIN joined by pipes,
            // with scrips separated by $.
            Assert.Equal("1|1211|POSQA|EQ|EQUITIES|INPO1$1|1212|POSQB|BE|EQUITIES|INPO2", (string)Post("GetScripDetailsForEquities", strRequest, strToken, "false", "NET", "")["ResponseString"]);
        }
    }
}
