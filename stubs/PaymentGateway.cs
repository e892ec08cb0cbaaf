// Stand-in for the maker's FT.PaymentGateway.PG library: the requests to the banks reached over their
// TCP link (BOB, AXIS). A request is written into the link's queue folder ("bobqueue", "axisqueue")
// and recorded in tbl_PGBankRequests; the bank's side is answered from the bank's account table
// (tbl_PGBankAccounts) into that row, which the job polls (stp_PGBankLinkAnswer). A bank marked as
// not answering (tbl_PGBanks.bAnswers 0) leaves the row without an answer.
using System.Text;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.PaymentGateway.PG
{
    internal static class BankLink
    {
        internal static void Send(string strQueue, string strBankId, string strTxnReference, string strUserId, string strGroupId, int iRequestType,
            string strIntegrationType, string strAccountOwner)
        {
            new MSMQHandler.OrdrEQueuewriter(strQueue, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.UTF8.GetBytes(
                strBankId + "|" + strTxnReference + "|" + strUserId + "|" + strGroupId + "|" + iRequestType + "|" + strIntegrationType + "|" + strAccountOwner));
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
            db.ExecuteNonQuery("stp_PGInsertBankRequest", strBankId, strTxnReference, strUserId, strGroupId, iRequestType);
            db.ExecuteNonQuery("stp_PGBankLinkAnswer", strBankId, strTxnReference, strUserId, strGroupId);
        }
    }

    /// <summary>Requests to Bank of Baroda (request type 1: balance enquiry).</summary>
    public class BOBPGRequest
    {
        public void SendDataToBOBAndUpdatedinDB(string strBankId, string strTxnReference, string strUserId, string strGroupId, int iRequestType,
            string strIntegrationType, long lngAmount, long lngReserved, bool blIsRelease, string strReserved, string strAccountOwner)
        {
            BankLink.Send("bobqueue", strBankId, strTxnReference, strUserId, strGroupId, iRequestType, strIntegrationType, strAccountOwner);
        }
    }

    /// <summary>Requests to Axis Bank's hold service (request type 1: balance enquiry).</summary>
    public class AXISPGRequest
    {
        public void SendDataToAXISAndUpdatedinDB(string strBankId, string strTxnReference, string strUserId, string strGroupId, int iRequestType,
            string strIntegrationType, long lngAmount, long lngReserved, bool blIsRelease, string strReserved, string strAccountOwner, string strAccountNo)
        {
            BankLink.Send("axisqueue", strBankId, strTxnReference, strUserId, strGroupId, iRequestType, strIntegrationType, strAccountOwner);
        }
    }
}
