// Stand-in for the maker's FT.TradingBL collateral-modification packet: the pledged quantities a
// client moves between the depository, the pool and the exchanges. Its data come from the order
// management server's tables; the packet goes to the server's queue (MSMQ stand-in).
using System;
using System.Data;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    /// <summary>A request to change a client's collateral quantities of one ISIN.</summary>
    public class CollateralQtyModification
    {
        public string ManagerId { get; set; }
        public string AlphaChar { get; set; }
        public int MsgCode { get; set; }
        public int ErrorCode { get; set; }
        public string TimeStamp1 { get; set; }
        public int MsgLength { get; set; }
        public string InitiatorCode { get; set; }
        public string InitiatorId { get; set; }
        public string DealerCode { get; set; }
        public string DealerId { get; set; }
        public string GroupId { get; set; }
        public string ISIN { get; set; }
        public string BenificiaryId { get; set; }
        public int ErrorCode1 { get; set; }
        public string ErrorString { get; set; }
        public bool IsDPCollChange { get; set; }
        public bool IsPOOLCollChange { get; set; }
        public bool IsNSECollChange { get; set; }
        public bool IsBSECollChange { get; set; }
        public bool IsMCXSXCollChange { get; set; }
        public bool IsDSECollChange { get; set; }
        public int DPNewCollQty { get; set; }
        public int POOLNewCollQty { get; set; }
        public int NSENewCollQty { get; set; }
        public int BSENewCollQty { get; set; }
        public int MCXSXNewCollQty { get; set; }
        public int DSENewCollQty { get; set; }

        /// <summary>How the order management server blocks collateral (stp_GetCollateralBlockLogic).</summary>
        public string GetCollateralBlockLogic(string strOMConString)
        {
            return Convert.ToString(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_GetCollateralBlockLogic"));
        }

        /// <summary>The client's depository accounts (nBeneficiaryAccountNumber ...), as the DP gateway keeps them.</summary>
        public DataTable GetODINDPDetails(string strDealerCode, string strGroupId, string strOMConString)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetODINDPGatewayDetails", strDealerCode, strDealerCode, strGroupId));
        }

        /// <summary>The payment-gateway dealer id of a manager terminal.</summary>
        public string GetPGDealerID(string strWebAdminConString, string strManagerId)
        {
            return Convert.ToString(DatabaseFactory.CreateDatabase(strWebAdminConString, true).ExecuteScalar("stp_GetPGDealerID", strManagerId));
        }

        /// <summary>Writes the packet, its fields as name=value joined by '|', to the server's queue.</summary>
        public void SendDataToOMS(string strQueuePath, string strCompanyId)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("MsgCode=").Append(MsgCode).Append("|MsgLength=").Append(MsgLength).Append("|ErrorCode=").Append(ErrorCode)
                .Append("|ManagerId=").Append(ManagerId).Append("|AlphaChar=").Append(AlphaChar).Append("|TimeStamp1=").Append(TimeStamp1)
                .Append("|CompanyId=").Append(strCompanyId).Append("|InitiatorCode=").Append(InitiatorCode).Append("|InitiatorId=").Append(InitiatorId)
                .Append("|DealerCode=").Append(DealerCode).Append("|DealerId=").Append(DealerId).Append("|GroupId=").Append(GroupId)
                .Append("|ISIN=").Append(ISIN).Append("|BenificiaryId=").Append(BenificiaryId).Append("|ErrorCode1=").Append(ErrorCode1)
                .Append("|ErrorString=").Append(ErrorString)
                .Append("|DP=").Append(IsDPCollChange ? DPNewCollQty.ToString() : "-")
                .Append("|POOL=").Append(IsPOOLCollChange ? POOLNewCollQty.ToString() : "-")
                .Append("|NSE=").Append(IsNSECollChange ? NSENewCollQty.ToString() : "-")
                .Append("|BSE=").Append(IsBSECollChange ? BSENewCollQty.ToString() : "-")
                .Append("|MCXSX=").Append(IsMCXSXCollChange ? MCXSXNewCollQty.ToString() : "-")
                .Append("|DSE=").Append(IsDSECollChange ? DSENewCollQty.ToString() : "-");
            new MSMQHandler.OrdrEQueuewriter(strQueuePath, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.ASCII.GetBytes(sb.ToString()));
        }
    }
}
