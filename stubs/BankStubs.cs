// Stand-ins for remote servers of the payment gateway, served by the host under /stubs/: the South
// Indian Bank's balance enquiry (the HTTP bank at tbl_PGBanks.sBankURL, /stubs/SIB.ashx), answering
// "000|account|blocked|available" from the bank's account table (tbl_PGBankAccounts) or "101|..." for an
// unknown account; and the NetNet payment page (NewNetNetLink + PaymentGateway/ProcessSendData.aspx) that
// takes a hold or release of the client's bank funds (enct = base64 of the query the job builds), applies
// it to the bank's account table and records it (stp_PGProcessHoldRelease), answering
// "result|reference|text".
using System;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Stubs
{
    public class SIBBankService : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string strAccount = context.Request.Form["blockAcid"] ?? string.Empty;
            DataRow dr = FT.TradingBL.Db.FirstRow(DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteDataSet("stp_PGSIBBalance", strAccount));
            context.Response.ContentType = "text/plain";
            if (dr == null || dr["nBalance"] == DBNull.Value)
            {
                context.Response.Write("101|Account not found");
                return;
            }
            decimal decBalance = Convert.ToDecimal(dr["nBalance"]);
            decimal decHeld = Convert.ToDecimal(dr["nHeld"]);
            context.Response.Write("000|" + strAccount + "|" + decHeld.ToString("0.00", CultureInfo.InvariantCulture) + "|"
                + (decBalance - decHeld).ToString("0.00", CultureInfo.InvariantCulture));
        }
    }

    public class PaymentPage : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            NameValueCollection query;
            try
            {
                query = HttpUtility.ParseQueryString(Encoding.ASCII.GetString(Convert.FromBase64String(Request.QueryString["enct"] ?? string.Empty)));
            }
            catch (FormatException)
            {
                Response.Write("1||Invalid request");
                Response.End();
                return;
            }
            decimal decAmount;
            decimal.TryParse(query["Amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out decAmount);
            DataRow dr = FT.TradingBL.Db.FirstRow(DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteDataSet("stp_PGProcessHoldRelease",
                query["UserID"], query["UserGroupID"], query["BankID"], query["BankAcctNo"], query["ProductId"], query["ProductName"], decAmount, query["HoldRelease"]));
            Response.ContentType = "text/plain";
            Response.Write(dr["nResult"] + "|" + dr["sTxnRefNo"] + "|" + dr["sMessage"]);
            Response.End();
        }
    }
}
