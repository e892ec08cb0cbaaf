// Stand-in for the maker's FT.TradingBL addendum notices: notices a client accepts or rejects,
// kept in the notice tables (stp_GetAccepetdNoticeStatus, stp_SaveNoticeStatusDetails).
using System;
using System.Data;
using FT.GenericBL;

namespace FT.TradingBL
{
    /// <summary>A client's answer to an addendum notice.</summary>
    public class AddedumNotice
    {
        public string UserId { get; set; }
        public string GroupID { get; set; }
        public string ClientIPAddress { get; set; }
        public FT.Constant.Constants.AddendumNoticeProducts FromProduct { get; set; }
        public int AcceptOrRejectStatus { get; set; }
        public int NoticeID { get; set; }
        public string Mode { get; set; }

        /// <summary>The notices the client accepted (one, or all with -1), as "Notice ID List" in the first row.</summary>
        public GenericResponse GetAccepetdNoticeStatus(int iNoticeId)
        {
            GenericResponse response = new GenericResponse();
            response.ResponseDataset = Db.Admin.ExecuteDataSet("stp_GetAccepetdNoticeStatus", UserId, GroupID, iNoticeId);
            response.ResponseStatus = true;
            return response;
        }

        /// <summary>Stores the client's answer; the status is false when there is no such notice.</summary>
        public GenericResponse SaveNoticeStatusDetails()
        {
            GenericResponse response = new GenericResponse();
            object objSaved = Db.Admin.ExecuteScalar("stp_SaveNoticeStatusDetails", Mode, NoticeID, UserId, GroupID, FromProduct.ToString(), AcceptOrRejectStatus, ClientIPAddress);
            response.ResponseStatus = Convert.ToInt32(objSaved) > 0;
            return response;
        }
    }
}
