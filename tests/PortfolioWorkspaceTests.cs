/*
 * Drives DataFetcher's portfolio, auction, workspace, manager-clock, scrip and alert operations
 * for user PW1 and checks the tables and strings they return. The constructor logs PW1 in, then
 * seeds holdings, net positions and scrips with REPLACE INTO, so every test starts from the same
 * rows. Tests that need more data seed it themselves, deleting their own earlier rows first. Job
 * posts each request with the session token and fixed trailing arguments, and the
 * holding-portfolio test also reads the RMS queue directory to see what was sent.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>DataFetcher.PortfoliosAndWorkspaces.cs: portfolios through the risk server's stand-in, auctions, workspaces, scrip details and alerts.</summary>
    public class PortfolioWorkspaceTests
    {
        private readonly string strToken;

        public PortfolioWorkspaceTests()
        {
            Host.AddUser("PW1", "G1", "pw", "Portfolio User");
            strToken = Host.Login("PW1", "G1", "pw")["4"];
            // Holdings: ACC 10 at 100 with LTP 120, and BANK 5 at 200 with LTP 190; the portfolio
            // assertions are worked from these.
            Host.Sql("REPLACE INTO tbl_Holdings (sAccount, sAccountNumber, nMarketSegmentId, nToken, sSymbol, nQuantity, fAvgPrice, fLTP) VALUES ('PW1', 'G1', 1, 9022, 'ACC', 10, 100, 120), ('PW1', 'G1', 1, 9007, 'BANK', 5, 200, 190)");
            // Day positions: ACC bought 4 at 121 and sold 1 at 125, and NIFTYFUT bought 50; ACC is
            // also held, so the combined view merges the two.
            Host.Sql("REPLACE INTO tbl_NetPositions (sAccount, sAccountNumber, nMarketSegmentId, nToken, sSymbol, nBuyQty, nSellQty, fBuyAvg, fSellAvg, fLTP) VALUES ('PW1', 'G1', 1, 9022, 'ACC', 4, 1, 121, 125, 120), ('PW1', 'G1', 2, 9035, 'NIFTYFUT', 50, 0, 18000, 0, 18100)");
            // ACC is listed in segments 1 and 3 under one ISIN, which the PMS lookup returns as
            // two rows.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, sISIN, nForOneCode, sSector, sAssetClass) VALUES (1, 9022, 'ACC', 'EQ', 'EQUITIES', 'INE900A01011', 5001, 'Cement', 'Equity'), " +
                "(3, 9022, 'ACC', 'A', 'EQUITIES', 'INE900A01011', 5001, 'Cement', 'Equity'), (1, 9007, 'BANK', 'EQ', 'EQUITIES', 'INE900B01011', 5002, 'Banking', 'Equity')");
        }

        /// <summary>
        /// Sends the request with this instance's token and the fixed "false", "NET" and empty
        /// arguments.
        /// </summary>
        private JObject Job(string strOp, string strRequest)
        {
            return Host.Post("DataFetcher." + strOp, strRequest, strToken, "false", "NET", "");
        }

        [Fact]
        public void HoldingPortfolioAsksTheRiskServerAndValuesTheHoldings()
        {
            JArray rows = Host.Rows(Job("GetHoldingPortfolio", "67=PW1|396=G1|397=PW1|4=" + strToken + "|5015=T1"), "dtData");

            string strQueue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/rmsqueue");
            // Exactly one queued file must begin with 64=4 followed by PW1's request fields and
            // token.
            Assert.Single(Directory.GetFiles(strQueue), x => File.ReadAllText(x).StartsWith("64=4|67=PW1|396=G1|397=PW1|4=" + strToken + "|"));
            Assert.Equal(new[] { "ACC", "BANK" }, rows.Select(x => (string)x["Symbol"]));
            // (120 − 100) × 10 = 200 for ACC, and (190 − 200) / 200 = −5% for BANK.
            Assert.Equal(200, (double)rows[0]["UnrealizedGainLoss"]);
            Assert.Equal(-5, (double)rows[1]["PercentUnrealized"]);
        }

        [Fact]
        public void TodaysAndCombinedPortfoliosAddTheDaysTrades()
        {
            JArray today = Host.Rows(Job("GetTodaysPortfolio", "67=PW1|396=G1|397=PW1|4=" + strToken + "|5015=T1"), "dtData");
            JArray combined = Host.Rows(Job("GetCombinedPortfolio", "67=PW1|396=G1|5015=T1"), "dtData");

            // Net quantity is buys less sells: ACC 4 − 1 = 3, NIFTYFUT 50.
            Assert.Equal(new[] { 3, 50 }, today.Select(x => (int)x["NetQty"]));
            // Combined adds held and net quantities: ACC 10 + 3 = 13, BANK 5, NIFTYFUT 50.
            Assert.Equal(new[] { 13, 5, 50 }, combined.Select(x => (int)x["Quantity"]));
            // 201 is 13 × 120 = 1560 less a cost of 1000 for the holding plus 4 × 121 − 1 × 125 =
            // 359 for the day.
            Assert.Equal(201, (double)combined[0]["UnrealizedGainLoss"]);
        }

        [Fact]
        public void PortfolioOfADeadSessionIsRefused()
        {
            // The session argument matches no login, so the request must be refused with code 1.
            JObject response = Host.Post("DataFetcher.GetHoldingPortfolio", "67=PW1|396=G1|397=PW1|4=x|5015=T1", "no-such-session", "false", "NET", "");

            Assert.False((bool)response["ResponseStatus"]);
            Assert.Equal(1, (int)response["ResponseCode"]);
        }

        [Fact]
        public void AuctionStatusListsEverySegment()
        {
            // Rows in segments 1 and 3 must both be listed.
            Host.Sql("REPLACE INTO tbl_AuctionStatus VALUES (1, 'A1', 'OPEN'), (3, 'B7', 'CLOSED')");

            JArray rows = Host.Rows(Job("GetAuctionStatus", "5201=10.0.0.1|5015=T1"), "Table");

            Assert.Contains(rows, x => (string)x["sAuctionNumber"] == "A1" && (string)x["sStatus"] == "OPEN");
            Assert.Contains(rows, x => (string)x["sAuctionNumber"] == "B7" && (string)x["sStatus"] == "CLOSED");
        }

        [Fact]
        public void WorkspacesAreSavedLoadedAndDeleted()
        {
            // Clears PW1's layouts and the blank-user rows, so the saved list holds only what this
            // test writes.
            Host.Sql("DELETE FROM tbl_CustomLayouts WHERE sUserId IN ('PW1', '')");
            Host.Sql("INSERT INTO tbl_CustomLayouts VALUES ('', 'D1', 'MarketWatch', '600', '400', '0', 'N', '{}')");
            // The layout JSON is sent with single quotes.
            Job("SaveWorkspace", "397=PW1|5015=T1|5207=W1|5208=400|5209=300|5210=10|5211=N|5212={'seg':1}|5213=MarketWatch");
            Job("SaveWorkspace", "397=PW1|5015=T1|5207=W2|5208=500|5209=200|5210=20|5211=Y|5212={}|5213=OrderBook");

            JArray saved = Host.Rows(Job("LoadWorkspace", "397=PW1|5015=T1"), "Table");
            Job("DeleteWorkspace", "397=PW1|5015=T1|5207=W1|5213=MarketWatch");
            JArray left = Host.Rows(Job("LoadWorkspace", "397=PW1|5015=T1"), "Table");
            // PW2 has saved nothing and gets the seeded D1 row.
            JArray layout = Host.Rows(Job("GetDefaultLayout", "397=PW2|5015=T1|5214=undefined|5215=undefined"), "Table");

            Assert.Equal(new[] { "W1", "W2" }, saved.Select(x => (string)x["sWindowId"]));
            // The single-quoted JSON comes back rewritten with double quotes.
            Assert.Equal("{\"seg\":1}", (string)saved[0]["sWindowReqFields"]);
            Assert.Equal(new[] { "W2" }, left.Select(x => (string)x["sWindowId"]));
            Assert.Equal(new[] { "D1" }, layout.Select(x => (string)x["sWindowId"]));
        }

        [Fact]
        public void ManagerClockFollowsTheUsersManager()
        {
            // PW2's template TPW points at manager pwmanager, whose clock offset is 90; PW1 has no
            // such template.
            Host.Sql("REPLACE INTO tbl_SITemplates (sTemplateId, sOMIP, sOCMsmqPath) VALUES ('TPW', 'pwmanager', 'ocqueue')");
            Host.Sql("REPLACE INTO tbl_ManagerClocks VALUES ('pwmanager', 90)");
            Host.Sql("REPLACE INTO tbl_Users (sUserId, sGroupId, sPassword, sUserCode, sUserName, sTemplateId) VALUES ('PW2', 'G1', '', 'PW2', 'Ahead', 'TPW')");

            DateTime dtManager = DateTime.ParseExact((string)Host.Post("DataFetcher.GetCurrentManagerDateTime", "397=PW2|5015=T1", strToken, "NET", "")["ResponseString"],
                "yyyy|MM|dd|HH|mm|ss", null);

            // The offset comes back as 0 for PW1 and 90 for PW2.
            Assert.Equal("0", (string)Job("GetDynamicDateTime", "397=PW1|5015=T1")["ResponseString"]);
            Assert.Equal("90", (string)Job("GetDynamicDateTime", "397=PW2|5015=T1")["ResponseString"]);
            // The 80–91 range allows for the seconds dropped by the format and the time spent
            // between calls.
            Assert.InRange((dtManager - DateTime.Now).TotalSeconds, 80, 91);
        }

        [Fact]
        public void ScripDetailsRecommendationsAndProductTypes()
        {
            Host.Sql("DELETE FROM tbl_Recommendations WHERE nScripCode IN (9022, 9007)");
            Host.Sql("INSERT INTO tbl_Recommendations (nScripCode, nForOneCode, sISIN, sRecommendation, fTargetPrice) VALUES (9022, 5001, 'INE900A01011', 'BUY', 150), (9007, 5002, 'INE900B01011', 'SELL', 170)");
            Host.Sql("REPLACE INTO tbl_ScripProductTypes VALUES (9022, 'CNC'), (9022, 'MIS'), (9007, 'CNC')");

            // Scrip code and ForOne code select BANK's SELL; with both set to -1, the ISIN alone
            // selects ACC's BUY.
            JArray one = Host.Rows(Job("GetRecommendations", "5015=T1|7=9007|5202=5002|5203="), "Table");
            JArray any = Host.Rows(Job("GetRecommendations", "5015=T1|7=-1|5202=-1|5203=INE900A01011"), "Table");
            // Product types are those of token 9022: CNC and MIS.
            JArray types = Host.Rows(Job("GetScripProductTypeMaster", "5015=T1|7=9022|5204=Cement|5205=-1"), "dtData");

            Assert.Equal(new[] { "SELL" }, one.Select(x => (string)x["sRecommendation"]));
            Assert.Equal(new[] { "BUY" }, any.Select(x => (string)x["sRecommendation"]));
            Assert.Equal(new[] { "CNC", "MIS" }, types.Select(x => (string)x["sProductType"]));
            // Scrip details join symbol, series, instrument, ISIN, sector and asset class.
            Assert.Equal("BANK|EQ|EQUITIES|INE900B01011|Banking|Equity", (string)Job("GetScripDetails", "5015=T1|7=9007|5202=5002")["ResponseString"]);
            // The PMS lookup by ISIN returns ACC in both segments, each as segment, token, symbol,
            // series and instrument.
            Assert.Equal("1|9022|ACC|EQ|EQUITIES$3|9022|ACC|A|EQUITIES",
                (string)Host.Post("DataFetcher.GetScripDetailsForPMS", "5015=T1|5203=INE900A01011|4=" + strToken + "|5202=5001", "false", "NET", "")["ResponseString"]);
        }

        [Fact]
        public void AlertsOfTheAskedScripsCarryTheirCondition()
        {
            Host.Sql("DELETE FROM tbl_Alerts WHERE sUserId = 'PW1'");
            Host.Sql("INSERT INTO tbl_Alerts (sUserId, nMarketSegmentId, nToken, pSymbol, pSeries, bParam1, bOperator, bParam2, fVal1, nGTC) VALUES " +
                "('PW1', 1, 9022, 'ACC', 'EQ', 1, 1, 24, 130, 1), ('PW1', 1, 9007, 'BANK', 'EQ', 1, 2, 24, 180, 0), ('PW1', 3, 9022, 'ACC', 'A', 1, 1, 24, 131, 0)");

            // 5206 lists segment$token pairs separated by #; the segment 3 ACC alert is not asked
            // for, so it is left out.
            JArray rows = Host.Rows(Job("GetAlertDataForSS", "5015=T1|67=PW1|5206=1$9022#1$9007"), "AlertData");

            Assert.Equal(new[] { "ACC EQ", "BANK EQ" }, rows.Select(x => (string)x["Scrip Description"]));
            // Operator 1 shows as > and operator 2 as <, after LTP, with the value to two
            // decimals; nGTC 1 shows as GTC and 0 as TODAY.
            Assert.Equal(new[] { "LTP > 130.00", "LTP < 180.00" }, rows.Select(x => (string)x["Alert Condition"]));
            Assert.Equal(new[] { "GTC", "TODAY" }, rows.Select(x => (string)x["GTC"]));
        }
    }
}
