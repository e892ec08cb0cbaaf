/*
 * Drives the first half of the depository jobs through the host and checks their answers and
 * database effects. The constructor seeds one user, four beneficiaries with their bank holdings
 * and two scrips, then logs in. Each test then posts pipe-separated requests through `Job` or
 * `HoldingView` and reads the resulting JSON or table rows. xUnit builds a new instance for every
 * test, so the seeding runs before each one. The seeding statements replace or ignore existing
 * rows, so rerunning them leaves the same data.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>Depository, part 1: report, beneficiaries, the banks' holding views, segments, auto-hold and collateral data (DPDataFetcher.cs, DP/).</summary>
    public class DPPart1Tests
    {
        /// <summary>
        /// Session token taken from field "4" of the login answer. `Job` sends it whenever a test
        /// passes no session of its own.
        /// </summary>
        private readonly string strToken;

        public DPPart1Tests()
        {
            // Every later seed row and request refers to this user and group.
            Host.AddUser("DAT1", "GDA", "pw", "Asha Rao");
            // Seeds segment 16 as the user's only segment.
            // `HoldReleaseSegmentsAreTheUsersCollateralSegments` relies on this to narrow the
            // group's three segments to one.
            Host.Sql("REPLACE INTO tbl_UserSegments VALUES ('DAT1', 'GDA', 16, 'ON', 'ON')");
            Host.Sql("INSERT IGNORE INTO tbl_MarketSegments (nOMMktSegId, sMktSegName) VALUES (1, 'NSECM'), (16, 'NSE Collateral'), (64, 'BSE Collateral')");
            // Clears this user's beneficiaries first, so rows left from other runs cannot change
            // the sorted lists the tests compare.
            Host.Sql("DELETE FROM tbl_DPBeneficiaries WHERE sUserId = 'DAT1'");
            // Seeds four beneficiaries, each with its own bank and priority. The CBI one is CDSL
            // and the others are NSDL, which `BeneficiariesComeWithTheirAllowedBanks` checks. Each
            // client key in the next statement is the DP id followed by the account number, e.g.
            // IN301001 + 21000001.
            Host.Sql("REPLACE INTO tbl_DPBeneficiaries (sUserId, sGroupId, sDPId, nBeneficiaryAccountNumber, sDPBankId, nPriority, sDepository) VALUES"
                + " ('DAT1', 'GDA', 'IN301001', 21000001, 'BOM', 1, 'NSDL'), ('DAT1', 'GDA', 'IN301002', 21000002, 'CBI', 2, 'CDSL'),"
                + " ('DAT1', 'GDA', 'IN301003', 21000003, 'BOB', 3, 'NSDL'), ('DAT1', 'GDA', 'IN301004', 21000004, 'FED', 4, 'NSDL')");
            // Seeds the bank-side free and blocked quantities that the holding views report. The
            // FED rows have empty names so the FED view has to take names from the scrip master
            // instead.
            Host.Sql("REPLACE INTO tbl_DPBankHoldings (sDPBankId, sClientKey, sISIN, sISINName, nFreeQty, nBlockedQty) VALUES"
                + " ('BOM', 'IN30100121000001', 'INEDA0000011', 'DA ALPHA', 100, 10), ('BOM', 'IN30100121000001', 'INEDA0000022', 'DA BETA', 50, 0),"
                + " ('CBI', 'IN30100221000002', 'INEDA0000011', 'DA ALPHA', 70, 5), ('BOB', 'IN30100321000003', 'INEDA0000022', 'DA BETA', 60, 6),"
                + " ('FED', 'IN30100421000004', 'INEDA0000011', '', 30, 3), ('FED', 'IN30100421000004', 'INEDA0000022', '', 20, 0)");
            // Links each ISIN to a token and symbol in segment 1. The FED view, the BOB pricing
            // and auto-hold all look scrips up through these rows.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sISIN) VALUES (1, 97311, 'DAALPHA', 'INEDA0000011'), (1, 97322, 'DABETA', 'INEDA0000022')");
            strToken = Host.Login("DAT1", "GDA", "pw")["4"];
        }

        /// <summary>
        /// Posts `DPDataFetcher.&lt;strOp&gt;` with the remaining arguments fixed. If `strSession`
        /// is null it falls back to the logged-in token, so tests pass a made-up session only to
        /// force the failed-session answer (ResponseCode 1).
        /// </summary>
        private JObject Job(string strOp, string strRequest, string strSession = null)
        {
            return Host.Post("DPDataFetcher." + strOp, strRequest, strSession ?? strToken, "false", "NET", "");
        }

        /// <summary>
        /// Builds the `GetDPDetails` request for one bank, pairing the account as DP id#account
        /// number with a client id. The name field can be overridden, which the FED test uses.
        /// </summary>
        private JObject HoldingView(string strBank, string strAccount, string strClientId, string strName = "Asha Rao")
        {
            return Job("GetDPDetails", "DAT1|GDA|DAT1|GDA|false|false|T1|1|" + strName + "|" + strBank + "|" + strAccount + "|" + strClientId + "|1|NET");
        }

        [Fact]
        public void TransactionReportListsHoldsAndReleasesWithTheBanksAnswers()
        {
            // Deletes earlier requests so the report holds exactly the three rows inserted next.
            Host.Sql("DELETE FROM tbl_DPBankRequests WHERE sUserId = 'DAT1'");
            // Inserts three requests, the third dated outside the range queried below. Going by
            // the expected report, tran id 1 shows as HOLD and 2 as RELEASE.
            Host.Sql("INSERT INTO tbl_DPBankRequests (sTranId, sDPTxnRefNo, sUserId, sGroupId, sInitiatedBy, sDPBankId, sDPClientId, sScripName, sISINNo, nQuantity, dtDateTime) VALUES"
                + " ('1', 'DAR1', 'DAT1', 'GDA', 'DAT1', 'BOM', '21000001', 'DA ALPHA', 'INEDA0000011', 10, '2026-11-10 10:15:00'),"
                + " ('2', 'DAR2', 'DAT1', 'GDA', 'DAT1', 'CBI', '21000002', 'DA BETA', 'INEDA0000022', 5, '2026-11-11 11:00:00'),"
                + " ('1', 'DAR3', 'DAT1', 'GDA', 'DAT1', 'CBI', '21000002', 'DA BETA', 'INEDA0000022', 7, '2026-11-20 09:00:00')");
            // Gives only DAR1 and DAR2 a response. Code 0 shows as SUCCESS and 1 as FAILURE.
            Host.Sql("INSERT INTO tbl_DPBankResponses (sDPTxnRefNo, sUserId, sGroupId, sDPBankId, sISINNo, nQuantity, nResponseCode) VALUES"
                + " ('DAR1', 'DAT1', 'GDA', 'BOM', 'INEDA0000011', 10, 0), ('DAR2', 'DAT1', 'GDA', 'CBI', 'INEDA0000022', 5, 1)");

            // The trailing fields are a flag and a date range. With flag 1 the range excludes
            // DAR3, leaving two rows.
            JObject report = Job("getDPTransactionReportTable", "DAT1|GDA|false|false|T1|1|T1|1|1|2026:11:01|2026:11:15");
            JObject dead = Job("getDPTransactionReportTable", "DAT1|GDA|false|false|T1|1|T1|1|0||", "DA-no-session");

            // Rows are joined with $ and come newest first. The bank id is replaced by the bank's
            // name, and the date is formatted day-month-year with a 12-hour clock.
            Assert.Equal("Central Bank of India|5|DA BETA|11-11-2026 11:00:00 AM|DAR2|21000002|INEDA0000022|RELEASE|FAILURE|DAT1"
                + "$Bank of Maharashtra|10|DA ALPHA|10-11-2026 10:15:00 AM|DAR1|21000001|INEDA0000011|HOLD|SUCCESS|DAT1", (string)report["ResponseObject"]);
            // With the flag at 0 and an empty range, no date filter applies, so all three requests
            // come back.
            Assert.Equal(3, ((string)Job("getDPTransactionReportTable", "DAT1|GDA|false|false|T1|1|T1|1|0||")["ResponseObject"]).Split('$').Length);
            Assert.False((bool)dead["ResponseStatus"]);
            Assert.Equal(1, (int)dead["ResponseCode"]);
        }

        [Fact]
        public void BeneficiariesComeWithTheirAllowedBanks()
        {
            // Table holds the allowed banks sorted by id. Table1 holds the beneficiaries in
            // priority order.
            JObject tables = Host.Tables(Job("getDPBankAndClientBeneficiaryId", "DAT1|GDA|false|false|T1|1"));

            Assert.Equal(new[] { "BOB", "BOM", "CBI", "FED" }, tables["Table"].Select(x => (string)x["sDPBankId"]));
            // BeneficiaryId is DP id#account number. ClientBeneficiaryId below is the same two
            // values joined without the separator.
            Assert.Equal(new[] { "IN301001#21000001", "IN301002#21000002", "IN301003#21000003", "IN301004#21000004" }, tables["Table1"].Select(x => (string)x["BeneficiaryId"]));
            Assert.Equal("IN30100221000002", (string)tables["Table1"][1]["ClientBeneficiaryId"]);
            Assert.Equal("CDSL", (string)tables["Table1"][1]["sDepository"]);
            Assert.Equal(1, (int)Job("getDPBankAndClientBeneficiaryId", "DAT1|GDA|false|false|T1|1", "DA-no-session")["ResponseCode"]);
        }

        [Fact]
        public void ClientKeyPutsTheDPIdBeforeAnEightCharacterId()
        {
            // An eight-character client id gets the DP id prefixed, giving 16 characters.
            Assert.Equal("IN30100121000001", (string)Host.PostRaw("DPDataFetcher.GetClientKey", "IN301001", "21000001"));
            // A 16-character id already counts as the key, so it comes back unchanged and the DP
            // id is not added.
            Assert.Equal("1201000000000001", (string)Host.PostRaw("DPDataFetcher.GetClientKey", "IN301001", "1201000000000001"));
        }

        [Fact]
        public void BankCredentialsAndODINBeneficiariesAreRead()
        {
            Host.Sql("REPLACE INTO tbl_DPBankAuth (sDPBankId, sUserName, sPassword) VALUES ('DABANK', 'dauser', 'daenc')");

            // Reads the stored credentials for one bank id. An unknown id gives an empty array.
            JToken auth = Host.PostRaw("DPDataFetcher.GetDPBankAuthDetails", "DABANK");
            JToken odin = Host.PostRaw("DPDataFetcher.GetODINDPDetails", "DAT1", "GDA");

            Assert.Equal("dauser", (string)auth[0]["sUserName"]);
            Assert.Equal("daenc", (string)auth[0]["sPassword"]);
            Assert.Empty(Host.PostRaw("DPDataFetcher.GetDPBankAuthDetails", "DANOBANK"));
            // ODIN beneficiaries come back in priority order (1 to 4), unlike the id-sorted bank
            // list above.
            Assert.Equal(new[] { "BOM", "CBI", "BOB", "FED" }, odin.Select(x => (string)x["sDPBankId"]));
        }

        [Fact]
        public void HoldReleaseSegmentsAreTheUsersCollateralSegments()
        {
            // Seeds products for segments 1, 16 and 64 and attaches all three to group DAGC.
            Host.Sql("REPLACE INTO tbl_PGProducts (nProductId, sProductName, nOMMktSegId) VALUES (9701, 'DA Equity', 1), (9716, 'DA NSE Collateral', 16), (9764, 'DA BSE Collateral', 64)");
            Host.Sql("REPLACE INTO tbl_PGGroupSegments (sGroupCode, nOMMktSegId) VALUES ('DAGC', 1), ('DAGC', 16), ('DAGC', 64)");

            JObject tables = Host.Tables(Job("GetDPSegmentsForHoldRelease", "DAT1|GDA|false|DAGC|0|0|T1"));

            // Of the group's segments 1, 16 and 64, only 16 is among the user's segments, so it is
            // the only row returned.
            Assert.Equal(new[] { 16 }, tables["Table"].Select(x => (int)x["nOMMktSegId"]));
            Assert.Equal(1, (int)Job("GetDPSegmentsForHoldRelease", "DAT1|GDA|false|DAGC|0|0|T1", "DA-no-session")["ResponseCode"]);
        }

        [Fact]
        public void AutoHoldAndCollateralDataComeByScrip()
        {
            // One auto-hold row, keyed by user, segment and token. The hold request below asks for
            // token 97311 and gets its free quantity of 90.
            Host.Sql("REPLACE INTO tbl_DPAutoHoldDetails (sUserCode, nMarketSegmentId, nToken, sISIN, sScripName, sDPBankId, sDPId, sDPClientId, nFreeQty) VALUES"
                + " ('DAT1', 1, 97311, 'INEDA0000011', 'DAALPHA', 'BOM', 'IN301001', '21000001', 90)");
            // Hold limits and haircuts per ISIN. The nHoldLimit column of the answer comes
            // straight from here.
            Host.Sql("REPLACE INTO tbl_DPCollateralLimits (sISIN, nHoldLimit, fHaircut) VALUES ('INEDA0000011', 500, 12.5), ('INEDA0000022', 300, 15)");
            Host.Sql("DELETE FROM tbl_RMSCollateral WHERE sGroupId = 'GDA'");
            // Two dealers of the same group hold ALPHA. The client quantity counts only this
            // user's 20, while the member quantity sums the group: 20 + 5 = 25.
            Host.Sql("INSERT INTO tbl_RMSCollateral (sDealerId, sGroupId, nPeriodicity, sISIN, sScripName, nQuantity, fPrice) VALUES"
                + " ('DAT1', 'GDA', 1, 'INEDA0000011', 'DAALPHA', 20, 10), ('DAT9', 'GDA', 1, 'INEDA0000011', 'DAALPHA', 5, 10)");

            JObject hold = Host.Tables(Job("GetHoldRequestdata", "DAT1|1|97311|0|GDA"));
            // ISINs are joined with $. BETA has no collateral rows, so both of its quantities come
            // back as 0.
            JObject collateral = Host.Tables(Job("GetDPCollateralDetails", "DAT1|GDA|INEDA0000011$INEDA0000022|16|T1"));

            Assert.Equal(90, (int)hold["Table"][0]["nFreeQty"]);
            // An unknown token (97399) finds no auto-hold row, and the job answers with this
            // message.
            Assert.Equal("Failed to get records", (string)Job("GetHoldRequestdata", "DAT1|1|97399|0|GDA")["ResponseString"]);
            Assert.Equal(new[] { 20, 0 }, collateral["Table"].Select(x => (int)x["nClientCollateralQty"]));
            Assert.Equal(new[] { 25, 0 }, collateral["Table"].Select(x => (int)x["nMemberCollateralQty"]));
            Assert.Equal(new[] { 500, 300 }, collateral["Table"].Select(x => (int)x["nHoldLimit"]));
        }

        [Fact]
        public void BOMHoldingViewIsStoredAndShown()
        {
            // The request goes to the BOM bank. Its answer is both returned and stored in the
            // holding view table.
            JObject view = HoldingView("BOM", "IN301001#21000001", "21000001");

            string[] arrRows = ((string)view["ResponseString"]).Split('$');
            Assert.True((bool)view["ResponseStatus"]);
            Assert.Equal(2, arrRows.Length);
            // Fields 6 to 10 are name, ISIN, total, blocked and free. Total 110 = free 100 +
            // blocked 10, each formatted with two decimals.
            Assert.Equal(new[] { "DA ALPHA", "INEDA0000011", "110.00", "10.00", "100.00" }, arrRows[0].Split('|').Skip(6).Take(5));
            // The stored BETA row keeps the bank's free quantity 50 as the available balance, even
            // though only the first row is checked in the answer.
            Assert.Equal("50", Host.Scalar("SELECT nAvailDPBalanceQty FROM tbl_DPHoldingView WHERE sUserId = 'DAT1' AND sDPBankId = 'BOM' AND sISINNo = 'INEDA0000022'"));
            // Reading back from the database gives exactly the string the live view returned.
            Assert.Equal((string)view["ResponseString"], (string)Job("GetUsersDPDetailsFromDB", "DAT1|GDA|DAT1|GDA|false|false|T1|1|Asha Rao|BOM|IN301001#21000001|21000001")["ResponseString"]);
        }

        [Fact]
        public void DPIFTXNBankHoldingViewIsStored()
        {
            JObject view = HoldingView("CBI", "IN301002#21000002", "21000002");

            // CBI shows 75 = 70 free + 5 blocked. The fields before the scrip name echo bank id,
            // client id, DP id and the bank's full name.
            Assert.Equal(new[] { "CBI", "21000002", "IN301002", "Central Bank of India", "DA ALPHA", "INEDA0000011", "75.00", "5.00", "70.00" },
                ((string)view["ResponseString"]).Split('|').Skip(2).Take(9));
        }

        [Fact]
        public void FEDHoldingViewOfAShortNameIsStoredWithScripNames()
        {
            // For FED the client id is the account number followed by the DP id, and a shorter
            // name is passed.
            JObject view = HoldingView("FED", "IN301004#21000004", "21000004IN301004", "Asha");

            string[] arrRows = ((string)view["ResponseString"]).Split('$');
            Assert.Equal(2, arrRows.Length);
            // The bank sent empty names, so the symbols from tbl_Scrips are shown instead. Total
            // 33 = 30 + 3.
            Assert.Equal(new[] { "DAALPHA", "INEDA0000011", "33.00", "3.00", "30.00" }, arrRows[0].Split('|').Skip(6).Take(5));
            Assert.StartsWith("DABETA|INEDA0000022|20.00", string.Join("|", arrRows[1].Split('|').Skip(6)));
        }

        [Fact]
        public void SIBHoldingViewAddsTheStockViewsQuantities()
        {
            // A default template of type 5 whose column list the SIB job reads.
            Host.Sql("REPLACE INTO tbl_UserTemplates (sUserCode, nTemplateType, sTemplateName, cIsDefault, sAssignedColumns) VALUES"
                + " ('DAT1', 5, 'DASIB', 'Y', '5501|5002|8|5502|5503|5504|5505|5506|5507|5508|5509|5510')");
            // Two holdings rows whose pool, receivable and block quantities the SIB row combines
            // with the stored view.
            Host.Sql("DELETE FROM tbl_Holdings WHERE sAccount = 'DAT1'");
            Host.Sql("INSERT INTO tbl_Holdings (sAccount, sAccountNumber, nMarketSegmentId, nToken, sSymbol, nQuantity, fAvgPrice, fLTP, nDPQty, nRecvQty, nPoolQty,"
                + " nPoolBlockQty, nRecvBlockQty, nTodayBlockQty) VALUES ('DAT1', 'DAN', 1, 97311, 'DAALPHA', 60, 9, 10, 30, 20, 5, 2, 5, 1),"
                + " ('DAT1', 'DAN', 1, 97322, 'DABETA', 15, 4, 5, 0, 10, 0, 0, 0, 0)");
            // Seeds the SIB view directly (40 free, 10 blocked, 30 available). This job reads the
            // database and does not call a bank.
            Host.Sql("DELETE FROM tbl_DPHoldingView WHERE sUserId = 'DAT1' AND sDPBankId = 'SIB'");
            Host.Sql("INSERT INTO tbl_DPHoldingView (sUserId, sGroupId, sDPBankId, sScripName, sISINNo, nFreeDPBalanceQty, nBlockedQty, nAvailDPBalanceQty)"
                + " VALUES ('DAT1', 'GDA', 'SIB', 'DA ALPHA', 'INEDA0000011', 40, 10, 30)");

            // The part after $ is a tag=value list handed to the job along with the pipe fields.
            string[] arrRows = ((string)Job("GetUsersDPDetailsFromDBSIB", "DAT1|GDA|x|1|false|false|T1|1|Asha|SIB|x|1|1"
                + "$67=DAT1|396=DAN|397=DAT1|5004=x|31=|5016=DAC|EA=NSE|465=0|5015=T1|ISIN=")["ResponseString"]).Split('$');

            // The row is matched by ISIN. Each triple is total, blocked and their difference:
            // 40-10=30, pool 5-2=3, receivable 20-5=15 and 5-1=4. The leading 52 matches the sum
            // 30+3+15+4.
            Assert.Equal("INEDA0000011|DAALPHA|52|10.0000|9.0000|40|10|30|5|2|3|20|5|15|5|1|4",
                string.Join("|", arrRows[0].Split('|').Take(5).Concat(arrRows[0].Split('|').Skip(9).Take(12))));
            // BETA has no stored view row but still appears from holdings: quantity 15, LTP 5,
            // average price 4.
            Assert.StartsWith("INEDA0000022|DABETA|15|5.0000|4.0000|", arrRows[1]);
        }

        [Fact]
        public void BOBHoldingViewIsPricedFromTheScripMaster()
        {
            // One closing price for token 97322. BOB values the holding with it.
            Host.Sql("REPLACE INTO tbl_BhavCopy (nMarketSegmentId, nToken, dTradeDate, fOpen, fHigh, fLow, fClose) VALUES (1, 97322, '2026-12-01', 10, 11, 9, 10.5)");

            string[] arrRow = ((string)HoldingView("BOB", "IN301003#21000003", "21000003")["ResponseString"]).Split('|');

            Assert.Equal(new[] { "DA BETA", "INEDA0000022", "66.00", "6.00", "60.00" }, arrRow.Skip(6).Take(5));
            // Field 16 is the value: free quantity 66 × closing price 10.5 = 693.00. Field 17 is
            // the token the price was found under.
            Assert.Equal("693.00", arrRow[16]);
            Assert.Equal("97322", arrRow[17]);
        }

        [Fact]
        public void BOBDirectRequestStoresTheHoldingView()
        {
            // Removes any earlier BOB view so the check below can only pass if this request stored
            // a new row.
            Host.Sql("DELETE FROM tbl_DPHoldingView WHERE sUserId = 'DAT1' AND sDPBankId = 'BOB'");
            // A complete JSON request for the bank, with its client key and user.
            string strRequest = "{\"DPBankId\":\"BOB\",\"MessageType\":\"HDRQ\",\"MessageVersion\":\"DPIF0200\",\"RelationID\":\"REL01\",\"SystemID\":\"BRK01\",\"Exchange\":\"NSE\","
                + "\"DateTime\":\"2026121310:00:00\",\"TransactionReferenceNo\":\"DAB1\",\"ClientKey\":\"IN30100321000003\",\"UserId\":\"DAT1\",\"GroupId\":\"GDA\","
                + "\"DematAccNo\":\"IN30100321000003\",\"Description\":\"view\"}";

            // A successful direct request answers with an empty string, and its effect shows only
            // in tbl_DPHoldingView.
            JToken answer = Host.PostRaw("DPDataFetcher.ProcessBOBBankRequest", "http://127.0.0.1:8080/stubs/DPBank.ashx/BOB", "12", strRequest, "T1");

            Assert.Equal("", (string)answer);
            Assert.Equal("66", Host.Scalar("SELECT nFreeDPBalanceQty FROM tbl_DPHoldingView WHERE sUserId = 'DAT1' AND sDPBankId = 'BOB' AND sISINNo = 'INEDA0000022'"));
        }

        [Fact]
        public void PNBAndUCOAnswerARedirect()
        {
            // UCO's redirect carries the user's bank account for this bank id, so the account is
            // seeded here.
            Host.Sql("REPLACE INTO tbl_UserBankAccounts (sUserId, sGroupId, sBankId, sAccountNo) VALUES ('DAT1', 'GDA', 'UCOHOLDSYNC', 'DA0190001')");

            JObject pnb = HoldingView("PNB", "IN301005#21000005", "21000005");
            JObject uco = HoldingView("UCOHOLDSYNC", "IN301006#21000006", "21000006");

            // PNB gets no holdings back, only a redirect to the bank's page built from client id,
            // broker id and DP id.
            Assert.Equal("http://127.0.0.1:8080/stubs/DPBank.ashx/PNB?msg=5&clid=21000005&brkid=BRK01&dpid=IN301005", (string)pnb["ResponseString"]);
            // UCO's redirect goes through a local page, and the bank's address follows it as the
            // query string.
            Assert.StartsWith("RequestUCOHoldSync.aspx?http://127.0.0.1:8080/stubs/DPBank.ashx/UCOHOLDSYNC?Bank=UCO&", (string)uco["ResponseString"]);
            Assert.Contains("&DMT=21000006&ACT=DA0190001&ClientCode=DAT1&", (string)uco["ResponseString"]);
        }

        [Fact]
        public void HoldingViewErrors()
        {
            // BOM has no holdings for account 21000009, so the view fails with the client key in
            // the message.
            JObject refused = HoldingView("BOM", "IN301001#21000009", "21000009");
            // A bank id with no handler gets the generic request error.
            JObject noBank = HoldingView("DANOBANK", "IN301001#21000001", "21000001");
            JObject dead = Job("GetDPDetails", "DAT1|GDA|DAT1|GDA|false|false|T1|1|Asha|BOM|IN301001#21000001|21000001|1|NET", "DA-no-session");

            Assert.False((bool)refused["ResponseStatus"]);
            Assert.Equal("No holdings with the bank for client key IN30100121000009", (string)refused["ResponseString"]);
            Assert.Equal("Error occured while making request", (string)noBank["ResponseString"]);
            Assert.Equal(1, (int)dead["ResponseCode"]);
            Assert.Equal(1, (int)Job("GetUsersDPDetailsFromDB", "DAT1|GDA|DAT1|GDA|false|false|T1|1|Asha|BOM|x|x", "DA-no-session")["ResponseCode"]);
        }

        [Fact]
        public void ValidationChecksAndFiller()
        {
            Assert.True((bool)Host.PostRaw("DP.Validation.IsNumeric", "12.5"));
            Assert.False((bool)Host.PostRaw("DP.Validation.IsNumeric", "12a"));
            Assert.True((bool)Host.PostRaw("DP.Validation.IsValidEmail", "asha@example.com"));
            Assert.False((bool)Host.PostRaw("DP.Validation.IsValidIPAddress", "300.1.1.1"));
            // FormFiller returns as many spaces as the number passed, here 4.
            Assert.Equal("    ", (string)Host.PostRaw("DPDataFetcher.FormFiller", "4"));
        }
    }
}
