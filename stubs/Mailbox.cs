// Stand-in for the maker's FT.TradingBL.MyMailbox: the client mailbox, kept in tbl_ClientMails with
// the subject categories of tbl_MailSubjectCategories (stp_GetClientInboxDetails, stp_InsertClientMails,
// stp_GetSubjectCategory).
using System;
using System.Data;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public class MyMailbox
    {
        private readonly string strConnection;

        public MyMailbox(string strConnection)
        {
            this.strConnection = strConnection;
        }

        public int MsgID { get; set; }
        public string ClientId { get; set; }
        public string GroupId { get; set; }
        public string ClientName { get; set; }
        public string AdminName { get; set; }
        public string SubCategory { get; set; }
        public string Content { get; set; }

        /// <summary>The client's unread mails, as the last inbox read counted them.</summary>
        public int UnReadCount { get; private set; }

        /// <summary>
        /// The client's mails between the dates, of a category, only unread ones with flag "U"; with a
        /// message id, that mail and its replies, which are then read. Sets UnReadCount.
        /// </summary>
        public GenericResponse GetClientInboxDetails(int iMsgId, string strClientId, string strGroupId, string strFlag, string strFromDate, string strToDate, string strCategory)
        {
            return Run("GetClientInboxDetails", () =>
            {
                DataSet ds = DatabaseFactory.CreateDatabase(strConnection, true).ExecuteDataSet("stp_GetClientInboxDetails", iMsgId, strClientId, strGroupId,
                    strFlag, strFromDate, strToDate, strCategory);
                DataTable dtCount = ds.Tables[1];
                UnReadCount = Convert.ToInt32(dtCount.Rows[0]["nUnReadCount"]);
                ds.Tables.Remove(dtCount);
                return ds;
            });
        }

        /// <summary>The subject categories a mail may have.</summary>
        public GenericResponse GetSubjectCategory()
        {
            return Run("GetSubjectCategory", () => DatabaseFactory.CreateDatabase(strConnection, true).ExecuteDataSet("stp_GetSubjectCategory"));
        }

        /// <summary>Stores the mail of the properties (MsgID is the mail it answers, 0 for a new one).</summary>
        public GenericResponse InsertClientMails()
        {
            return Run("InsertClientMails", () => DatabaseFactory.CreateDatabase(strConnection, true).ExecuteDataSet("stp_InsertClientMails", MsgID, ClientId, GroupId,
                ClientName, AdminName, SubCategory, Content));
        }

        /// <summary>The library answers a failure as ResponseStatus false (logged), not as an exception.</summary>
        private static GenericResponse Run(string strFunction, Func<DataSet> read)
        {
            GenericResponse response = new GenericResponse();
            try
            {
                response.ResponseDataset = read();
                response.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("MyMailbox", strFunction, ex.Message);
            }
            return response;
        }
    }
}
