/*
 * Handles alert, bhav copy and filter-watch requests as static members of the partial DataFetcher
 * class, each returning a WebGenericResponse. Every method decrypts strRequest with DecryptData
 * and pulls fields out of it by key with CommonMethods.FindVal or FindValue. It then resolves an
 * SITemplate from the template-name field and does its work only when that template exists and
 * NetNetSession.CheckAndUpdateWCFSession accepts the token. Alert methods branch on
 * ConfigManager.ALERT_ENGINE: 1 selects the SetAlerts database calls, and any other value selects
 * the Nesper calls. Filter-watch methods use FilterWatchAlert against WEBADMIN_CONN_STRING rather
 * than the template's OMConString. A rejected session sets a false status and the returned error
 * code, and exceptions are caught and reported as response fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;

using Microsoft.Practices.EnterpriseLibrary.Data;

using NetNetSL;
using CYTAVIO.WebServiceSL;

using FT.Encryption;
using FT.GenericDBManipulation;
using FT.GenericBL;
using FT.TradingBL;
using FT.Constant;
using HtmlAgilityPack;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Removes one alert for the session user. With ALERT_ENGINE 1 it deletes the row through
        /// SetAlerts.DeleteAlertFromDB. Otherwise it hands the request to
        /// SetAlerts.PerformNesperAlertAction and returns that call's string in ResponseString.
        /// </summary>
        public static WebGenericResponse DeleteAlert(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            try
            {
                string request = DecryptData(strRequest);
                string remarks = CommonMethods.FindVal(request, (int)Constants.fields.HISTORICALUSER);
                string tmpltName = CommonMethods.FindVal(request, (int)Constants.fields.TEMPLTNAME);
                // Fields 1 and 7 are parsed before the template lookup and before the engine
                // branch, so a non-numeric value throws FormatException into the catch even where
                // the new-engine branch would not use it. If FindVal returns null, Convert.ToInt32
                // yields 0.
                int nScripSrNo = Convert.ToInt32(CommonMethods.FindVal(request, 1));
                int nScripToken = Convert.ToInt32(CommonMethods.FindVal(request, 7));

                SITemplate si = GenericMethods.GetSITemplateObject(tmpltName);
                // An unknown template name gives null here and skips all work, returning the
                // response as constructed with no status, code or message set by this method. The
                // same holds in every method below.
                if (si != null)
                {
                    int nError;
                    // The session check runs before any alert is touched. On rejection nothing is
                    // deleted, and nError, filled by the call, becomes ResponseCode.
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                    {
                        if (FT.GenericBL.ConfigManager.ALERT_ENGINE == 1) // old Alert Engine
                        {
                            // The old engine reads the alert number by the literal key "Alert
                            // Number" rather than by a Constants.fields number, so this branch
                            // depends on the client sending that key. A non-numeric value throws
                            // here before anything is deleted.
                            int nAlertNo = Convert.ToInt32(CommonMethods.FindVal(request, "Alert Number"));

                            //Delete the current 
                            SetAlerts alert = new SetAlerts();
                            // The row is identified by user, scrip token, scrip serial number and
                            // alert number together, and the template's OMConString selects the
                            // database.
                            alert.DeleteAlertFromDB(si.OMConString, remarks, nScripToken, nScripSrNo, nAlertNo);
                        }
                        else // New Alert Engine
                        {
                            // The new engine looks fields up by the decimal text of each enum
                            // value (for an enum value n, the key is n written as text) rather
                            // than by the int overload used above.
                            string marketSegmentId = CommonMethods.FindVal(request, ((int)Constants.fields.MSECSEGMENT).ToString());
                            string token = CommonMethods.FindVal(request, ((int)Constants.fields.SCRIPTOKEN).ToString());
                            string alertNumber = CommonMethods.FindVal(request, ((int)Constants.fields.NAlertNumber).ToString());

                            // The literal 4 is passed as the final argument of
                            // PerformNesperAlertAction, and the returned string is the only
                            // payload. The old-engine branch leaves ResponseString unset.
                            oWcfResponseGeneric.ResponseString = SetAlerts.PerformNesperAlertAction(remarks, si.OMConString, alertNumber, marketSegmentId, request, token, 4);
                        }
                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every handler in this file reports exceptions the same way. The full exception
                // text goes into Messages, the status turns false and the error is logged under a
                // method name, so the caller gets a response rather than the exception.
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "DeleteAlert", ex);

            }
            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Removes several alerts in one request, with strParams carrying the list. The old engine
        /// turns strParams into XML for DeleteAlertsFromDB. The new engine gets one SetAlerts
        /// object from RemoveNesperAlerts and queues one message per '$'-separated entry. After
        /// either branch, strParams is echoed back as ResponseObject and as JSON in ResponseString.
        /// </summary>
        public static WebGenericResponse DeleteAlerts(string strRequest, string strOCToken, string strParams, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            try
            {
                string request = DecryptData(strRequest);
                string remarks = CommonMethods.FindVal(request, (int)Constants.fields.HISTORICALUSER);

                SITemplate si = GenericMethods.GetSITemplateObject(CommonMethods.FindVal(request, (int)Constants.fields.TEMPLTNAME));
                if (si != null)
                {
                    int nError;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                    {
                        if (FT.GenericBL.ConfigManager.ALERT_ENGINE == 1) // old Alert Engine
                        {
                            // CreateScripXmlForAlert turns the whole strParams list into one XML
                            // payload, so a single DeleteAlertsFromDB call receives every listed
                            // alert.
                            string strInsertXml = CommonMethods.CreateScripXmlForAlert(strParams);

                            //Delete the current 
                            SetAlerts alert = new SetAlerts();
                            alert.DeleteAlertsFromDB(si.OMConString, remarks, strInsertXml);
                        }
                        else // New Alert Engine
                        {
                            string marketSegmentId = CommonMethods.FindVal(request, ((int)Constants.fields.MSECSEGMENT).ToString());
                            string token = CommonMethods.FindVal(request, ((int)Constants.fields.SCRIPTOKEN).ToString());
                            string alertNumber = CommonMethods.FindVal(request, ((int)Constants.fields.NAlertNumber).ToString());

                            //Remove Nesper alerts
                            if (!string.IsNullOrEmpty(strParams) && strParams.Length > 0)
                            {
                                // RemoveNesperAlerts is called once, and its returned object is
                                // reused for every entry. Each iteration overwrites its four
                                // identifier properties, so they must be assigned before
                                // WriteIntoNesperAlertQueue, or the previous entry's values would
                                // be sent.
                                SetAlerts alert = SetAlerts.RemoveNesperAlerts(remarks, si.OMConString, alertNumber, marketSegmentId, request);
                                // Splitting "a$b$" gives "a", "b" and an empty string. An empty
                                // piece, such as one left by a trailing separator, is skipped by
                                // the check below.
                                foreach (string scrip in strParams.Split('$').ToList())
                                {
                                    if (scrip != String.Empty)
                                    {
                                        // Each entry is searched with FindVal: QueryStampId and
                                        // PredefinedId by name, and the segment and token by the
                                        // numeric keys 1 and 7. A non-numeric value throws at that
                                        // entry, so earlier entries stay queued and the response
                                        // echo below is skipped.
                                        alert.QueryStampId = Convert.ToInt64(CommonMethods.FindVal(scrip, "QueryStampId"));
                                        alert.PredefineId = Convert.ToInt32(CommonMethods.FindVal(scrip, "PredefinedId"));
                                        alert.MarketSegmentId = Convert.ToInt32(CommonMethods.FindVal(scrip, 1));
                                        alert.Token1 = Convert.ToInt32(CommonMethods.FindVal(scrip, 7));
                                        // The queue path comes from NESPER_ALERT_MSMQ_PATH. The
                                        // request-level SCRIPTOKEN value is passed alongside the
                                        // per-entry values just set.
                                        alert.WriteIntoNesperAlertQueue(ConfigManager.NESPER_ALERT_MSMQ_PATH, token);
                                    }
                                }
                            }                            
                        }

                        //Fill the response object
                        oWcfResponseGeneric.ResponseObject = strParams;
                        // These two lines run for both engines once the session check passes,
                        // returning exactly the list the caller sent.
                        oWcfResponseGeneric.ResponseString = CommonMethods.GetJSONString(strParams);
                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }
                }
            }
            catch (Exception ex)
            {
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "DeleteAlerts", ex);
            }
            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Returns the session user's alerts as a DataSet holding one table named AlertData. The
        /// rows come from GetAlertsData (engine 1) or GetNesperAlertsData, keyed by the
        /// HISTORICALUSER field against the template's OMConString.
        /// </summary>
        public static WebGenericResponse GetAlertData(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            {
                try
                {
                    string request = DecryptData(strRequest);
                    // From here on the methods read request fields with FindValue instead of
                    // FindVal.
                    string remarks = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);

                    SITemplate si = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME));
                    if (si != null)
                    {
                        int nError;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                        {
                            //init
                            SetAlerts setAlerts = new SetAlerts();
                            DataSet mainResp = new DataSet();
                            DataTable oDt = null;
                            DataTable respDt = new DataTable();

                            if (FT.GenericBL.ConfigManager.ALERT_ENGINE == 1) // old Alert Engine
                            {
                                // Copy gives a separate table, so the helpers below change it
                                // without touching the table SetAlerts returned.
                                oDt = setAlerts.GetAlertsData(si.OMConString, remarks).Copy();
                            }
                            else // New Alert Engine
                            {
                                // The new-engine source takes the same two arguments, and the
                                // projection below needs the same column names from either source.
                                oDt = setAlerts.GetNesperAlertsData(si.OMConString, remarks).Copy();
                            }

                            //Add extra rows
                            CommonMethods.AddActionRows(oDt);
                            CommonMethods.AddExtraAlertRows(oDt);
                            // ToTable(false, ...) keeps every row, with no distinct filtering, and
                            // only the listed columns in this order. The column order the client
                            // sees is therefore fixed here, with Cancel and Modify first.
                            respDt = oDt.DefaultView.ToTable(false, "Cancel", "Modify", "Scrip Description", "Alert Condition", "nAlertNumber", "nGTC", "SetTime", "pRemarks",
                                                                "fDecimals", "nMarketSegmentId", "nToken", "bParam1", "bParam2", "bOperator", "fVal1", "nMessageBox", "nTriggered", "GTC", "pInstrumentName", "pSymbol", "QueryStampId", "PredefinedId");

                            //Make Dataset
                            respDt.TableName = "AlertData";
                            // The table is named before joining the DataSet, so clients find it as
                            // AlertData.
                            mainResp.Tables.Add(respDt);

                            oWcfResponseGeneric.ResponseObject = mainResp;
                        }
                        else
                        {
                            oWcfResponseGeneric.ResponseStatus = false;
                            oWcfResponseGeneric.ResponseCode = nError;
                        }
                    }
                }
                catch (Exception ex)
                {
                    oWcfResponseGeneric.Messages.Add(ex.ToString());
                    oWcfResponseGeneric.ResponseStatus = false;
                    ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAlertData", ex);

                }
            }
            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Works like GetAlertData, with three differences: the new engine reads through
        /// GetNesperAlerts, AddActionRows is not applied, and the projection omits Cancel and
        /// Modify. The table is still named AlertData.
        /// </summary>
        public static WebGenericResponse GetGlobalAlertData(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            {
                try
                {
                    string request = DecryptData(strRequest);
                    string remarks = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);
                    string tmpltName = CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME);
                    string tokn = CommonMethods.FindValue(request, ((int)Constants.fields.NAlertNumber));

                    SITemplate si = GenericMethods.GetSITemplateObject(tmpltName);
                    if (si != null)
                    {
                        int nError;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                        {
                            //init
                            SetAlerts setAlerts = new SetAlerts();
                            DataSet mainResp = new DataSet();
                            DataTable oDt = null;
                            DataTable respDt = new DataTable();

                            if (FT.GenericBL.ConfigManager.ALERT_ENGINE == 1) // old Alert Engine
                            {
                                oDt = setAlerts.GetAlertsData(si.OMConString, remarks).Copy();
                            }
                            else // New Alert Engine
                            {
                                // This new-engine call is the only source change from
                                // GetAlertData; the old engine uses the same GetAlertsData call.
                                oDt = setAlerts.GetNesperAlerts(si.OMConString, remarks).Copy();
                            }

                            //Add extra rows
                            CommonMethods.AddExtraAlertRows(oDt);
                            // Same columns in the same order as GetAlertData from Scrip
                            // Description onward.
                            respDt = oDt.DefaultView.ToTable(false, "Scrip Description", "Alert Condition", "nAlertNumber", "nGTC", "SetTime", "pRemarks",
                                                                "fDecimals", "nMarketSegmentId", "nToken", "bParam1", "bParam2", "bOperator", "fVal1", "nMessageBox", "nTriggered", "GTC", "pInstrumentName", "pSymbol", "QueryStampId", "PredefinedId");

                            //Make Dataset
                            respDt.TableName = "AlertData";
                            mainResp.Tables.Add(respDt);

                            oWcfResponseGeneric.ResponseObject = mainResp;
                        }
                        else
                        {
                            oWcfResponseGeneric.ResponseStatus = false;
                            oWcfResponseGeneric.ResponseCode = nError;
                        }
                    }
                }
                catch (Exception ex)
                {
                    oWcfResponseGeneric.Messages.Add(ex.ToString());
                    oWcfResponseGeneric.ResponseStatus = false;
                    ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAlertData", ex);

                }
            }
            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Fetches the alert condition table from the template's OMConString, with no per-user key
        /// and no engine switch, and returns it alone in a DataSet named AlertConditions.
        /// </summary>
        public static WebGenericResponse GetAlertConditions(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            {
                try
                {
                    string request = DecryptData(strRequest);
                    string remarks = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);

                    SITemplate si = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME));
                    if (si != null)
                    {
                        int nError;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                        {
                            //init
                            SetAlerts setAlerts = new SetAlerts();
                            DataSet mainResp = new DataSet();
                            DataTable oDt = null;

                            // Copy gives a table owned by no DataSet, so the Add below does not
                            // hit the rule that a table may belong to only one DataSet.
                            oDt = setAlerts.GetAlertConditions(si.OMConString).Copy();

                            //Make Dataset
                            oDt.TableName = "AlertConditions";
                            mainResp.Tables.Add(oDt);

                            oWcfResponseGeneric.ResponseObject = mainResp;
                        }
                        else
                        {
                            oWcfResponseGeneric.ResponseStatus = false;
                            oWcfResponseGeneric.ResponseCode = nError;
                        }
                    }
                }
                catch (Exception ex)
                {
                    oWcfResponseGeneric.Messages.Add(ex.ToString());
                    oWcfResponseGeneric.ResponseStatus = false;
                    ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAlertConditions", ex);

                }
            }
            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Returns the alerts for one scrip, identified by fields 1 and 7, as the table
        /// AlertsForSpecificScrip with the same columns as GetGlobalAlertData. The old engine keys
        /// the lookup by HISTORICALUSER, and the new engine by the NAlertNumber field value.
        /// </summary>
        public static WebGenericResponse GetAlertDataForSpecificScrip(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            {
                try
                {
                    string request = DecryptData(strRequest);
                    string tmpltName = CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME);
                    // Both branches pass these two numbers as the scrip identifiers. Because they
                    // are parsed before the template lookup, a bad value fails even when the
                    // template is unknown.
                    int nScripSrNo = Convert.ToInt32(CommonMethods.FindValue(request, 1));
                    int nScripToken = Convert.ToInt32(CommonMethods.FindValue(request, 7));

                    SITemplate si = GenericMethods.GetSITemplateObject(tmpltName);
                    if (si != null)
                    {
                        int nError;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                        {
                            if (FT.GenericBL.ConfigManager.ALERT_ENGINE == 1) // old Alert Engine
                            {
                                // Only the old-engine branch reads HISTORICALUSER. The new-engine
                                // branch passes the NAlertNumber field value in that argument
                                // position instead.
                                string remarks = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);

                                //init
                                SetAlerts setAlerts = new SetAlerts();
                                DataSet mainResp = new DataSet();
                                DataTable oDt = setAlerts.GetAlertsForSpecificScrip(si.OMConString, remarks, nScripSrNo, nScripToken).Copy();
                                DataTable respDt = new DataTable();

                                //Make Dataset
                                oDt.TableName = "AlertsForSpecificScrip";
                                CommonMethods.AddExtraAlertRows(oDt);
                                // The helper above runs before this projection, as in
                                // GetAlertData, so the listed columns must exist on oDt by this
                                // point.
                                respDt = oDt.DefaultView.ToTable(false, "Scrip Description", "Alert Condition", "nAlertNumber", "nGTC", "SetTime", "pRemarks",
                                                                    "fDecimals", "nMarketSegmentId", "nToken", "bParam1", "bParam2", "bOperator", "fVal1", "nMessageBox", "nTriggered", "GTC", "pInstrumentName", "pSymbol", "QueryStampId", "PredefinedId");
                                respDt.TableName = "AlertsForSpecificScrip";
                                mainResp.Tables.Add(respDt);

                                oWcfResponseGeneric.ResponseObject = mainResp;

                            }
                            else // New Alert Engine
                            {
                                string token = CommonMethods.FindValue(request, (int)Constants.fields.NAlertNumber);

                                //init
                                SetAlerts setAlerts = new SetAlerts();
                                DataSet mainResp = new DataSet();
                                DataTable oDt = setAlerts.GetNesperAlertsForSpecificScrip(si.OMConString, token, nScripSrNo, nScripToken).Copy();
                                DataTable respDt = new DataTable();

                                //Make Dataset
                                CommonMethods.AddExtraAlertRows(oDt);
                                respDt = oDt.DefaultView.ToTable(false, "Scrip Description", "Alert Condition", "nAlertNumber", "nGTC", "SetTime", "pRemarks",
                                                                    "fDecimals", "nMarketSegmentId", "nToken", "bParam1", "bParam2", "bOperator", "fVal1", "nMessageBox", "nTriggered", "GTC", "pInstrumentName", "pSymbol", "QueryStampId", "PredefinedId");
                                respDt.TableName = "AlertsForSpecificScrip";
                                mainResp.Tables.Add(respDt);

                                oWcfResponseGeneric.ResponseObject = mainResp;
                            }
                        }
                        else
                        {
                            oWcfResponseGeneric.ResponseStatus = false;
                            oWcfResponseGeneric.ResponseCode = nError;
                        }
                    }
                }
                catch (Exception ex)
                {
                    oWcfResponseGeneric.Messages.Add(ex.ToString());
                    oWcfResponseGeneric.ResponseStatus = false;
                    ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAlertDataForSpecificScrip", ex);

                }
            }
            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Returns bhav copy rows for one market segment and token, together with the table from
        /// GetNetNetColumns, both in one DataSet.
        /// </summary>
        public static WebGenericResponse GetBhavCopyData(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            {
                try
                {
                    string request = DecryptData(strRequest);
                    string remark = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);
                    string tmpltName = CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME);
                    // Fields 1 and 7 become the market segment id and the token passed to
                    // GetBhavCopyData.
                    int nMktSegmentId = Convert.ToInt32(CommonMethods.FindValue(request, 1));
                    int nToken = Convert.ToInt32(CommonMethods.FindValue(request, 7));


                    SITemplate si = GenericMethods.GetSITemplateObject(tmpltName);
                    if (si != null)
                    {
                        int nError;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                        {
                            //init
                            SetAlerts setAlerts = new SetAlerts();
                            DataSet mainResp = new DataSet();
                            DataTable fields = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            // The call with 1 is tried first, and the call with 0 runs only when
                            // that yields zero rows. The second result is returned even if it is
                            // also empty. For example, 0 rows from the first call and 5 from the
                            // second return 5 rows.
                            DataTable oDt = setAlerts.GetBhavCopyData(si.OMConString, nMktSegmentId, nToken, 1).Copy();
                            if (oDt.Rows.Count == 0)
                                oDt = setAlerts.GetBhavCopyData(si.OMConString, nMktSegmentId, nToken, 0).Copy();

                            //Make Dataset
                            oDt.TableName = "BhavCopyData";
                            mainResp.Tables.Add(oDt);
                            // The columns table joins under its own name, which must differ from
                            // BhavCopyData because a DataSet rejects two tables with the same
                            // name.
                            mainResp.Tables.Add(fields);

                            oWcfResponseGeneric.ResponseObject = mainResp;
                        }
                        else
                        {
                            oWcfResponseGeneric.ResponseStatus = false;
                            oWcfResponseGeneric.ResponseCode = nError;
                        }
                    }
                }
                catch (Exception ex)
                {
                    oWcfResponseGeneric.Messages.Add(ex.ToString());
                    oWcfResponseGeneric.ResponseStatus = false;
                    ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetBhavCopyData", ex);

                }
            }
            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Returns the first table of the DataSet from SetAlerts.GetAlertSign, renamed AlertSign,
        /// together with the NetNet columns table. Only the template's OMConString is used, not the
        /// user field.
        /// </summary>
        public static WebGenericResponse GetAlertSign(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            {
                try
                {
                    string request = DecryptData(strRequest);
                    string remarks = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);

                    SITemplate si = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME));
                    if (si != null)
                    {
                        int nError;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                        {
                            //init
                            SetAlerts setAlerts = new SetAlerts();
                            DataSet mainResp = new DataSet();
                            DataTable fields = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            // Tables[0] belongs to the DataSet that GetAlertSign returned, so it
                            // is copied before being added to mainResp. A returned set with no
                            // tables makes the indexer throw into the catch.
                            DataTable oDt = setAlerts.GetAlertSign(si.OMConString).Tables[0].Copy();

                            //Make Dataset
                            oDt.TableName = "AlertSign";
                            mainResp.Tables.Add(oDt);
                            mainResp.Tables.Add(fields);

                            oWcfResponseGeneric.ResponseObject = mainResp;

                        }
                        else
                        {
                            oWcfResponseGeneric.ResponseStatus = false;
                            oWcfResponseGeneric.ResponseCode = nError;
                        }
                    }

                }
                catch (Exception ex)
                {
                    oWcfResponseGeneric.Messages.Add(ex.ToString());
                    oWcfResponseGeneric.ResponseStatus = false;
                    ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAlertSign", ex);

                }
            }
            return oWcfResponseGeneric;

        }

        /// <summary>
        /// Deletes a named filter-watch condition through FilterWatchAlert.DeleteConditions on
        /// WEBADMIN_CONN_STRING; the template only gates the session check. The user key is the
        /// NAlertNumber field value, and the name comes from the CONDITIONNAME key. The status
        /// turns true once DeleteConditions returns, and its result is passed back unchanged as
        /// ResponseObject.
        /// </summary>
        public static WebGenericResponse DeleteFilterWatchCondition(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            try
            {
                string request = DecryptData(strRequest);
                string historicalUser = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);

                string remarks = CommonMethods.FindValue(request, ((int)Constants.fields.NAlertNumber));
                string strConditionName = CommonMethods.FindValue(request, "CONDITIONNAME");

                SITemplate si = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME));
                if (si != null)
                {
                    int nError;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                    {

                        string marketSegmentId = CommonMethods.FindValue(request, ((int)Constants.fields.MSECSEGMENT).ToString());

                        FilterWatchAlert alert = new FilterWatchAlert();
                        oWcfResponseGeneric.ResponseObject = alert.DeleteConditions(remarks, strConditionName, ConfigManager.WEBADMIN_CONN_STRING);
                        oWcfResponseGeneric.ResponseStatus = true;

                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }


                }

            }
            catch (Exception ex)
            {
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "StartEventScanner", ex);
            }

            return oWcfResponseGeneric;
        }


        /// <summary>
        /// Lists the properties linked to the FWSOURCECOL value as one pipe-separated string of
        /// id=name pairs.
        /// </summary>
        public static WebGenericResponse GetTargetPropertiesDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();

            try
            {
                string request = DecryptData(strRequest);
                string tmpltName = CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME);
                string remarks = CommonMethods.FindValue(request, ((int)Constants.fields.HISTORICALUSER));
                string userId = CommonMethods.FindValue(request, ((int)Constants.fields.NAlertNumber));
                string sourceCol = CommonMethods.FindValue(request, "FWSOURCECOL");
                StringBuilder strResult = new StringBuilder();


                SITemplate si = GenericMethods.GetSITemplateObject(tmpltName);
                if (si != null)
                {
                    int nError;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                    {

                        FilterWatchAlert alert = new FilterWatchAlert();
                        // This reads from WEBADMIN_CONN_STRING, not the template's OMConString,
                        // and sourceCol alone selects which properties come back.
                        DataSet resultDs = alert.GetTargetPropertiesDetails(ConfigManager.WEBADMIN_CONN_STRING, sourceCol);


                        // A null DataSet or one with no tables leaves the builder empty, which
                        // becomes an empty ResponseString.
                        if (resultDs != null && resultDs.Tables.Count > 0)
                        {
                            foreach (DataRow row in resultDs.Tables[0].Rows)
                            {

                                // Each pair ends with "|": rows (3,"A") and (5,"B") build
                                // "3=A|5=B|". Convert.ToString maps DBNull to an empty string, so
                                // a null name gives "3=|".
                                strResult.Append(Convert.ToString(row["nPropertyId"]) + "=" + Convert.ToString(row["sPropertyName"]) + "|");

                            }

                        }
                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }

                    // The loop leaves a trailing "|", which this strips: "3=A|5=B|" becomes
                    // "3=A|5=B". It runs after either session outcome, so a rejected session still
                    // gets an empty ResponseString.
                    if (strResult.Length > 0 && strResult.ToString().LastIndexOf("|") == strResult.ToString().Length - 1)
                    {
                        oWcfResponseGeneric.ResponseString = strResult.ToString().Remove(strResult.ToString().LastIndexOf("|"));
                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseString = strResult.ToString();
                    }


                }

            }
            catch (Exception ex)
            {
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "StartEventScanner", ex);
            }

            return oWcfResponseGeneric;
        }


        /// <summary>
        /// Saves a filter-watch condition through FilterWatchAlert.SaveCondition on
        /// WEBADMIN_CONN_STRING. The name, info and mode come from the CONDITIONNAME, CONDITIONINFO
        /// and CONDITIONMODE keys, and the condition is keyed by the NAlertNumber field value.
        /// </summary>
        public static WebGenericResponse SaveCondition(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();

            try
            {
                string request = DecryptData(strRequest);
                string historicalUser = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);
                string remarks = CommonMethods.FindValue(request, ((int)Constants.fields.NAlertNumber));
                string strTmpltName = CommonMethods.FindValue(request, ((int)Constants.fields.TEMPLTNAME));
                string conditionNname = CommonMethods.FindValue(request, "CONDITIONNAME");

                string strConditionInfo = CommonMethods.FindValue(request, "CONDITIONINFO");

                string strConditionMode = CommonMethods.FindValue(request, "CONDITIONMODE");


                StringBuilder strResult = new StringBuilder();


                SITemplate si = GenericMethods.GetSITemplateObject(strTmpltName);
                string messageString = string.Empty;
                string statusMessage = string.Empty;
                if (si != null)
                {
                    int nError;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                    {

                        FilterWatchAlert alert = new FilterWatchAlert();
                        // Arguments go in the order user key, name, info, mode, connection string.
                        // The user key here holds the NAlertNumber field, not HISTORICALUSER.
                        DataSet resultDs = alert.SaveCondition(remarks, conditionNname, strConditionInfo, strConditionMode, ConfigManager.WEBADMIN_CONN_STRING);


                        if (resultDs != null && resultDs.Tables.Count > 0)
                        {
                            oWcfResponseGeneric.ResponseStatus = true;
                        }

                        oWcfResponseGeneric.ResponseStatus = true;


                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }
                    oWcfResponseGeneric.ResponseString = messageString + "$" + statusMessage;


                }

            }
            catch (Exception ex)
            {
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "StartEventScanner", ex);
            }

            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Returns every property and every operator in one string. Properties appear as id=name
        /// pairs and operators as value,name pairs, each list pipe-separated, with the two lists
        /// joined by "$". For example, properties (1,"A") and (2,"B") with operator (0,"C") give
        /// "1=A|2=B$0,C".
        /// </summary>
        public static WebGenericResponse GetAllPropertiesDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();

            try
            {
                string request = DecryptData(strRequest);
                string remarks = CommonMethods.FindValue(request, ((int)Constants.fields.HISTORICALUSER));
                string userId = CommonMethods.FindValue(request, ((int)Constants.fields.NAlertNumber));
                string strTmpltName = CommonMethods.FindValue(request, ((int)Constants.fields.TEMPLTNAME));

                StringBuilder strResult = new StringBuilder();
                StringBuilder strOperatorResult = new StringBuilder();


                SITemplate si = GenericMethods.GetSITemplateObject(strTmpltName);
                string messageString = string.Empty;
                string statusMessage = string.Empty;
                if (si != null)
                {
                    int nError;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                    {

                        FilterWatchAlert alert = new FilterWatchAlert();
                        // GetAllProperties takes no user or filter argument, so every caller
                        // receives the same lists.
                        DataSet resultDs = alert.GetAllProperties(ConfigManager.WEBADMIN_CONN_STRING);

                        // When the DataSet is null or has no tables, both parts stay empty and the
                        // response is just "$".
                        if (resultDs != null && resultDs.Tables.Count > 0)
                        {
                            foreach (DataRow row in resultDs.Tables[0].Rows)
                            {
                                strResult.Append(Convert.ToString(row["nPropertyId"]) + "=" + Convert.ToString(row["sPropertyName"]) + "|");

                            }


                            // Strips the trailing "|" left by the loop. With no rows,
                            // messageString stays empty.
                            if (strResult.Length > 0 && strResult.ToString().LastIndexOf("|") == strResult.ToString().Length - 1)
                            {
                                messageString = strResult.ToString().Remove(strResult.ToString().LastIndexOf("|"));
                            }

                            strOperatorResult = new StringBuilder();

                            // A second table holding the operators is required. If the set has
                            // only one table, the indexer throws and the catch reports it, with no
                            // ResponseString set.
                            foreach (DataRow row in resultDs.Tables[1].Rows)
                            {

                                // Operator pairs use "," where property pairs use "=", and the
                                // list is trimmed the same way below.
                                strOperatorResult.Append(Convert.ToString(row["nOperatorValue"]) + "," + Convert.ToString(row["sOperatorName"]) + "|");

                            }
                            if (strOperatorResult.Length > 0 && strOperatorResult.ToString().LastIndexOf("|") == strOperatorResult.ToString().Length - 1)
                            {
                                statusMessage = strOperatorResult.ToString().Remove(strOperatorResult.ToString().LastIndexOf("|"));
                            }

                        }


                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }
                    // Runs after either session outcome, so a rejected session yields "$"
                    // alongside the false status and error code.
                    oWcfResponseGeneric.ResponseString = messageString + "$" + statusMessage;


                }

            }
            catch (Exception ex)
            {
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "StartEventScanner", ex);
            }

            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Returns the saved filter-watch conditions for the user key taken from the NAlertNumber
        /// field. They are read by FilterWatchAlert.GetAlertConditions from WEBADMIN_CONN_STRING
        /// and passed back unchanged as ResponseObject.
        /// </summary>
        public static WebGenericResponse GetConditionsList(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();

            try
            {
                string request = DecryptData(strRequest);
                string historicalUser = CommonMethods.FindValue(request, (int)Constants.fields.HISTORICALUSER);

                string remarks = CommonMethods.FindValue(request, ((int)Constants.fields.NAlertNumber));


                SITemplate si = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME));
                if (si != null)
                {
                    int nError;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                    {

                        string marketSegmentId = CommonMethods.FindValue(request, ((int)Constants.fields.MSECSEGMENT).ToString());

                        FilterWatchAlert alert = new FilterWatchAlert();
                        oWcfResponseGeneric.ResponseObject = alert.GetAlertConditions(remarks, ConfigManager.WEBADMIN_CONN_STRING);

                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }


                }

            }
            catch (Exception ex)
            {
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "StartEventScanner", ex);
            }

            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Starts a filter watch. It gathers user, interval and trigger settings from the request
        /// and builds a FilterWatchAlert with CommonMethods.FormFilterWatchAlertsObject, also
        /// passing strConditions, strTokens and queryStampIds. Whatever WriteFilterWatchAlert
        /// returns becomes ResponseString.
        /// </summary>
        public static WebGenericResponse StartFilterWatch(string strRequest, string strOCToken, string strConditions, string strTokens, Dictionary<string, string> queryStampIds, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            string MsgCode = string.Empty;
            string remark = string.Empty;
            try
            {
                string request = DecryptData(strRequest);
                string remarks = CommonMethods.FindValue(request, ((int)Constants.fields.HISTORICALUSER));
                string userId = CommonMethods.FindValue(request, ((int)Constants.fields.NAlertNumber));
                string tmpltName = CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME);


                // MsgCode is read from the SCRIPTOKEN field and is passed to
                // WriteFilterWatchAlert, not placed into the alert object.
                MsgCode = CommonMethods.FindValue(request, (int)Constants.fields.SCRIPTOKEN);

                remark = CommonMethods.FindValue(request, "Remarks");

                // The two intervals and the cumulative flag are converted before the template
                // lookup. A malformed number, or a flag other than "True" or "False"
                // (case-insensitive), throws FormatException into the catch before the session is
                // checked. A null value gives 0 or false.
                double FilterWatchValueInterval = Convert.ToDouble(CommonMethods.FindValue(request, (int)Constants.fields.FWVALUEINTERVAL));


                double FilterWatchTimeInterval = Convert.ToDouble(CommonMethods.FindValue(request, (int)Constants.fields.FILTERWATCHTIMEINTERVAL));



                bool FilterWatchCumulativeTrigger = Convert.ToBoolean(CommonMethods.FindValue(request, (int)Constants.fields.FILTERWATCHCUMULATIVETRIGGER));

                SITemplate si = GenericMethods.GetSITemplateObject(tmpltName);

                if (si != null)
                {
                    int nError;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken, ReqProduct, strOCTransactionId, out nError))
                    {

                        // The value passed as token comes from the MSECSEGMENT key, written as
                        // decimal text.
                        string token = CommonMethods.FindValue(request, ((int)Constants.fields.MSECSEGMENT).ToString());
                        // The raw decrypted request is passed along with the values already
                        // extracted from it.
                        FilterWatchAlert alert = CommonMethods.FormFilterWatchAlertsObject(remarks, userId, token, request, strConditions, strTokens, remark, queryStampIds, FilterWatchValueInterval,
                             FilterWatchTimeInterval, FilterWatchCumulativeTrigger);

                        // The status turns true once the write returns without throwing, and the
                        // returned string is passed through unchanged.
                        oWcfResponseGeneric.ResponseString = alert.WriteFilterWatchAlert(MsgCode);
                        oWcfResponseGeneric.ResponseStatus = true;

                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }


                }

            }
            catch (Exception ex)
            {
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "StartEventScanner", ex);
            }

            return oWcfResponseGeneric;
        }

        /// <summary>
        /// Starts an event scanner alert only when ALERT_ENGINE is not 1.
        /// FormEvtScannerSetAlertsObject builds a SetAlerts object, and the boolean from
        /// WriteEventScannerAlert becomes ResponseStatus. With engine 1 and a valid session, no
        /// status is set.
        /// </summary>
        public static WebGenericResponse StartEventScanner(string strRequest, string strOCToken, string strConditions, string strTokens, Dictionary<string, string> queryStampIds, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWcfResponseGeneric = new WebGenericResponse();
            string MsgCode = string.Empty;
            // Declared outside the try so that the line after the catch can still read it.
            string remark = string.Empty;
            try
            {
                string request = DecryptData(strRequest);
                string remarks = CommonMethods.FindValue(request, ((int)Constants.fields.HISTORICALUSER));
                string userId = CommonMethods.FindValue(request, ((int)Constants.fields.NAlertNumber));
                string tmpltName = CommonMethods.FindValue(request, (int)Constants.fields.TEMPLTNAME);
                // Two codes are read here. MsgCode, from the SCRIPTOKEN field, goes to
                // WriteEventScannerAlert, while strMsgCode, from the "MsgCode" key, goes into the
                // alert object.
                MsgCode = CommonMethods.FindValue(request, (int)Constants.fields.SCRIPTOKEN);
                string strMsgCode = CommonMethods.FindValue(request, "MsgCode");
                remark = CommonMethods.FindValue(request, "Remarks");

                SITemplate si = GenericMethods.GetSITemplateObject(tmpltName);
                if (si != null)
                {
                    int nError;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, si, EncOCToken,ReqProduct,strOCTransactionId,out nError))
                    {
                        if (FT.GenericBL.ConfigManager.ALERT_ENGINE != 1) // of the Alert Engine is New
                        {

                            string token = CommonMethods.FindValue(request, ((int)Constants.fields.MSECSEGMENT).ToString());

                            SetAlerts setAlert = CommonMethods.FormEvtScannerSetAlertsObject(remarks, userId, token, request, strConditions, strTokens, strMsgCode, remark, queryStampIds);
                            // The write's own boolean is the status, so a false return reaches the
                            // caller with no exception and no message.
                            oWcfResponseGeneric.ResponseStatus = setAlert.WriteEventScannerAlert(MsgCode);
                        }
                    }
                    else
                    {
                        oWcfResponseGeneric.ResponseStatus = false;
                        oWcfResponseGeneric.ResponseCode = nError;
                    }

                }

            }
            catch (Exception ex)
            {
                oWcfResponseGeneric.Messages.Add(ex.ToString());
                oWcfResponseGeneric.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "StartEventScanner", ex);
            }

            // Set after the try/catch, so every outcome, including a rejected session or an
            // exception, carries the Remarks value. If the exception came before Remarks was read,
            // the string stays empty.
            oWcfResponseGeneric.ResponseString = remark;

            return oWcfResponseGeneric;
        }
    }
}
