// Stand-in for the maker's eBuzzBL library (the eBuzz notice service): a SIP notice is written as a
// message into the queue that tbl_EbuzzQueues names for its kind (stp_GetEbuzzQueuePath), that is
// a file in web/run/queues/<queue>; a fund-withdrawal notice is a file in the queue "ebuzz".
using System;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace eBuzzBL
{
    public static class Message
    {
        /// <summary>
        /// Sends an equity or mutual-fund SIP notice ("|"-joined fields) of a kind (EQUITYSIP ...) through a
        /// channel (MSMQ): 0 when it is written, 1 when the kind has no queue or the channel is not MSMQ.
        /// </summary>
        public static int SendEQAndMFSIPMessage(string strWebAdminConString, string strMessage, string strChannel, string strKind)
        {
            string strQueuePath = Convert.ToString(DatabaseFactory.CreateDatabase(strWebAdminConString, true).ExecuteScalar("stp_GetEbuzzQueuePath", strKind));
            if (strChannel != "MSMQ" || string.IsNullOrEmpty(strQueuePath))
            {
                return 1;
            }
            new MSMQHandler.OrdrEQueuewriter(strQueuePath, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.ASCII.GetBytes(strMessage));
            return 0;
        }

        /// <summary>A fund-withdrawal notice to the client: a file in the queue folder "ebuzz".</summary>
        public static void SendFundWithdraw(string strClientId, string strField2, string strField3, string strField4, string strTime, string strStatus, string strTxnRefNo)
        {
            new MSMQHandler.OrdrEQueuewriter("ebuzz", MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.UTF8.GetBytes(
                "FUNDWITHDRAW|" + strClientId + "|" + strField2 + "|" + strField3 + "|" + strField4 + "|" + strTime + "|" + strStatus + "|" + strTxnRefNo));
        }
    }
}
