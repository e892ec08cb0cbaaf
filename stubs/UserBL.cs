// Stand-in for the maker's FT.UserBL library: single-sign-on users, read from the users table, and
// the tags of the second-level-authentication requests.
using System.Data;
using FT.GenericBL;
using FT.TradingBL;

namespace FT.UserBL
{
    /// <summary>
    /// Tags of the second-level-authentication requests. User, group and password take the numbers
    /// the login request gives them (67, 396, 68); the others are numbered here.
    /// </summary>
    public enum enKeyColums
    {
        SzUserId = 67,
        SzPassword = 68,
        SzGroupID = 396,
        nStatus = 5101,
        Otp = 5102,
        nPurpose = 5103,
        IsHashRequired = 5104,
        sIsPanAuth = 5105
    }

    /// <summary>A user's single-sign-on settings (stp_GetSSOUser).</summary>
    public class SSOUser
    {
        private readonly DataRow drUser;

        public SSOUser(string strUserId, string strGroupId, object objReserved)
        {
            drUser = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetSSOUser", strUserId, strGroupId));
        }

        public bool SSOEnabled { get { return Db.Text(drUser, "bSSOEnabled") == "1"; } }
        public string APPId { get { return Db.Text(drUser, "sAppId"); } }
        public bool IsLoginThroughOdin { get { return Db.Text(drUser, "bLoginThroughOdin") == "1"; } }

        /// <summary>The instance the user signs on to: the template's OM address when the user logs in through ODIN, else the user's own.</summary>
        public string GetInstanceId(string strUserId, string strGroupId, UserInfo objUserInfo)
        {
            return objUserInfo != null ? objUserInfo.OMIP : Db.Text(drUser, "sInstanceId");
        }
    }
}

namespace FT.UserBL
{
    /// <summary>The payment gateway's ledger of a client.</summary>
    public static class User
    {
        /// <summary>
        /// The client's ledger between two yyyyMMdd dates ("0" or empty: no bound) of a bank (empty: all), searched by
        /// text in the description or the reference (search type REF): an opening-balance row, then the entries.
        /// ResponseStatus tells whether there are entries; ResponseObject is the data set.
        /// </summary>
        public static GenericResponse GetLedgerReport(string strUserId, string strFromDate, string strToDate, string strBankId, double dblBalance,
            string strSearchText, string strSearchType, int iClientBalance, string strPGConString)
        {
            System.Data.DataSet ds = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(strPGConString, true)
                .ExecuteDataSet("stp_PGGetLedgerReport", strUserId, strFromDate, strToDate, strBankId, strSearchText, strSearchType);
            return new GenericResponse { ResponseStatus = ds.Tables[0].Rows.Count > 1, ResponseObject = ds };
        }
    }
}
