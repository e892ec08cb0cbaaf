/*
 * Integration tests that call DataFetcher jobs on the running host through Host. Each test seeds
 * or clears the tables a job reads with SQL, posts a request, and checks the answer. xUnit builds
 * a new instance for every test, so the constructor sets up user DV1 and logs in again each time.
 * Session attaches the session id it keeps to jobs that need one. Requests are pipe-separated,
 * either by position or as tag=value pairs. Answers are read from ResponseStatus, ResponseString
 * or ResponseObject, or taken whole through PostRaw when a job answers a bare value.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>DataFetcher.DashboardAndAxisSSO.cs, DataFetcher.VASBasket.cs and DataFetcher.VASRegistration.cs: GTD details, dashboards, Axis SSO, GSM/ban, trade book, auto-hold, SIB menu, interop and the VAS server.</summary>
    public class DashboardVASTests
    {
        /// <summary>
        /// Session id taken from tag 4 of the login answer; Session and the VAS registration body
        /// both send it.
        /// </summary>
        private readonly string strToken;

        public DashboardVASTests()
        {
            // The users table keeps mobile numbers and mail addresses zlib-deflated and base64-encoded.
            Host.AddUser("DV1", "G1", "pw", "Dashboard User");
            // Host.Run binds @p0 and @p1 in order, so the two encoded strings land in sMobileNo
            // and sEMailId. The dashboard and VAS registration tests read back the names and
            // workspace set here.
            Host.Sql("UPDATE tbl_Users SET sDefaultWorkspace = 'Trader', sFirstName = 'Dia', sLastName = 'Varma', sPANNo = 'ABCDE1234F', " +
                "sMobileNo = @p0, sEMailId = @p1 WHERE sUserId = 'DV1'", "eJyztDA3MzUxNjI0AAALpAIO", "eJxLyUx0SK1IzC3ISdVLzs8FAC4rBcg=");
            // Login runs after AddUser because it needs the user row to exist.
            strToken = Host.Login("DV1", "G1", "pw")["4"];
        }

        /// <summary>
        /// Posts with the login session, "false" as the encrypted flag, product NET and an empty
        /// transaction id, the argument order FundPreferenceTests gives for session jobs.
        /// </summary>
        private JObject Session(string strOp, string strRequest)
        {
            return Host.Post("DataFetcher." + strOp, strRequest, strToken, "false", "NET", "");
        }

        [Fact]
        public void GTDOrderDetailsPageTheDealersLiveOrders()
        {
            // Clearing the dealer's rows first keeps exactly the three rows inserted below when
            // tests run again.
            Host.Sql("DELETE FROM tbl_GTDOrders WHERE sUserCode = 'DVD1'");
            // Two ACTIVE orders and one EXPIRED order whose validity ends before the request's
            // date; only the two active ones are expected back.
            Host.Sql("INSERT INTO tbl_GTDOrders (sUserCode, sClientId, nMarketSegmentId, nExchange, sExchange, sSymbol, sSeries, cBuySell, nTotalQty, nPrice, sGTDStatus, sStatus, " +
                "nQtyOpen, nQtyExecuted, sProductType, dOrderDate, dValidTill) VALUES " +
                "('DVD1', 'DC1', 1, 1, 'NSE', 'DVREL', 'EQ', 'B', 10, 2500, 'ACTIVE', 'OPEN', 6, 4, 'CNC', '2026-12-01', '2026-12-31'), " +
                "('DVD1', 'DC2', 1, 1, 'NSE', 'DVTCS', 'EQ', 'S', 5, 3500, 'ACTIVE', 'OPEN', 5, 0, 'CNC', '2026-12-10', '2026-12-20'), " +
                "('DVD1', 'DC1', 1, 1, 'NSE', 'DVINF', 'EQ', 'B', 5, 1500, 'EXPIRED', 'OPEN', 5, 0, 'CNC', '2026-11-01', '2026-11-30')");

            // The third and fourth fields act as offset and page size: 0 and 10 return both live
            // orders, 1 and 1 return only the second. The fifth field is the reference date. The
            // answer is a header, '$'-joined rows and a total count, separated by '#'.
            string[] arrFirst = ((string)Host.Post("DataFetcher.GetGTDOrderDetails", "1|DVD1|0|10|2026-12-15|T1|1", "", "")["ResponseObject"]).Split('#');
            string[] arrSecond = ((string)Host.Post("DataFetcher.GetGTDOrderDetails", "1|DVD1|1|1|2026-12-15|T1|1", "", "")["ResponseObject"]).Split('#');
            // A fifth field that is not a date makes the job fail rather than return an empty
            // page.
            JObject wrong = Host.Post("DataFetcher.GetGTDOrderDetails", "1|DVD1|0|10|not a date|T1|1", "", "");

            Assert.StartsWith("GTD Order ID|&|User Code|&|", arrFirst[0]);
            // Each row's fields split on "|&|"; index 6 holds the symbol.
            Assert.Equal(new[] { "DVREL", "DVTCS" }, arrFirst[1].Split('$').Select(x => x.Split(new[] { "|&|" }, StringSplitOptions.None)[6]));
            // The order date comes back as day-month-year with a 12-hour time, while the
            // valid-till date checked next has no time part.
            Assert.Contains("|&|01-12-2026 12:00:00 AM|&|", arrFirst[1]);
            Assert.Contains("|&|31-12-2026|&|", arrFirst[1]);
            // Only the two live orders count, so the expired row adds nothing to the total.
            Assert.Equal("2", arrFirst[2]);
            Assert.Equal("DVTCS", arrSecond[1].Split(new[] { "|&|" }, StringSplitOptions.None)[6]);
            Assert.False((bool)wrong["ResponseStatus"]);
        }

        [Fact]
        public void DashboardIsTheUsersDefaultWorkspace()
        {
            // PostRaw is needed because this job answers a bare string, the sDefaultWorkspace the
            // constructor set. An unknown user gets an empty string, not an error.
            Assert.Equal("Trader", (string)Host.PostRaw("DataFetcher.GetUserDashboard", "DV1"));
            Assert.Equal("", (string)Host.PostRaw("DataFetcher.GetUserDashboard", "NOBODY"));
        }

        [Fact]
        public void AxisSSOIdIsIssuedAndCheckedForItsDealer()
        {
            // Tag 67 carries the dealer; the answer joins the dealer, a six-digit id and the MID
            // value with '|'.
            string[] arrIssued = ((string)Host.Post("DataFetcher.InsertAxisSSOLoginDetails", "4=S|67=dvdealer|396=ts|5015=U|MID=mac1")["ResponseString"]).Split('|');
            // Base64 of a string's ASCII bytes, the form in which RetrieveAxisDetails takes the id
            // in its m field.
            Func<string, string> mac = x => Convert.ToBase64String(Encoding.ASCII.GetBytes(x));

            // The dealer was issued in lower case but is sent here in upper case; the match still
            // succeeds and echoes the name as sent.
            JObject match = Host.Post("DataFetcher.RetrieveAxisDetails", "d=DVDEALER|m=" + mac(arrIssued[1]));
            // Picks a six-digit id that surely differs from the issued one, so this lookup must
            // fail.
            JObject other = Host.Post("DataFetcher.RetrieveAxisDetails", "d=DVDEALER|m=" + mac(arrIssued[1] == "111111" ? "222222" : "111111"));

            Assert.Equal("dvdealer", arrIssued[0]);
            Assert.Equal("mac1", arrIssued[2]);
            Assert.Equal(6, arrIssued[1].Length);
            Assert.True((bool)match["ResponseStatus"]);
            Assert.Equal("DVDEALER|" + arrIssued[1], (string)match["ResponseString"]);
            Assert.False((bool)other["ResponseStatus"]);
        }

        [Fact]
        public void BanGSMAndPhysicalSettlementAreFlagged()
        {
            // REPLACE lets these seeds run again without clearing. Token 62885 on segment 1 is
            // both banned and under GSM stage II.
            Host.Sql("REPLACE INTO tbl_BannedScrips (nMarketSegmentId, nToken) VALUES (1, 62885)");
            Host.Sql("REPLACE INTO tbl_GSMScrips (nMarketSegmentId, nToken, sGSMStage, sGSMDescription, nIssueRate) VALUES (1, 62885, 'Stage II', 'GSM', 50), (3, 6500, 'Stage I', 'GSM', 0)");
            Host.Sql("REPLACE INTO tbl_SettlementTypes (nMarketSegmentId, nToken, sSettlementType) VALUES (2, 635001, 'P')");
            // The request is segment|token|template; the answer is three flags joined by '|'.
            Func<string, string> flags = x => (string)Session("GetGSMBANSecurityInfo", x)["ResponseObject"];

            // A token that is both banned and in GSM raises the first two flags.
            Assert.Equal("True|True|False", flags("1|62885|T1"));
            Assert.Equal("False|False|False", flags("3|6500|T1"));
            // Settlement type P raises only the third flag; a token missing from all three tables,
            // as on the next line, raises none.
            Assert.Equal("False|False|True", flags("2|635001|T1"));
            Assert.Equal("False|False|False", flags("2|635002|T1"));
        }

        [Fact]
        public void NewTradeBookNamesItsColumnsAndNeedsASession()
        {
            // Deleting the two trade numbers first lets the insert run again without a key clash.
            Host.Sql("DELETE FROM tbl_Trades WHERE nTradeNo IN (69001, 69002)");
            Host.Sql("INSERT INTO tbl_Trades (nTradeNo, nOrderNo, nUserId, nMarketSegmentId, nToken, sSymbol, nBuySell, nQuantity, nPrice) VALUES " +
                "(69001, 68001, 6941, 1, 2885, 'DVREL', 1, 10, 250000), (69002, 68002, 6941, 1, 11536, 'DVTCS', 2, 5, 350000)");

            // Tables parses ResponseString; its first property is the one table, whose rows give
            // the symbol under the column name Symbol.
            JArray rows = (JArray)Host.Tables(Host.Post("DataFetcher.GetTradeBookNew", "397=DV1|1=6941|7=0|28=|31=|72=0|5016=|465=6|5015=T1", strToken, "false", "NET", "NET", "")).Properties().First().Value;
            JObject dead = Host.Post("DataFetcher.GetTradeBookNew", "397=DV1|1=6941|7=0|28=|31=|72=0|5016=|465=6|5015=T1", "no-such-session", "false", "NET", "NET", "");

            Assert.Equal(new[] { "DVREL", "DVTCS" }, rows.Select(x => (string)x["Symbol"]));
            Assert.False((bool)dead["ResponseStatus"]);
            // Response code 1 marks a dead session, the same code FundPreferenceTests checks for
            // every session job.
            Assert.Equal(1, (int)dead["ResponseCode"]);
        }

        [Fact]
        public void AutoHoldAnswersTheShortfallOrTheGatewaysOwnMessage()
        {
            // Three answers for one group: MsgCode 1 with a ShortFall amount in the text, 7 with a
            // gateway message, and 0 with nothing.
            Host.Sql("REPLACE INTO tbl_AutoHoldAnswers (sDataGroup, sBOId, sRequestTime, sComponent, MsgCode, ErrorString) VALUES " +
                "('DVG', 'B1', 'T1', 'DP', 1, 'Hold placed ShortFall=1250.50 INR'), ('DVG', 'B2', 'T1', 'DP', 7, 'DP account is frozen'), ('DVG', 'B3', 'T1', 'DP', 0, '')");
            // Tag 28 selects the seeded sDataGroup and tag 10 the sBOId.
            Func<string, JObject> poll = x => Session("FetchAutoHoldParams", "28=DVG|10=" + x + "|5015=T1|396=DP|67=T1");

            JObject done = poll("B1");
            // For MsgCode 1 the number after "ShortFall=" is parsed out of the text, so "1250.50"
            // becomes 1250.5 in ResponseObject.
            Assert.Equal(1250.5, (double)done["ResponseObject"]);
            // Another non-zero code returns the stored text unchanged in ResponseString.
            Assert.Equal("DP account is frozen", (string)poll("B2")["ResponseString"]);
            // Code 0 with empty text is answered as if no row existed.
            Assert.Equal("No records Found", (string)poll("B3")["ResponseString"]);
        }

        [Fact]
        public void SIBMenuAndInteropSettingsComeFromTheirTables()
        {
            Host.Sql("REPLACE INTO tbl_UserBanks (sUserId, sGroupId, sBankId, sBankName) VALUES ('DV1', 'G1', 'SIBHOLD', 'SIB Hold')");
            Host.Sql("REPLACE INTO tbl_InteropConfig (sTemplateId, sKey, sValue) VALUES ('DVT', 'NSE_BSE_INTEROP', 'ON'), ('DVT', 'CLEARING_CORP', 'NSCCL')");

            // A user with a bank row for the group answers ON; a user without one answers an empty
            // string.
            Assert.Equal("ON", (string)Host.PostRaw("DataFetcher.IsSIBMenu", "DV1", "G1"));
            Assert.Equal("", (string)Host.PostRaw("DataFetcher.IsSIBMenu", "NOBANK", "G1"));
            // The keys come back in column sKey of table Table, with CLEARING_CORP first, unlike
            // the order the rows were written.
            Assert.Equal(new[] { "CLEARING_CORP", "NSE_BSE_INTEROP" }, ((JArray)Host.Tables(Host.Post("DataFetcher.GetInteropConfiguration", "5015=DVT"))["Table"]).Select(x => (string)x["sKey"]));
            Assert.False((bool)Host.Post("DataFetcher.GetInteropConfiguration", "5015=NOTEMPLATE")["ResponseStatus"]);
        }

        [Fact]
        public void VASServerAuthenticatesRegistersOnceAndAnswersItsURL()
        {
            // Binds reference DVREF and application token DVAPP to trading user DV1.
            Host.Sql("REPLACE INTO tbl_VASUsers (sUserRefId, sAppToken, sTradingUserId) VALUES ('DVREF', 'DVAPP', 'DV1')");
            // Removing earlier registrations lets the first registration below succeed when tests
            // run again.
            Host.Sql("DELETE FROM tbl_VASRegistrations WHERE sTradingUserId = 'DV1'");
            string strRegister = "{\"OCToken\":\"" + strToken + "\",\"authorization\":\"DVAUTH\",\"UserID\":\"DV1\",\"GroupID\":\"G1\",\"SITemplateId\":\"T1\"}";

            // ResponseObject holds a JSON string, parsed again below to reach data.tradingUserId
            // or success.
            JObject known = Host.Post("DataFetcher.VASTwoWayAuth", "{\"token\":\"t\",\"userRefId\":\"DVREF\",\"applicationToken\":\"DVAPP\"}");
            JObject unknown = Host.Post("DataFetcher.VASTwoWayAuth", "{\"token\":\"t\",\"userRefId\":\"NOREF\",\"applicationToken\":\"DVAPP\"}");
            // The URL addresses VASTwoWayAuth.ashx on the same host with the same reference and
            // application token in its query. The answer names the same trading user as the direct
            // call.
            JObject url = Host.Post("DataFetcher.VASResponseURL", "{\"sTWOWayResponseURL\":\"http://127.0.0.1:8080/stubs/VASTwoWayAuth.ashx?userRefId=DVREF&applicationToken=DVAPP\"}");
            JObject first = Host.Post("DataFetcher.CreateVASUserRegistration", strRegister);
            // A second registration of the same trading user is refused.
            JObject again = Host.Post("DataFetcher.CreateVASUserRegistration", strRegister);

            Assert.Equal("DV1", (string)JObject.Parse((string)known["ResponseObject"])["data"]["tradingUserId"]);
            Assert.False((bool)JObject.Parse((string)unknown["ResponseObject"])["success"]);
            Assert.Equal("DV1", (string)JObject.Parse((string)url["ResponseObject"])["data"]["tradingUserId"]);
            Assert.True((bool)first["ResponseStatus"]);
            Assert.False((bool)again["ResponseStatus"]);
            // The stored name is the first and last name joined by a space, followed by the mobile
            // and mail, all joined with '|'.
            Assert.Equal("Dia Varma|9876543210|dia@example.com", Host.Scalar("SELECT CONCAT_WS('|', sName, sMobileNo, sEmail) FROM tbl_VASRegistrations WHERE sTradingUserId = 'DV1'"));
        }

        [Fact]
        public void BasketOrdersCarryTheirScripsDetails()
        {
            // The segment-1 scrip is an equity; the segment-2 scrip is a future with an expiry and
            // a lot of 50.
            Host.Sql("REPLACE INTO tbl_Scrips (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, dExpiryDate, nRegularLot, nPriceTick) VALUES " +
                "(1, 62885, 'DVREL', 'EQ', '', NULL, 1, 5), (2, 635001, 'DVNIFTY', '', 'FUTIDX', '2026-12-31', 50, 5)");
            Host.Sql("DELETE FROM tbl_VASBaskets WHERE sAuthorization = 'DVBASKET'");
            // Three orders under one authorization, in sequence order; token 699999 in the third
            // has no scrip row.
            Host.Sql("INSERT INTO tbl_VASBaskets (sAuthorization, sRecoId, nSequence, mktSegId, scripTkn, orderSide, validity, orgQty) VALUES " +
                "('DVBASKET', 'R7', 1, 1, 62885, 'B', 1, 10), ('DVBASKET', 'R7', 2, 2, 635001, 'S', 2, 50), ('DVBASKET', 'R7', 3, 1, 699999, 'B', 1, 1)");

            JObject basket = Host.Post("DataFetcher.VASGetBasketDetails", "{\"SITemplateId\":\"T1\",\"authorization\":\"DVBASKET\"}");
            // ResponseString holds a JSON array with one order per basket row, in sequence order.
            JArray orders = JArray.Parse((string)basket["ResponseString"]);
            JObject none = Host.Post("DataFetcher.VASGetBasketDetails", "{\"SITemplateId\":\"T1\",\"authorization\":\"NOBASKET\"}");

            // The order with no scrip row keeps its token but has no symbol.
            Assert.Equal(new[] { "DVREL", "DVNIFTY", null }, orders.Select(x => (string)x["Symbol"]));
            // The segment-1 order is DELIVERY and the segment-2 order CARRYFORWARD.
            Assert.Equal(new[] { "DELIVERY", "CARRYFORWARD" }, orders.Take(2).Select(x => (string)x["ProductType"]));
            // Both are on NSE; validity 1 maps to DAY and 2 to IOC.
            Assert.Equal(new[] { "NSE|DAY", "NSE|IOC" }, orders.Take(2).Select(x => x["ExchangeName"] + "|" + x["Validity"]));
            // The expiry is written as day, three-letter month and four-digit year with no
            // separators; MarketLot is the scrip's nRegularLot as a string.
            Assert.Equal("31Dec2026", (string)orders[1]["ExpiryDate"]);
            Assert.Equal("50", (string)orders[1]["MarketLot"]);
            Assert.Equal("699999", (string)orders[2]["token"]);
            // An authorization with no basket rows makes the job fail.
            Assert.False((bool)none["ResponseStatus"]);
        }
    }
}
