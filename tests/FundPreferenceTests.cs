/*
 * Integration tests for DataFetcher's fund, collateral, margin, depth, SOR-log, position, notice
 * and preference jobs on the running host. The constructor deletes every row it owns for FP1,
 * inserts fixed rows and logs in, so each test starts from the same data. Many inserts have no
 * column list, so their values follow each table's column order. Post and PostInRequest both put
 * the shared Account tags first and differ only in where the session goes: as its own argument, or
 * as tag 4 inside the request. Tests compare formatted values with sums and ratios of the seeded
 * numbers, and the last test sends a dead session to each job.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>Fund reports, collateral, margin, depth, SOR logs, positions, notices and preferences (DataFetcher.FundReportsAndCollateral.cs, DataFetcher.MarginDepthAndPreferences.cs).</summary>
    public class FundPreferenceTests
    {
        /// <summary>
        /// Tags 67 and 396 carry user and group as in Host.Login; 5015 carries the template that
        /// AddUser assigns. Post and PostInRequest start every request with this.
        /// </summary>
        private const string Account = "67=FP1|396=G1|397=FP1|5015=T1";
        private readonly string strToken;

        public FundPreferenceTests()
        {
            Host.AddUser("FP1", "G1", "pw", "Fund User");
            // The deletes must come before the inserts because xUnit rebuilds this class for every
            // test; without them each test would add duplicate rows and change the counts and
            // sums.
            foreach (string strTable in new[] { "tbl_PGFundsTransfers", "tbl_PGFundAllocations", "tbl_PGFundWithdrawals" })
            {
                Host.Sql("DELETE FROM " + strTable + " WHERE sDealerId = 'FP1'");
            }
            foreach (string strTable in new[] { "tbl_RMSCollateral", "tbl_RMSCreditForSale" })
            {
                Host.Sql("DELETE FROM " + strTable + " WHERE sDealerId = 'FP1'");
            }
            foreach (string strTable in new[] { "tbl_RMSMarginSegments", "tbl_RMSMarginReport", "tbl_NetPositions" })
            {
                Host.Sql("DELETE FROM " + strTable + " WHERE sAccount = 'FP1'");
            }
            Host.Sql("DELETE FROM tbl_AddendumNoticeStatus WHERE sUserId = 'FP1'");
            Host.Sql("DELETE FROM tbl_NetNetSLUserGenPreferences WHERE sClientId = 'FP1'");
            Host.Sql("DELETE FROM tbl_NetNetSLUserMWPreferences WHERE sClientId = 'FP1'");
            Host.Sql("DELETE FROM tbl_PGPrioritySettings WHERE sUserId = 'FP1'");
            Host.Sql("DELETE FROM tbl_SORLogBook WHERE nSORId IN (7701, 7702)");
            // The block-logic table is cleared whole, since it holds the single value
            // GetCollateralBlockLogic answers.
            Host.Sql("DELETE FROM tbl_CollateralBlockLogic");

            // The tenth value, 0 or 5, becomes Success or Failure in the report, and 7101's
            // far-off hold expiry is shown as "-".
            Host.Sql("INSERT INTO tbl_PGFundsTransfers VALUES (7101, 'FP1', 'G1', 'C1', 'Equity', 'HDFC', 'PAYIN', 'Funds added', 1000, 0, '2026-12-01 09:30:00', '2099-12-31'),"
                + " (7102, 'FP1', 'G1', 'C1', 'Derivatives', 'ICICI', 'PAYIN', 'Funds added', 250.75, 5, '2026-12-02 10:15:00', '2026-12-20')");
            // Amounts are stored in hundredths, so 150000 is reported as 1500.00 and 2550 as
            // 25.50. Flag W marks the transfer the report offers to cancel.
            Host.Sql("INSERT INTO tbl_PGFundAllocations VALUES ('FA1', 'FP1', 'G1', 'EQ', 'Transfer', 'Equity', 'Derivatives', 150000, 'W', '2026-12-01 09:30:00'),"
                + " ('FA2', 'FP1', 'G1', 'EQ', 'Transfer', 'Derivatives', 'Equity', 2550, 'B', '2026-12-02 10:00:00')");
            Host.Sql("INSERT INTO tbl_PGFundWithdrawals VALUES ('FW1', 'FP1', 'G1', 'EQ', 'Equity', 1500, 'Pending', '2026-12-01 10:00:00'),"
                + " ('FW2', 'FP1', 'G1', 'FO', 'Derivatives', 2500.5, 'Pending', '2026-12-02 11:00:00')");
            Host.Sql("INSERT INTO tbl_RMSMarginSegments VALUES ('FP1', 'G1', 1, 1), ('FP1', 'G1', 7, 2)");
            // Per row: quantity, price and haircut percent, used in the collateral benefit
            // example.
            Host.Sql("INSERT INTO tbl_RMSCollateral VALUES ('FP1', 'G1', 1, 'INE001', 'ABC', 100, 50, 20), ('FP1', 'G1', 1, 'INE002', 'XYZ', 10, 200, 10)");
            // Per row: quantity, price and credit percent.
            Host.Sql("INSERT INTO tbl_RMSCreditForSale VALUES ('FP1', 'G1', 1, 'INE001', 'ABC', 20, 55, 80), ('FP1', 'G1', 1, 'INE002', 'XYZ', 5, 210, 100)");
            // Segment 32767 holds an Equity and a Derivatives row; segment 7 holds one Derivatives
            // row, whose last value 3100 is the expected Net Available.
            Host.Sql("INSERT INTO tbl_RMSMarginReport VALUES ('FP1', 'G1', 32767, 'Equity', 10000, 2000, 2100, 500, 300, -50, 7700),"
                + " ('FP1', 'G1', 32767, 'Derivatives', 5000, 1000, 1100, 200, 0, 25, 4000), ('FP1', 'G1', 7, 'Derivatives', 4000, 800, 900, 100, 10, 5, 3100)");
            // Net quantities per segment: ABC 60 on segment 1 and -30 on segment 3, XYZ 10.
            Host.Sql("INSERT INTO tbl_NetPositions (sAccount, sAccountNumber, nMarketSegmentId, nToken, sSymbol, nBuyQty, nSellQty, fBuyAvg, fSellAvg, fLTP) VALUES ('FP1', 'G1', 1, 22, 'ABC', 100, 40, 50, 52, 51), ('FP1', 'G1', 3, 500, 'ABC', 0, 30, 0, 53, 51),"
                + " ('FP1', 'G1', 1, 45, 'XYZ', 10, 0, 200, 0, 210)");
            // One ISIN on three scrips: series EQ on segment 1, and series A and T on segment 3.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sISIN) VALUES (1, 7722, 'FPS', 'EQ', 'INEFP1'), (3, 7750, 'FPS', 'A', 'INEFP1'), (3, 7751, 'FPS', 'T', 'INEFP1')");
            Host.Sql("INSERT INTO tbl_SORLogBook (nSORId, dLogTime, sEvent, sDetails) VALUES (7701, '2026-12-13 09:15:00', 'Placed', 'NSE 60'), (7701, '2026-12-13 09:15:01', 'Placed', 'BSE 40'),"
                + " (7702, '2026-12-13 09:20:00', 'Placed', 'NSE 5')");
            Host.Sql("REPLACE INTO tbl_AddendumNotices VALUES (1, 'Margin rules'), (2, 'Charges revised')");
            // SBI is flagged N, so only HDFC and ICICI appear in the preference bank list.
            Host.Sql("INSERT INTO tbl_PGPrioritySettings VALUES ('FP1', 'G1', 'HDFC', 1, 'Y'), ('FP1', 'G1', 'ICICI', 2, 'Y'), ('FP1', 'G1', 'SBI', 3, 'N')");
            Host.Sql("INSERT INTO tbl_CollateralBlockLogic VALUES (2)");
            // Maps M1 to PGD1, which the collateral message carries as TimeStamp1.
            Host.Sql("REPLACE INTO tbl_PGDealers VALUES ('M1', 'PGD1')");
            // The beneficiary account the collateral message carries as BenificiaryId.
            Host.Sql("REPLACE INTO tbl_DPBeneficiaries (sUserId, sGroupId, sDPId, nBeneficiaryAccountNumber, sDPBankId) VALUES ('FP1', 'G1', 'DP1', 1201000000000001, 'DPB1')");
            strToken = Host.Login("FP1", "G1", "pw")["4"];
        }

        /// <summary>A job taking (request, session, encrypted, product, transaction id).</summary>
        private JObject Post(string strOp, string strRequest, string strToken = null)
        {
            // Adds '|' only when the request is non-empty, so Account alone has no trailing
            // separator. A passed token replaces the login session; the dead-session test relies
            // on this.
            return Host.Post("DataFetcher." + strOp, Account + (strRequest.Length > 0 ? "|" + strRequest : ""), strToken ?? this.strToken, "false", "NET", "");
        }

        /// <summary>A job that reads its session from the request (request, product, transaction id).</summary>
        private JObject PostInRequest(string strOp, string strRequest, string strToken = null)
        {
            // The session goes in as tag 4 after Account, and this host call has no encrypted
            // flag.
            return Host.Post("DataFetcher." + strOp, Account + "|4=" + (strToken ?? this.strToken) + (strRequest.Length > 0 ? "|" + strRequest : ""), "NET", "");
        }

        [Fact]
        public void FundsReportListsTheTransfersOfThePeriod()
        {
            // Tags 5403 and 5404 bound the period in yyyyMMdd form.
            JArray rows = Host.Rows(Post("GetFundsReportData", "5403=20261201|5404=20261231"), "dtData");

            // The newest transfer comes first. Amounts keep two decimals, so 1000 becomes 1000.00,
            // and a hold date is shown as dd/MM/yyyy.
            Assert.Equal(new[] { "7102|250.75|Failure|20/12/2026", "7101|1000.00|Success|-" },
                rows.Select(r => r["Trans Ref. No"] + "|" + r["Amount"] + "|" + r["Status"] + "|" + r["Hold Exp Date"]));
        }

        [Fact]
        public void FundAllocationReportShowsRupeesAndCancelsWebTransfers()
        {
            // Tag 5413 set to W keeps only web transfers; left empty, it keeps all.
            JArray web = Host.Rows(Post("GetFundAllocationReportData", "5413=W"), "dtData");
            JArray all = Host.Rows(Post("GetFundAllocationReportData", "5413="), "dtData");

            // The Cancel column carries the transaction ref, here for the web transfer FA1.
            Assert.Equal("FA1|Equity|Derivatives|1500.00", web.Single()["Cancel"] + "|" + web[0]["Moved From Product"] + "|" + web[0]["Moved To Product"] + "|" + web[0]["Amount"]);
            Assert.Equal(new[] { "FA2|25.50", "FA1|1500.00" }, all.Select(r => r["Transaction Ref. No"] + "|" + r["Amount"]));
            // FA2 is flagged B and listed first as the newer row; it has no Cancel field.
            Assert.Null(all[0]["Cancel"]);
        }

        [Fact]
        public void WithdrawalReportAnswersTheAskedPage()
        {
            // This job takes four arguments with no encrypted flag; 5407 acts as page size and
            // 5402 as page number.
            JObject first = Host.Post("DataFetcher.GetFundWithdrawalReportData", Account + "|5407=1|5402=1", strToken, "NET", "");
            JObject second = Host.Post("DataFetcher.GetFundWithdrawalReportData", Account + "|5407=1|5402=2", strToken, "NET", "");

            // Page 1 of size 1 holds the newer FW2 and page 2 the older FW1. Cancel joins the ref
            // and the segment with '#'.
            Assert.Equal(new[] { "FW2#FO|Derivatives|2500.50" }, Host.Rows(first, "Table1").Select(r => r["Cancel"] + "|" + r["Product Name"] + "|" + r["Amount"]));
            Assert.Equal(new[] { "FW1#EQ|Equity|1500.00" }, Host.Rows(second, "Table1").Select(r => r["Cancel"] + "|" + r["Product Name"] + "|" + r["Amount"]));
        }

        [Fact]
        public void CollateralBenefitIsValuedAfterHaircut()
        {
            JArray rows = Host.Rows(Post("GetCollateralBenefitData", "5415=X|5416=1"), "dtData");

            // Value is quantity × price less the haircut: ABC 100 × 50 × (1 − 0.20) = 4000, XYZ 10
            // × 200 × (1 − 0.10) = 1800.
            Assert.Equal(new[] { "ABC|4000", "XYZ|1800" }, rows.Select(r => r["Scrip Name"] + "|" + (double)r["Collateral Value"]));
        }

        [Fact]
        public void CreditForSaleCreditsTheSoldValue()
        {
            JArray rows = Host.Rows(Post("GetCreditForSaleData", "5415=X|5416=1"), "dtData");

            // Credit is quantity × price × the credit percent: ABC 20 × 55 × 0.80 = 880, XYZ 5 ×
            // 210 × 1.00 = 1050.
            Assert.Equal(new[] { "ABC|880", "XYZ|1050" }, rows.Select(r => r["Scrip Name"] + "|" + (double)r["Credit Benefit"]));
        }

        [Fact]
        public void CollateralBlockLogicComesFromTheServer()
        {
            Assert.Equal("2", (string)Post("GetCollateralBlockLogic", "")["ResponseString"]);
        }

        [Fact]
        public void ModifiedCollateralIsQueuedForTheServer()
        {
            // A random NSE quantity tells this run's queued file apart from files earlier runs
            // left in the same folder.
            int iQty = new Random().Next(1000, 99999);

            // 5417 names M1, which tbl_PGDealers maps to PGD1. NSE and DP are marked changed; BSE
            // is not, though its quantity is 30.
            JObject response = Post("ModifyCollateralQty", "5401=C1|5417=M1|ISIN=INE001|COLL_QTY_MODIFICATION_MSGCODE=5500|MANAGECOLL_PACKETLENGTH=10"
                + "|MANAGECOLL_DPNewCollQty=10|MANAGECOLL_POOLNewCollQty=0|MANAGECOLL_NSENewCollQty=" + iQty + "|MANAGECOLL_BSENewCollQty=30|MANAGECOLL_MSENewCollQty=0"
                + "|MANAGECOLL_DSENewCollQty=0|MANAGECOLL_IsNSECollChange=true|MANAGECOLL_IsBSECollChange=false|MANAGECOLL_IsMSECollChange=false"
                + "|MANAGECOLL_IsDSECollChange=false|MANAGECOLL_IsDPCollChange=true|MANAGECOLL_IsPOOLCollChange=false");

            // The queue folder lies four levels above the test binaries, under web/run.
            string strQueue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/pgqueue");
            Assert.True((bool)response["ResponseStatus"]);
            // An exchange whose change flag is false is written as "-", so BSE appears as "BSE=-"
            // despite its 30. The message also carries the dealer code and the beneficiary
            // account.
            Assert.Contains(Directory.GetFiles(strQueue).Select(File.ReadAllText), x => x.StartsWith("MsgCode=5500|MsgLength=1156|")
                && x.Contains("|TimeStamp1=PGD1|CompanyId=C1|") && x.Contains("|BenificiaryId=1201000000000001|") && x.EndsWith("|DP=10|POOL=-|NSE=" + iQty + "|BSE=-|MCXSX=-|DSE=-"));
        }

        [Fact]
        public void MarginReportOfTheDayAndOfAPeriodicity()
        {
            // With 5303=0 the two rows stored under segment 32767 come back; with 5303=7 only the
            // segment-7 row.
            JArray day = Host.Rows(Post("GetMarginReportData", "5301=1|5303=0"), "dtData");
            JArray periodicity = Host.Rows(Post("GetMarginReportData", "5301=2|5303=7|5302=BPL"), "dtData");

            // Derivatives comes before Equity, the reverse of insertion order; Margin Utilized is
            // the second number of each seeded row.
            Assert.Equal(new[] { "Derivatives|1000", "Equity|2000" }, day.Select(r => r["Segment"] + "|" + (double)r["Margin Utilized"]));
            Assert.Null(day[0]["Utilized Margin"]);
            // Mode 2 gives only these four columns, in this order.
            Assert.Equal("Segment,Cash Available,Booked P & L,Net Available", string.Join(",", ((JObject)periodicity.Single()).Properties().Select(p => p.Name)));
            Assert.Equal(3100m, (decimal)periodicity[0]["Net Available"]);
        }

        [Fact]
        public void MarginReportNeedsItsDate()
        {
            // Without tag 5303 the job fails.
            Assert.False((bool)Post("GetMarginReportData", "5301=1")["ResponseStatus"]);
        }

        [Fact]
        public void CombinedDepthPairsTheScripWithItsOtherExchange()
        {
            // 5307 is the token and 5308 its segment. 5303=T picks the series-T partner from the
            // two segment-3 scrips sharing the ISIN.
            JObject response = Host.Post("DataFetcher.GetCombinedDepth", "5015=T1|5307=7722|5308=1|5303=T", strToken, "false", "NET", "");

            // The list pairs a segment|token|symbol|series|ISIN record with "symbol series" text,
            // first for the asked scrip and then for its partner.
            Assert.Equal(new[] { "1|7722|FPS|EQ|INEFP1", "FPS EQ", "3|7751|FPS|T|INEFP1", "FPS T" }, response["ResponseList"].Values<string>());
        }

        [Fact]
        public void SORLogsListTheBooksEvents()
        {
            // The session travels in tag 5307 of the request; 5309 picks the SOR id.
            JObject response = Host.Post("DataFetcher.GetSORLogs", "5015=T1|5309=7701|5307=" + strToken, "NET", "");

            // Only 7701's events return, in log-time order.
            Assert.Equal(new[] { "NSE 60", "BSE 40" }, Host.Rows(response, "Table").Select(r => (string)r["sDetails"]));
        }

        [Fact]
        public void ConsolidatedNetPositionSumsTheSegments()
        {
            JArray rows = Host.Rows(Post("GetConsolidatedNetPosition", "5306=1|5304=1|5305=1"), "ConslidatedNetPos");

            // Net is buy minus sell, summed over segments: ABC 60 − 30 = 30. MTM is sell value
            // minus buy value plus net × LTP. ABC gives 2080 − 5000 + 60 × 51 = 140 on segment 1
            // and 1590 − 30 × 51 = 60 on segment 3, totalling 200. XYZ gives −2000 + 10 × 210 =
            // 100.
            Assert.Equal(new[] { "ABC|30|200", "XYZ|10|100" }, rows.Select(r => r["Symbol"] + "|" + r["NetQty"] + "|" + (double)r["MTM"]));
        }

        [Fact]
        public void AcceptedNoticesAreListed()
        {
            // Before any answer is saved, the job fails.
            JObject before = Post("GetAccepetdNoticeStatus", "");
            JObject accepted = Post("SaveNoticeStatusDetails", "mode=I|NoticeId=2|Product=NET.NET HT|AcceptReject=1");
            // A rejection saves successfully but is not listed afterwards.
            JObject rejected = Post("SaveNoticeStatusDetails", "mode=I|NoticeId=1|Product=NET.NET HT TAB|AcceptReject=0");
            // Notice 99 has no row in tbl_AddendumNotices, so saving fails.
            JObject unknown = Post("SaveNoticeStatusDetails", "mode=I|NoticeId=99|Product=NET.NET HT|AcceptReject=1");
            JObject after = Post("GetAccepetdNoticeStatus", "");
            JObject noTemplate = Host.Post("DataFetcher.GetAccepetdNoticeStatus", "67=FP1|396=G1|5015=NONE", strToken, "false", "NET", "");

            Assert.False((bool)before["ResponseStatus"]);
            Assert.True((bool)accepted["ResponseStatus"]);
            Assert.True((bool)rejected["ResponseStatus"]);
            Assert.False((bool)unknown["ResponseStatus"]);
            Assert.True((bool)after["ResponseStatus"]);
            // Only the accepted notice 2 appears in the list.
            Assert.Equal("2", (string)Host.Rows(after, "Table")[0]["Notice ID List"]);
            // A template unknown to the host gives response code 108.
            Assert.Equal(108, (int)noTemplate["ResponseCode"]);
        }

        [Fact]
        public void SavedGeneralPreferencesComeBackOnRestore()
        {
            // Saved with the session as its own argument, restored below with the session in tag
            // 4.
            Post("SaveUserGeneralPreferences", "5311=Dark|5312=NSE|5313=true|5314=false|5316=true|5317=25|5318=5|5319=110|5320=90|5321=Y|5322=Quick"
                + "|5323=2|5324=MW|5325=true|5326=1.5|5327=0.8|5099=3");

            JObject restored = (JObject)Host.Rows(PostInRequest("RestoreUserGenPreferences", ""), "Table").Single();

            // The true of 5313 comes back as 1, and 5099 comes back as sSearchCriteriaIndex.
            Assert.Equal("Dark|NSE|1|25|Quick|MW|1.5|11px|3", string.Join("|", new[] { "sThemeId", "sExchangeId", "bIsMDController", "nRecordCount", "sEntryMode",
                "sStartupView", "fMaxLimit", "sGridFontSize", "sSearchCriteriaIndex" }.Select(x => (string)restored[x])));
        }

        [Fact]
        public void SavedMarketWatchPreferencesAreInTheUserPreferences()
        {
            // Each save adds a row; Table1 lists them in save order.
            PostInRequest("SaveUserMWPreferences", "5329=5|5330=Banks|5331=P1|5332=true|5333=1|5334=NSE");
            PostInRequest("SaveUserMWPreferences", "5329=20|5330=Metals|5331=P2|5332=false|5333=0|5334=BSE");

            JObject all = Host.Tables(PostInRequest("GetUserPreferences", ""));
            // Sending the second row's grid id as 5310 narrows the next answer to that row.
            string strSecondRow = (string)all["Table1"][1]["nGridRowId"];
            JObject one = Host.Tables(PostInRequest("GetUserPreferences", "5310=" + strSecondRow));

            Assert.Equal(new[] { "P1|5|Banks", "P2|20|Metals" }, all["Table1"].Select(r => r["sPageId"] + "|" + r["nMarketDepth"] + "|" + r["sMarketWatchGroup"]));
            Assert.Equal("Metals", (string)one["Table1"].Single()["sMarketWatchGroup"]);
            // Table5 lists the banks flagged Y, in priority order.
            Assert.Equal(new[] { "HDFC", "ICICI" }, all["Table5"].Select(r => (string)r["sBankId"]));
        }

        [Fact]
        public void JobsNeedALiveSession()
        {
            // Each job here takes the session as its own argument.
            foreach (string strOp in new[] { "GetFundsReportData", "GetFundAllocationReportData", "GetCollateralBenefitData", "GetCollateralBlockLogic",
                "ModifyCollateralQty", "GetCreditForSaleData", "GetMarginReportData", "GetConsolidatedNetPosition", "GetAccepetdNoticeStatus",
                "SaveNoticeStatusDetails", "SaveUserGeneralPreferences" })
            {
                // One tag set serves every job; the assertion message names the job that failed.
                JObject response = Post(strOp, "5416=1|5303=1|5317=1|5318=1|5313=true|5314=true|5316=true", "dead-session");
                Assert.True(!(bool)response["ResponseStatus"] && (int)response["ResponseCode"] == 1, strOp);
            }
            // These jobs read the session from tag 4.
            foreach (string strOp in new[] { "GetUserPreferences", "RestoreUserGenPreferences", "SaveUserMWPreferences" })
            {
                JObject response = PostInRequest(strOp, "5329=1|5332=true|5333=1", "dead-session");
                Assert.True(!(bool)response["ResponseStatus"] && (int)response["ResponseCode"] == 1, strOp);
            }
            // These three jobs answer a dead session with a null field instead of a status and
            // code.
            Assert.Equal(JTokenType.Null, Host.Post("DataFetcher.GetFundWithdrawalReportData", Account, "dead-session", "NET", "")["ResponseString"].Type);
            Assert.Equal(JTokenType.Null, Host.Post("DataFetcher.GetCombinedDepth", "5015=T1|5307=7722|5308=1", "dead-session", "false", "NET", "")["ResponseList"].Type);
            Assert.Equal(JTokenType.Null, Host.Post("DataFetcher.GetSORLogs", "5015=T1|5309=7701|5307=dead-session", "NET", "")["ResponseString"].Type);
        }
    }
}
