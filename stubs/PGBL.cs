// Stand-in for the maker's FT.PGBL payment-gateway library (PGCommonMethods, AccountSourceType):
// products, banks, payouts, product balances, withdrawal cancellation and hold/release checks,
// answered from the payment-gateway tables (db/11-pg-payout.sql) through stored procedures.
// Also FT.GenericBL.HTMLFileData, which decrypts the product's own encrypted HTML files: that is the
// code hiding its own resources, so the stand-in refuses instead of decoding.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using FT.GenericBL;
using FT.TradingBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.PGBL
{
    /// <summary>Where a fund movement was asked from; M2P is the web (manager to payment gateway).</summary>
    public enum AccountSourceType
    {
        M2P = 1
    }

    public static class PGCommonMethods
    {
        private static Database PG { get { return DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true); } }

        /// <summary>Rows of a table as "a|b|c$" each.</summary>
        internal static string JoinRows(DataTable dt)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (DataRow dr in dt.Rows)
            {
                sb.Append(string.Join("|", dr.ItemArray)).Append('$');
            }
            return sb.ToString();
        }

        /// <summary>The active banks that PG_ALLOWEDBANKS allows (sBankId, sBankName, sBankURL).</summary>
        public static DataSet GetAllowedBankDetails()
        {
            return PG.ExecuteDataSet("stp_PGGetAllowedBanks", PGConfigManager.PG_ALLOWEDBANKS);
        }

        /// <summary>The client's banks with the products each is mapped to: "productId|product|bankId|bank$...".</summary>
        public static string GetPGProductBankDetails(string strUserId, string strGroupCode)
        {
            return JoinRows(PG.ExecuteDataSet("stp_PGGetProductBankDetails", strUserId, strGroupCode).Tables[0]);
        }

        /// <summary>The products of an activity (and one product when strProductId is given), those displayed or transferable when asked.</summary>
        public static DataSet GetProducts(string strProductId, string strActivityCode, string strIsFund, bool blIsDisplay, bool blIsTransfer)
        {
            return PG.ExecuteDataSet("stp_PGGetProductList", strProductId, strActivityCode, blIsDisplay, blIsTransfer);
        }

        /// <summary>A payout from the client's product balance to the bank: a row of the payouts table; fails above the balance.</summary>
        public static GenericResponse SubmitPayoutRequest(string strExchange, string strProductId, string strUserId, string strNarration, string strAmount, string strGroupCode)
        {
            double dblAmount;
            if (!double.TryParse(strAmount, NumberStyles.Float, CultureInfo.InvariantCulture, out dblAmount) || dblAmount <= 0)
            {
                return new GenericResponse { ResponseStatus = false, ResponseString = "Invalid amount" };
            }
            DataRow dr = Db.FirstRow(PG.ExecuteDataSet("stp_PGInsertPayoutRequest", strUserId, strGroupCode, strProductId, strExchange, strNarration, dblAmount));
            return new GenericResponse { ResponseStatus = Convert.ToInt32(dr["nResult"]) == 0, ResponseString = Convert.ToString(dr["sMessage"]) };
        }

        /// <summary>Products the client may withdraw from: "productId|product|balance$...".</summary>
        public static GenericResponse GetWithdrawalProducts(string strIsFund, string strUserId, string strGroupCode, string strProductId, SITemplate objSITemplate)
        {
            return ProductBalances("W", strUserId, strGroupCode, strProductId);
        }

        /// <summary>Products the client may allocate funds to: "productId|product|balance$...".</summary>
        public static GenericResponse GetAllocationProducts(string strIsFund, string strUserId, string strGroupCode, string strProductId, SITemplate objSITemplate)
        {
            return ProductBalances("A", strUserId, strGroupCode, strProductId);
        }

        private static GenericResponse ProductBalances(string strKind, string strUserId, string strGroupCode, string strProductId)
        {
            DataTable dt = PG.ExecuteDataSet("stp_PGGetProductBalances", strKind, strUserId, strGroupCode, strProductId).Tables[0];
            return new GenericResponse { ResponseStatus = dt.Rows.Count > 0, ResponseString = JoinRows(dt) };
        }

        /// <summary>The banks of the transactions report: "bankId|bank$...".</summary>
        public static GenericResponse GetBanksForTransReportPG()
        {
            DataTable dt = PG.ExecuteDataSet("stp_PGGetBanksForTransReport").Tables[0];
            return new GenericResponse { ResponseStatus = dt.Rows.Count > 0, ResponseString = JoinRows(dt) };
        }

        /// <summary>Cancels a pending withdrawal and gives the amount back to the product; false when there is no such pending request.</summary>
        public static GenericResponse CancelWithdrawalRequest(string strPGTransactionId, string strPGId, string strOCTransactionId)
        {
            object objCancelled = PG.ExecuteScalar("stp_PGCancelWithdrawalRequest", strPGTransactionId);
            return new GenericResponse { ResponseStatus = Convert.ToInt32(objCancelled) > 0 };
        }

        /// <summary>
        /// Checks a hold (the amount within the account's free bank balance) or a release (within what is held)
        /// of the client's account at a bank; the text tells why not.
        /// </summary>
        public static GenericResponse ValidateHoldReleaseTran(string strAccountCode, string strSegmentId, string strBankId, string strProductId, double dPrice,
            bool blIsHold, bool blIsRelease, string strInterface)
        {
            DataRow dr = Db.FirstRow(PG.ExecuteDataSet("stp_PGValidateHoldRelease", strAccountCode, strBankId, dPrice, blIsHold, blIsRelease));
            return new GenericResponse { ResponseStatus = Convert.ToInt32(dr["nResult"]) == 0, ResponseString = Convert.ToString(dr["sMessage"]) };
        }
    }
}

namespace FT.GenericBL
{
    /// <summary>The product's encrypted HTML files.</summary>
    public static class HTMLFileData
    {
        /// <summary>Refuses: the files are the product's own hidden resources, and no decoder for them is written here.</summary>
        public static string ReadEncryptedFile(string strFilePath)
        {
            throw new NotSupportedException("The product's encrypted HTML files are its own hidden resources; this stand-in does not decrypt them.");
        }
    }
}
