/*
 * Drives the second half of the depository jobs: holds and releases at several banks, auto-hold,
 * Diet requests and EDIS. The constructor resets this user's beneficiaries, bank holdings, manager
 * stock, requests, responses and user details, then logs in. Most hold tests first run a holding
 * view, then post pipe-separated scrip lists through `Hold` or `Release`. They check three places:
 * the bank quantities via `Bank`, the manager allocation via `Manager`, and messages written to
 * the queue directory via `Queued`. Since xUnit builds a new instance for every test, the deletes
 * give each test the same starting quantities.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>Depository, part 2: hold and release with the manager's allocation, ING, auto-hold, Diet and EDIS jobs (DPDataFetcher.cs, DP/AllDPResponse.cs).</summary>
    public class DPPart2Tests
    {
        /// <summary>
        /// Two fixed ISINs shared by the seed rows and the scrip lists in the requests.
        /// </summary>
        private const string Alpha = "INEDB0000011";
        private const string Beta = "INEDB0000022";
        private readonly string strToken;

        public DPPart2Tests()
        {
            Host.AddUser("DBT1", "GDB", "pw", "Bina Das");
            Host.Sql("DELETE FROM tbl_DPBeneficiaries WHERE sUserId = 'DBT1'");
            // Seeds three beneficiaries. ING has priority 1 and is the CDSL one, which is why the
            // EDIS details choose it.
            Host.Sql("REPLACE INTO tbl_DPBeneficiaries (sUserId, sGroupId, sDPId, nBeneficiaryAccountNumber, sDPBankId, nPriority, sDepository) VALUES"
                + " ('DBT1', 'GDB', 'IN301002', 22000002, 'CBI', 2, 'NSDL'), ('DBT1', 'GDB', 'IN301004', 22000004, 'FED', 3, 'NSDL'),"
                + " ('DBT1', 'GDB', 'IN301007', 22000007, 'ING', 1, 'CDSL')");
            // Deletes by client key, not by user, because tbl_DPBankHoldings has no user column.
            // Earlier holds would otherwise leave blocked quantities behind.
            Host.Sql("DELETE FROM tbl_DPBankHoldings WHERE sClientKey IN ('IN30100222000002', 'IN30100422000004', 'IN30100722000007')");
            Host.Sql("INSERT INTO tbl_DPBankHoldings (sDPBankId, sClientKey, sISIN, sISINName, nFreeQty, nBlockedQty) VALUES"
                + " ('CBI', 'IN30100222000002', '" + Alpha + "', 'DB ALPHA', 100, 0), ('CBI', 'IN30100222000002', '" + Beta + "', 'DB BETA', 50, 0),"
                + " ('FED', 'IN30100422000004', '" + Alpha + "', '', 30, 0), ('FED', 'IN30100422000004', '" + Beta + "', '', 20, 0),"
                + " ('ING', 'IN30100722000007', '" + Alpha + "', 'DB ALPHA', 80, 0), ('ING', 'IN30100722000007', '" + Beta + "', 'DB BETA', 40, 0)");
            Host.Sql("DELETE FROM tbl_DPManagerStock WHERE sUserId = 'DBT1'");
            Host.Sql("DELETE FROM tbl_DPBankRequests WHERE sUserId = 'DBT1'");
            Host.Sql("DELETE FROM tbl_DPBankResponses WHERE sUserId = 'DBT1'");
            Host.Sql("DELETE FROM tbl_DPUserDetails WHERE sUserId = 'DBT1'");
            // ING credentials are stored encrypted through `Host.Encrypt`. The ING service has to
            // read them to answer.
            Host.Sql("REPLACE INTO tbl_DPBankAuth (sDPBankId, sUserName, sPassword) VALUES ('ING', 'ingbroker', @p0)", Host.Encrypt("ingpass"));
            // Scrip master rows. FED's empty names and the auto-hold and EDIS tokens are looked up
            // here.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sISIN) VALUES (1, 97411, 'DBALPHA', '" + Alpha + "'), (1, 97422, 'DBBETA', '" + Beta + "')");
            strToken = Host.Login("DBT1", "GDB", "pw")["4"];
        }

        /// <summary>
        /// Posts `DPDataFetcher.&lt;strOp&gt;` with the remaining arguments fixed, falling back to
        /// the login token when no session is given.
        /// </summary>
        private JObject Job(string strOp, string strRequest, string strSession = null)
        {
            return Host.Post("DPDataFetcher." + strOp, strRequest, strSession ?? strToken, "false", "NET", "");
        }

        /// <summary>
        /// Shared leading fields of view, hold and release requests. Callers append the scrip list,
        /// or "NET" for a view.
        /// </summary>
        private static string Fields(string strBank, string strAccount, string strClientId)
        {
            return "DBT1|GDB|DBT1|GDB|false|false|T1|1|Bina Das|" + strBank + "|" + strAccount + "|" + strClientId + "|1|";
        }

        /// <summary>
        /// Scrips are joined with ^, and each is name$ISIN$quantity.
        /// </summary>
        private JObject Hold(string strBank, string strAccount, string strClientId, string strScrips, string strSession = null)
        {
            return Job("ProcessDPHoldRequest", Fields(strBank, strAccount, strClientId) + strScrips + "|NET", strSession);
        }

        /// <summary>
        /// Release scrips carry an extra field after the quantity. strChunk is "false", or "true|"
        /// followed by the remainder text a refused release returned.
        /// </summary>
        private JObject Release(string strBank, string strAccount, string strClientId, string strScrips, string strChunk = "false")
        {
            return Job("ProcessDPReleaseRequest", Fields(strBank, strAccount, strClientId) + strScrips + "|NET|" + strChunk);
        }

        /// <summary>
        /// Bank-side free and blocked quantities as "free/blocked". `Host.Scalar` gives "" when no
        /// row matches.
        /// </summary>
        private static string Bank(string strClientKey, string strISIN)
        {
            return Host.Scalar("SELECT CONCAT(nFreeQty, '/', nBlockedQty) FROM tbl_DPBankHoldings WHERE sClientKey = @p0 AND sISIN = @p1", strClientKey, strISIN);
        }

        /// <summary>
        /// This user's allocated quantity per ISIN at the manager. It is "" until a hold succeeds.
        /// </summary>
        private static string Manager(string strISIN)
        {
            return Host.Scalar("SELECT nQuantity FROM tbl_DPManagerStock WHERE sUserId = 'DBT1' AND sISIN = @p0", strISIN);
        }

        private static string[] Queued(string strText)
        {
            // The queue directory relative to the test binaries. Every message file is read and
            // kept only if it contains the text.
            string strQueue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/ocqueue");
            return Directory.GetFiles(strQueue).Select(File.ReadAllText).Where(x => x.Contains(strText)).ToArray();
        }

        private void ViewCBI()
        {
            // Holds at CBI rely on the view run before them, so the hold tests call this first.
            Assert.True((bool)Job("GetDPDetails", Fields("CBI", "IN301002#22000002", "22000002") + "NET")["ResponseStatus"]);
        }

        /// <summary>The FED holding view, whose client id (client and DP id) the bank's hold replies find the user by.</summary>
        private void ViewFED()
        {
            // The client id is the account number followed by the DP id.
            Assert.True((bool)Job("GetDPDetails", Fields("FED", "IN301004#22000004", "22000004IN301004") + "NET")["ResponseStatus"]);
        }

        [Fact]
        public void HoldAtADPIFTXNBankIsStoredAndAllocatedAtTheManager()
        {
            ViewCBI();

            // Holds 10 ALPHA and 5 BETA in one request.
            JObject hold = Hold("CBI", "IN301002#22000002", "22000002", "DB ALPHA$" + Alpha + "$10^DB BETA$" + Beta + "$5");

            string[] arrRows = ((string)hold["ResponseString"]).Split('$');
            // Fields 8 to 10 are total, blocked and free after the hold: 100 total, 10 blocked, 90
            // free.
            Assert.Equal(new[] { "100.00", "10.00", "90.00" }, arrRows[0].Split('|').Skip(8).Take(3));
            Assert.Equal(new[] { "50.00", "5.00", "45.00" }, arrRows[1].Split('|').Skip(8).Take(3));
            Assert.Equal("90/10", Bank("IN30100222000002", Alpha));
            Assert.Equal("10", Manager(Alpha));
            Assert.Equal("5", Manager(Beta));
            // Each held ISIN is queued as a message with code 1601 and a positive quantity.
            Assert.Contains(Queued("|UserId=DBT1|GroupId=GDB|Exchange=NSE|BankId=CBI|ISIN=" + Beta + "|BenId=IN301002|Qty=5|"), x => x.StartsWith("MsgCode=1601|"));
            // One success response per ISIN, both under tran id 1 (hold).
            Assert.Equal("2", Host.Scalar("SELECT COUNT(*) FROM tbl_DPBankResponses WHERE sUserId = 'DBT1' AND sDPBankId = 'CBI' AND sTranId = '1' AND nResponseCode = 0"));
            Assert.Equal(1, (int)Hold("CBI", "IN301002#22000002", "22000002", "DB ALPHA$" + Alpha + "$1", "DB-no-session")["ResponseCode"]);
        }

        [Fact]
        public void BankRefusingAHoldChangesNothing()
        {
            ViewCBI();

            // BETA asks for 500 against 50 free. The whole request is refused, so ALPHA's 10 is
            // not held either.
            JObject hold = Hold("CBI", "IN301002#22000002", "22000002", "DB ALPHA$" + Alpha + "$10^DB BETA$" + Beta + "$500");

            Assert.False((bool)hold["ResponseStatus"]);
            Assert.Equal("Not enough free quantity to hold", (string)hold["ResponseString"]);
            Assert.Equal("100/0", Bank("IN30100222000002", Alpha));
            // Nothing was allocated, so the manager has no ALPHA row.
            Assert.Equal("", Manager(Alpha));
        }

        [Fact]
        public void ReleaseDeallocatesAtTheManagerThenReleasesAtTheBank()
        {
            ViewCBI();
            Hold("CBI", "IN301002#22000002", "22000002", "DB ALPHA$" + Alpha + "$10^DB BETA$" + Beta + "$5");

            // Releases 4 ALPHA and 2 BETA from the 10 and 5 held.
            JObject release = Release("CBI", "IN301002#22000002", "22000002", "DB ALPHA$" + Alpha + "$4$1^DB BETA$" + Beta + "$2$1");

            Assert.True((bool)release["ResponseStatus"]);
            // The manager allocation drops 10-4=6 and 5-2=3. At the bank, 4 moves back from
            // blocked to free: 90/10 becomes 94/6.
            Assert.Equal("6", Manager(Alpha));
            Assert.Equal("3", Manager(Beta));
            Assert.Equal("94/6", Bank("IN30100222000002", Alpha));
            Assert.Equal("47/3", Bank("IN30100222000002", Beta));
            // The stored view's blocked quantity follows the bank, 10-4=6.
            Assert.Equal("6", Host.Scalar("SELECT nBlockedQty FROM tbl_DPHoldingView WHERE sUserId = 'DBT1' AND sDPBankId = 'CBI' AND sISINNo = @p0", Alpha));
            // A release is queued with code 1602 and a negative quantity.
            Assert.Contains(Queued("|UserId=DBT1|GroupId=GDB|Exchange=NSE|BankId=CBI|ISIN=" + Alpha + "|BenId=IN301002|Qty=-4|"), x => x.StartsWith("MsgCode=1602|"));
            Assert.Equal(1, (int)Job("ProcessDPReleaseRequest", Fields("CBI", "IN301002#22000002", "22000002") + "DB ALPHA$" + Alpha + "$1$1|NET|false", "DB-no-session")["ResponseCode"]);
        }

        [Fact]
        public void ReleaseAboveTheHeldQuantityIsRefusedAndTheRestIsSentInAChunk()
        {
            ViewCBI();
            Hold("CBI", "IN301002#22000002", "22000002", "DB ALPHA$" + Alpha + "$10^DB BETA$" + Beta + "$5");

            // ALPHA 3 fits within the 10 held, but BETA 20 exceeds the 5 held. The answer reports
            // BETA's refusal and returns the acceptable remainder, and nothing is released yet.
            JObject first = Release("CBI", "IN301002#22000002", "22000002", "DB ALPHA$" + Alpha + "$3$1^DB BETA$" + Beta + "$20$1");
            // With only the refused scrip, nothing remains, so the whole release fails.
            JObject none = Release("CBI", "IN301002#22000002", "22000002", "DB BETA$" + Beta + "$20$1");
            string strRest = (string)first["ResponseString"];
            // Resending with "true|" and the remainder releases only ALPHA 3.
            JObject chunk = Release("CBI", "IN301002#22000002", "22000002", "DB ALPHA$" + Alpha + "$3$1^DB BETA$" + Beta + "$20$1", "true|" + strRest);

            // The remainder carries the ALPHA quantity 3, its ISIN and its name.
            Assert.Equal("1%3%1^" + Alpha + "^3^DB ALPHA^N", strRest);
            Assert.StartsWith("Scrip Name : DB BETA | Quantity : 20 | Message : Not enough Quantity available for Release.", (string)first["ResponseObject"]);
            Assert.False((bool)none["ResponseStatus"]);
            Assert.Contains("Not enough Quantity available for Release.", (string)none["ResponseString"]);
            Assert.True((bool)chunk["ResponseStatus"]);
            // Only the chunk released anything: ALPHA 10-3=7 and bank 90/10 becomes 93/7, while
            // BETA stays at 5 and 45/5.
            Assert.Equal("7", Manager(Alpha));
            Assert.Equal("5", Manager(Beta));
            Assert.Equal("93/7", Bank("IN30100222000002", Alpha));
            Assert.Equal("45/5", Bank("IN30100222000002", Beta));
        }

        [Fact]
        public void PNBHoldAndReleaseAnswerTheBanksPage()
        {
            // PNB is not called directly. The hold answers with the bank's page address carrying
            // each ISIN with its own quantity.
            JObject hold = Hold("PNB", "IN301005#22000005", "22000005", "DB ALPHA$" + Alpha + "$10^DB BETA$" + Beta + "$5");

            Assert.Matches("^http://127.0.0.1:8080/stubs/DPBank.ashx/PNB\\?msg=1&dpid=IN301005&clid=22000005&exc=NSE&brktransid=\\d+&sendingtime=[^&]+&isin="
                + Alpha + "&qty=10&isin=" + Beta + "&qty=5&brkid=BRK01$", (string)hold["ResponseString"]);
            // Both scrips are still recorded as requests under tran id 1.
            Assert.Equal("2", Host.Scalar("SELECT COUNT(*) FROM tbl_DPBankRequests WHERE sUserId = 'DBT1' AND sDPBankId = 'PNB' AND sTranId = '1'"));
        }

        [Fact]
        public void FEDHoldSendsEachISINWithItsOwnQuantity()
        {
            ViewFED();
            // The FED client id has the DP id appended, as in `ViewFED`.
            JObject hold = Hold("FED", "IN301004#22000004", "22000004IN301004", "DB ALPHA$" + Alpha + "$10^DB BETA$" + Beta + "$5");

            Assert.True((bool)hold["ResponseStatus"]);
            // Each ISIN is held with its own quantity: 30/0 becomes 20/10 and 20/0 becomes 15/5.
            Assert.Equal("20/10", Bank("IN30100422000004", Alpha));
            Assert.Equal("15/5", Bank("IN30100422000004", Beta));
            Assert.Equal("2", Host.Scalar("SELECT COUNT(*) FROM tbl_DPBankResponses WHERE sUserId = 'DBT1' AND sDPBankId = 'FED' AND nResponseCode = 0"));
        }

        [Fact]
        public void FEDHoldAfterTheViewReachesTheManager()
        {
            ViewFED();
            Hold("FED", "IN301004#22000004", "22000004IN301004", "DB ALPHA$" + Alpha + "$10");
            // 500 BETA exceeds FED's 20 free, so this second hold is refused and only the first
            // reaches the manager.
            Hold("FED", "IN301004#22000004", "22000004IN301004", "DB BETA$" + Beta + "$500");

            Assert.Equal("10", Manager(Alpha));
            Assert.Equal("", Manager(Beta));
            Assert.Contains(Queued("|UserId=DBT1|GroupId=GDB|Exchange=NSE|BankId=FED|ISIN=" + Alpha + "|BenId=IN301004|Qty=10|"), x => x.StartsWith("MsgCode=1601|"));
            // Only the accepted hold left a response, with quantity 10.
            Assert.Equal("10", Host.Scalar("SELECT nQuantity FROM tbl_DPBankResponses WHERE sUserId = 'DBT1' AND sDPBankId = 'FED'"));
        }

        [Fact]
        public void INGHoldingViewHoldAndReleaseGoThroughItsService()
        {
            // An unknown account at ING gives the no-holdings message for its client key.
            JObject unknown = Job("GetDPDetails", Fields("ING", "IN301007#22000099", "IN30100722000099") + "NET");
            JObject view = Job("GetDPDetails", Fields("ING", "IN301007#22000007", "IN30100722000007") + "NET");
            JObject hold = Hold("ING", "IN301007#22000007", "IN30100722000007", "DB ALPHA$" + Alpha + "$10^DB BETA$" + Beta + "$5");
            JObject refused = Hold("ING", "IN301007#22000007", "IN30100722000007", "DB BETA$" + Beta + "$500");
            // The first release answers with the remainder and releases nothing. The chunked call
            // next does the actual release.
            string strRest = (string)Release("ING", "IN301007#22000007", "IN30100722000007", "DB ALPHA$" + Alpha + "$4$1")["ResponseString"];
            JObject release = Release("ING", "IN301007#22000007", "IN30100722000007", "DB ALPHA$" + Alpha + "$4$1", "true|" + strRest);

            Assert.Equal(new[] { "DB ALPHA", Alpha, "80.00", "0.00", "80.00" }, ((string)view["ResponseString"]).Split('|').Skip(6).Take(5));
            Assert.Equal("No holdings with the bank for client key IN30100722000099", (string)unknown["ResponseString"]);
            Assert.True((bool)hold["ResponseStatus"]);
            Assert.Equal("Not enough free quantity to hold", (string)refused["ResponseString"]);
            Assert.True((bool)release["ResponseStatus"]);
            // ALPHA 80 free, hold 10, then release 4: 74 free and 6 blocked. BETA keeps 35/5
            // because its 500 hold was refused.
            Assert.Equal("74/6", Bank("IN30100722000007", Alpha));
            Assert.Equal("35/5", Bank("IN30100722000007", Beta));
            Assert.Equal("6", Manager(Alpha));
            Assert.Equal("6", Host.Scalar("SELECT nBlockedQty FROM tbl_DPHoldingView WHERE sUserId = 'DBT1' AND sDPBankId = 'ING' AND sISINNo = @p0", Alpha));
        }

        [Fact]
        public void DietJobsAnswerBeneficiariesAutoHoldDataAndTheEDISAddress()
        {
            // Auto-hold row for token 97411, returned as HoldRequestData by the Diet job.
            Host.Sql("REPLACE INTO tbl_DPAutoHoldDetails (sUserCode, nMarketSegmentId, nToken, sISIN, sScripName, sDPBankId, sDPId, sDPClientId, nFreeQty) VALUES"
                + " ('DBT1', 1, 97411, '" + Alpha + "', 'DBALPHA', 'CBI', 'IN301002', '22000002', 100)");

            // The Diet jobs take a JSON body. The session key is spelled "SesionID" in this
            // request, while the EDIS requests below use "SessionId".
            JObject tables = Host.Tables(Host.Post("DPDataFetcher.GetDPBankAndClientBeneficiaryIdDiet",
                "{\"UserId\":\"DBT1\",\"GroupId\":\"GDB\",\"UserCode\":\"DBT1\",\"MarketSegmentId\":\"1\",\"ScripToken\":\"97411\",\"SesionID\":\"" + strToken + "\"}"));
            JObject edis = Host.Post("DPDataFetcher.UserDPDetails", "{\"UserId\":\"DBT1\",\"GroupId\":\"GDB\",\"SessionId\":\"" + strToken + "\"}");

            Assert.Equal(new[] { "IN301002#22000002", "IN301004#22000004", "IN301007#22000007" }, tables["Table1"].Select(x => (string)x["BeneficiaryId"]));
            Assert.Equal(100, (int)tables["HoldRequestData"][0]["nFreeQty"]);
            // The EDIS address comes from the host setting. The beneficiary is the priority 1 one
            // (ING, CDSL).
            Assert.Equal(Host.Setting("EDIS_NEWNETNET_EDIS_URL"), (string)edis["ResponseObject"]["URL"]);
            Assert.Equal("IN301007#22000007", (string)edis["ResponseObject"]["BeneficiaryId"]);
            Assert.Equal("CDSL", (string)edis["ResponseObject"]["Depository"]);
        }

        [Fact]
        public void AutoHoldHoldsAtTheBankAndAllocatesAtTheManager()
        {
            ViewCBI();

            // A single-scrip hold sent as JSON to the auto-hold job.
            JObject answer = Host.Post("DPDataFetcher.GetDPAutoHoldStatus", "{\"UserId\":\"DBT1\",\"GroupId\":\"GDB\",\"sDPBankId\":\"CBI\",\"ClientBeneficiaryIdVal\":\"IN301002#22000002\","
                + "\"ClientBeneficiaryIdSel\":\"22000002\",\"ScripName\":\"DB ALPHA\",\"ISIN\":\"" + Alpha + "\",\"Quantity\":\"7\",\"MarketSegmentId\":\"1\",\"SesionID\":\"" + strToken + "\"}");

            Assert.True((bool)answer["ResponseStatus"]);
            // 7 is held at CBI (100 free becomes 93/7) and the same 7 is allocated at the manager.
            Assert.Equal("93/7", Bank("IN30100222000002", Alpha));
            Assert.Equal("7", Manager(Alpha));
        }

        [Fact]
        public void EDISQuantitiesAndTheirLog()
        {
            // Holdings with 90 DP and 5 received quantity, which the EDIS details report as
            // DPFreeQty and TodayFreeQty.
            Host.Sql("REPLACE INTO tbl_Holdings (sAccount, sAccountNumber, nMarketSegmentId, nToken, sSymbol, nQuantity, fAvgPrice, fLTP, nDPQty, nRecvQty) VALUES"
                + " ('DBT1', 'DBT1', 1, 97411, 'DBALPHA', 100, 10, 11, 90, 5)");
            Host.Sql("DELETE FROM tbl_EDISRequests WHERE sUserCode = 'DBT1'");
            // One EDIS request log entry with 12 approved. Its approvedFree becomes the
            // ApprovedQuantity below.
            string strLog = "\"UserId\":\"DBT1\",\"GroupId\":\"GDB\",\"UserCode\":\"DBT1\",\"requestType\":\"NONPOA\",\"edisReqId\":\"DBE1\",\"ISIN\":\"" + Alpha + "\","
                + "\"depository\":\"NSDL\",\"dpId\":\"IN301002\",\"MarketSegmentId\":\"1\",\"ScripToken\":\"97411\",\"totalAvailableQty\":\"90\",\"approvedFree\":\"12\","
                + "\"orderQty\":\"12\",\"cliOrderNo\":\"DBO1\",\"FEProductCode\":\"NET\"";
            string strQuery = "\"UserId\":\"DBT1\",\"GroupId\":\"GDB\",\"UserCode\":\"DBT1\",\"SellQuantity\":\"20\",\"MarketSegmentId\":\"1\",\"ScripToken\":\"97411\",\"FEProductCode\":\"NET\"";

            JObject logged = Host.Post("DPDataFetcher.InsertEDISReqResponse", "{" + strLog + ",\"SessionId\":\"" + strToken + "\"}");
            // Without a session the log insert fails with this message, and only the first insert
            // adds a row.
            JObject noKey = Host.Post("DPDataFetcher.InsertEDISReqResponse", "{" + strLog + "}");
            JObject details = Host.Tables(Host.Post("DPDataFetcher.FetchEDISDetails", "{" + strQuery + ",\"SessionId\":\"" + strToken + "\"}"));
            JObject quantity = Host.Tables(Host.Post("DPDataFetcher.FetchEDISQuantityDetails", "{" + strQuery + ",\"SessionId\":\"" + strToken + "\"}"));
            // An unknown session gives ResponseCode 1.
            JObject dead = Host.Post("DPDataFetcher.FetchEDISDetails", "{" + strQuery + ",\"SessionId\":\"DB-no-session\"}");

            Assert.True((bool)logged["ResponseStatus"]);
            Assert.Equal("1", Host.Scalar("SELECT COUNT(*) FROM tbl_EDISRequests WHERE sUserCode = 'DBT1' AND sEDISReqId = 'DBE1'"));
            Assert.Equal("Failed to get records", (string)noKey["ResponseString"]);
            Assert.Equal(new[] { 90, 5, 12 }, new[] { "DPFreeQty", "TodayFreeQty", "ApprovedQuantity" }.Select(x => (int)details["Table"][0][x]));
            Assert.Equal(1, (int)details["Table1"][0]["DPCheck"]);
            Assert.Equal(Alpha, (string)quantity["Table"][0]["sISINCode"]);
            Assert.Equal(1, (int)dead["ResponseCode"]);
            // The holding update takes only the user code and no session, and still succeeds.
            Assert.True((bool)Host.Post("DPDataFetcher.UpdateEDISDPHolding", "{\"UserCode\":\"DBT1\"}")["ResponseStatus"]);
        }
    }
}
