/*
 * Seeds one user, PA1, across product, periodicity, margin, wallet, bank, ledger, transfer and
 * priority tables, logs in, and then drives PGDataFetcher operations with pipe-separated
 * positional requests. Assertions read both the JSON answer and the tables themselves, through
 * Balance for periodicity margins and Wallet for wallet balances. That way each test checks the
 * stored effect of a request as well as its message. Every test instance reruns the setup and logs
 * in again, which restores balances that earlier tests moved.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WEBBL.Tests
{
    /// <summary>
    /// Payment gateway, part 1: ledger and funds reports, banks, disclaimers, products, payout to the client's
    /// account, balances, allocation between periodicities and products, withdrawal and its cancellation
    /// (PGDataFetcher.cs, PGDataFetcher.ProductBalances.cs, PGDataFetcher.FundAllocation.cs, PGDataFetcher.FundWithdrawal.cs). Requests are positional.
    /// </summary>
    public class PGPart1Tests
    {
        /// <summary>
        /// Session token from the login at the end of setup; Post sends it unless a test passes
        /// another one.
        /// </summary>
        private readonly string strToken;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. REPLACE and
        /// the DELETE-then-INSERT pairs let it rerun over rows left by earlier tests and bring them
        /// back to the same starting figures.
        /// </summary>
        public PGPart1Tests()
        {
            Host.AddUser("PA1", "G1", "pw", "Gateway User");
            Host.Sql("INSERT IGNORE INTO tbl_Products (nProductId, sProductName) VALUES (2, 'Mobile')");
            Host.Sql("REPLACE INTO tbl_UserProducts (sUserId, sGroupId, nProductId) VALUES ('PA1', 'G1', 2)");
            Host.Sql("REPLACE INTO tbl_PGDealers (sManagerId, sPGDealerId) VALUES ('127.0.0.1', 'PGD1')");
            // Only 1502 has a cut-off time, and 7 and 8 are the wallet products; the withdrawal
            // tests depend on both.
            Host.Sql("REPLACE INTO tbl_PGProducts (nProductId, sProductName, nOMMktSegId, tCutOffTime) VALUES (1501, 'PA Equity', 1, NULL), (1502, 'PA Derivatives', 2, '00:00'),"
                + " (7, 'MF Wallet', 99901, NULL), (8, 'IPO Wallet', 99902, NULL)");
            // Product 1501 spans periodicities 1 and 2 and 1502 only 3, so a move out of 1501
            // changes two margin rows and a move into 1502 changes one.
            Host.Sql("REPLACE INTO tbl_PGProductPeriodicities (nProductId, nPeriodicity) VALUES (1501, 1), (1501, 2), (1502, 3)");
            // Available margins of 4000, 1500 and 2500 are the starting figures that the balance
            // assertions subtract from.
            Host.Sql("REPLACE INTO tbl_RMSMargins (sUserId, nPeriodicity, sPeriodicity, fOpeningBalance, fMarginUtilized, fAvailableMargin)"
                + " VALUES ('PA1', 1, 'NSE', 5000, 0, 4000), ('PA1', 2, 'BSE', 3000, 0, 1500), ('PA1', 3, 'FO', 2500, 0, 2500)");
            Host.Sql("REPLACE INTO tbl_PGBalances (sUserId, sGroupId, sAccount, nBalance) VALUES ('PA1', 'G1', '7', 500), ('PA1', 'G1', '8', 800)");
            Host.Sql("REPLACE INTO tbl_PGBanks (sBankId, sBankName) VALUES ('PAB1', 'PA Bank One'), ('PAB2', 'PA Bank Two')");
            Host.Sql("REPLACE INTO tbl_PGProductBanks (nProductId, sBankId) VALUES (1501, 'PAB1'), (1502, 'PAB2')");
            Host.Sql("REPLACE INTO tbl_Disclaimers (sDisclaimerId, sDisclaimerContent) VALUES ('PADEPOSIT', 'Deposits reach the product the next day'),"
                + " ('PG-NOTIFY', 'Transfers are subject to bank approval')");
            Host.Sql("DELETE FROM tbl_PGFundsTransfers WHERE sDealerId = 'PA1'");
            Host.Sql("INSERT INTO tbl_PGFundsTransfers (nTxnRefNo, sDealerId, sGroupId, sProductName, sBankId, sTransType, sDescription, nAmount, nResponseCode, dTxnDate)"
                + " VALUES (15101, 'PA1', 'G1', 'PA Equity', 'PAB1', 'PAYIN', 'Funds added', 1000, 0, '2026-12-01 09:30:00'),"
                + " (15102, 'PA1', 'G1', 'PA Derivatives', 'PAB2', 'INGHOLD', 'Held', 250.5, 3, '2026-12-02 10:15:00')");
            Host.Sql("REPLACE INTO tbl_PGBankRefs (nTxnRefNo, sBankRefNo) VALUES (15101, 'BR15101')");
            Host.Sql("DELETE FROM tbl_PGLedger WHERE sClientId = 'PA1'");
            Host.Sql("INSERT INTO tbl_PGLedger (sClientId, sBankId, sTxnRefNo, sTransactionDesc, nDebitAmount, nCreditAmount, dtTransactionDate)"
                + " VALUES ('PA1', 'PAB1', 'PAL1', 'Deposit', 0, 1000, '2026-11-30 10:00:00'), ('PA1', 'PAB1', 'PAL2', 'Withdrawal', 300, 0, '2026-12-02 11:00:00'),"
                + " ('PA1', 'PAB2', 'PAL3', 'Deposit', 0, 200, '2026-12-03 12:00:00')");
            Host.Sql("DELETE FROM tbl_PGFundWithdrawals WHERE sDealerId = 'PA1'");
            Host.Sql("DELETE FROM tbl_PGFundAllocations WHERE sDealerId = 'PA1'");
            Host.Sql("DELETE FROM tbl_PGClientTransfers WHERE sUserId = 'PA1'");
            Host.Sql("DELETE FROM tbl_PGPrioritySettings WHERE sUserId = 'PA1'");
            // When a withdrawal has to span wallets, wallet 7 is drawn first and wallet 8 second.
            Host.Sql("INSERT INTO tbl_PGPrioritySettings (sUserId, sGroupId, sBankId, nPriority, sActive) VALUES ('PA1', 'G1', '7', 1, 'Y'), ('PA1', 'G1', '8', 2, 'Y')");
            // Logging in after the seeding gives each test its own token for the freshly reset
            // user.
            strToken = Host.Login("PA1", "G1", "pw")["4"];
        }

        /// <summary>
        /// Prefixes the PGDataFetcher class name and falls back to the instance token; a test
        /// passes a different token to see how a dead session is answered.
        /// </summary>
        private JObject Post(string strOp, string strRequest, string strToken = null)
        {
            return Host.Post("PGDataFetcher." + strOp, strRequest, strToken ?? this.strToken, "false", "NET", "");
        }

        /// <summary>
        /// Reads the stored margin straight from the table, bypassing the operations under test.
        /// </summary>
        private static string Balance(int iPeriodicity)
        {
            return Host.Scalar("SELECT fAvailableMargin FROM tbl_RMSMargins WHERE sUserId = 'PA1' AND nPeriodicity = @p0", iPeriodicity);
        }

        private static string Wallet(string strProduct)
        {
            return Host.Scalar("SELECT nBalance FROM tbl_PGBalances WHERE sUserId = 'PA1' AND sAccount = @p0", strProduct);
        }

        [Fact]
        public void LedgerAndFundsReports()
        {
            // The range and bank PAB1 select only the withdrawal. The deposit before the range
            // start becomes the opening balance of 1000.00, and 1000 − 300 gives the 700.00
            // running balance, while the other bank's deposit is left out.
            Assert.Equal("PA1||Opening Balance|0.00|0.00|1000.00|$PA1|PAL2|Withdrawal|300.00|0.00|700.00|02-12-2026 11:00:00 AM",
                (string)Post("GetLedgerReport", "PA1|20261201|20261231|PAB1|0|||0|T1")["ResponseObject"]);
            // With no filters, both transfers come back newest first. Response code 0 reads
            // Success and 3 reads Failure, and only the transfer that has a bank reference row
            // gets that reference appended.
            Assert.Equal("PA Derivatives|250.50|15102|PAB2|Held|Failure|02-12-2026 10:15:00 AM|$PA Equity|1000.00|15101|PAB1|Funds added|Success|01-12-2026 09:30:00 AM|BR15101",
                (string)Post("GetFundsReport", "PA1|0|0|0||||T1")["ResponseObject"]);
            // Dates here are month first and separated by colons; together with the INGHOLD type
            // they keep only the held transfer.
            Assert.Equal("PA Derivatives|250.50|15102|PAB2|Held|Failure|02-12-2026 10:15:00 AM|31/12/2099|",
                (string)Post("GetFundsReport", "PA1|12:02:2026|12:31:2026|0||INGHOLD||T1")["ResponseObject"]);
            // A transaction number in the fourth field narrows the report to that one transfer.
            Assert.Equal("PA Derivatives|250.50|15102|PAB2|Held|Failure|02-12-2026 10:15:00 AM|",
                (string)Post("GetFundsReport", "PA1|0|0|15102||||T1")["ResponseObject"]);

            // A range with no transfers is reported as a failed status with a message, not as an
            // empty object.
            JObject none = Post("GetFundsReport", "PA1|01:01:2020|01:31:2020|0||||T1");
            Assert.False((bool)none["ResponseStatus"]);
            Assert.Equal("No records found", (string)none["ResponseString"]);
        }

        [Fact]
        public void ADeadSessionGetsNoData()
        {
            // PADEAD was never issued, so each operation is refused with code 1, including a
            // withdrawal request that is otherwise well formed.
            foreach (JObject response in new[] { Post("GetLedgerReport", "PA1|0|0||0|||0|T1", "PADEAD"), Post("GetFundsReport", "PA1|0|0|0||||T1", "PADEAD"),
                Post("GetProductBalanceTable", "PA1|G1||T1|true|true|1", "PADEAD"), Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||1501||9999|100||", "PADEAD") })
            {
                Assert.False((bool)response["ResponseStatus"]);
                Assert.Equal(1, (int)response["ResponseCode"]);
            }
        }

        [Fact]
        public void BanksDisclaimersAndProducts()
        {
            // The answer is a dictionary keyed by bank name, with the bank ID as the value.
            Assert.Equal("PAB1", (string)Host.Post("PGDataFetcher.GetAllBankMappedToProduct")["ResponseDictionary"]["PA Bank One"]);
            Assert.Equal("Deposits reach the product the next day", (string)Host.Tables(Host.Post("PGDataFetcher.GetDisclaimerDetails", "PADEPOSIT", strToken, "false", ""))["Table"][0]["sDisclaimerContent"]);
            // An unknown disclaimer ID gives a failed status, not an empty table.
            Assert.False((bool)Host.Post("PGDataFetcher.GetDisclaimerDetails", "PANONE", strToken, "false", "")["ResponseStatus"]);
            Assert.Equal("Transfers are subject to bank approval", (string)Host.Post("PGDataFetcher.GetDisclaimerNotification", "", strToken, "false", "")["ResponseObject"]);
            // Tables turns the answer into named JSON tables; both seeded products must appear.
            JArray products = (JArray)Host.Tables(Post("GetPGProducts", "PA1|G1|G1||false|false|T1"))["Table"];
            Assert.Contains(products, r => (int)r["sProductId"] == 1501 && (string)r["sProductName"] == "PA Equity");
            Assert.Contains(products, r => (int)r["sProductId"] == 1502);
        }

        [Fact]
        public void PayoutToTheClientsAccountIsRecorded()
        {
            // The last word of the success message is the transfer ID used to find the stored row.
            JObject done = Post("SubmitToClientAccountRequest", "PA1|750|1501|PAACC1|PAB1|I|T1|PA1|PAREF1");
            string strId = ((string)done["ResponseString"]).Split(' ').Last();

            Assert.True((bool)done["ResponseStatus"]);
            Assert.Equal("PAB1|750.00|PAACC1|PAREF1", Host.Scalar("SELECT CONCAT(sBankId, '|', nAmount, '|', sAccountNo, '|', sTransRefId) FROM tbl_PGClientTransfers WHERE sTransferId = @p0 AND sUserId = 'PA1'", strId));
            // Product 8 has no row in tbl_PGProductPeriodicities, so the payout is refused with
            // the periodicity message.
            JObject unmapped = Post("SubmitToClientAccountRequest", "PA1|750|8|PAACC1|PAB1|I|T1");
            Assert.Equal("Please add atleast one periodicity for the selected Product", (string)unmapped["ResponseString"]);
        }

        [Fact]
        public void BalancesKeepToTheAllowedProducts()
        {
            // The answer holds '$'-separated rows before a '^'; each row reads
            // name|balance|product|balance|cut-off.
            string[] rows = ((string)Post("GetProductBalanceTable", "PA1|G1||T1|true|true|1")["ResponseObject"]).Split('^')[0].Split('$');

            // For 1501, whose periodicities have 4000 and 1500 available, the expected figure is
            // 1500.00, not their sum. Wallet 8 shows its stored 800, while wallet 7 must be absent
            // even though it holds 500.
            Assert.Contains("PA Equity|1500.00|1501|1500.00|", rows);
            Assert.Contains("PA Derivatives|2500.00|1502|2500.00|", rows);
            Assert.Contains("IPO Wallet|800.00|8|800.00|", rows);
            Assert.DoesNotContain(rows, x => x.Contains("|7|"));
            // With the last field set to 2, the row for 1502 carries its cut-off of 00:00.
            Assert.Contains("PA Derivatives|2500.00|1502|2500.00|00:00", ((string)Post("GetProductBalanceTable", "PA1|G1||T1|true|true|2")["ResponseObject"]).Split('$'));
        }

        [Fact]
        public void AllocationAndWithdrawalLists()
        {
            // toProducts asks with true and product 1501, and toPeriodicities asks with false and
            // periodicity 1; the assertions read the product and periodicity target lists from
            // them.
            JObject from = Host.Tables(Post("GetFundAllocationWithdrawalComboItems", "PA1|G1|true|true|T1|"));
            JObject toProducts = Host.Tables(Post("GetFundAllocationWithdrawalToComboItems", "PA1|G1|true|true|T1||true|1501"));
            JObject toPeriodicities = Host.Tables(Post("GetFundAllocationWithdrawalToComboItems", "PA1|G1|true|true|T1||false|1"));

            Assert.Contains(from["AllocateFundProductWiseFromList"], r => (int)r["nFromProductId"] == 1501 && (string)r["Balance"] == "1500.00");
            Assert.DoesNotContain(from["AllocateFundProductWiseFromList"], r => (int)r["nFromProductId"] == 7);
            // The periodicity source list starts with a Select placeholder at 00.00, then each
            // margin row in periodicity order with its available figure.
            Assert.Equal(new[] { "Select|00.00", "NSE|4000.00", "BSE|1500.00", "FO|2500.00" }, from["AllocateFundPeriodicityWiseFromList"].Select(r => r["PeriodicityName"] + "|" + r["Balance"]));
            Assert.Contains(from["WithdrawalFromProductWiseList"], r => (int)r["nFromProductId"] == 1502 && (string)r["Balance"] == "2500.00");
            Assert.Contains(toProducts["AllocateFundProductWiseToList"], r => (int)r["nToProductId"] == 1502);
            // The source product is left out of its own target list, just as periodicity 1 is left
            // out of its targets below.
            Assert.DoesNotContain(toProducts["AllocateFundProductWiseToList"], r => (int)r["nToProductId"] == 1501);
            Assert.Equal(new[] { "Select", "BSE", "FO" }, toPeriodicities["AllocateFundPeriodicityWiseToList"].Select(r => (string)r["PeriodicityName"]));
        }

        [Fact]
        public void AllocationBetweenPeriodicitiesGoesThroughTheManager()
        {
            // Moves 500 from periodicity 1 to 3; the second request asks for 50000 from
            // periodicity 2, more than any margin holds.
            JObject done = Post("SubmitFundAllocationPeriodicityRequest", "PA1|G1|false|false|T1||G1|PA1|1|PA1|3|PA1|500");
            JObject tooMuch = Post("SubmitFundAllocationPeriodicityRequest", "PA1|G1|false|false|T1||G1|PA1|2|PA1|3|PA1|50000");

            Assert.Equal("Request for Allocating Funds has been updated successfully", (string)done["ResponseString"]);
            Assert.False((bool)tooMuch["ResponseStatus"]);
            // 4000 − 500 = 3500 and 2500 + 500 = 3000, while periodicity 2 keeps 1500 because the
            // oversized request failed.
            Assert.Equal("3500.00|1500.00|3000.00", Balance(1) + "|" + Balance(2) + "|" + Balance(3));
            Assert.Equal("NSE|FO|50000", Host.Scalar("SELECT CONCAT(sFromProduct, '|', sToProduct, '|', nAmount) FROM tbl_PGFundAllocations WHERE sDealerId = 'PA1' AND sTransactionType = 'PERIODICITY'"));
            // The request also goes to the manager as a file in the web app's pgqueue directory,
            // found by climbing four levels from the test output directory. Any file that starts
            // with FUNDS| and holds the user, group and negative amount satisfies the check.
            string strQueue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/run/queues/pgqueue");
            Assert.Contains(Directory.GetFiles(strQueue).Select(File.ReadAllText), x => x.StartsWith("FUNDS|") && x.Contains("|PA1|G1|1|-50000|0|127.0.0.1"));
        }

        [Fact]
        public void AllocationBetweenProductsStaysWithinTheBalance()
        {
            // Moves 1000 from 1501 to 1502, then tries 5000, then moves 100 from wallet 8 to
            // wallet 7 with the third field set to true.
            JObject done = Post("SubmitFundAllocationProductRequest", "PA1|G1|false|false|T1||||1501||1502||1000");
            JObject tooMuch = Post("SubmitFundAllocationProductRequest", "PA1|G1|false|false|T1||||1501||1502||5000");
            JObject wallets = Post("SubmitFundAllocationProductRequest", "PA1|G1|true|false|T1||||8||7||100");

            Assert.StartsWith("Request for Allocating Funds has been updated successfully. Transaction Reference No: ", (string)done["ResponseString"]);
            Assert.Equal("The amount is more than the balance available for withdrawal.", (string)tooMuch["ResponseString"]);
            Assert.True((bool)wallets["ResponseStatus"]);
            // Each periodicity of 1501 loses 1000 (4000 → 3000, 1500 → 500) and the single
            // periodicity of 1502 gains it (2500 → 3500); the 5000 request changed nothing.
            Assert.Equal("3000.00|500.00|3500.00", Balance(1) + "|" + Balance(2) + "|" + Balance(3));
            // Wallet 7 goes from 500 to 600 and wallet 8 from 800 to 700.
            Assert.Equal("600.00|700.00", Wallet("7") + "|" + Wallet("8"));
        }

        [Fact]
        public void WithdrawalsKeepToBalanceCutOffAndPriorities()
        {
            // The last word of the message is the reference that joins the withdrawal row to its
            // bank detail row; the withdrawal is stored as pending (P).
            JObject done = Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||1501||9999|300||");
            string strTxn = ((string)done["ResponseString"]).Split(' ').Last();
            Assert.Equal("1501|300.00|P|PAB1", Host.Scalar("SELECT CONCAT(w.sProductCode, '|', w.nAmount, '|', w.sStatus, '|', d.sBankId) FROM tbl_PGFundWithdrawals w JOIN tbl_PGWithdrawalDetails d ON d.sTxnRefNo = w.sTxnRefNo WHERE w.sTxnRefNo = @p0", strTxn));
            // A negative amount is refused and leaves the margins alone.
            Assert.False((bool)Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||1501||9999|-300||")["ResponseStatus"]);
            // Only the 300 withdrawal counts, taken again from both periodicities of 1501: 4000 →
            // 3700 and 1500 → 1200.
            Assert.Equal("3700.00|1200.00", Balance(1) + "|" + Balance(2));

            Assert.Equal("The amount is more than the balance available for withdrawal.", (string)Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||1501||99999|30000||")["ResponseString"]);
            // The 00:00 cut-off set on 1502 in setup makes the withdrawal from that product fail.
            Assert.Equal("Funds cannot be withdrawn from this product after its cut-off time 00:00.", (string)Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB2|||1502||9999|100||")["ResponseString"]);
            // Withdrawing 200 from wallet 7 takes it from 500 to 300; asking for 600 next is more
            // than that and leaves it at 300.
            Assert.True((bool)Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||7||9999|200||")["ResponseStatus"]);
            Assert.Equal("300.00", Wallet("7"));
            Assert.Equal("The amount is more than the balance available for withdrawal.", (string)Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||7||9999|600||")["ResponseString"]);
            Assert.Equal("300.00", Wallet("7"));

            // Here the eleventh field is 300 rather than 9999, and the request spans wallets in
            // priority order. 2000 is more than wallet 7's 300 and wallet 8's 800 together (1100),
            // so it fails.
            Assert.Equal("Insufficient Funds in all available Products", (string)Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||7||300|2000||")["ResponseString"]);
            // 900 is met by emptying wallet 7 (300) and taking 600 from wallet 8, which leaves 800
            // − 600 = 200.
            JObject priority = Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||7||300|900||");
            // ResponseStatus is joined as text here, so the bool reads True.
            Assert.StartsWith("True|Request for Withdraw Funds has been successfully sent", (string)priority["ResponseStatus"] + "|" + (string)priority["ResponseString"]);
            Assert.Equal("0.00|200.00", Wallet("7") + "|" + Wallet("8"));
        }

        [Fact]
        public void PendingWithdrawalsCanBeCancelledWithinTheirWindow()
        {
            // Opens two pending withdrawals, 300 from product 1501 and 200 from wallet 7, and
            // keeps their references.
            string strTxn = ((string)Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||1501||9999|300||")["ResponseString"]).Split(' ').Last();
            string strWallet = ((string)Post("SubmitFundWithdrawalRequest", "PA1|G1|false|false|T1|PAB1|||7||9999|200||")["ResponseString"]).Split(' ').Last();
            // A pending row dated a day earlier and written without a bank detail row falls
            // outside the cancellation window.
            Host.Sql("INSERT INTO tbl_PGFundWithdrawals (sTxnRefNo, sDealerId, sGroupId, sProductCode, sProduct, nAmount, sStatus, dTransactionDate)"
                + " VALUES ('PAOLD1', 'PA1', 'G1', '1501', 'PA Equity', 100, 'P', NOW() - INTERVAL 1 DAY)");

            // Lists pending withdrawals; rows are '$'-separated before a '^'.
            string[] rows = ((string)Post("getFundWithdrawalCancellationTable", "PA1|G1|false|false|T1||P|0|0")["ResponseObject"]).Split('^')[0].Split('$');
            // A fresh withdrawal ends with P, True and its bank, while the older one has those
            // fields empty.
            Assert.Contains(rows, x => x.StartsWith("PA Equity|" + strTxn + "|300.00|") && x.EndsWith("|P|True|PAB1||1501"));
            Assert.Contains(rows, x => x.StartsWith("PA Equity|PAOLD1|100.00|") && x.EndsWith("|P||||1501"));

            Assert.True((bool)Post("SubmitFundWithdrawalCancellationRequest", "PA1|G1|false|false|T1||||300|" + strTxn + "||1501")["ResponseStatus"]);
            Assert.True((bool)Post("SubmitFundWithdrawalCancellationRequest", "PA1|G1|false|false|T1||||200|" + strWallet + "||7")["ResponseStatus"]);
            // Cancelling the day-old row is refused.
            Assert.False((bool)Post("SubmitFundWithdrawalCancellationRequest", "PA1|G1|false|false|T1||||100|PAOLD1||1501")["ResponseStatus"]);

            // FIELD orders the statuses as the three references are listed, so the expected text
            // reads fresh, wallet, old.
            Assert.Equal("C|C|P", Host.Scalar("SELECT GROUP_CONCAT(sStatus ORDER BY FIELD(sTxnRefNo, @p0, @p1, 'PAOLD1') SEPARATOR '|') FROM tbl_PGFundWithdrawals WHERE sTxnRefNo IN (@p0, @p1, 'PAOLD1')", strTxn, strWallet));
            // Cancelling returns the funds: the margins go back to 4000 and 1500, and wallet 7
            // back to 500.
            Assert.Equal("4000.00|1500.00|500.00", Balance(1) + "|" + Balance(2) + "|" + Wallet("7"));
            // Listing with status C shows the cancelled withdrawal together with the user.
            Assert.Contains(((string)Post("getFundWithdrawalCancellationTable", "PA1|G1|false|false|T1||C|0|0")["ResponseObject"]).Split('$'), x => x.Contains("|" + strTxn + "|") && x.Contains("|PA1|"));
        }
    }
}
