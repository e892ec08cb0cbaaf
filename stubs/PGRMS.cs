// Stand-in for the maker's FT.PGBL.PGRMS library: the payment gateway's fund-withdrawal requests,
// read from the payment-gateway tables (stp_PGGetFundWithdrawalRequests); allocations between
// exchanges (a row, and a message into the manager's queue folder "pgqueue") and withdrawals from a
// product (a row the reports and the cancel job see), both within the client's balance.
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
    }
}
