/*
 * Seeds user PB1 with products, periodicity margins, wallets, several banks, product-to-bank
 * gateway mappings, user bank accounts and stored bank balances, then logs in. The banks differ in
 * their link, answer and server-to-server flags. Tests call PGDataFetcher in three request shapes:
 * pipe-separated positional strings through Post, JSON objects through PostDictionary, and direct
 * calls through Host.PostRaw. They compare the answers with the seeded rows and with margins read
 * back through Balance.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>
    /// Payment gateway, part 2: active banks, broker-account products, bank lists and accounts, gateways,
    /// balances with BOB/AXIS/SIB, broker code, release and hold checks, priority settings, the BOB
    /// transaction, the Diet entry points and the user-limit update (PGDataFetcher.ManagerAndBankLists.cs, PGDataFetcher.BankAccountsAndBalances.cs, PGDataFetcher.HoldReleaseAndPriorities.cs, PGDataFetcher.UserLimit.cs).
    /// </summary>
    public class PGPart2Tests
    {
        /// <summary>
        /// Leading positional fields shared by the list and balance operations; tests append
        /// product, bank and mode after the trailing '|'.
        /// </summary>
        private const string User = "PB1|G1|G1||false|false|T1|";
        private readonly string strToken;

        /// <summary>
        /// Runs before every test, since xUnit builds a new instance each time. REPLACE and
        /// DELETE-then-INSERT reset the rows that tests change, such as held amounts, margins and
        /// priority orders.
        /// </summary>
        public PGPart2Tests()
        {
            Host.AddUser("PB1", "G1", "pw", "Bank User");
            Host.Sql("INSERT IGNORE INTO tbl_Products (nProductId, sProductName) VALUES (2, 'Mobile')");
            Host.Sql("REPLACE INTO tbl_UserProducts (sUserId, sGroupId, nProductId) VALUES ('PB1', 'G1', 2)");
            Host.Sql("REPLACE INTO tbl_PGProducts (nProductId, sProductName, nOMMktSegId, nBankMapping) VALUES (1601, 'PB Equity', 1, 1), (1602, 'PB Derivatives', 2, 0),"
                + " (7, 'MF Wallet', 99901, 0), (8, 'IPO Wallet', 99902, 0)");
            Host.Sql("REPLACE INTO tbl_PGProductPeriodicities (nProductId, nPeriodicity) VALUES (1601, 1), (1601, 2), (1602, 3), (7, 7)");
            Host.Sql("REPLACE INTO tbl_RMSMargins (sUserId, nPeriodicity, sPeriodicity, fOpeningBalance, fMarginUtilized, fAvailableMargin)"
                + " VALUES ('PB1', 1, 'NSE', 5000, 0, 4000), ('PB1', 2, 'BSE', 3000, 0, 1500), ('PB1', 3, 'FO', 2500, 0, 2500)");
            Host.Sql("REPLACE INTO tbl_PGBalances (sUserId, sGroupId, sAccount, nBalance) VALUES ('PB1', 'G1', '1', 2000), ('PB1', 'G1', '7', 600), ('PB1', 'G1', '8', 900)");
            // The banks differ by flags: one has bAnswers 0, one has a stub address in sBankURL,
            // some carry a broker code and some have S2S set to 'Y'. The balance, broker-code and
            // server-to-server checks each turn on one of these.
            Host.Sql("REPLACE INTO tbl_PGBanks (sBankId, sBankName, sBankURL, sBrokerCode, sS2S, bLinkUp, bAnswers) VALUES ('BOB', 'Bank of Baroda', '', 'BRK-BOB', '', 1, 1),"
                + " ('AXISHOLD', 'Axis Bank Hold', '', 'BRK-AX', 'Y', 1, 0), ('SIB', 'South Indian Bank', 'http://127.0.0.1:8080/stubs/SIB.ashx', '', '', 1, 1),"
                + " ('HDFC', 'HDFC Bank', '', 'BRK-HD', 'Y', 1, 1), ('UPIHDFC', 'HDFC UPI', '', '', '', 1, 1)");
            // The composite IDs asserted later join the bank ID twice, the aggregator, the
            // merchant, the third-party block flag and the group with '#^#'.
            Host.Sql("REPLACE INTO tbl_PGProductBanks (nProductId, sBankId, sAggregatorBankId, sMerchantId, nBlockThirdParty, nGroupId, sMappedBankName, sGatewayType) VALUES"
                + " (1601, 'HDFC', 'AGG1', 'M001', 1, 5, 'HDFC NetBanking', 'NB'), (1601, 'BOB', 'AGG2', 'M002', 0, 6, '', 'NB'), (1602, 'BOB', '', 'M003', 0, 6, '', 'DC'),"
                + " (1602, 'UPIHDFC', 'AGG3', 'M004', 0, 7, 'HDFC UPI', 'UPI')");
            Host.Sql("DELETE FROM tbl_UserBanks WHERE sUserId = 'PB1'");
            Host.Sql("INSERT INTO tbl_UserBanks (sUserId, sGroupId, sBankId, sBankName) VALUES ('PB1', 'G1', 'HDFC', 'HDFC Bank'), ('PB1', 'G1', 'BOB', 'Bank of Baroda')");
            Host.Sql("DELETE FROM tbl_UserBankAccounts WHERE sUserId = 'PB1'");
            // One account is marked default, and the second account of the same bank has product
            // code 0.
            Host.Sql("INSERT INTO tbl_UserBankAccounts (sUserId, sGroupId, sBankId, sAccountNo, sCustomerId, nProductCode, bDefault) VALUES"
                + " ('PB1', 'G1', 'HDFC', '50100012345678', 'C77', 1601, 1), ('PB1', 'G1', 'HDFC', '50100099990000', 'C77', 0, 0), ('PB1', 'G1', 'BOB', '2900011112222', 'C88', 1602, 0)");
            Host.Sql("DELETE FROM tbl_PGBankAccounts WHERE sClientId = 'PB1'");
            // Stored balances and held amounts that the balance queries and holds work from.
            Host.Sql("INSERT INTO tbl_PGBankAccounts (sClientId, sBankId, sAccountNo, nBalance, nHeld) VALUES ('PB1', 'BOB', '2900011112222', 8000, 500),"
                + " ('PB1', 'SIB', 'SIB001', 3000, 250), ('PB1', 'HDFC', '50100012345678', 6000, 0)");
            Host.Sql("REPLACE INTO tbl_Disclaimers (sDisclaimerId, sDisclaimerContent) VALUES ('PG-BA', 'Banks are listed by the gateway')");
            // Zero failures lets ValidateHoldTransacton pass until a test raises the count.
            Host.Sql("REPLACE INTO tbl_PGOTAC (sClientId, sGroupId, dtGenerated, nFailures) VALUES ('PB1', 'G1', NOW(), 0)");
            Host.Sql("DELETE FROM tbl_PGFundsTransfers WHERE sDealerId = 'PB1'");
            // A transfer of 700 dated now is the amount transferred today that the release checks
            // compare against.
            Host.Sql("INSERT INTO tbl_PGFundsTransfers (nTxnRefNo, sDealerId, sGroupId, sProductName, sBankId, sTransType, sDescription, nAmount, nResponseCode, dTxnDate)"
                + " VALUES (16101, 'PB1', 'G1', 'PB Equity', 'BOB', 'PAYIN', 'Today', 700, 0, NOW())");
            Host.Sql("DELETE FROM tbl_PGReleaseRequests WHERE sClientId = 'PB1'");
            Host.Sql("DELETE FROM tbl_PGPriorityOrders WHERE sUserId = 'PB1'");
            Host.Sql("DELETE FROM tbl_UserBankTemplates WHERE sUserId = 'PB1'");
            strToken = Host.Login("PB1", "G1", "pw")["4"];
        }

        private JObject Post(string strOp, string strRequest, string strToken = null)
        {
            return Host.Post("PGDataFetcher." + strOp, strRequest, strToken ?? this.strToken, "false", "NET", "");
        }

        /// <summary>
        /// Builds a JSON request from the session fields; strExtra must start with a comma because
        /// it is appended after the SesionID pair.
        /// </summary>
        private JObject PostDictionary(string strOp, string strExtra)
        {
            return Host.Post("PGDataFetcher." + strOp, "{\"UserId\":\"PB1\",\"GroupId\":\"G1\",\"SesionID\":\"" + strToken + "\"" + strExtra + "}");
        }

        private static string Balance(int iPeriodicity)
        {
            return Host.Scalar("SELECT fAvailableMargin FROM tbl_RMSMargins WHERE sUserId = 'PB1' AND nPeriodicity = @p0", iPeriodicity);
        }

        [Fact]
        public void ActiveBanksAndTheBrokerAccountProducts()
        {
            // ResponseString holds '$'-separated id|name banks, then '#' and the PG-BA disclaimer.
            string strBanks = (string)Host.Post("PGDataFetcher.GetActiveBanks", "", strToken, "false", "")["ResponseString"];
            JObject products = Host.Tables(Post("GetToBrokerAccountProductList", "PB1|G1|G1||false|false|T1"));

            Assert.Contains("HDFC|HDFC Bank", strBanks.Split('#')[0].Split('$'));
            Assert.EndsWith("#Banks are listed by the gateway", strBanks);
            // Only wallet 8 is offered after the Select placeholder.
            Assert.Equal(new[] { "0|Select Product", "8|IPO Wallet" }, products["Table1"].Select(r => r["sProductId"] + "|" + r["sProductName"]));
            Assert.Contains("HDFC|Y", (string)products["Table2"].Single(r => (string)r["Key"] == "S2SValue")["Value"]);
            // A UPI gateway row exists in tbl_PGProductBanks, so the flag reads True.
            Assert.Equal("True", (string)products["Table2"].Single(r => (string)r["Key"] == "UPI_PRODUCTMAPPING_EXIST")["Value"]);
            Assert.Contains(products["UPIDetails"], r => (string)r["sBankId"] == "UPIHDFC#^#UPIHDFC#^#AGG3#^#M004#^#0#^#7" && (string)r["sProductId"] == "1602");
        }

        [Fact]
        public void BankListsAccountsGatewaysAndBrokerCodes()
        {
            // Table1 lists bank IDs after a Select placeholder, and Table2 carries the default
            // account as bank|account|customer, taken from the row with bDefault 1.
            JObject mapped = Host.Tables(Post("GetBankListForSelectedProduct", User + "1601"));
            Assert.Equal(new[] { "Select Bank", "HDFC" }, mapped["Table1"].Select(r => (string)r["sMasterBankId"]));
            Assert.Equal("HDFC|50100012345678|C77", (string)mapped["Table2"][0]["PGDefaultBank"]);
            Assert.Equal(new[] { "Select Bank", "BOB", "UPIHDFC" }, Host.Tables(Post("GetBankListForSelectedProduct", User + "1602"))["Table1"].Select(r => (string)r["sMasterBankId"]));

            Assert.Equal("HDFC#^#HDFC#^#AGG1#^#M001#^#1#^#5|HDFC NetBanking", string.Join(",", Host.Tables(Post("GetMappedBankListForSelectedBank", User + "1601|HDFC"))["Table1"].Select(r => r["sBankId"] + "|" + r["sBankName"])));
            // A bank not mapped to the product yields a message rather than an empty table.
            Assert.Equal("Banks not available", (string)Post("GetMappedBankListForSelectedBank", User + "1601|SIB")["ResponseString"]);
            // A user template limits mapped banks to its list; naming only an unmapped bank leaves
            // Table1 empty.
            Host.Sql("INSERT INTO tbl_UserBankTemplates (sUserId, sGroupId, sBankList) VALUES ('PB1', 'G1', '''ICICI''')");
            Assert.Empty(Host.Tables(Post("GetMappedBankListForSelectedBank", User + "1601|HDFC"))["Table1"]);

            // In DIRECT mode account numbers are masked: a 14-digit number shows ten X's and its
            // last four digits. The account with product code 0 is listed too.
            Assert.Equal(new[] { "Select Bank Account", "XXXXXXXXXX5678", "XXXXXXXXXX0000" }, Host.Tables(Post("GetBankAccountList", User + "1601|HDFC|DIRECT"))["Table1"].Select(r => (string)r["sAccountNo"]));
            // In NET mode each row carries the account and customer ID joined by '#^#'.
            Assert.Equal("2900011112222#^#C88", (string)Host.Tables(Post("GetBankAccountList", User + "1602|BOB|NET"))["Table1"][1]["sAccountNoCustId"]);
            Assert.Equal("Bank account does not exist for selected bank", (string)Post("GetBankAccountList", User + "1601|SIB|NET")["ResponseString"]);

            // Row 0 is the placeholder; the empty aggregator shows as nothing between two '#^#'
            // separators.
            Assert.Equal("BOB#^#BOB#^##^#M003#^#0#^#6", (string)Host.Tables(Post("GetGatewayListForSelectedProduct", User + "1602"))["Table1"][1]["sBankId"]);
            Assert.Equal("BRK-BOB", (string)Post("GetBrokerCode", User + "BOB")["ResponseString"]);
            // An empty sBrokerCode yields the failure message.
            Assert.Equal("Unable to fetch broker code", (string)Post("GetBrokerCode", User + "SIB")["ResponseString"]);
        }

        [Fact]
        public void BalancesFromTheBanks()
        {
            // The stored balance of 8000 and held amount of 500 come back as 500.00, 7500.00 (8000
            // − 500) and 8000.00.
            Assert.StartsWith("500.00|7500.00|8000.00|", (string)Post("GetBalanceForSelectedProduct", User + "1601|BOB|1")["ResponseString"]);
            // The bank with the stub address answers 250.00 and 2750.00 (3000 − 250), followed by
            // zeros.
            Assert.Equal("250.00|2750.00|0.00|0.00", (string)Post("GetBalanceForSelectedProduct", User + "1601|SIB|1")["ResponseString"]);
            // The bank with bAnswers 0 gets a general failure while its link is up; once bLinkUp
            // is 0, the message says the bank is unreachable.
            Assert.Equal("Unable to process your request", (string)Post("GetBalanceForSelectedProduct", User + "1601|AXISHOLD|1")["ResponseString"]);

            Host.Sql("UPDATE tbl_PGBanks SET bLinkUp = 0 WHERE sBankId = 'AXISHOLD'");
            JObject down = Post("GetBalanceForSelectedProduct", User + "1601|AXISHOLD|1");
            Assert.False((bool)down["ResponseStatus"]);
            Assert.Equal("The bank is not reachable at the moment. Please try later.", (string)down["ResponseString"]);
        }

        [Fact]
        public void ManagerLinkReferencesAndServerToServerBanks()
        {
            Assert.Equal("true", (string)Host.PostRaw("PGDataFetcher.CheckNetNetServiceConnection", "127.0.0.1")[0]);
            // Two reference numbers fetched one after the other differ by exactly one.
            long lFirst = long.Parse((string)Host.PostRaw("PGDataFetcher.GetTransactionRefNo"));
            Assert.Equal(lFirst + 1, long.Parse((string)Host.PostRaw("PGDataFetcher.GetTransactionRefNo")));
            // The server-to-server list includes the bank whose S2S flag is Y.
            Assert.Contains("HDFC|Y", (string)Host.PostRaw("PGDataFetcher.FillS2SBankDetails"));
        }

        [Fact]
        public void ReleasesAndHoldsAreChecked()
        {
            // 700 was transferred today, so releasing 500 passes with '|True' and 800 exceeds
            // today's transfers. For 3000, the message about the product's balance comes first.
            Assert.Equal("|True", (string)Post("ValidateReleaseTransaction", "PB1|G1|PB1|G1|false|false|T1|PB1|500|EQ")["ResponseString"]);
            Assert.StartsWith("Amount marked for Release is greater than the amount transferred today", (string)Post("ValidateReleaseTransaction", "PB1|G1|PB1|G1|false|false|T1|PB1|800|EQ")["ResponseString"]);
            Assert.StartsWith("Amount marked for Release is greater than the amount available in the selected product", (string)Post("ValidateReleaseTransaction", "PB1|G1|PB1|G1|false|false|T1|PB1|3000|EQ")["ResponseString"]);
            Assert.Equal("3", (string)Host.PostRaw("PGDataFetcher.GetProductCode", "IPO"));
            // Passes with zero OTAC failures and fails once nFailures is 3.
            Assert.True((bool)Host.PostRaw("PGDataFetcher.ValidateHoldTransacton", "PB1", "G1"));
            Host.Sql("UPDATE tbl_PGOTAC SET nFailures = 3 WHERE sClientId = 'PB1'");
            Assert.False((bool)Host.PostRaw("PGDataFetcher.ValidateHoldTransacton", "PB1", "G1"));
        }

        [Fact]
        public void PrioritySettingsChangeOnce()
        {
            // Saving the order 8 then 7 succeeds; sending the identical order again is refused.
            Assert.True((bool)Host.Post("PGDataFetcher.SetUsersPrioritySettings", "PB1|G1|8,7", strToken, "false", "")["ResponseStatus"]);
            JObject same = Host.Post("PGDataFetcher.SetUsersPrioritySettings", "PB1|G1|8,7", strToken, "false", "");
            Assert.False((bool)same["ResponseStatus"]);
            Assert.Equal("Unable to save priority settings", (string)same["ResponseString"]);
            // The saved order comes back as name$id pairs joined by '|', with wallet 8 first.
            Assert.Equal("IPO Wallet$8|MF Wallet$7", (string)Host.Post("PGDataFetcher.GetUsersPrioritySettings", "PB1|G1", strToken, "false", "")["ResponseString"]);
        }

        [Fact]
        public void HoldsGoThroughThePaymentPage()
        {
            // Query for the payment page: a hold (H) of 1000 on product 1601 through the first
            // seeded bank.
            string strQuery = "BankID=BOB&AgencyID=&ProductId=1601&ProductName=PB Equity&Amount=1000&BankGroupId=6&UserID=PB1&UserGroupID=G1&Product=Desktop"
                + "&ManagerId=127.0.0.1&BankAcctNo=&BlockThirdParty=0&BankBrokerCode=BRK-BOB&AccCustid=&MappedBankId=&HoldRelease=H";
            // The query is Base64-encoded ASCII in the enct parameter. The whole URL is
            // percent-encoded so characters such as '/', '+' and '=' stay inside one positional
            // field.
            string strUrl = Uri.EscapeDataString("http://127.0.0.1:8080/stubs/netnet/PaymentGateway/ProcessSendData.aspx?enct=" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(strQuery)));
            // Success reads 0, a numeric reference and the message, and the held amount grows from
            // 500 to 500 + 1000 = 1500.
            Assert.Matches("^0\\|[0-9]+\\|Hold successful$", (string)Post("TBABOBTransaction", "PB1|G1|PB1|G1|false|false|T1|BOB|1000|1601|" + strUrl)["ResponseString"]);
            Assert.Equal("1500.00", Host.Scalar("SELECT nHeld FROM tbl_PGBankAccounts WHERE sClientId = 'PB1' AND sBankId = 'BOB'"));

            string strHold = ",\"ProductID\":\"1601\",\"BankID\":\"HDFC\",\"ProductName\":\"PB Equity\",\"BankAccountNo\":\"50100012345678\",\"AcctCustId\":\"C77\",\"HoldRelease\":\"H\"";
            // The second '|' field of the answer is the transfer reference used to find the stored
            // HOLD row.
            string strRef = ((string)PostDictionary("GetPGAXISHOLDTransaction", strHold + ",\"Amount\":\"1500\"")["ResponseString"]).Split('|')[1];
            Assert.Equal("HOLD|1500.00|HDFC", Host.Scalar("SELECT CONCAT(sTransType, '|', nAmount, '|', sBankId) FROM tbl_PGFundsTransfers WHERE nTxnRefNo = @p0 AND sDealerId = 'PB1'", strRef));
            // 99000 is more than the account's stored 6000, so the answer is code 3 with an empty
            // reference.
            Assert.Equal("3||Amount exceeds the available balance", (string)PostDictionary("GetPGAXISHOLDTransaction", strHold + ",\"Amount\":\"99000\"")["ResponseString"]);
        }

        [Fact]
        public void DietEntryPoints()
        {
            // These JSON entry points return serialized JSON text in ResponseObject, so the checks
            // look for substrings.
            Assert.Contains("\"sProductName\":\"IPO Wallet\"", (string)PostDictionary("GetPGProductDetails", "")["ResponseObject"]);
            Assert.Contains("\"PGDefaultBank\":\"HDFC|50100012345678|C77\"", (string)PostDictionary("GetPGBankListDetails", ",\"ProductID\":\"1601\"")["ResponseObject"]);
            Assert.Contains("\"sAccountNoCustId\":\"50100099990000#^#C77\"", (string)PostDictionary("GetPGGetBankAccountList", ",\"ProductID\":\"1601\",\"BankID\":\"HDFC\"")["ResponseObject"]);
        }

        [Fact]
        public void UserLimitsTransferAndDeposit()
        {
            string strItem = "{\"UserID\":\"PB1\",\"GroupID\":\"G1\",\"TemplateId\":\"T1\",\"Action\":\"T\",";
            // Action T moves 200 from 1601 to 1602.
            Assert.True((bool)Host.Post("PGDataFetcher.UpdateUserLimit", "[" + strItem + "\"ProdFrm\":\"1601\",\"ProdToId\":\"1602\",\"Amt\":200,\"TransactionRefNo\":\"PBT1\"}]")["ResponseStatus"]);
            // Both periodicities of 1601 lose 200 (4000 → 3800, 1500 → 1300) and the one of 1602
            // gains it (2500 → 2700).
            Assert.Equal("3800.00|1300.00|2700.00", Balance(1) + "|" + Balance(2) + "|" + Balance(3));
            // 100 more from wallet 7 reaches periodicity 3: 2700 → 2800.
            Host.Post("PGDataFetcher.UpdateUserLimit", "[" + strItem + "\"ProdFrm\":\"7\",\"ProdToId\":\"1602\",\"Amt\":100,\"TransactionRefNo\":\"PBT2\"}]");
            Assert.Equal("2800.00", Balance(3));
            // An oversized single item reports the withdrawal message in ResponseObject.
            Assert.Equal("The amount is more than the balance available for withdrawal.", (string)Host.Post("PGDataFetcher.UpdateUserLimit", "[" + strItem + "\"ProdFrm\":\"1601\",\"ProdToId\":\"1602\",\"Amt\":90000,\"TransactionRefNo\":\"PBT3\"}]")["ResponseObject"]);
            // In a batch, the failing 90000 item makes the status false, yet the 100 item is still
            // applied: 2800 → 2900.
            Assert.False((bool)Host.Post("PGDataFetcher.UpdateUserLimit", "[" + strItem + "\"ProdFrm\":\"1601\",\"ProdToId\":\"1602\",\"Amt\":90000,\"TransactionRefNo\":\"PBT4\"},"
                + strItem + "\"ProdFrm\":\"1601\",\"ProdToId\":\"1602\",\"Amt\":100,\"TransactionRefNo\":\"PBT5\"}]")["ResponseStatus"]);
            Assert.Equal("2900.00", Balance(3));

            // Ticks give a reference that earlier runs have not used, since setup does not clear
            // tbl_PGFundAllocationRequests.
            string strRef = "PBDEP" + DateTime.Now.Ticks;
            // Action D deposits 300 into 1602 with no target or template: 2900 → 3200.
            Assert.True((bool)Host.Post("PGDataFetcher.UpdateUserLimit", "[{\"UserID\":\"PB1\",\"GroupID\":\"G1\",\"TemplateId\":\"\",\"Action\":\"D\",\"ProdFrm\":\"1602\",\"ProdToId\":\"\",\"Amt\":300,\"TransactionRefNo\":\"" + strRef + "\"}]")["ResponseStatus"]);
            Assert.Equal("3200.00", Balance(3));
            // The request row stores 30000.00, a hundred times the 300 deposited, with type PG.
            Assert.Equal("30000.00|PG", Host.Scalar("SELECT CONCAT(nAmount, '|', sType) FROM tbl_PGFundAllocationRequests WHERE sTxnRefNo = @p0 AND sClientId = 'PB1'", strRef));
            // An empty array is refused with a message.
            Assert.Equal("Request data is null", (string)Host.Post("PGDataFetcher.UpdateUserLimit", "[]")["ResponseObject"]);
        }

        [Fact]
        public void ADeadSessionGetsNoData()
        {
            // PBDEAD was never issued, so each positional operation is refused with code 1.
            foreach (JObject response in new[] { Post("GetToBrokerAccountProductList", "PB1|G1|G1||false|false|T1", "PBDEAD"), Post("GetBankAccountList", User + "1601|HDFC|NET", "PBDEAD"),
                Post("GetBalanceForSelectedProduct", User + "1601|BOB|1", "PBDEAD"), Post("TBABOBTransaction", "PB1|G1|PB1|G1|false|false|T1|BOB|1|1601|x", "PBDEAD") })
            {
                Assert.False((bool)response["ResponseStatus"]);
                Assert.Equal(1, (int)response["ResponseCode"]);
            }
            // The JSON form refuses the dead SesionID with the same code.
            Assert.Equal(1, (int)Host.Post("PGDataFetcher.GetPGBankListDetails", "{\"UserId\":\"PB1\",\"GroupId\":\"G1\",\"SesionID\":\"PBDEAD\",\"ProductID\":\"1601\"}")["ResponseCode"]);
        }
    }
}
