// Stand-in for the maker's FT.TradingBL alert messages: the fields of the set-alert and
// filter-watch requests that WEBBL fills before they are sent to the alert engine, and the
// user's alerts read from the alerts table.
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public class SetAlerts
    {
        public long TimeStamp { get; set; }
        public string TimeStamp1 { get; set; }
        public string AlphaChar { get; set; }
        public int MsgCode { get; set; }
        public int ErrorCode { get; set; }
        public int MsgLength { get; set; }
        public short MsgCode1 { get; set; }
        public int ErrorCode1 { get; set; }
        public int MsgLength1 { get; set; }
        public int MarketSegmentId { get; set; }
        public int Operator { get; set; }
        public double Val { get; set; }
        public int Param1 { get; set; }
        public int Param2 { get; set; }
        public int MessageBox { get; set; }
        public int GTC { get; set; }
        public int Triggered { get; set; }
        public long LastModifiedTime { get; set; }
        public long TriggeredTime { get; set; }
        public int NoOfTimeTriggered { get; set; }
        public long Token { get; set; }
        public int DaysUntilExpiration { get; set; }
        public double Decimals { get; set; }
        public double PriceFactor { get; set; }
        public int CallPut { get; set; }
        public string Symbol { get; set; }
        public string Series { get; set; }
        public string InstrumentName { get; set; }
        public long ExpDate { get; set; }
        public long StrikePrice { get; set; }
        public string OptionType { get; set; }
        public int CALevel { get; set; }
        public double PrevOpen { get; set; }
        public double PrevHigh { get; set; }
        public double PrevLow { get; set; }
        public double PrevClose { get; set; }
        public double PrevVolume { get; set; }
        public double PrevValue { get; set; }
        public double FiftyTwoWkHigh { get; set; }
        public double FiftyTwoWkLow { get; set; }
        public double PrevOpenInterest { get; set; }
        public int StrategyType { get; set; }
        public string DealerCode { get; set; }
        public int ProCli { get; set; }
        public string ClientID { get; set; }
        public string GroupId { get; set; }
        public long BaseToken { get; set; }
        public string Remarks { get; set; }
        public string pFiller2 { get; set; }
        public string pFiller3 { get; set; }
        public string pFiller4 { get; set; }
        public int mFiller1 { get; set; }
        public int mFiller2 { get; set; }
        public int mFiller3 { get; set; }
        public int mFiller4 { get; set; }
        public int nFiller1 { get; set; }
        public int nFiller2 { get; set; }
        public int nFiller3 { get; set; }
        public int nFiller4 { get; set; }
        public int Records { get; set; }
        public string ContextId { get; set; }
        public string Messagetype { get; set; }
        public string AppSpecific { get; set; }
        public string ConnectionNo { get; set; }
        public string Padding { get; set; }
        public int Size { get; set; }
        public int ReoccuranceFlag { get; set; }
        public int QueryStampId { get; set; }
        public short AlertSubscriptionType { get; set; }
        public double SpotPrice { get; set; }
        public double Interest { get; set; }
        public double Volatility { get; set; }
        public double Dividend { get; set; }
        public double DividendAmount { get; set; }
        public double DividendTime { get; set; }
        public short NoOfRecords { get; set; }
        public short NoOfTokens { get; set; }
        public string[] MultipleTokens { get; set; }
        public Dictionary<string, string> Tokens { get; set; }
        public Dictionary<string, string> PredefinedIds { get; set; }
        public string EvtScannerRemarks { get; set; }
        public Dictionary<string, string> QueryStampIds { get; set; }

        /// <summary>The user's alerts on the scrips of the XML (&lt;SDS&gt;&lt;SD MSID="segment" TN="token"/&gt;...&lt;/SDS&gt;).</summary>
        public DataTable GetNesperAlertsDataForSS(string strOMConString, string strUserId, string strScripsXml)
        {
            HashSet<string> scrips = new HashSet<string>();
            foreach (XmlElement sd in ScripElements(strScripsXml))
            {
                scrips.Add(sd.GetAttribute("MSID") + "$" + sd.GetAttribute("TN"));
            }
            DataTable dtAlerts = DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetUserAlerts", strUserId).Tables[0];
            foreach (DataRow dr in dtAlerts.Select())
            {
                if (!scrips.Contains(dr["nMarketSegmentId"] + "$" + dr["nToken"]))
                {
                    dr.Delete();
                }
            }
            dtAlerts.AcceptChanges();
            return dtAlerts;
        }

        private static XmlNodeList ScripElements(string strXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strXml);
            return doc.GetElementsByTagName("SD");
        }

        /// <summary>Registers the user's event-scanner conditions (tbl_EventScanners); ResponseString is the new query stamp id.</summary>
        public FT.GenericBL.GenericResponse SetEventScannerConditions(string strOCProfileDBConString, string strQueryId, string strUserId, string strInitiatorType,
            string strInitiatorId, string strMiscDispName, short nModes, string strQueryStamp, string strCondition)
        {
            object objId = DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteScalar("stp_SetEventScannerConditions", System.Convert.ToInt32(strQueryId),
                strUserId, strInitiatorType, strInitiatorId, strMiscDispName, nModes, strQueryStamp, strCondition);
            return new FT.GenericBL.GenericResponse { ResponseStatus = objId != null, ResponseString = System.Convert.ToString(objId) };
        }

        /// <summary>Hands the alert engine the query of a registered scanner under its remarks (tbl_EventScannerQueries).</summary>
        public void SaveEventScannerAlertQueries(string strOMConString, string strUserId, string strCondition, string strQueryStampId, string strRemarks, int iQueryId, short nModes)
        {
            DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteNonQuery("stp_SaveEventScannerAlertQueries", System.Convert.ToInt32(strQueryStampId), iQueryId,
                strUserId, strRemarks, strCondition, nModes);
        }

        /// <summary>The user's running event scanners.</summary>
        public FT.GenericBL.GenericResponse GetEventScannerConditions(string strUserId, string strOMConString)
        {
            DataSet ds = DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetEventScannerConditions", strUserId);
            return new FT.GenericBL.GenericResponse { ResponseStatus = true, ResponseDataset = ds };
        }

        /// <summary>Stops the user's scanners of the initiator and display name; ResponseString is how many stopped.</summary>
        public FT.GenericBL.GenericResponse StopEventScanner(string strOMConString, string strUserId, string strInitiatorType, string strInitiatorId, string strMiscDispName)
        {
            int iStopped = System.Convert.ToInt32(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_StopEventScanner", strUserId,
                strInitiatorType, strInitiatorId, strMiscDispName));
            return new FT.GenericBL.GenericResponse { ResponseStatus = iStopped > 0, ResponseString = iStopped.ToString() };
        }
    }

    public class FilterWatchAlert
    {
        public long TimeStamp { get; set; }
        public string TimeStamp1 { get; set; }
        public string AlphaChar { get; set; }
        public int MsgCode { get; set; }
        public int ErrorCode { get; set; }
        public int MsgLength { get; set; }
        public int MarketSegmentId { get; set; }
        public string DealerCode { get; set; }
        public string ClientID { get; set; }
        public string GroupId { get; set; }
        public short NoOfRecords { get; set; }
        public FilterWatchAlertDetails[] arrAlertDetails { get; set; }
        public short NoOfTokens { get; set; }
        public string[] MultipleTokens { get; set; }
        public Dictionary<string, string> Tokens { get; set; }
        public int QueryStampId { get; set; }
        public short AlertSubscriptionType { get; set; }
        public string EvtScannerRemarks { get; set; }
        public Dictionary<string, string> QueryStampIds { get; set; }
        public double InterestRate { get; set; }
        public double Dividend { get; set; }
        public bool ChkIndexScrip { get; set; }
    }

    public class FilterWatchAlertDetails
    {
        public int ConditionProperty1 { get; set; }
        public int Operator { get; set; }
        public int ConditionProperty2 { get; set; }
        public string[] QueryInputs { get; set; }
        public int AppendOperator { get; set; }
    }
}
