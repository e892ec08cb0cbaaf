// Stand-in for the maker's FT.PGBL.PGRMS library: the payment gateway's fund-withdrawal requests,
// read from the payment-gateway tables (stp_PGGetFundWithdrawalRequests); allocations between
// exchanges (a row, and a message into the manager's queue folder "pgqueue") and withdrawals from a
// product (a row the reports and the cancel job see), both within the client's balance. The
// trading manager's side of a fund message (SendDataToOMS / SendRequestToOMS): the message is written
// into the manager's queue folder "pgqueue" and the manager stand-in applies it to the client's
// periodicity funds (tbl_RMSMargins) and marks the transaction done (stp_PGManagerApplyFunds).
using System;
using System.Data;
using System.Globalization;
using System.Text;
using FT.TradingBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.PGBL.PGRMS
{
    public class clsPGFundAllocation
    {
        /// <summary>
        /// A page of the client's withdrawal requests between two yyyyMMdd dates (0: no bound), of a
        /// status (empty: all); pages count from 1 (0 is the first too), 0 rows a page means all.
        /// </summary>
        public DataTable GetFundWithdrawalRequests(string strPGConString, string strDealerId, string strGroupId, long lngFromDt, long lngToDt,
            string strStatus, int iPageNo, int iRecordPerPage)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strPGConString, true).ExecuteDataSet("stp_PGGetFundWithdrawalRequests",
                strDealerId, strGroupId, lngFromDt, lngToDt, strStatus, iPageNo, iRecordPerPage));
        }

        /// <summary>
        /// Moves an amount of the client's funds from one exchange to another (stp_PGAllocateFunds, within the
        /// balance of the first) and tells the trading manager at strManagerIP through its queue "pgqueue":
        /// "Y" when done, "N" otherwise.
        /// </summary>
        public string FundAllocation(User objUser, string strTxnRefNo, string strOMConString, string strPGConString, string strWAConString,
            string strManagerIP, string strFromExchange, string strToExchange, double dblAmount)
        {
            object objDone = DatabaseFactory.CreateDatabase(strPGConString, true).ExecuteScalar("stp_PGAllocateFunds", strTxnRefNo, objUser.UserId,
                objUser.GroupId, strFromExchange, strToExchange, dblAmount);
            if (Convert.ToInt32(objDone) != 1)
            {
                return "N";
            }
            new MSMQHandler.OrdrEQueuewriter("FormatName:DIRECT=TCP:" + strManagerIP + "\\private$\\pgqueue", MSMQHandler.MessageFormat.Byte, 3)
                .WriteMessage(Encoding.UTF8.GetBytes("ALLOCATION|" + strTxnRefNo + "|" + objUser.UserId + "|" + objUser.GroupId + "|" + strFromExchange
                    + "|" + strToExchange + "|" + dblAmount.ToString(CultureInfo.InvariantCulture)));
            return "Y";
        }

        /// <summary>
        /// A withdrawal request from a product (the amount comes negative): a request row with status "R", the
        /// amount taken off the product's balance (stp_PGInsertWithdrawal); "Y" when done, "N" above the balance.
        /// </summary>
        public string FundWithdrawal(User objUser, string strTxnRefNo, string strOMConString, string strPGConString, string strWAConString,
            string strFromProduct, string strToProduct, double dblAmount)
        {
            object objDone = DatabaseFactory.CreateDatabase(strPGConString, true).ExecuteScalar("stp_PGInsertWithdrawal", strTxnRefNo, objUser.UserId,
                objUser.GroupId, strFromProduct, -dblAmount);
            return Convert.ToInt32(objDone) == 1 ? "Y" : "N";
        }

        /// <summary>Sets the status of the client's withdrawal request; true when a row changed.</summary>
        public bool UpdateFundWithdrawalStatus(string strConString, string strDealerId, string strTxnRefNo, string strStatus, int iSourceType)
        {
            return Convert.ToInt32(DatabaseFactory.CreateDatabase(strConString, true).ExecuteScalar("stp_PGUpdateWithdrawalStatus", strDealerId,
                strTxnRefNo, strStatus)) > 0;
        }

        public string DealerId { get; set; }
        public string GroupId { get; set; }
        public string ClientRmsNo { get; set; }
        public string GWRmsNo { get; set; }
        /// <summary>In paise; negative takes funds out of the periodicity.</summary>
        public double Amount { get; set; }
        public double UtilizedAmount { get; set; }
        public long Periodicity { get; set; }
        public string ManagerId { get; set; }
        public string DealerCode { get; set; }
        public string ErrMessage { get; set; }

        /// <summary>"0" when the trading manager at strManagerIP runs (stp_GetManagerStatus); its status otherwise.</summary>
        public string GetManagerStatus(string strWAConString, string strManagerIP)
        {
            DataRow dr = Db.FirstRow(DatabaseFactory.CreateDatabase(strWAConString, true).ExecuteDataSet("stp_GetManagerStatus", strManagerIP));
            return dr == null ? "1" : Convert.ToString(dr["sStatus"]);
        }

        /// <summary>Sends the fund message of this object to the trading manager; true once the manager took it.</summary>
        public bool SendDataToOMS(User objUser)
        {
            return Send();
        }

        /// <summary>Sends the fund message of this object to the trading manager of the template; true once the manager took it.</summary>
        public bool SendRequestToOMS(FT.GenericBL.SITemplate objSITemplate)
        {
            return Send();
        }

        private bool Send()
        {
            string strMessage = "FUNDS|" + ClientRmsNo + "|" + GWRmsNo + "|" + DealerId + "|" + GroupId + "|" + Periodicity + "|"
                + Amount.ToString(CultureInfo.InvariantCulture) + "|" + UtilizedAmount.ToString(CultureInfo.InvariantCulture) + "|" + ManagerId;
            new MSMQHandler.OrdrEQueuewriter("pgqueue", MSMQHandler.MessageFormat.Byte, 3).WriteMessage(Encoding.UTF8.GetBytes(strMessage));
            DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true).ExecuteNonQuery("stp_PGManagerApplyFunds", DealerId, GroupId,
                ClientRmsNo, Periodicity, Amount / 100);
            return true;
        }

        /// <summary>Sets the status of the client's withdrawal request in the manager's copy (the same table here); true when a row changed.</summary>
        public bool UpdateFundWithdrawalStatusInManager(string strOMConString, string strDealerId, string strTxnRefNo, string strStatus, int iSourceType)
        {
            return UpdateFundWithdrawalStatus(strOMConString, strDealerId, strTxnRefNo, strStatus, iSourceType);
        }

        /// <summary>The client's products in the order of withdrawal (nProductCode, sProductName), active ones (IsClickBtn Y) or all.</summary>
        public DataTable PGPrioritySettings(string strPGConString, string strClientId, string strIsClickBtn, string strGroupId)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strPGConString, true).ExecuteDataSet("stp_GetPGPrioritySettings", strClientId,
                strIsClickBtn == "Y" ? "Y" : string.Empty, strGroupId));
        }

        /// <summary>The client's funds in a product, in paise.</summary>
        public double ProductBalance(string strOMConString, string strClientId, int iProductCode, string strGroupId)
        {
            return Convert.ToDouble(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_PGGetProductBalance", strClientId, strGroupId, iProductCode)) * 100;
        }

        /// <summary>The next fund-transfer reference (document type 12).</summary>
        public string UniqueRefrenceNo(string strPGConString)
        {
            return Convert.ToString(DatabaseFactory.CreateDatabase(strPGConString, true).ExecuteScalar("stp_GetUniqueID", 12));
        }

        /// <summary>"Y" when the withdrawal request of the reference stands (not cancelled), else "N".</summary>
        public string CheckResponse(string strTxnRefNo, string strOMConString, string strPGConString)
        {
            return Convert.ToInt32(DatabaseFactory.CreateDatabase(strPGConString, true).ExecuteScalar("stp_PGCheckWithdrawal", strTxnRefNo)) > 0 ? "Y" : "N";
        }
    }
}
