/*
 * Serves margin, depth, position, notice and preference requests for a web front end, returning
 * each result as a WebGenericResponse. Every method runs the same pipeline: DecryptData turns the
 * request into a pipe-separated list of key=value pairs, most keys being numeric RequestParamIDs.
 * An SITemplate is then looked up, and NetNetSession.CheckAndUpdateWCFSession must pass before any
 * data is touched. Margin and consolidated-position reads first post a request through Reports and
 * only read the report when that call returns "Y". Depth, SOR logs and preferences call stored
 * procedures directly through Enterprise Library, and notices go through AddedumNotice. All
 * methods except GetCombinedDepth catch exceptions, log them with ErrorLogInfo and set
 * ResponseStatus to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FT.GenericBL;
using FT.TradingBL;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT.Constant;
using System.Collections.Concurrent;
using NetNetSL;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Builds the margin report for one user and group as a DataSet of two tables: the report,
        /// renamed "dtData", and a copy of the NetNet column definitions. It sends the report
        /// request, reads the report back, then drops columns according to a config flag and the
        /// requested segment. A failed session check returns the session error code. A null
        /// template, or a request call that does not return "Y", returns the response without a
        /// ResponseObject.
        /// </summary>
        public static WebGenericResponse GetMarginReportData(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            // Parsing happens before the try, so a malformed request never reaches the catch below
            // and propagates to the caller. A pair without '=' makes y[1] throw, and a repeated
            // key makes ToDictionary throw.
            Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                string strUserId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.UserId).ToString());
                string strGroupId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GroupId).ToString());
                string strFlag = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.Flag).ToString());
                string strSegment = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SegmentFlag).ToString());
                string strDateFormat = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.Date).ToString());
                string strBookType = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.BookType).ToString());
                string strMktType = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MarketType).ToString());
                string strMktSegment = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MarketSegment).ToString());
                // The Date parameter is a number here, not a date text: it becomes the batch
                // number and the periodicity filter when the session flag is not 1. A non-numeric
                // value throws FormatException, which the catch logs.
                long lDateTemplate = Convert.ToInt64(strDateFormat);
                // A missing flag counts as session 1. For example, Flag "2" gives 2, and that
                // takes the batch-from-date branch below.
                int iSessionInfo = strFlag != string.Empty ? Convert.ToInt32(strFlag) : 1;
                SITemplate objTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString()));
                if (objTemplate != null)
                {
                    DataTable dtMarginData = null;
                    int iErrorCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        long lBatchNo = 0;
                        int iSegmentId = 0;
                        // Session 1 passes 32767 as both batch number and segment id. Any other
                        // session value uses the Date parameter as the batch number and may look
                        // up a segment.
                        if (iSessionInfo == 1)
                        {
                            lBatchNo = 32767;
                            iSegmentId = 32767;
                        }
                        else
                        {
                            lBatchNo = lDateTemplate;
                            // OCType 1 skips the segment lookup, so iSegmentId stays 0 for that
                            // template type outside session 1.
                            if (objTemplate.OCType != 1)
                            {
                                DataView dvData = Reports.GetSegmentForMarginReport(objTemplate.OMConString, strUserId, strGroupId).DefaultView;
                                // Keeps only rows whose nPeriodicity equals the Date parameter.
                                // For example, Date 3 gives the filter "nPeriodicity = 3", and the
                                // first remaining row supplies nMarketSegmentId. When no row
                                // matches, the segment id stays 0.
                                dvData.RowFilter = "nPeriodicity = " + lDateTemplate;
                                DataTable dtSegmentSeq = dvData.ToTable();
                                if (dtSegmentSeq != null && dtSegmentSeq.Rows.Count > 0)
                                {
                                    iSegmentId = Convert.ToInt32(dtSegmentSeq.Rows[0]["nMarketSegmentId"]);
                                }
                            }
                        }
                        // The report is read only after this request call answers "Y". The
                        // MARGINREPORTBODY mode and the segment id chosen above travel with the
                        // request.
                        if (Reports.GenerateRMSQSReqForMarginReport(objTemplate.OMConString, strUserId, strGroupId, strBookType, strMktType, objTemplate.RMSMsmqpath, strMktSegment, iSessionInfo, (int)Constants.MarginReportMode.MARGINREPORTBODY, iSegmentId, objTemplate.OCType) == "Y")
                        {
                            if (objTemplate.OCType != 1)
                            {
                                // For OCType other than 1, the request thread blocks for 1500 ms
                                // between posting the request and reading the report. OCType 1
                                // reads at once.
                                System.Threading.Thread.Sleep(1500);
                            }
                            // lBatchNo and iSessionInfo are chosen together above: 32767 with
                            // session 1, or the Date value with any other session.
                            dtMarginData = Reports.GetMarginReport(objTemplate.OMConString, strUserId, strGroupId, lBatchNo, iSessionInfo);
                            // With the flag "OFF", only "Utilized Margin" is dropped. Any other
                            // flag value drops "Margin Utilized" and "Exposure Margin" instead, so
                            // exactly one naming of the margin columns reaches the client.
                            if (ConfigManager.MARGINREPORT_DEFAULT_TEMPLATE_FLAG == "OFF")
                            {
                                if (dtMarginData.Columns.Contains("Utilized Margin"))
                                {
                                    dtMarginData.Columns.Remove("Utilized Margin");
                                }
                            }
                            else
                            {
                                if (dtMarginData.Columns.Contains("Margin Utilized"))
                                {
                                    dtMarginData.Columns.Remove("Margin Utilized");
                                }
                                if (dtMarginData.Columns.Contains("Exposure Margin"))
                                {
                                    dtMarginData.Columns.Remove("Exposure Margin");
                                }
                                if (iSessionInfo == 2)
                                {
                                    // Commits pending row changes for session 2 only, so rows in
                                    // the returned table carry the Unchanged state.
                                    dtMarginData.AcceptChanges();
                                }
                            }

                            // An empty segment keeps every remaining column. LU drops both P & L
                            // columns, BPL keeps only Booked P & L and MPL keeps only MTM P & L.
                            // Any other value changes nothing.
                            if (strSegment != "")
                            {
                                if (strSegment == "LU")
                                {
                                    if (dtMarginData.Columns.Contains("Booked P & L"))
                                    {
                                        dtMarginData.Columns.Remove("Booked P & L");
                                    }
                                    if (dtMarginData.Columns.Contains("MTM P & L"))
                                    {
                                        dtMarginData.Columns.Remove("MTM P & L");
                                    }
                                }
                                if (strSegment == "BPL")
                                {
                                    if (dtMarginData.Columns.Contains("MTM P & L"))
                                    {
                                        dtMarginData.Columns.Remove("MTM P & L");
                                    }
                                }
                                if (strSegment == "MPL")
                                {
                                    if (dtMarginData.Columns.Contains("Booked P & L"))
                                    {
                                        dtMarginData.Columns.Remove("Booked P & L");
                                    }
                                }
                                // BPL and MPL also drop every margin column. The Contains checks
                                // make each removal a no-op when the column was already removed or
                                // never returned.
                                if (strSegment == "BPL" || strSegment == "MPL")
                                {
                                    if (dtMarginData.Columns.Contains("Utilized Margin"))
                                    {
                                        dtMarginData.Columns.Remove("Utilized Margin");
                                    }
                                    if (dtMarginData.Columns.Contains("Margin Utilized"))
                                    {
                                        dtMarginData.Columns.Remove("Margin Utilized");
                                    }
                                    if (dtMarginData.Columns.Contains("Exposure Margin"))
                                    {
                                        dtMarginData.Columns.Remove("Exposure Margin");
                                    }
                                }
                            }

                            // Both tables are copied before being added, because a DataTable
                            // already owned by another DataSet cannot be added to a second one.
                            DataTable dtNetNetColumns = CommonMethods.GetNetNetColumns().Copy();
                            DataSet dsData = new DataSet();
                            // The name is set before Copy so that the copy placed in the DataSet
                            // carries "dtData".
                            dtMarginData.TableName = "dtData";
                            dsData.Tables.Add(dtMarginData.Copy());
                            dsData.Tables.Add(dtNetNetColumns);
                            objResponse.ResponseObject = dsData;
                            objResponse.ResponseStatus = true;
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMarginReportData", ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Returns up to four description strings for one scrip from stp_GetCombinedDepth in
        /// ResponseList. Up to two come from the first row of the first result table and up to two
        /// from the first row of the second. There is no try here, so parsing, database and column
        /// errors reach the caller. ResponseStatus is not set on any path.
        /// </summary>
        public static WebGenericResponse GetCombinedDepth(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            List<string> values = new List<string>();

            Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            string strUserId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.UserId).ToString());
            string strScripId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SecurityId).ToString());
            // The group id is read from the Date parameter and the market segment from the
            // Periodicity parameter, and both go to the procedure in the order scrip, segment,
            // group.
            string strGroupId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.Date).ToString());
            string strMarketSegment = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.Periodicity).ToString());
            SITemplate objTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString()));
            int iErrorCode;
            // When the session check fails, the response is returned with no list and no error
            // code.
            if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
            {
                Database database = DatabaseFactory.CreateDatabase(objTemplate.OMConString, true);
                DataSet dsDepthData = database.ExecuteDataSet("stp_GetCombinedDepth", strScripId, strMarketSegment, strGroupId);
                if (dsDepthData != null && dsDepthData.Tables.Count > 0)
                {
                    if (dsDepthData.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr = dsDepthData.Tables[0].Rows[0];
                        // Replaces the empty list, so the first table's two values always come
                        // first when that table has a row.
                        values = new List<string> { dr["sScripDetails"].ToString(), dr["sScripDescription"].ToString() };
                    }
                    // If the first table is empty but the second has a row, the list holds only
                    // the two values from the second table.
                    if (dsDepthData.Tables.Count > 1 && dsDepthData.Tables[1].Rows.Count > 0)
                    {
                        DataRow drDetails = dsDepthData.Tables[1].Rows[0];
                        values.Add(drDetails["sScripDetails1"].ToString());
                        values.Add(drDetails["sScripDescription1"].ToString());

                    }
                    objResponse.ResponseList = values;
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Returns the SOR log book for one SOR id as the raw DataSet from stp_GetSORLogBook, read
        /// from the template's transaction database.
        /// </summary>
        public static WebGenericResponse GetSORLogs(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                // A lookup, unlike the dictionary used elsewhere, accepts repeated keys.
                // ElementAt(0) then takes the first value for a key, and a missing key yields an
                // empty sequence that throws, which the catch handles.
                ILookup<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToLookup(y => y[0], y => y[1]);
                string strSORId = dictReqData[((int)Constants.RequestParamIDs.BookId).ToString()].ElementAt(0);
                SITemplate objTemplate = GenericMethods.GetSITemplateObject(dictReqData[((int)Constants.RequestParamIDs.SITemplateID).ToString()].ElementAt(0));
                int iErrorCode;
                // The session token is taken from the SecurityId parameter of the request and
                // always checked as not encrypted. The BookId parameter supplies the SOR id.
                if (NetNetSession.CheckAndUpdateWCFSession(dictReqData[((int)Constants.RequestParamIDs.SecurityId).ToString()].ElementAt(0), objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                {
                    Database database = DatabaseFactory.CreateDatabase(objTemplate.OCTransactionDBConString, true);
                    DataSet dsBLData = database.ExecuteDataSet("stp_GetSORLogBook", strSORId);
                    // Only ResponseObject is set on success, and a failed session check leaves
                    // both the object and the error code unset.
                    objResponse.ResponseObject = dsBLData;
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = string.Empty;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetSORLogs", ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Builds a consolidated net-position table for one user and group. It posts two RMS
        /// requests in sequence and reads the positions only after both answer "Y". The result is
        /// returned with a copy of the NetNet column definitions, using the same DataSet shape as
        /// the margin report.
        /// </summary>
        public static WebGenericResponse GetConsolidatedNetPosition(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);                
                if (dictReqData.Count > 0)
                {
                    // Market segment, book type and market type are passed unchanged to both RMS
                    // requests below.
                    string strGroupId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GroupId).ToString());
                    string strUserId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.UserId).ToString());
                    string strSegment = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MarketSegment).ToString());
                    string strBookType = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.BookType).ToString());
                    string strMktType = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MarketType).ToString());
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString()));
                    if (objTemplate != null)
                    {
                        DataTable dtData = null;
                        int iErrorCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            // This inner try only logs failures of the two requests and the read.
                            // Execution then continues to build the response, so a later exception
                            // is caught by the outer handler, which sets the NNSL148 message.
                            try
                            {
                                // The first request uses message type 2 and the second uses
                                // OC_MTM_MSG_TYPE. The second is sent only when the first returns
                                // "Y", and the read needs both.
                                if (Reports.GenerateRMSQSRequest(objTemplate.OMConString, strUserId, strGroupId, strBookType, strMktType, 2, objTemplate.RMSMsmqpath, strSegment, "") == "Y")
                                {
                                    if (Reports.GenerateRMSQSRequest(objTemplate.OMConString, strUserId, strGroupId, strBookType, strMktType, (int)Constants.BackendMessageTypes.OC_MTM_MSG_TYPE, objTemplate.RMSMsmqpath, strSegment, "") == "Y")
                                    {
                                        // Positions are read from both the OM and OF connection
                                        // strings of the template.
                                        dtData = Reports.GetConslidatedNetPos(objTemplate.OMConString, objTemplate.OFConString, strUserId, strGroupId);
                                        dtData.TableName = "ConslidatedNetPos";
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetConsolidatedNetPosition", ex);

                            }
                            // The column table is copied for the same reason as in the margin
                            // report: a DataTable can belong to only one DataSet.
                            DataTable dtNetNetColumns = CommonMethods.GetNetNetColumns().Copy();
                            DataSet dsData = new DataSet();
                            dsData.Tables.Add(dtData.Copy());
                            dsData.Tables.Add(dtNetNetColumns);
                            objResponse.ResponseObject = dsData;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
                else
                {
                    // The same NNSL148 message text is returned here and by the outer catch.
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL148");
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL148");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetConsolidatedNetPosition", ex);

            }
            return objResponse;
        }

        /// <summary>
        /// Reports whether any addendum notices are recorded as accepted for one user and group.
        /// The AddedumNotice result DataSet is returned as it is, and ResponseStatus is true only
        /// when the first row has a non-empty "Notice ID List". A null template gives response code
        /// 108.
        /// </summary>
        public static WebGenericResponse GetAccepetdNoticeStatus(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            // Parsing and the template lookup run before the try, so their exceptions go to the
            // caller.
            Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            string strUserId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.UserId).ToString());
            string strGroupId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GroupId).ToString());
            SITemplate objTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString()));
            try
            {
                if (objTemplate != null)
                {
                    int iErrorCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        AddedumNotice objAddedumStatus = new AddedumNotice();
                        objAddedumStatus.UserId = strUserId;
                        objAddedumStatus.GroupID = strGroupId;
                        // -1 is passed through as given to the notice lookup.
                        GenericResponse result = objAddedumStatus.GetAccepetdNoticeStatus(-1);
                        objResponse.ResponseObject = result.ResponseDataset;
                        // Convert.ToString turns DBNull into an empty string, so a null list also
                        // yields false. An empty first table throws on Rows[0], which the catch
                        // handles.
                        if (!string.IsNullOrEmpty(Convert.ToString(result.ResponseDataset.Tables[0].Rows[0]["Notice ID List"])))
                        {
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrorCode;
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseCode = 108;
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAcceptedNoticeStatus", ex);
            }
            return objResponse;
        }
        /// <summary>
        /// Saves one user's accept or reject decision for an addendum notice, recording the calling
        /// product and the client IP address. It fills an AddedumNotice from the request and copies
        /// only the ResponseStatus of the save back. A null template leaves the response with no
        /// status set.
        /// </summary>
        public static WebGenericResponse SaveNoticeStatusDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            // These four values use literal text keys ("mode", "NoticeId", "Product",
            // "AcceptReject") rather than numeric parameter IDs.
            string strOperation = GenericMethods.FindDictionaryVal(dictReqData, "mode".ToString());
            string strNoticeId = GenericMethods.FindDictionaryVal(dictReqData, "NoticeId".ToString());
            string strUserId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.UserId).ToString());
            string strGroupId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GroupId).ToString());
            string strSITemplateId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString());
            string strProduct = GenericMethods.FindDictionaryVal(dictReqData, "Product");
            string strPassword = GenericMethods.FindDictionaryVal(dictReqData, "AcceptReject");
            SITemplate objTemplate = GenericMethods.GetSITemplateObject(strSITemplateId);
            try
            {
                if (objTemplate != null)
                {
                    int iErrorCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        AddedumNotice objAddedum = new AddedumNotice();
                        objAddedum.UserId = strUserId;
                        objAddedum.GroupID = strGroupId;
                        // Reads the client address from the current HTTP request. Without an HTTP
                        // context, Current is null and the resulting exception is caught below.
                        objAddedum.ClientIPAddress = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                        // Only these three exact product strings set FromProduct. Any other value,
                        // including a missing one, leaves the property at the value AddedumNotice
                        // starts with.
                        if (strProduct == "NET.NET HT")
                        {
                            objAddedum.FromProduct = Constants.AddendumNoticeProducts.NETNET_HT;
                        }
                        else if (strProduct == "NET.NET HT TAB")
                        {
                            objAddedum.FromProduct = Constants.AddendumNoticeProducts.NETNET_HT_TAB;
                        }
                        else if (strProduct == "NET.NET HT MOBILE")
                        {
                            objAddedum.FromProduct = Constants.AddendumNoticeProducts.NETNET_HT_MOBILE;
                        }
                        // "1" means accepted, and every other value, including a missing one, is
                        // stored as 0.
                        if (strPassword == "1")
                        {
                            objAddedum.AcceptOrRejectStatus = 1;
                        }
                        else
                        {
                            objAddedum.AcceptOrRejectStatus = 0;
                        }
                        int validate;
                        // A missing or non-numeric notice id leaves NoticeID unset rather than
                        // failing the request.
                        if (int.TryParse(strNoticeId, out validate))
                        {
                            objAddedum.NoticeID = validate;
                        }
                        // The mode text is passed through unchecked, and the save decides what it
                        // means.
                        objAddedum.Mode = strOperation;
                        GenericResponse response = objAddedum.SaveNoticeStatusDetails();
                        objResponse.ResponseStatus = response.ResponseStatus;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveAcceptedNoticeStatus", ex);
            }
            return objResponse;
        }
        /// <summary>
        /// Returns a user's stored preferences, with the PG priority settings appended as an extra
        /// table named "Table5". The session token comes from the SessionInfo parameter and is
        /// always checked as not encrypted.
        /// </summary>
        public static WebGenericResponse GetUserPreferences(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            // Parsing runs before the try, so a malformed request reaches the caller instead of
            // the catch.
            Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                string strClientId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.ClientId).ToString());
                string strSITemplateId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString());
                string strSessionInfo = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SessionInfo).ToString());
                string strGridRowId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GridRowId).ToString());
                string strUserId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.UserId).ToString());
                string strGroupId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GroupId).ToString());
                SITemplate objTemplate = GenericMethods.GetSITemplateObject(strSITemplateId);
                if (objTemplate != null)
                {
                    int iErrorCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strSessionInfo, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        DataSet dsData;
                        // Without a grid row id, the procedure receives only the client id. With
                        // one, the procedure also receives it as an int, and a non-numeric value
                        // throws FormatException, which is caught below.
                        if (String.IsNullOrEmpty(strGridRowId))
                        {
                            dsData = objDatabase.ExecuteDataSet("stp_NetNetSLGetUserPreference", strClientId);
                        }
                        else
                        {
                            dsData = objDatabase.ExecuteDataSet("stp_NetNetSLGetUserPreference", strClientId, Convert.ToInt32(strGridRowId));
                        }

                        // The settings come from a separate PG database, called with user id, "Y"
                        // and group id. Tables[0] is copied because it is still owned by the
                        // DataSet that procedure returned.
                        DataTable dtsettings = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteDataSet("stp_GetPGPrioritySettings", strUserId, "Y", strGroupId).Tables[0].Copy();
                        // The rename is needed before the add, because a DataSet rejects a second
                        // table whose name is already in use.
                        dtsettings.TableName = "Table5";
                        dsData.Tables.Add(dtsettings);
                        objResponse.ResponseObject = dsData;
                        objResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetUserPreferences", ex);
                      }
            return objResponse;
        }

        /// <summary>
        /// Saves a user's general preferences through stp_NetNetSLSaveUserGenPreferences after the
        /// session check. Parsing happens inside the try, so any conversion failure is logged and
        /// reported as ResponseStatus false.
        /// </summary>
        public static WebGenericResponse SaveUserGeneralPreferences(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string strClientId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.ClientId).ToString());
                string strThemeId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.ThemeId).ToString());
                string strExchangeId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.ExchangeId).ToString());
                // These flags, and the record count and timer interval, have no fallback.
                // Convert.ToBoolean accepts only "True" or "False" in any letter case, and text
                // such as "1" throws FormatException.
                bool blnIsMDController = Convert.ToBoolean(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.IsMDController).ToString()));
                bool blnIsMDRecorder = Convert.ToBoolean(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.IsMDRecorder).ToString()));
                string strIsUpdatesAllowed = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.IsUpdatesAllowed).ToString());
                bool blnIsUpdatesAllowed;
                // An empty IsUpdatesAllowed counts as false, where the other flags above would
                // throw.
                if (strIsUpdatesAllowed != "")
                {
                    blnIsUpdatesAllowed = Convert.ToBoolean(strIsUpdatesAllowed);
                }
                else
                {
                    blnIsUpdatesAllowed = false;
                }
                bool blnIsEngIncsBooked = Convert.ToBoolean(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.IsEngIncsBooked).ToString()));
                int iRecordCount = Convert.ToInt32(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.RefreshRecordCountInPages).ToString()));
                int iTimerInterval = Convert.ToInt32(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.RefreshIntervalInSecs).ToString()));
                string strPageZoomIn = Convert.ToString(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.PageZoomIn).ToString()));
                string strPageZoomOut = Convert.ToString(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.PageZoomOut).ToString()));
                string strOrderLottery = Convert.ToString(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.OrderLottery).ToString()));
                string strEntryMode = Convert.ToString(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.EntryMode).ToString()));
                int iGridViewPage;
                // An empty GridViewPage gives page 0, and any other text must parse as an int.
                if (GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GridViewPage).ToString()) != "")
                {
                    iGridViewPage = Convert.ToInt32(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GridViewPage).ToString()));
                }
                else
                {
                    iGridViewPage = 0;
                }
                string StrStartupView = Convert.ToString(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.StartupView).ToString()));
                // For IsMarketWatch, MaximizeLimit and MaximizeThreshold, an empty value is first
                // replaced by "false" or "0.0". For example, an empty MaximizeLimit converts to
                // 0.0, and "250" converts to 250.0.
                bool bIsMarketWatch = Convert.ToBoolean(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.IsMarketWatch).ToString()) == "" ? "false" : GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.IsMarketWatch).ToString()));
                double dMaxLimit = Convert.ToDouble(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MaximizeLimit).ToString()) == "" ? "0.0" : GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MaximizeLimit).ToString()));
                double dMaximizeThreshold = Convert.ToDouble(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MaximizeThreshold).ToString()) == "" ? "0.0" : GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MaximizeThreshold).ToString()));
                string strSITemplateId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString());
                string strGridFontSize = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.GridFontSize).ToString());
                // This value is read with the literal key "5099" and is passed as the last
                // procedure argument.
                string strSearchCririaIndex = GenericMethods.FindDictionaryVal(dictReqData, "5099");
                // An empty font size falls back to "11px".
                if (strGridFontSize == "")
                {
                    strGridFontSize = "11px";
                }

                #region Start of call to SP to save user preferences
                SITemplate objTemplate = GenericMethods.GetSITemplateObject(strSITemplateId);
                if (objTemplate != null)
                {
                    int iErrorCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // Enterprise Library binds these values to the procedure's parameters by
                        // position. The list must therefore keep the procedure's order, which
                        // differs from the order the values are read above: the timer interval
                        // comes after the entry mode.
                        objDatabase.ExecuteNonQuery("stp_NetNetSLSaveUserGenPreferences", strClientId, strThemeId, strExchangeId, blnIsMDController, blnIsMDRecorder,
                        blnIsEngIncsBooked, iRecordCount, strOrderLottery, strEntryMode, iTimerInterval, blnIsUpdatesAllowed, strPageZoomIn, strPageZoomOut, iGridViewPage, StrStartupView, bIsMarketWatch, dMaxLimit, dMaximizeThreshold, strGridFontSize, strSearchCririaIndex);
                        // Success is reported as soon as the call returns without throwing, with
                        // no check of rows affected.
                        objResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrorCode;
                    }
                } 
                #endregion
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveUserGeneralPreferences", ex);
                        }
            return objResponse;
        }

        /// <summary>
        /// Returns the DataSet from stp_NetNetSLRestoreUserGenPreferences for one client id.
        /// Session checking follows GetUserPreferences, with the token taken from SessionInfo and
        /// treated as not encrypted.
        /// </summary>
        public static WebGenericResponse RestoreUserGenPreferences(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            // Parsing runs before the try, so a malformed request is not caught here.
            Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                string strClientId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.ClientId).ToString());
                string strSITemplateId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString());
                string strSessionInfo = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SessionInfo).ToString());
                #region Start of call to SP to restore user preferences

                SITemplate objTemplate = GenericMethods.GetSITemplateObject(strSITemplateId);
                if (objTemplate != null)
                {
                    int iErrorCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strSessionInfo, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // The procedure receives only the client id, and its result is returned
                        // without any change.
                        DataSet dsData = objDatabase.ExecuteDataSet("stp_NetNetSLRestoreUserGenPreferences", strClientId);
                        objResponse.ResponseObject = dsData;
                        objResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrorCode;
                    }
                } 
                #endregion
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "RestoreUserGenPreferences", ex);

            }
            return objResponse;
        }

        /// <summary>
        /// Saves a user's market-watch preferences, such as depth, watch group, page and
        /// close-price setting, through stp_NetNetSLSaveUserMWPreferences. The session token is
        /// taken from SessionInfo and treated as not encrypted.
        /// </summary>
        public static WebGenericResponse SaveUserMWPreferences(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                Dictionary<string, string> dictReqData = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string strClientId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.ClientId).ToString());
                // MarketDepth and CloseCalculation must be integers and IsAverageTraded must be
                // "True" or "False". Otherwise the conversion throws, and the catch reports
                // ResponseStatus false.
                int intMarketDepth = Convert.ToInt32(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MarketDepth).ToString()));
                string strMarketWatchGroup = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.MarketWatchGroupName).ToString());
                string strPageId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.PageIndex).ToString());
                bool blnAverageTraded = Convert.ToBoolean(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.IsAverageTraded).ToString()));
                int intClosePriceCalc = Convert.ToInt32(GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.CloseCalculation).ToString()));
                string strExchange = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.ExchangeBroadCast).ToString());
                string strSITemplateId = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SITemplateID).ToString());
                string strSessionInfo = GenericMethods.FindDictionaryVal(dictReqData, ((int)Constants.RequestParamIDs.SessionInfo).ToString());
                #region Start of call to SP to save user preferences

                SITemplate objTemplate = GenericMethods.GetSITemplateObject(strSITemplateId);
                if (objTemplate != null)
                {
                    int iErrorCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strSessionInfo, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // Parameters are bound by position, so this order must match the
                        // procedure's parameters. The page id and the exchange follow the
                        // close-price value, unlike the order in which they are read.
                        objDatabase.ExecuteNonQuery("stp_NetNetSLSaveUserMWPreferences",
                            strClientId, intMarketDepth, strMarketWatchGroup, blnAverageTraded, intClosePriceCalc, strPageId, strExchange);
                        // As with the general preferences, success means only that the call did
                        // not throw.
                        objResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrorCode;
                    }
                } 
                #endregion
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveUserMWPreferences", ex);

            }
            return objResponse;
        }
    }
}
