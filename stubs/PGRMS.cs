// Stand-in for the maker's FT.PGBL.PGRMS library: the payment gateway's fund-withdrawal requests,
// read from the payment-gateway tables (stp_PGGetFundWithdrawalRequests).
using System.Data;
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
    }
}
