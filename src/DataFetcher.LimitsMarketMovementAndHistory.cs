/*
 * Serves report and account requests for a trading front end: order messages, broker info, limit
 * sets, market movement, most active securities, top gainers and losers, connection info, trade
 * history, order book history and funds summary. Most methods decrypt a pipe-delimited key=value
 * request, resolve an SI template from it, check the caller's WCF session, then query Reports with
 * the template's connection strings. On success they return a DataSet holding a copy of the report
 * table plus a copy of the shared column table; funds summary instead returns a packed TF/TU/TA
 * string. Failures are caught per method, logged and turned into a message code.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using NetNetSL;
using FT.TradingBL;
using FT.Constant;
using FT.GenericBL;
using System.Security.Cryptography;
using GenericDBManipulation;
using MSMQHandler;
using System.Threading;
using System.Globalization;
using System.Linq;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Returns order messages for the buy and sell limits, service index and last-updated
        /// marker in the request. It is the only method here that sets ResponseString to NNSL156
        /// when the template lookup returns null; the others leave the response as constructed in
        /// that case.
        /// </summary>
        public static WebGenericResponse GetOrderMessages(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Built before the try so the catch below can fill it and the single return at the end
            // always hands back this object.
            WebGenericResponse webResponse = new WebGenericResponse();
            try
            {
                // The decrypted text is expected as "key=value|key=value"; all request arguments
                // come out of this one string.
                var strDecSegments = DecryptData(strRequest);
                // Each pipe segment is split on '=' and only the first two pieces are kept, so
                // "a=b=c" yields key "a" with value "b". A segment with no '=' makes y[1] throw
                // IndexOutOfRangeException, and a repeated key makes ToDictionary throw
                // ArgumentException; both land in the catch and return NNSL156.
                var objArgsDictionary = strDecSegments.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                if (objArgsDictionary.Count > 0)
                {
                    var strSellLMT = GenericMethods.FindDictionaryVal(objArgsDictionary, Constants.UIO_MSG_ORDER_MSG_SELL_LMT.ToString());
                    var strBuyLMT = GenericMethods.FindDictionaryVal(objArgsDictionary, Constants.UIO_MSG_ORDER_MSG_BUY_LMT.ToString());
                    var strIndex = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_INDEX));
                    string strDFMAllowed = GenericMethods.FindDictionaryVal(objArgsDictionary, "IsADXDFMAllowed");
                    // An empty or null value means false; any other text must parse as a Boolean
                    // ("true"/"False" in any case), or a FormatException reaches the catch.
                    bool isDfmAdxAllowed = !string.IsNullOrEmpty(strDFMAllowed) ? Convert.ToBoolean(strDFMAllowed) : false;
                    var objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ORDER_OTHER_SITEMPLATE_NAME)));
                    var sLastUpdated = GenericMethods.FindDictionaryVal(objArgsDictionary, "nLastUpdated");

                    // Same rule as the DFM flag: an empty value gives false, otherwise
                    // Convert.ToBoolean must accept the text. The lookup runs twice, once for the
                    // test and once for the conversion.
                    var blnForInteractiveMsg = GenericMethods.FindDictionaryVal(objArgsDictionary, "ForInteractiveMsg") != "" ? Convert.ToBoolean(GenericMethods.FindDictionaryVal(objArgsDictionary, "ForInteractiveMsg")) : false;
                    if (objSITemplate != null)
                    {
                        #region WCF Session
                        int outErrorCode;

                        // The session is validated and refreshed before any report query runs; on
                        // failure the out code is copied into ResponseCode and no ResponseObject
                        // is set.
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out outErrorCode))
                        {
                            // The trailing empty string is passed as-is; the template supplies
                            // both the OM connection and the transaction database connection.
                            var dtOrderMessages = Reports.GetOrderMessages(objSITemplate.OMConString, strBuyLMT, strSellLMT, strIndex, isDfmAdxAllowed, sLastUpdated, blnForInteractiveMsg, objSITemplate.OCTransactionDBConString, "");

                            // The table name is what the client reads the result by inside the
                            // returned DataSet.
                            dtOrderMessages.TableName = "dtOrderMessages";
                            // Copied because a DataTable can belong to only one DataSet; adding a
                            // table that already sits in another DataSet throws ArgumentException.
                            var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                            var objData = new DataSet();
                            // The report table is copied too, so the DataSet owns its own
                            // instance.
                            objData.Tables.Add(dtOrderMessages.Copy());
                            objData.Tables.Add(dtColumns);
                            webResponse.ResponseObject = objData;
                            webResponse.ResponseStatus = true;
                        }
                        else
                        {
                            webResponse.ResponseStatus = false;
                            webResponse.ResponseCode = outErrorCode;
                        }

                        #endregion
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                        webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL156");
                    }
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL156");
                // The file name passed to the log differs from this file's path; it is a label in
                // the log entry only.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetOrderMessages", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Unlike the request-driven methods, this one takes the template name and token directly,
        /// with no decryption step and no encrypted-token flag. The broker data is fetched before
        /// the session is checked, so the query runs even when the session check later fails.
        /// </summary>
        public static WebGenericResponse GetBrokerInfo(string strOCToken, string strSITemplate, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            DataTable dtData = null;
            try
            {
                // Reports.GetBrokerInfo takes no arguments, so the result does not depend on the
                // caller or template.
                dtData = Reports.GetBrokerInfo();
                dtData.TableName = "dtBrokerInfo";
                // The template object is not null-checked here; whatever GetSITemplateObject
                // returns goes straight into the session check.
                var objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);
                #region WCF Session
                int outErrorCode;

                // The token is always treated as unencrypted here, since false is passed for the
                // encryption flag.
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out outErrorCode))
                {
                    var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                    var objData = new DataSet();
                    objData.Tables.Add(dtData.Copy());
                    objData.Tables.Add(dtColumns);
                    webResponse.ResponseObject = objData;
                    webResponse.ResponseStatus = true;
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = outErrorCode;
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any failure, including one inside the session check, reports NNSL157.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL157");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetBrokerInfo", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Returns the limit set for a terminal, TM code and account. It first posts a
        /// view-limit-set request to the RMS queue and reads the limits only when that call answers
        /// YES. The LT argument picks which table of the returned DataSet is sent back.
        /// </summary>
        public static WebGenericResponse GetLimitsSet(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            DataTable dtData = null;
            try
            {
                var strDecSegments = DecryptData(strRequest);
                var objArgsDictionary = strDecSegments.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objArgsDictionary.Count > 0)
                {
                    // Terminal, TM code, account number, account type, manager version and
                    // template name all come from fixed constant keys; EA and LT are short literal
                    // keys.
                    var strTerminalId = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TERMINAL_ID));
                    var strTMCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TMCODE));
                    var strAccountNumber = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ACCOUNT_NUMBER));
                    var strAccountType = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_ACCOUNT_TYPE));
                    var strManagerVersion = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_INDEX));
                    var strSITemplateName = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_SITEMPLATE_NAME));
                    var strExch = GenericMethods.FindDictionaryVal(objArgsDictionary, "EA");
                    var strRMSLimitType = GenericMethods.FindDictionaryVal(objArgsDictionary, "LT");
                    // A missing or empty LT defaults to "1", which selects the first table below.
                    if(string.IsNullOrEmpty(strRMSLimitType))
                    {
                        strRMSLimitType = "1";
                    }
                    // The exchange dictionary built from EA is passed through to GetLimitsSet
                    // unchanged.
                    var ExCodi = CreateAllowedExchDict(strExch);
                    var objSITemplate = GenericMethods.GetSITemplateObject(strSITemplateName);
                    if (objSITemplate != null)
                    {
                        #region WCF Session
                        int outErrorCode;

                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out outErrorCode))
                        {
                            try
                            {
                                // Posts the request with message id VIEW_LIMIT_SET to the
                                // template's RMS queue path; only a YES reply leads on to reading
                                // the limits.
                                if (Reports.GenerateRMSQSRequest(objSITemplate.OMConString, strTerminalId, strTMCode, strAccountType, strAccountNumber, (int)Constants.MSGID.VIEW_LIMIT_SET, objSITemplate.RMSMsmqpath, strManagerVersion, "") == Constants.YES)
                                {
                                    // LT "1" takes Tables[0]; any other value, for example "2",
                                    // takes Tables[1]. GetLimitsSetDetails always takes Tables[1],
                                    // so it matches this method with LT other than "1".
                                    if (strRMSLimitType == "1")
                                    {
                                        dtData = Reports.GetLimitsSet(objSITemplate.OMConString, strTerminalId, strTMCode, ExCodi, strAccountType, strManagerVersion).Tables[0];
                                    }
                                    else
                                    {
                                        dtData = Reports.GetLimitsSet(objSITemplate.OMConString, strTerminalId, strTMCode, ExCodi, strAccountType, strManagerVersion).Tables[1];
                                    }

                                    // Renamed so the client finds the result under dtLimitSet
                                    // whichever table was chosen.
                                    dtData.TableName = "dtLimitSet";
                                }
                            }
                            catch(Exception e)
                            {
                                // Wraps any failure from the queue request or the limit query with
                                // the message "GetLimitsSet"; the outer catch then logs it and
                                // reports NNSL158.
                                throw new Exception("GetLimitsSet",e);
                            }
                            // This and the lines below run only when the session check passed;
                            // they package whatever dtData holds at this point.
                            var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                            var objData = new DataSet();
                            objData.Tables.Add(dtData.Copy());
                            objData.Tables.Add(dtColumns);
                            webResponse.ResponseObject = objData;
                            webResponse.ResponseStatus = true;
                        }
                        else
                        {
                            webResponse.ResponseStatus = false;
                            webResponse.ResponseCode = outErrorCode;
                        }

                        #endregion
                    }
                }
            }

            catch (Exception ex)
            {
                // Failures anywhere in the method, including the rethrown inner exception, end
                // here with NNSL158.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL158");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetLimitsSet", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Same request parsing, queue request and session flow as GetLimitsSet, but with no LT
        /// argument and no inner try; it always returns the second table of the limit-set DataSet.
        /// </summary>
        public static WebGenericResponse GetLimitsSetDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            DataTable dtData = null;
            try
            {
                var strDecSegments = DecryptData(strRequest);
                var objArgsDictionary = strDecSegments.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objArgsDictionary.Count > 0)
                {
                    var strTerminalId = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TERMINAL_ID));
                    var strTMCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TMCODE));
                    var strAccountNumber = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ACCOUNT_NUMBER));
                    var strAccountType = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_ACCOUNT_TYPE));
                    var strManagerVersion = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_INDEX));
                    var strSITemplateName = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_SITEMPLATE_NAME));
                    var strExch = GenericMethods.FindDictionaryVal(objArgsDictionary, "EA");
                    // Built from the EA value in the same way as in GetLimitsSet.
                    var ExCodi = CreateAllowedExchDict(strExch);
                    var objSITemplate = GenericMethods.GetSITemplateObject(strSITemplateName);
                    if (objSITemplate != null)
                    {
                        #region WCF Session
                        int outErrorCode;

                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out outErrorCode))
                        {
                            // The same VIEW_LIMIT_SET request is posted to the RMS queue before
                            // reading; only a YES reply loads the table.
                            if (Reports.GenerateRMSQSRequest(objSITemplate.OMConString, strTerminalId, strTMCode, strAccountType, strAccountNumber, (int)Constants.MSGID.VIEW_LIMIT_SET, objSITemplate.RMSMsmqpath, strManagerVersion, "") == Constants.YES)
                            {
                                // Always Tables[1], the table GetLimitsSet uses when LT is not
                                // "1".
                                dtData = Reports.GetLimitsSet(objSITemplate.OMConString, strTerminalId, strTMCode, ExCodi, strAccountType, strManagerVersion).Tables[1];
                                dtData.TableName = "dtLimitSet";
                            }
                            var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                            var objData = new DataSet();
                            objData.Tables.Add(dtData.Copy());
                            objData.Tables.Add(dtColumns);
                            webResponse.ResponseObject = objData;
                            webResponse.ResponseStatus = true;
                        }
                        else
                        {
                            webResponse.ResponseStatus = false;
                            webResponse.ResponseCode = outErrorCode;
                        }

                        #endregion
                    }
                }
            }

            catch (Exception ex)
            {
                // Failures report NNSL159 and are logged under this method's name.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL159");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetLimitsSetDetails", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Returns market movement for one exchange and segment, filtered by a disclosed-volume
        /// value. It is the only method here that passes both the OM and the OF connection strings
        /// of the template.
        /// </summary>
        public static WebGenericResponse GetMarketMovement(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            DataTable dtData = null;
            try
            {
                var strDecSegments = DecryptData(strRequest);
                var objArgsDictionary = strDecSegments.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objArgsDictionary.Count > 0)
                {
                    // The exchange, segment and disclosed-volume values are converted to int
                    // before the template is resolved; a non-numeric value throws FormatException
                    // and returns NNSL160.
                    var intExchange = Convert.ToInt32(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_EXCHANGE)));
                    var intSegment = Convert.ToInt32(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_SEGMNET)));
                    var intDisclosedVolume = Convert.ToInt32(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_EXCHANGE_DISCLOSED_VOLUME)));
                    // The template name is read with the ORDER_OTHER key, not the SERVICE key used
                    // by the limit-set methods.
                    var objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ORDER_OTHER_SITEMPLATE_NAME)));
                    if (objSITemplate != null)
                    {
                        #region WCF Session
                        int outErrorCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out outErrorCode))
                        {
                            // The OM and OF connection strings are passed together, so the query
                            // may draw on both databases.
                            dtData = Reports.GetMarketMovement(objSITemplate.OMConString, objSITemplate.OFConString, intExchange, intSegment, intDisclosedVolume);
                            dtData.TableName = "dtMarketMovement";
                            var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                            var objData = new DataSet();
                            objData.Tables.Add(dtData.Copy());
                            objData.Tables.Add(dtColumns);
                            webResponse.ResponseObject = objData;
                            webResponse.ResponseStatus = true;
                        }
                        else
                        {
                            webResponse.ResponseStatus = false;
                            webResponse.ResponseCode = outErrorCode;
                        }

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a bad numeric argument, reports NNSL160.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL160");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMarketMovement", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Takes no request, token or session check, so any caller gets the same result. It wraps
        /// Reports.GetMostActiveSecurities in the usual two-table DataSet.
        /// </summary>
        public static WebGenericResponse GetMostActiveSecurities() 
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            try
            {
                DataTable dtData = null;
                dtData = Reports.GetMostActiveSecurities();

                // This is the same table reference as dtData, not a copy; renaming it renames the
                // table Reports returned, and only the Copy below is added to the DataSet.
                var dtMostActiveSecurities = dtData;
                dtMostActiveSecurities.TableName = "dtMostActiveSecurities";
                var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                var objData = new DataSet();
                objData.Tables.Add(dtMostActiveSecurities.Copy());
                objData.Tables.Add(dtColumns);
                webResponse.ResponseObject = objData;
                webResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                // A failure reports NNSL161.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL161");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMostActiveSecurities", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Like GetMostActiveSecurities it runs with no arguments and no session check and returns
        /// the two-table DataSet built around the gainers/losers table.
        /// </summary>
        public static WebGenericResponse GetTopGainersLosers()
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            try
            {
                DataTable dtData = null;
                dtData = Reports.GetTopGainersLosers();
                // Another reference to the same table, so the rename below applies to the table
                // Reports returned.
                var dtTopGainersLosers = dtData;
                dtTopGainersLosers.TableName = "dtTopGainersLosers";
                var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                var objData = new DataSet();
                objData.Tables.Add(dtTopGainersLosers.Copy());
                objData.Tables.Add(dtColumns);
                webResponse.ResponseObject = objData;
                webResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the catch sets only the status and logs;
                // ResponseString is left as the constructor set it.
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTopGainersLosers", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Returns connection info for a terminal and TM code, read through the template's OM
        /// connection after the session check.
        /// </summary>
        public static WebGenericResponse GetMyConnectionInfo(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            DataTable dtData = null;
            try
            {
                var strDecSegments = DecryptData(strRequest);
                var objArgsDictionary = strDecSegments.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objArgsDictionary.Count > 0)
                {
                    var strTerminalId = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TERMINAL_ID));
                    var strTMCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TMCODE));
                    // The template name is read with the ORDER_OTHER key, as in the order and
                    // market methods.
                    var objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ORDER_OTHER_SITEMPLATE_NAME)));
                    if (objSITemplate != null)
                    {
                        #region WCF Session
                        int outErrorCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out outErrorCode))
                        {
                            // Only the terminal id and TM code filter the query; no other request
                            // argument is used.
                            dtData = Reports.GetMyConnectionInfo(objSITemplate.OMConString, strTerminalId, strTMCode);
                            dtData.TableName = "dtMyConnectionInfo";
                            var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                            var objData = new DataSet();
                            objData.Tables.Add(dtData.Copy());
                            objData.Tables.Add(dtColumns);
                            webResponse.ResponseObject = objData;
                            webResponse.ResponseStatus = true;
                        }
                        else
                        {
                            webResponse.ResponseStatus = false;
                            webResponse.ResponseCode = outErrorCode;
                        }

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures report NNSL162.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL162");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMyConnectionInfo", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Returns trades for a segment, exchange code and date range. Dates arrive with '$' in
        /// place of '/' and are parsed under the invariant culture.
        /// </summary>
        public static WebGenericResponse GetTradeHistory(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            DataTable dtData = null;
            try
            {
                var strDecSegments = DecryptData(strRequest);
                var objArgsDictionary = strDecSegments.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objArgsDictionary.Count > 0)
                {
                    var strTerminalId = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TERMINAL_ID));
                    var strTMCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TMCODE));
                    // The segment must be numeric; a FormatException goes to the catch as NNSL163.
                    var intSegment = Convert.ToInt32(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_SEGMNET)));
                    // Sets both cultures of the current thread to invariant; they stay so after
                    // this method returns. Under invariant culture Convert.ToDateTime reads slash
                    // dates month first.
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                    // '$' is swapped for '/' before parsing, so a value written MM$dd$yyyy is read
                    // as MM/dd/yyyy. An unparseable value throws FormatException.
                    var dtFrom = Convert.ToDateTime(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_FROM_DATE)).Replace("$", "/"));
                    var dtTo = Convert.ToDateTime(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_TO_DATE)).Replace("$", "/"));
                    var strExchangeCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_EXCHANGE_CODE));
                    var objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ORDER_OTHER_SITEMPLATE_NAME)));
                    // Writes the class-level ManagerVersion. The method is static, so this member
                    // is static too and is shared by every caller; the last request to run sets
                    // it.
                    ManagerVersion = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_INDEX));
                    if (objSITemplate != null)
                    {
                        #region WCF Session
                        int outErrorCode;

                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out outErrorCode))
                        {
                            // The parsed dates and segment go to the query together with terminal,
                            // TM code and exchange code.
                            dtData = Reports.GetTradeHistory(objSITemplate.OMConString, intSegment, dtFrom, dtTo, strTerminalId, strTMCode, strExchangeCode);

                            // The report table and the column table get generic names here, dtData
                            // and dtAllColumns, unlike the report-specific names used by the other
                            // methods.
                            dtData.TableName = "dtData";
                            var dtColumns = CommonMethods.GetNetNetColumns().Copy();
                            dtColumns.TableName = "dtAllColumns";

                            var objData = new DataSet();
                            objData.Tables.Add(dtData.Copy());
                            objData.Tables.Add(dtColumns);
                            webResponse.ResponseObject = objData;
                            webResponse.ResponseStatus = true;
                        }
                        else
                        {
                            webResponse.ResponseStatus = false;
                            webResponse.ResponseCode = outErrorCode;
                        }

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures report NNSL163.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL163");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTradeHistory", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Returns order history filtered by a from/to range, order status, order number, scrip
        /// code, account type and exchange code. Unlike GetTradeHistory, the range arrives as
        /// integers, not dates.
        /// </summary>
        public static WebGenericResponse GetOrderBookHistory(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            DataTable dtData = null;
            try
            {
                var strDecSegments = DecryptData(strRequest);
                var objArgsDictionary = strDecSegments.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objArgsDictionary.Count > 0)
                {
                    var strTerminalId = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TERMINAL_ID));
                    var strTMCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TMCODE));
                    // The segment is parsed here but not passed to the query below.
                    var intSegment = Convert.ToInt32(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_SEGMNET)));
                    // Sets the thread culture to invariant as in GetTradeHistory; the Int32
                    // conversions that follow then parse under that culture, and the setting stays
                    // on the thread.
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                    // Both range bounds must be integer text; non-numeric text throws
                    // FormatException and returns NNSL163.
                    int intFrom = Convert.ToInt32(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_FROM_DATE)));
                    int intTo = Convert.ToInt32(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_TO_DATE)));
                    // Despite the int prefix, order status, order number and scrip code stay
                    // strings and are passed to the query as received.
                    var intOrderStatus = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_ORDER_STATUS));
                    var intOrderNumber = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTS_BUY_ORDER_NUMBER));
                    var intScripCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_REPORTSBCAST_SCRIP_CODE));
                    var strAccountType = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_ACCOUNT_TYPE));
                    var strExchangeCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_EXCHANGE_CODE));
                    var strDFMAllowed = GenericMethods.FindDictionaryVal(objArgsDictionary, "isDfmAdxAllowed");
                    var objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ORDER_OTHER_SITEMPLATE_NAME)));

                    if (objSITemplate != null)
                    {
                        #region WCF Session
                        int outErrorCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out outErrorCode))
                        {
                            // All filters go to the query in one call through the template's OM
                            // connection.
                            dtData = Reports.GetOrderBookHistory(objSITemplate.OMConString, intFrom, intTo, strTerminalId, strTMCode, strAccountType, strExchangeCode, intOrderStatus, intOrderNumber, intScripCode);
                            dtData.TableName = "dtOrderBookHistory";
                            var dtColumns = CommonMethods.GetNetNetColumns().Copy();

                            var objData = new DataSet();
                            objData.Tables.Add(dtData.Copy());
                            objData.Tables.Add(dtColumns);
                            webResponse.ResponseObject = objData;
                            webResponse.ResponseStatus = true;
                        }
                        else
                        {
                            webResponse.ResponseStatus = false;
                            webResponse.ResponseCode = outErrorCode;
                        }

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures report NNSL163 and are logged under the GetTradeHistory label.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL163");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTradeHistory", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// Builds a funds summary string such as "TF=5000|TU=1200|TA=3800" instead of returning a
        /// DataSet. The manager version selects one of two paths: an advanced one that may first
        /// look up a margin segment id, and a standard one. Both post an ACCOUNT_FUNDS request to
        /// the RMS queue and read the funds view only after a YES reply.
        /// </summary>
        public static WebGenericResponse GetFundsSummary(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            try
            {
                string strDecSegments = DecryptData(strRequest);
                // Reset up front, so it stays empty when the template lookup returns null, a
                // branch that sets nothing else.
                webResponse.ResponseString = string.Empty;
                // Splits on Consts.PIPE and Consts.EQUALS instead of literal characters; the
                // missing-'=' and duplicate-key cases behave as in the other methods and return
                // NNSL165.
                var objArgsDictionary = strDecSegments.Split(Consts.PIPE).Select(x => x.Split(Consts.EQUALS)).ToDictionary(y => y[0], y => y[1]);
                if (objArgsDictionary.Count > 0)
                {
                    var strTerminalId = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TERMINAL_ID));
                    var strTMCode = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_TMCODE));
                    var strAccountNumber = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ACCOUNT_NUMBER));
                    var strAccountType = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_ACCOUNT_TYPE));
                    var strManagerVersion = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SERVICE_INDEX));
                    var strSITemplate = GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_ORDER_OTHER_SITEMPLATE_NAME));
                    // Parsed as Int64 and used both in the segment row filter and in the funds
                    // query.
                    var segment = Convert.ToInt64(GenericMethods.FindDictionaryVal(objArgsDictionary, Convert.ToString(Constants.UIO_MSG_SHARED_SEGMENT)));
                    var objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);
                    DataTable dtFunds = new DataTable();
                    if (objSITemplate != null)
                    {
                        #region WCF Session
                        int outErrorCode;
                        // Uses CheckWCFSession, not CheckAndUpdateWCFSession as every other
                        // session-checked method here does.
                        if (NetNetSession.CheckWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out outErrorCode))
                        {
                            StringBuilder objTotalFunds = new StringBuilder();

                            // These start at "0" but are only written into the output when a
                            // matching row is found; a missing row leaves its key out of the
                            // string entirely.
                            string totalFunds = "0";
                            string TotalUtilizedFunds = "0";
                            string balancefunds = "0";

                            // Exact string match on five manager versions; any other value,
                            // including an empty one, takes the standard path below.
                            if (strManagerVersion == "9.1.0.5++" || strManagerVersion == "10.0.0.2" || strManagerVersion == "10.0.0.3" || strManagerVersion=="10.0.0.4" || strManagerVersion=="10.0.0.5")
                            {
                                int inexID = (int)Constants.RMSIndexName.eFundsSummaryAdvanced;
                                // Stays 0 when OCType is ONCALL or when no margin segment row
                                // matches the requested periodicity.
                                long _intSegmentId = 0;
                                if (objSITemplate.OCType != (int)Constants.ONCALL)
                                {
                                    // The segment lookup runs only for templates whose OCType is
                                    // not ONCALL.
                                    var dtMarginSegmentData = Reports.GetSegmentForMarginReport(objSITemplate.OMConString, strTerminalId, strTMCode).DefaultView;
                                    // Keeps rows whose nPeriodicity equals the requested segment;
                                    // for segment 3 the filter text is "nPeriodicity = 3".
                                    dtMarginSegmentData.RowFilter = "nPeriodicity = " + segment + "";
                                    DataTable dtMarginSegment = dtMarginSegmentData.ToTable();
                                    if (dtMarginSegment != null && dtMarginSegment.Rows.Count > 0)
                                    {
                                        // With several matching rows, the first one's
                                        // nMarketSegmentId is used.
                                        _intSegmentId = Convert.ToInt64(dtMarginSegment.Rows[0]["nMarketSegmentId"]);
                                    }
                                }

                                // Passes the advanced index id, the ACCOUNT_FUNDS message id, the
                                // segment id found above (or 0) and the template's OCType.
                                string response = Reports.GenerateRMSQSReqForMarginReport(objSITemplate.OMConString, strTerminalId, strTMCode, strAccountType, strAccountNumber, objSITemplate.RMSMsmqpath, strManagerVersion, inexID, (int)Constants.MSGID.ACCOUNT_FUNDS, _intSegmentId, objSITemplate.OCType);
                                if (response == Constants.YES)
                                {
                                    if (objSITemplate.OCType != (int)Constants.ONCALL)
                                    {
                                        // For non-ONCALL templates the view is read one second
                                        // after the queue request returns YES; ONCALL templates
                                        // read at once.
                                        Thread.Sleep(1000);
                                    }
                                    // The advanced view uses columns sDescription and nTotal,
                                    // while the standard view below uses Description and Total.
                                    dtFunds = Reports.GetAdvancedFundsView(objSITemplate.OMConString, strTerminalId, strTMCode,segment,"");
                                    if (dtFunds != null && dtFunds.Rows.Count > 0)
                                    {
                                        string objfundString = string.Empty;
                                        // Rows are scanned in table order and each matching
                                        // description appends its pair, so the string follows the
                                        // row order. Rows with Total Trading Power Limit 5000,
                                        // Total Utilization 1200 and For Trading 3800, in that
                                        // order, give "TF=5000|TU=1200|TA=3800".
                                        foreach (DataRow dr in dtFunds.Rows)
                                        {
                                            string desc = dr["sDescription"].ToString().Trim();
                                            // Descriptions are trimmed, then compared exactly and
                                            // case-sensitively.
                                            if (desc == "Total Trading Power Limit")
                                            {
                                                totalFunds = Convert.ToString(dr["nTotal"]);
                                                objTotalFunds.Append("TF");
                                                objTotalFunds.Append("=");
                                                objTotalFunds.Append(totalFunds);
                                                objTotalFunds.Append("|");
                                            }
                                            if (desc == "Total Utilization")
                                            {
                                                TotalUtilizedFunds = Convert.ToString(dr["nTotal"]);
                                                objTotalFunds.Append("TU");
                                                objTotalFunds.Append("=");
                                                objTotalFunds.Append(TotalUtilizedFunds);
                                                objTotalFunds.Append("|");
                                            }
                                            // TA gets no trailing pipe, so the string ends cleanly
                                            // only when the For Trading row comes last; a
                                            // duplicate description appends its pair a second
                                            // time.
                                            if (desc == "For Trading")
                                            {
                                                balancefunds = Convert.ToString(dr["nTotal"]);
                                                objTotalFunds.Append("TA");
                                                objTotalFunds.Append("=");
                                                objTotalFunds.Append(balancefunds);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The standard path posts a plain RMS request for ACCOUNT_FUNDS
                                // with no segment id or OCType.
                                string response = Reports.GenerateRMSQSRequest(objSITemplate.OMConString, strTerminalId, strTMCode, strAccountType, strAccountNumber, Convert.ToInt32(Constants.MSGID.ACCOUNT_FUNDS), objSITemplate.RMSMsmqpath, strManagerVersion, "");
                                if (response == Constants.YES)
                                {
                                    // Read straight after a YES reply with no pause, whatever the
                                    // OCType.
                                    dtFunds = Reports.GetFundsView(objSITemplate.OMConString, strTerminalId, strTMCode, segment);
                                    string objfundString = string.Empty;
                                    foreach (DataRow dr in dtFunds.Rows)
                                    {
                                        string desc = dr["Description"].ToString().Trim();
                                        // The standard path takes TF from the Total Deposit row,
                                        // where the advanced path uses Total Trading Power Limit.
                                        if (desc == "Total Deposit")
                                        {
                                            totalFunds = Convert.ToString(dr["Total"]);
                                            objTotalFunds.Append("TF");
                                            objTotalFunds.Append("=");
                                            objTotalFunds.Append(totalFunds);
                                            objTotalFunds.Append("|");
                                        }
                                        if (desc == "Total Utilization")
                                        {
                                            TotalUtilizedFunds = Convert.ToString(dr["Total"]);
                                            objTotalFunds.Append("TU");
                                            objTotalFunds.Append("=");
                                            objTotalFunds.Append(TotalUtilizedFunds);
                                            objTotalFunds.Append("|");
                                        }
                                        if (desc == "For Trading")
                                        {
                                            balancefunds = Convert.ToString(dr["Total"]);
                                            objTotalFunds.Append("TA");
                                            objTotalFunds.Append("=");
                                            objTotalFunds.Append(balancefunds);
                                        }
                                    }
                                }
                            }
                            // Status is true whenever the session check passed, even if the queue
                            // reply was not YES or no row matched; in that case the string is
                            // empty.
                            webResponse.ResponseStatus = true;
                            webResponse.ResponseString = objTotalFunds.ToString();
                        }
                        else
                        {
                            webResponse.ResponseStatus = false;
                            webResponse.ResponseCode = outErrorCode;
                        }

                        #endregion
                    }
                }
            }
            catch (Exception e)
            {
                // Failures report NNSL165 and replace whatever partial string had been set.
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL165");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetFundsSummary", e);
            }
            return webResponse;
        }
    }
}
