// Stand-in for the maker's FT.TradingBL alert messages: the fields of the set-alert and
// filter-watch requests that WEBBL fills before they are sent to the alert engine, and the
// user's alerts read from the alerts table. The alert engines themselves (old and "Nesper") are
// stood in for by their queues: each message they are handed is a file under web/run/queues.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using FT.GenericBL;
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
        public long QueryStampId { get; set; }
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

        public long AlertNumber { get; set; }
        public int PredefineId { get; set; }
        public int Token1 { get; set; }

        /// <summary>Set by RemoveNesperAlerts: the database the alerts that WriteIntoNesperAlertQueue removes are kept in.</summary>
        private string strRemoveFromConString;

        /// <summary>The old engine's alerts of the user (by user code) with their set and triggered times.</summary>
        public DataTable GetAlertsLog(string strOMConString, string strUserCode)
        {
            return GetAlertsData(strOMConString, strUserCode);
        }

        public DataTable GetAlertsLogSS(string strOMConString, string strUserCode, string strScripsXml)
        {
            return OnScrips(GetAlertsData(strOMConString, strUserCode), strScripsXml, "nMarketSegmentId", "nToken");
        }

        public DataTable GetAlertsData(string strOMConString, string strUserCode)
        {
            return Alerts(strOMConString, strUserCode, string.Empty, null, null);
        }

        public DataTable GetNesperAlertsData(string strOMConString, string strUserCode)
        {
            return Alerts(strOMConString, strUserCode, string.Empty, null, null);
        }

        public DataTable GetNesperAlerts(string strOMConString, string strUserCode)
        {
            return Alerts(strOMConString, strUserCode, string.Empty, null, null);
        }

        public DataTable GetAlertsForSpecificScrip(string strOMConString, string strUserCode, int iSegmentId, int iToken)
        {
            return Alerts(strOMConString, strUserCode, string.Empty, iSegmentId, iToken);
        }

        /// <summary>The new engine keys a scrip's alerts by user id.</summary>
        public DataTable GetNesperAlertsForSpecificScrip(string strOMConString, string strUserId, int iSegmentId, int iToken)
        {
            return Alerts(strOMConString, string.Empty, strUserId, iSegmentId, iToken);
        }

        /// <summary>The predefined condition (nPredefinedId) of a parameter, operator and parameter.</summary>
        public DataTable GetPreDefinedIds(string strOMConString, int iParam1, int iParam2, int iOperator)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetPreDefinedIds", iParam1, iParam2, iOperator));
        }

        public DataTable GetAlertConditions(string strOMConString)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetAlertConditions"));
        }

        /// <summary>The operators an alert condition may use (nOperator, sSign).</summary>
        public DataSet GetAlertSign(string strOMConString)
        {
            return DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetAlertSign");
        }

        /// <summary>A scrip's bhav copy: with iToday 1 today's, else its latest earlier one.</summary>
        public DataTable GetBhavCopyData(string strOMConString, int iSegmentId, int iToken, int iToday)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetBhavCopyData", iSegmentId, iToken, iToday));
        }

        /// <summary>Stores the alert under AlertNumber for its dealer (user code) and client (user id).</summary>
        public void InsertAlertIntoDB(string strOMConString)
        {
            DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_AddAlert", AlertNumber, DealerCode, ClientID, MarketSegmentId, Token,
                InstrumentName, Symbol, Series, ExpDate, StrikePrice, OptionType, Decimals, Param1, Operator, Param2, Val, GTC, MessageBox, Remarks, 0);
        }

        /// <summary>Changes the condition of the dealer's alert AlertNumber; an unknown one throws.</summary>
        public void UpdateAlertIntoDB(string strOMConString)
        {
            DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteNonQuery("stp_UpdateAlert", DealerCode, AlertNumber, Param1, Operator, Param2, Val,
                GTC, MessageBox, Remarks, 0);
        }

        public void DeleteAlertFromDB(string strOMConString, string strUserCode, int iToken, int iSegmentId, int iAlertNumber)
        {
            DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteNonQuery("stp_DeleteAlert", strUserCode, iAlertNumber);
        }

        /// <summary>Deletes the alerts of the XML (&lt;Scrips&gt;&lt;Alert SegId="" Token="" AlertNo=""/&gt;...&lt;/Scrips&gt;).</summary>
        public void DeleteAlertsFromDB(string strOMConString, string strUserCode, string strAlertsXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strAlertsXml);
            foreach (XmlElement alert in doc.GetElementsByTagName("Alert"))
            {
                DeleteAlertFromDB(strOMConString, strUserCode, 0, 0, Convert.ToInt32(alert.GetAttribute("AlertNo")));
            }
        }

        /// <summary>Hands the alert to the old engine: a message on its queue.</summary>
        public void WriteIntoAlertQueue(string strAlertMsmqPath, string strManagerVersion)
        {
            AlertQueue.Write(strAlertMsmqPath, "MsgCode=" + MsgCode + "|AlertNumber=" + AlertNumber + "|" + Condition() + "|ManagerVersion=" + strManagerVersion);
        }

        /// <summary>
        /// The new engine's alert actions on the request's alert: 1 adds it (answers its number), 2
        /// changes the condition of alert "Alert Number", 4 deletes alert "Alert Number" (an unknown
        /// number throws). Each action is also a message on NESPER_ALERT_MSMQ_PATH.
        /// </summary>
        public static string PerformNesperAlertAction(string strUserCode, string strOMConString, string strUserId, string strGroupId, string strRequest,
            string strManagerVersion, int iAction)
        {
            Dictionary<string, string> dcFields = Fields(strRequest);
            Database database = DatabaseFactory.CreateDatabase(strOMConString, true);
            SetAlerts objAlert = new SetAlerts { DealerCode = strUserCode, ClientID = strUserId, GroupId = strGroupId };
            if (iAction == 1)
            {
                objAlert.ReadCondition(dcFields, database);
                objAlert.MarketSegmentId = Convert.ToInt32(dcFields["1"]);
                objAlert.Token = Convert.ToInt64(dcFields["7"]);
                objAlert.Symbol = dcFields["31"];
                objAlert.InstrumentName = Field(dcFields, "29", string.Empty);
                objAlert.Series = Field(dcFields, "32", string.Empty);
                objAlert.ExpDate = Convert.ToInt64(Field(dcFields, "33", "0"));
                objAlert.StrikePrice = Convert.ToInt64(Field(dcFields, "34", "0"));
                objAlert.OptionType = Field(dcFields, "35", string.Empty);
                objAlert.Decimals = Convert.ToDouble(Field(dcFields, "399", "100"));
                objAlert.AlertNumber = Convert.ToInt64(database.ExecuteScalar("stp_AddAlert", null, strUserCode, strUserId, objAlert.MarketSegmentId,
                    objAlert.Token, objAlert.InstrumentName, objAlert.Symbol, objAlert.Series, objAlert.ExpDate, objAlert.StrikePrice, objAlert.OptionType,
                    objAlert.Decimals, objAlert.Param1, objAlert.Operator, objAlert.Param2, objAlert.Val, objAlert.GTC, objAlert.MessageBox,
                    objAlert.Remarks, objAlert.PredefineId));
                objAlert.QueryStampId = objAlert.AlertNumber;
            }
            else
            {
                objAlert.AlertNumber = Convert.ToInt64(dcFields["Alert Number"]);
                if (iAction == 2)
                {
                    objAlert.ReadCondition(dcFields, database);
                    database.ExecuteNonQuery("stp_UpdateAlert", strUserCode, objAlert.AlertNumber, objAlert.Param1, objAlert.Operator, objAlert.Param2,
                        objAlert.Val, objAlert.GTC, objAlert.MessageBox, objAlert.Remarks, objAlert.PredefineId);
                }
                else
                {
                    database.ExecuteNonQuery("stp_DeleteAlert", strUserCode, objAlert.AlertNumber);
                }
            }
            AlertQueue.Write(ConfigManager.NESPER_ALERT_MSMQ_PATH, "Action=" + iAction + "|AlertNumber=" + objAlert.AlertNumber + "|" + objAlert.Condition()
                + "|ManagerVersion=" + strManagerVersion);
            return Convert.ToString(objAlert.AlertNumber);
        }

        /// <summary>A removal for the new engine: each WriteIntoNesperAlertQueue then removes one alert (QueryStampId, PredefineId, MarketSegmentId, Token1).</summary>
        public static SetAlerts RemoveNesperAlerts(string strUserCode, string strOMConString, string strUserId, string strGroupId, string strRequest)
        {
            return new SetAlerts { DealerCode = strUserCode, ClientID = strUserId, GroupId = strGroupId, strRemoveFromConString = strOMConString };
        }

        public void WriteIntoNesperAlertQueue(string strNesperAlertMsmqPath, string strManagerVersion)
        {
            if (strRemoveFromConString != null)
            {
                DatabaseFactory.CreateDatabase(strRemoveFromConString, true).ExecuteScalar("stp_RemoveNesperAlert", DealerCode, QueryStampId, PredefineId, MarketSegmentId, Token1);
            }
            AlertQueue.Write(strNesperAlertMsmqPath, "Action=4|DealerCode=" + DealerCode + "|ClientID=" + ClientID + "|GroupId=" + GroupId
                + "|QueryStampId=" + QueryStampId + "|PredefinedId=" + PredefineId + "|MarketSegmentId=" + MarketSegmentId + "|Token=" + Token1
                + "|ManagerVersion=" + strManagerVersion);
        }

        /// <summary>Hands an event-scanner subscription (conditions PredefinedIds on the Tokens) to the new engine; true once written.</summary>
        public bool WriteEventScannerAlert(string strManagerVersion)
        {
            AlertQueue.Write(ConfigManager.NESPER_ALERT_MSMQ_PATH, "MsgCode=" + MsgCode1 + "|DealerCode=" + DealerCode + "|ClientID=" + ClientID
                + "|GroupId=" + GroupId + "|ModesAllowed=" + AlertSubscriptionType + "|Conditions=" + AlertQueue.Join(PredefinedIds)
                + "|Tokens=" + AlertQueue.Join(Tokens) + "|QueryStampIds=" + AlertQueue.Join(QueryStampIds) + "|Remarks=" + EvtScannerRemarks
                + "|ManagerVersion=" + strManagerVersion);
            return true;
        }

        /// <summary>The rows of a table whose segment and token columns name a scrip of the XML.</summary>
        internal static DataTable OnScrips(DataTable dt, string strScripsXml, string strSegmentColumn, string strTokenColumn)
        {
            HashSet<string> scrips = new HashSet<string>();
            foreach (XmlElement sd in ScripElements(strScripsXml))
            {
                scrips.Add(sd.GetAttribute("MSID") + "$" + sd.GetAttribute("TN"));
            }
            foreach (DataRow dr in dt.Select())
            {
                if (!scrips.Contains(dr[strSegmentColumn] + "$" + dr[strTokenColumn]))
                {
                    dr.Delete();
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        private static DataTable Alerts(string strOMConString, string strUserCode, string strUserId, int? iSegmentId, int? iToken)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetAlertsData", strUserCode, strUserId, iSegmentId, iToken));
        }

        /// <summary>
        /// The condition fields of an alert request: Param1, Operator, Param2, Use Value, GTC, Modes
        /// Allowed, remarks (1003); the predefined condition of Param1, Operator and Param2, else the
        /// request's PredefinedId.
        /// </summary>
        private void ReadCondition(Dictionary<string, string> dcFields, Database database)
        {
            Param1 = Convert.ToInt32(dcFields["Param1"]);
            Operator = Convert.ToInt32(dcFields["Operator"]);
            Param2 = Convert.ToInt32(dcFields["Param2"]);
            Val = Convert.ToDouble(Field(dcFields, "Use Value", "0"), System.Globalization.CultureInfo.InvariantCulture);
            GTC = Convert.ToInt32(Field(dcFields, "GTC", "0"));
            MessageBox = Convert.ToInt32(Field(dcFields, "Modes Allowed", "1"));
            Remarks = Field(dcFields, "1003", string.Empty);
            DataRow drPredefined = Db.FirstRow(database.ExecuteDataSet("stp_GetPreDefinedIds", Param1, Param2, Operator));
            PredefineId = Convert.ToInt32(drPredefined != null ? drPredefined["nPredefinedId"] : Field(dcFields, "PredefinedId", "0"));
        }

        private string Condition()
        {
            return "DealerCode=" + DealerCode + "|ClientID=" + ClientID + "|GroupId=" + GroupId + "|MarketSegmentId=" + MarketSegmentId + "|Token=" + Token
                + "|Symbol=" + Symbol + "|Param1=" + Param1 + "|Operator=" + Operator + "|Param2=" + Param2 + "|Val=" + Val + "|GTC=" + GTC
                + "|QueryStampId=" + QueryStampId + "|PredefinedId=" + PredefineId;
        }

        /// <summary>The request's fields by tag or name; the first of a repeated one counts.</summary>
        private static Dictionary<string, string> Fields(string strRequest)
        {
            Dictionary<string, string> dcFields = new Dictionary<string, string>();
            foreach (string strField in strRequest.Split('|'))
            {
                int iEquals = strField.IndexOf('=');
                if (iEquals > 0 && !dcFields.ContainsKey(strField.Substring(0, iEquals)))
                {
                    dcFields[strField.Substring(0, iEquals)] = strField.Substring(iEquals + 1);
                }
            }
            return dcFields;
        }

        private static string Field(Dictionary<string, string> dcFields, string strKey, string strDefault)
        {
            string strValue;
            return dcFields.TryGetValue(strKey, out strValue) && strValue.Length > 0 ? strValue : strDefault;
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

        /// <summary>Deletes the user's filter-watch condition; answers the user's remaining ones.</summary>
        public DataSet DeleteConditions(string strUserId, string strConditionName, string strWebAdminConString)
        {
            return DatabaseFactory.CreateDatabase(strWebAdminConString, true).ExecuteDataSet("stp_FWDeleteCondition", strUserId, strConditionName);
        }

        /// <summary>The properties (nPropertyId, sPropertyName) a condition may compare with the source property.</summary>
        public DataSet GetTargetPropertiesDetails(string strWebAdminConString, string strSourceColumn)
        {
            return DatabaseFactory.CreateDatabase(strWebAdminConString, true).ExecuteDataSet("stp_FWGetTargetProperties", Convert.ToInt32(strSourceColumn));
        }

        /// <summary>Adds or replaces the user's condition; answers it.</summary>
        public DataSet SaveCondition(string strUserId, string strConditionName, string strConditionInfo, string strConditionMode, string strWebAdminConString)
        {
            return DatabaseFactory.CreateDatabase(strWebAdminConString, true).ExecuteDataSet("stp_FWSaveCondition", strUserId, strConditionName, strConditionInfo, strConditionMode);
        }

        /// <summary>Every property (nPropertyId, sPropertyName), then every operator (nOperatorValue, sOperatorName).</summary>
        public DataSet GetAllProperties(string strWebAdminConString)
        {
            return DatabaseFactory.CreateDatabase(strWebAdminConString, true).ExecuteDataSet("stp_FWGetAllProperties");
        }

        public DataSet GetAlertConditions(string strUserId, string strWebAdminConString)
        {
            return DatabaseFactory.CreateDatabase(strWebAdminConString, true).ExecuteDataSet("stp_FWGetConditions", strUserId);
        }

        /// <summary>Hands the filter watch to the new alert engine: a message on NESPER_ALERT_MSMQ_PATH; answers the message.</summary>
        public string WriteFilterWatchAlert(string strManagerVersion)
        {
            List<string> lstConditions = new List<string>();
            foreach (FilterWatchAlertDetails objDetails in arrAlertDetails)
            {
                lstConditions.Add(objDetails.ConditionProperty1 + "$" + objDetails.Operator + "$" + objDetails.ConditionProperty2 + "$"
                    + string.Join("#", objDetails.QueryInputs) + "$" + objDetails.AppendOperator);
            }
            string strMessage = "MsgCode=" + MsgCode + "|DealerCode=" + DealerCode + "|ClientID=" + ClientID + "|GroupId=" + GroupId
                + "|Conditions=" + string.Join(",", lstConditions) + "|Tokens=" + AlertQueue.Join(Tokens) + "|QueryStampIds=" + AlertQueue.Join(QueryStampIds)
                + "|Remarks=" + EvtScannerRemarks + "|InterestRate=" + InterestRate + "|Dividend=" + Dividend + "|ChkIndexScrip=" + ChkIndexScrip
                + "|ManagerVersion=" + strManagerVersion;
            AlertQueue.Write(ConfigManager.NESPER_ALERT_MSMQ_PATH, strMessage);
            return strMessage;
        }
    }

    public class FilterWatchAlertDetails
    {
        public int ConditionProperty1 { get; set; }
        public int Operator { get; set; }
        public int ConditionProperty2 { get; set; }
        public string[] QueryInputs { get; set; }
        public int AppendOperator { get; set; }
    }

    /// <summary>The alert engines' queues (MSMQHandler stand-in): each message a text file in the queue's folder.</summary>
    internal static class AlertQueue
    {
        internal static void Write(string strQueuePath, string strMessage)
        {
            new MSMQHandler.OrdrEQueuewriter(strQueuePath, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.UTF8.GetBytes(strMessage));
        }

        /// <summary>"key$value,key$value"; empty for none.</summary>
        internal static string Join(Dictionary<string, string> dc)
        {
            return dc == null ? string.Empty : string.Join(",", dc.Select(x => x.Key + "$" + x.Value));
        }
    }
}
