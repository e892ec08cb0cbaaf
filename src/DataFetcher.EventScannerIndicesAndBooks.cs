/*
 * Serves web requests for event-scanner alerts, query stamps, password checks, index data and
 * trade and order books, each wrapping its result in a WebGenericResponse. Most methods decrypt
 * the request with DecryptData, read values by numeric field id, and resolve an SITemplate from
 * the template code; that template's connection strings are passed down to the data layer. A
 * NetNetSession check must pass before any data call, and when it fails the session result code is
 * usually copied into ResponseCode. Exceptions are caught and turned into ResponseStatus false,
 * usually with an error log entry and a message or message code. The two order-book methods also
 * write the class-level ManagerVersion member, so that value is shared across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using FT.GenericBL;
using FT.DataAccessBL;
using NZipLib;
using FT.GenericDBManipulation;

using Newtonsoft.Json;
using eBuzzBL;
using System.Web;
using System.Collections;
using FT.Web.UserSession;
using System.Runtime.Serialization.Json;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using FT.TradingBL;

using FT.Constant;
using System.Web.Services;
using NetNetSL;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Registers event-scanner conditions for a user. It first stores the condition through
        /// SetAlerts.SetEventScannerConditions on the profile database, then saves the alert query
        /// on the OM database, and only when the first step reports success.
        /// </summary>
        public static WebGenericResponse SetEventScannerConditions(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oResponse = new WebGenericResponse();

            try
            {
                // Every field below is read from the decrypted text, so an encrypted request that
                // fails to decrypt ends in the catch block.
                string strDencRequest = DecryptData(strRequest);

                string strQueryId = CommonMethods.FindVal(strDencRequest, (int)Constants.FieldId.QUERY_ID);
                string strUid = CommonMethods.FindVal(strDencRequest, (int)Constants.FieldId.UID);
                string strTemplateCode = CommonMethods.FindVal(strDencRequest, (int)Constants.FieldId.TEMPLATE_CODE);
                string strInitiatorType = CommonMethods.FindVal(strDencRequest, (int)Constants.FieldId.INITRTYPE);
                string strInitiatorId = CommonMethods.FindVal(strDencRequest, ((int)Constants.FieldId.INITRID).ToString());
                string strMiscDispName = CommonMethods.FindVal(strDencRequest, (int)Constants.FieldId.MISC_DISP_NAME);
                // Convert.ToSByte accepts only -128 to 127, so a larger or non-numeric "Modes
                // Allowed" value throws and the request fails through the catch.
                short nMode = Convert.ToSByte(CommonMethods.FindVal(strDencRequest, "Modes Allowed"));
                // The query stamp is the current date in the server culture's short format
                // followed by the user id. The same stamp goes to both SetAlerts calls, so they
                // are tied to one stamp.
                string strQueryStamp = DateTime.Now.ToShortDateString() + strUid;
                Dictionary<string, string> dDictParameters = new Dictionary<string, string>();
                string strCondition = CommonMethods.FindVal(strDencRequest, "CONDITION");

                User oUser = new User(strInitiatorType, strInitiatorId, strUid);

                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateCode);
                int rCode = 0;
                // rCode starts at 0 so the else branch still has a value to report when the
                // template lookup returns null and the session check is skipped.
                if (oSiTemplate != null && NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out rCode))
                {
                    // When ALERT_ENGINE is 1, nothing is stored and ResponseStatus is not set in
                    // this method.
                    if (ConfigManager.ALERT_ENGINE != 1)
                    {
                        SetAlerts oSetAlerts = new SetAlerts();
                        // The result's ResponseString is passed to the save step below, so the
                        // save depends on this call's output and not only on its status.
                        GenericResponse oGenericResponse = oSetAlerts.SetEventScannerConditions(oSiTemplate.OCProfileDBConString, strQueryId, strUid, strInitiatorType, strInitiatorId, strMiscDispName, nMode, strQueryStamp, strCondition);
                        if (oGenericResponse.ResponseStatus)
                        {
                            // Both strQueryId and nMode are converted again here. A non-numeric
                            // query id throws at this point, after the conditions were already set
                            // by the previous call.
                            oSetAlerts.SaveEventScannerAlertQueries(oSiTemplate.OMConString, strUid, strCondition, oGenericResponse.ResponseString, strQueryStamp, Convert.ToInt32(strQueryId), Convert.ToInt16(nMode));
                            oResponse.ResponseStatus = true;
                        }
                    }
                }
                else
                {
                    // This branch covers two cases: a missing template, which leaves rCode at 0,
                    // and a failed session check, which reports the session's code.
                    oResponse.ResponseStatus = false;
                    oResponse.ResponseCode = rCode;
                }
            }
            catch (Exception p_oException)
            {
                // The full exception text, stack trace included, is added to the response messages
                // that go back to the caller.
                oResponse.Messages.Add(p_oException.ToString());
                oResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SetEventScannerConditions", p_oException);
            }
            return oResponse;
        }

        /// <summary>
        /// Returns the stored event-scanner conditions for a user as JSON. The dataset goes to
        /// ResponseString, and any non-empty ResponseString from the data layer is serialized into
        /// ResponseObject.
        /// </summary>
        public static WebGenericResponse GetEventScannerConditions(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResp = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string strUid = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.UID);
                string strTemplateCode = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.TEMPLATE_CODE);
                string strInitiatorType = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.INITRTYPE);
                string strInitiatorId = CommonMethods.FindValue(strDencRequest, ((int)Constants.FieldId.INITRID).ToString());
                string strMiscDispName = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.MISC_DISP_NAME);
                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateCode);
                int rCode;
                // When the template is null or the session check fails there is no else branch, so
                // the response comes back with its default values and no ResponseCode.
                if (oSiTemplate != null && NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out  rCode))
                {
                    GenericResponse oGenericResponse = new SetAlerts().GetEventScannerConditions(strUid, oSiTemplate.OMConString);
                    // The dataset is turned into JSON text before it is returned, so callers read
                    // a string and not a DataSet.
                    objResp.ResponseString = CommonMethods.GetJSONString(oGenericResponse.ResponseDataset);
                    // ResponseObject is filled only when the data layer returned a non-empty
                    // string. Otherwise it keeps its default value.
                    if (!String.IsNullOrEmpty(oGenericResponse.ResponseString))
                    {
                        objResp.ResponseObject = CommonMethods.GetJSONString(oGenericResponse.ResponseString);
                    }
                    // The status comes from the data layer, so a session that passes can still
                    // report false.
                    objResp.ResponseStatus = oGenericResponse.ResponseStatus;
                }
            }
            catch (Exception p_oException)
            {
                objResp.Messages.Add(p_oException.ToString());
                objResp.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetEventScannerConditions", p_oException);
            }
            return objResp;
        }

        /// <summary>
        /// Stops the event scanner for a user on the OM database and returns the data layer's
        /// status and string unchanged. A missing template or a failed session check leaves the
        /// response at its defaults.
        /// </summary>
        public static WebGenericResponse StopEventScanner(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oResponse = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string strUid = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.UID);
                string strTemplateCode = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.TEMPLATE_CODE);
                string strInitiatorType = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.INITRTYPE);
                string strInitiatorId = CommonMethods.FindValue(strDencRequest, ((int)Constants.FieldId.INITRID).ToString());
                string strMiscDispName = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.MISC_DISP_NAME);
                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateCode);
                int rCode;
                if (oSiTemplate != null && NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out rCode))
                {
                    // Initiator type, initiator id and display name are forwarded so the data
                    // layer can identify who issued the stop.
                    GenericResponse oGenericResponse = new SetAlerts().StopEventScanner(oSiTemplate.OMConString, strUid, strInitiatorType, strInitiatorId, strMiscDispName);
                    oResponse.ResponseStatus = oGenericResponse.ResponseStatus;
                    oResponse.ResponseString = oGenericResponse.ResponseString;
                }
            }
            catch (Exception p_oException)
            {
                oResponse.Messages.Add(p_oException.ToString());
                oResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetEventScannerConditions", p_oException);
            }
            return oResponse;
        }

        /// <summary>
        /// Returns a map from query stamp id to query id for a user, read from the
        /// stp_GetQueryStampIds stored procedure. The remarks parameter is passed to the procedure
        /// as its first argument.
        /// </summary>
        public static WebGenericResponse GetQueryStampIds(string strRequest, string remarks, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResp = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string strModes = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.MODES);
                string strQueryId = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.QUERY_ID);
                string strUid = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.UID);
                string strTemplateCode = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.TEMPLATE_CODE);
                // Unlike the other methods, the session token is taken from the SESSIONID field
                // inside the request and not from a token parameter.
                string sessionId = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.SESSIONID);
                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateCode);
                if (oSiTemplate != null)
                {
                    int rCode;
                    // The request's EncOCToken flag is still applied to this session id.
                    if (NetNetSession.CheckAndUpdateWCFSession(sessionId, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out  rCode))
                    {
                        string conn = oSiTemplate.OMConString;
                        Dictionary<string, string> dicQueryStampIds = new Dictionary<string, string>();
                        Database GSConnString = DatabaseFactory.CreateDatabase(conn, true);
                        // Enterprise Library passes the object array to the stored procedure's
                        // parameters by position, so the order remarks then user id must match the
                        // procedure.
                        DataSet ds = GSConnString.ExecuteDataSet("stp_GetQueryStampIds", new object[] { remarks, strUid });
                        // An empty first table leaves ResponseDictionary and SucessRecords unset.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // SucessRecords counts raw rows, including rows whose stamp id
                            // repeats, so it can be larger than the dictionary. For example, rows
                            // (A,1), (A,2), (B,3) give a count of 3 but two entries.
                            objResp.SucessRecords = ds.Tables[0].Rows.Count;
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                // Only the first query id seen for a stamp id is kept. With the
                                // rows above, the map is A to 1 and B to 3.
                                if (!dicQueryStampIds.Keys.Contains(row["QueryStampId"].ToString()))
                                    dicQueryStampIds.Add(row["QueryStampId"].ToString(), row["QueryId"].ToString());
                            }
                            objResp.ResponseDictionary = dicQueryStampIds;
                        }
                    }
                    else
                    {
                        objResp.ResponseStatus = false;
                        objResp.ResponseCode = rCode;
                    }
                }
            }
            catch (Exception)
            {
                // The exception is swallowed without a log entry or message, so a failure shows
                // only as ResponseStatus false.
                objResp.ResponseStatus = false;
            }
            return objResp;
        }

        /// <summary>
        /// Checks a user's password after a session check. The session check's outcome goes to
        /// ResponseString ("true" or "false") and the password result goes to ResponseStatus.
        /// </summary>
        public static WebGenericResponse AuthenticateUserPassword(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWebGenericResponse = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string strUserType = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.LEVEL);
                string strTemplateCode = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.TEMPLATE_CODE);
                string strPwd = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.PWD);
                string strUserId = CommonMethods.FindValue(strDencRequest, ((int)Constants.FieldId.UID).ToString());
                string strBranchId = CommonMethods.FindValue(strDencRequest, ((int)Constants.FieldId.BRANCHID).ToString());
                bool isEncryptedPwd = false;
                // The "Encrypted Pwd" flag is optional. If it is absent or empty, the password is
                // used as received.
                string encryptedPwd = CommonMethods.FindValue(strDencRequest, "Encrypted Pwd");
                if (string.IsNullOrEmpty(encryptedPwd) == false)
                {
                    // Convert.ToBoolean accepts only "true" or "false" (in any case). A value such
                    // as "1" throws and ends in the catch with ResponseString "false".
                    isEncryptedPwd = Convert.ToBoolean(encryptedPwd);
                }
                if(isEncryptedPwd)
                {
                    // The "::" and "**" sequences in the received password are turned back into
                    // "/" and "=" before decryption. Both replacements must run before the
                    // Decryption call so it sees the restored text.
                    strPwd = strPwd.Replace("::", "/");
                    strPwd = strPwd.Replace("**", "=");
                    strPwd = FT.TradingBL.CommonMethods.Decryption(strPwd, 512);
                }
                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateCode);
                if (oSiTemplate != null)
                {
                    int rCode;
                    // The token is checked through the instance-aware session method, and the
                    // product details string it hands back through its out parameter is what
                    // reaches AuthenticateUserPassword.
                    string strProductDetails = ReqProduct == Constants.RequestProduct.ETWEB ? "Net.NetHT" : "Net.Net+";
                    if (NetNetSession.CheckAndUpdateWCFSessionWithInstanceId(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out  rCode, out strProductDetails))
                    {
                        // The session check above received the token in its encrypted form
                        // together with the flag. Only the authentication call gets the decrypted
                        // token.
                        if (EncOCToken)
                        {
                            strOCToken = FT.TradingBL.CommonMethods.DecryptionOCToken(strOCToken, 4096);
                        }
                        // The last two arguments, false and an empty string, are fixed for every
                        // call from this method.
                        oWebGenericResponse.ResponseStatus = User.AuthenticateUserPassword(strUserId, strBranchId, strPwd, strUserType, oSiTemplate.OCProfileDBConString, strOCToken, strProductDetails, false, "");
                        // "true" here only means the session passed. The authentication result
                        // itself is in ResponseStatus.
                        oWebGenericResponse.ResponseString = "true";
                    }
                    else
                    {
                        // On a failed session check, ResponseStatus is not set here, so callers
                        // should read ResponseString and ResponseCode.
                        oWebGenericResponse.ResponseString = "false";
                        oWebGenericResponse.ResponseCode = rCode;
                    }
                }

            }
            catch (Exception p_oException)
            {
                // A null template skips both branches, so this catch and the session-failure
                // branch are the only paths that set ResponseString to "false".
                oWebGenericResponse.Messages.Add(p_oException.ToString());
                oWebGenericResponse.ResponseString = "false";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "AuthenticateUserPasswordForSL", p_oException);
            }
            return oWebGenericResponse;
        }

        /// <summary>
        /// Returns index master information as a string from the profile database. The request is
        /// parsed into a field-id dictionary instead of being read with FindValue.
        /// </summary>
        public static WebGenericResponse GetIndexInfoDetails(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWebGenericResponse = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                // Any token that splits into fewer parts than the RequestParam indices need makes
                // the indexing throw. A repeated field id makes ToDictionary throw. Both cases end
                // in the catch with message NNSL151.
                string[] requestTokens = strDencRequest.Split(new char[] { ConstantsBase.REQUEST_FIELD_DELIMITER }); //|
                Dictionary<string, string> dicRequest = requestTokens.Select(x => x.Split(new char[] { ConstantsBase.REQUEST_PARAM_DELIMITER }))//=
                                      .ToDictionary(y => y[(int)RequestParam.FIELD_ID], y => y[(int)RequestParam.VALUE]);
                // The template code is looked up in the parsed dictionary by its numeric field id
                // written as a string.
                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.TEMPLATE_CODE).ToString()));
                int rCode;
                // The token is always checked as not encrypted, because this method has no
                // EncOCToken parameter.
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, false, ReqProduct, strOCTransactionId, out rCode))
                {
                    oWebGenericResponse.ResponseString = FT.TradingBL.CommonMethods.GetIndexInfoMaster(oSiTemplate.OCProfileDBConString);
                }
                else
                {
                    oWebGenericResponse.ResponseStatus = false;
                    oWebGenericResponse.ResponseCode = rCode;
                }
            }
            catch (Exception p_oException)
            {
                oWebGenericResponse.ResponseStatus = false;
                // On failure, ResponseString holds the text for message code NNSL151 instead of
                // data.
                oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL151");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetIndexInfoDetails", p_oException);
            }

            return oWebGenericResponse;
        }


        /// <summary>
        /// Returns indices data for a filter type from the transaction database as a string. It
        /// shares the NNSL151 failure message with GetIndexInfoDetails, and its log entry is
        /// written under that method's name.
        /// </summary>
        public static WebGenericResponse GetMoreAndGlobalIndexInfoDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWebGenericResponse = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string strTemplateCode = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.TEMPLATE_CODE);
                string strFilter = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.FILTER_TYPE);
                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateCode);
                int rCode;
                // The template is not null-checked here. Whatever happens with a null template
                // inside the session check or on the connection-string access decides the outcome,
                // and an exception there lands in the catch.
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out rCode))
                {
                    // The filter value is passed through unchanged, and an empty FILTER_TYPE
                    // reaches the data layer as empty.
                    oWebGenericResponse.ResponseString = FT.TradingBL.ExchangeManager.GetIndicesData(strFilter, oSiTemplate.OCTransactionDBConString);
                }
                else
                {
                    oWebGenericResponse.ResponseStatus = false;
                    oWebGenericResponse.ResponseCode = rCode;
                }
            }
            catch (Exception p_oException)
            {
                oWebGenericResponse.ResponseStatus = false;
                oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL151");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetIndexInfoDetails", p_oException);
            }

            return oWebGenericResponse;
        }


        /// <summary>
        /// Saves indices data for a user into the transaction database and returns the data layer's
        /// string result. Failures report message NNSL201.
        /// </summary>
        public static WebGenericResponse SaveMoreAndGlobalIndexInfoDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWebGenericResponse = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string strTemplateCode = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.TEMPLATE_CODE);
                string strUID = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.UID);
                string sInputData = CommonMethods.FindValue(strDencRequest, (int)Constants.FieldId.INDICESDATA);
                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateCode);
                int rCode;
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out rCode))
                {
                    // Every "$" in the payload becomes "|" before the insert. For example, "a$b$c"
                    // is stored as "a|b|c".
                    sInputData = sInputData.Replace("$", "|");
                    // The user id is passed as text, so no numeric conversion can fail at this
                    // point.
                    oWebGenericResponse.ResponseString = FT.TradingBL.ExchangeManager.InsertIndicesData(strUID, oSiTemplate.OCTransactionDBConString, sInputData);
                }
                else
                {
                    oWebGenericResponse.ResponseStatus = false;
                    oWebGenericResponse.ResponseCode = rCode;
                }
            }
            catch (Exception p_oException)
            {
                oWebGenericResponse.ResponseStatus = false;
                oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL201");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveMoreAndGlobalIndexInfoDetails", p_oException);
            }
            return oWebGenericResponse;
        }

        /// <summary>
        /// Returns index details together with the column catalog as a two-table DataSet. It takes
        /// the template id directly instead of an encrypted request.
        /// </summary>
        public static WebGenericResponse GetIndexDetails(string strTemplateId, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWebGenericResponse = new WebGenericResponse();
            try
            {
                // No null check is made on the template before it is handed to the session check.
                SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                int rCode;
                // The token is always treated as unencrypted here.
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, false, ReqProduct, strOCTransactionId, out rCode))
                {
                    DataTable dtIndices = null;
                    // Index details are read without any connection string or user argument, so
                    // every caller gets the same table.
                    dtIndices = Reports.GetIndexDetails();
                    dtIndices.TableName = "dtIndexDetails";
                    // Both tables are copied before being added, because a DataTable that already
                    // belongs to a DataSet cannot be added to another one. The copy keeps the
                    // "dtIndexDetails" name set just above.
                    DataTable dtNetNetColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                    DataSet dsData = new DataSet();
                    dsData.Tables.Add(dtIndices.Copy());
                    dsData.Tables.Add(dtNetNetColumns);
                    oWebGenericResponse.ResponseObject = dsData;
                    oWebGenericResponse.ResponseStatus = true;
                }
                else
                {
                    // No ResponseCode is set on a failed session check, so callers see only
                    // ResponseStatus false.
                    oWebGenericResponse.ResponseStatus = false;
                }
            }
            catch (Exception p_oException)
            {
                oWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetIndexDetails", p_oException);
            }
            return oWebGenericResponse;
        }

        /// <summary>
        /// Builds the trade book DataSet with three tables in this order: the trade rows
        /// ("dtData"), the catalog rows describing those columns ("dtAllColumns"), and the
        /// visible-column list ("dtAssignedColumns"). Failures report message NNSL145.
        /// </summary>
        public static WebGenericResponse GetTradeBook(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProductBracketOrder, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWebGenericResponse = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string[] requestTokens = strDencRequest.Split(new char[] { ConstantsBase.REQUEST_FIELD_DELIMITER });
                Dictionary<string, string> dicRequest = requestTokens.Select(x => x.Split(new char[] { ConstantsBase.REQUEST_PARAM_DELIMITER }))
                                      .ToDictionary(y => y[(int)RequestParam.FIELD_ID], y => y[(int)RequestParam.VALUE]);
                // Split always yields at least one token, so this check only stops an empty
                // dictionary when parsing produced none.
                if (dicRequest.Count > 0)
                {
                    string strUserId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.UID).ToString());
                    string strAdvisorId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ADVISOR_ID).ToString());
                    string strDealerId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.BRANCHID).ToString());
                    string strParticipantCode = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.PART_CODE).ToString());
                    string strUserType = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.LEVEL).ToString());
                    string strTemplateCode = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.TEMPLATE_CODE).ToString());
                    // One ALL_CLIENT value chooses the mode. "1" sets all-client, "5" sets the MF
                    // flag and "6" sets the Frm flag. Any other value leaves all three false.
                    bool bAllClient = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "1";
                    bool isMF = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "5";
                    bool isFrm = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "6";
                    bool isProSetup = false;
                    // Exchange login, trading location and order remarks are fixed at "0". The
                    // bracket code and manager versions come from the request.
                    string exchangeLogin = "0", tradingLocation = "0", OrderRemarks = "0", bracketCode = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.BRACKET_CODE).ToString()), ManagerVersions = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.MANAGER_VERSION).ToString());
                    SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(strTemplateCode);
                    // MF mode also forces the all-client flag on, so "5" behaves as all-client
                    // plus the MF column override below.
                    if (isMF)
                    {
                        bAllClient = isMF;
                    }
                    if (oSiTemplate != null)
                    {
                        int rCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out rCode))
                        {
                            // User id, advisor id and bracket code go through Convert.ToInt32, so
                            // any of them being empty or non-numeric throws and returns NNSL145.
                            DataSet ds = Reports.GetTradeBook(oSiTemplate.OCProfileDBConString, oSiTemplate.OCTransactionDBConString, strUserType, Convert.ToInt32(strUserId), Convert.ToInt32(strAdvisorId), strDealerId, strParticipantCode, isProSetup, ManagerVersions, exchangeLogin, tradingLocation, Convert.ToInt32(bracketCode), OrderRemarks, true, bAllClient, isFrm);
                            DataTable dtNetNetColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            // Table 0 holds the rows and table 2 holds the assigned-column string.
                            // Table 1 is not used by this method.
                            DataTable dtTableData = ds.Tables[0].Copy();
                            dtTableData.TableName = "dtData";
                            // The assigned-column table is a copy, so the MF and Frm overrides
                            // below change only the returned table.
                            DataTable dtAssignedColumns = ds.Tables[2].Copy();
                            dtAssignedColumns.TableName = "dtAssignedColumns";
                            // MF and Frm modes replace the assigned-column string in the first row
                            // with a fixed pipe-separated list of column ids. The other modes keep
                            // what the data layer returned.
                            if (isMF)
                            {
                                if (dtAssignedColumns != null && dtAssignedColumns.Rows.Count > 0)
                                {
                                    dtAssignedColumns.Rows[0]["AssignedColumns"] = "1111|18|12|14|11|368|25|71";
                                }
                            }
                            else if (isFrm)
                            {
                                if (dtAssignedColumns != null && dtAssignedColumns.Rows.Count > 0)
                                {
                                    dtAssignedColumns.Rows[0]["AssignedColumns"] = "1|25|43|31|32|33|34|35|71|18|28|11|12|14|368|905|906|5040|424|430|5000|7|72|1111";
                                }
                            }
                            // The catalog filter matches each catalog row's sColumnId against the
                            // data table's column names.
                            string[] columns = dtTableData.Columns.Cast<DataColumn>().Select(s => s.ColumnName).ToArray();
                            // If data columns are "1", "25" and "x" and the catalog holds ids "1",
                            // "25" and "99", only rows 1 and 25 are kept. If nothing matches,
                            // CopyToDataTable throws and the call fails with NNSL145.
                            DataTable dtAllColumns = dtNetNetColumns.AsEnumerable().Where(r => columns.Any(id => id == r.Field<string>("sColumnId"))).CopyToDataTable();
                            dtAllColumns.TableName = "dtAllColumns";
                            // Clients read the tables by position or name, so the order data,
                            // catalog, assigned columns must be preserved.
                            DataSet dsData = new DataSet();
                            dsData.Tables.Add(dtTableData);
                            dsData.Tables.Add(dtAllColumns);
                            dsData.Tables.Add(dtAssignedColumns);
                            oWebGenericResponse.ResponseObject = dsData;
                            oWebGenericResponse.ResponseStatus = true;

                        }
                        else
                        {
                            oWebGenericResponse.ResponseStatus = false;
                            oWebGenericResponse.ResponseCode = rCode;
                        }

                    }

                }
                else
                {
                    // This message is shown when the parsed request is empty, and the catch below
                    // uses the same one.
                    oWebGenericResponse.ResponseStatus = false;
                    oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL145");
                }
            }
            catch (Exception ex)
            {
                oWebGenericResponse.ResponseStatus = false;
                oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL145");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTradeBook", ex);
            }

            return oWebGenericResponse;
        }


        /// <summary>
        /// Builds the order book DataSet with the same three-table layout as the trade book. It
        /// also rewrites the assigned-column list to add column 250 in front of 12. Failures report
        /// message NNSL146.
        /// </summary>
        public static WebGenericResponse GetOrderBook(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProductBracketOrder, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWebGenericResponse = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string[] requestTokens = strDencRequest.Split(new char[] { ConstantsBase.REQUEST_FIELD_DELIMITER });
                Dictionary<string, string> dicRequest = requestTokens.Select(x => x.Split(new char[] { ConstantsBase.REQUEST_PARAM_DELIMITER }))
                                      .ToDictionary(y => y[(int)RequestParam.FIELD_ID], y => y[(int)RequestParam.VALUE]);
                if (dicRequest.Count > 0)
                {

                    string strUserId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.UID).ToString());
                    string strAdvisorId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ADVISOR_ID).ToString());
                    string strDealerId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.BRANCHID).ToString());
                    string strParticipantCode = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.PART_CODE).ToString());
                    string strUserType = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.LEVEL).ToString());
                    string strClientId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.CLIENTID).ToString());
                    bool bAllClient = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "1";
                    bool isMF = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "5";
                    bool isFrm = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "6";
                    bool isProSetup = false;
                    string bracketCode = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.BRACKET_CODE).ToString()), ManagerVersions = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.MANAGER_VERSION).ToString());
                    // This writes the class-level ManagerVersion member from a static method, so
                    // the value is shared by every caller and the last request wins.
                    ManagerVersion = ManagerVersions;
                    string strFilterCode = "0";
                    string strManagerType = "0";
                    string strAssetClass = "0";
                    string isStrategy = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.QUERYSTAMPID).ToString());
                    // The QUERYSTAMPID field must be numeric, because an empty or non-numeric
                    // value throws here and the whole request returns NNSL146.
                    long gorderno = Convert.ToInt64(isStrategy);
                    SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.TEMPLATE_CODE).ToString()));
                    // As in the trade book, MF mode ("5") also switches on the all-client flag.
                    if (isMF)
                    {
                        bAllClient = isMF;
                    }
                    if (oSiTemplate != null)
                    {
                        DataSet ds = null;
                        int rCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out rCode))
                        {
                            // The bracket-order product is forwarded to the data layer, and the
                            // filter code, manager type and asset class are fixed at "0".
                            ds = Reports.GetOrderBook(oSiTemplate.OCProfileDBConString, oSiTemplate.OCTransactionDBConString, strUserType, Convert.ToInt32(strUserId), Convert.ToInt32(strAdvisorId), strDealerId, strParticipantCode, strClientId, isProSetup, ManagerVersions, strFilterCode, strManagerType, Convert.ToInt32(bracketCode), strAssetClass, true, bAllClient, isFrm, ReqProductBracketOrder);
                            DataTable dtNetNetColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            DataTable dtTableData = ds.Tables[0].Copy();
                            dtTableData.TableName = "dtData";
                            string strAssignCols = string.Empty;
                            string[] columns = dtTableData.Columns.Cast<DataColumn>().Select(s => s.ColumnName).ToArray();
                            // Only catalog rows whose sColumnId names a data column are kept. No
                            // match at all makes CopyToDataTable throw.
                            DataTable dtAllColumns = dtNetNetColumns.AsEnumerable().Where(r => columns.Any(id => id == r.Field<string>("sColumnId"))).CopyToDataTable();
                            dtAllColumns.TableName = "dtAllColumns";
                            // The first cell of table 2 holds the assigned-column string. When
                            // table 2 is empty, strAssignCols stays empty.
                            if (ds.Tables[2].Rows.Count > 0)
                            {
                                strAssignCols = ds.Tables[2].Rows[0][0].ToString();
                                // "250" is placed in front of column 12. For example, "1|12|14"
                                // becomes "1|250|12|14". If "|12" is not found but "12|" is, as in
                                // "12|14", the result is "250|12|14".
                                if (strAssignCols.IndexOf("|12") != -1)
                                {
                                    strAssignCols = strAssignCols.Replace("|12", "|250|12");
                                }
                                else if (strAssignCols.IndexOf("12|") != -1)
                                {

                                    strAssignCols = strAssignCols.Replace("12|", "250|12|");
                                }
                            }
                            // Clone copies only the schema, so the returned table always has
                            // exactly one row holding the adjusted string. Table 2 must have an
                            // "AssignedColumns" column for the assignment below to work.
                            DataTable dtAssignedColumns = ds.Tables[2].Clone();
                            dtAssignedColumns.TableName = "dtAssignedColumns";
                            DataRow dr1 = dtAssignedColumns.NewRow();
                            dr1["AssignedColumns"] = strAssignCols;
                            dtAssignedColumns.Rows.Add(dr1);
                            DataSet dtFormattedData = new DataSet();
                            dtFormattedData.Tables.Add(dtTableData);
                            dtFormattedData.Tables.Add(dtAllColumns);
                            dtFormattedData.Tables.Add(dtAssignedColumns);

                            // These overrides run after the table was added to the DataSet. They
                            // still take effect because the DataSet holds the same table object.
                            if (isMF)
                            {
                                if (dtAssignedColumns != null && dtAssignedColumns.Rows.Count > 0)
                                {
                                    dtAssignedColumns.Rows[0]["AssignedColumns"] = "1111|18|11|12|14|15|20|368";
                                }
                            }
                            else if (isFrm)
                            {
                                if (dtAssignedColumns != null && dtAssignedColumns.Rows.Count > 0)
                                {
                                    dtAssignedColumns.Rows[0]["AssignedColumns"] = "1|12|13|14|15|16|18|19|20|28|31|32|33|34|35|43|368|901|903|904|5040|1111|57|7000|7001|383|7008";
                                }
                            }
                            // Unlike the trade book, the assigned-column row is always rebuilt
                            // here rather than copied, so the 250 insertion applies to every mode
                            // except MF and Frm, which overwrite it.
                            oWebGenericResponse.ResponseObject = dtFormattedData;
                            oWebGenericResponse.ResponseStatus = true;
                        }
                        else
                        {
                            oWebGenericResponse.ResponseStatus = false;
                            oWebGenericResponse.ResponseCode = rCode;
                        }

                    }
                }
                else
                {
                    oWebGenericResponse.ResponseStatus = false;
                    oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL146");
                }
            }
            catch (Exception p_oException)
            {
                oWebGenericResponse.ResponseStatus = false;
                oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL146");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetOrderBook", p_oException);
            }

            return oWebGenericResponse;
        }
        /// <summary>
        /// Returns the order book as a single formatted table whose numeric column ids are renamed
        /// to readable names from the column catalog. It parses the request and checks the session
        /// the same way as GetOrderBook.
        /// </summary>
        public static WebGenericResponse GetOrderBookNew(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProductBracketOrder, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oWebGenericResponse = new WebGenericResponse();
            try
            {
                string strDencRequest = DecryptData(strRequest);
                string[] requestTokens = strDencRequest.Split(new char[] { ConstantsBase.REQUEST_FIELD_DELIMITER });
                Dictionary<string, string> dicRequest = requestTokens.Select(x => x.Split(new char[] { ConstantsBase.REQUEST_PARAM_DELIMITER }))
                                      .ToDictionary(y => y[(int)RequestParam.FIELD_ID], y => y[(int)RequestParam.VALUE]);
                if (dicRequest.Count > 0)
                {

                    string strUserId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.UID).ToString());
                    string strAdvisorId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ADVISOR_ID).ToString());
                    string strDealerId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.BRANCHID).ToString());
                    string strParticipantCode = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.PART_CODE).ToString());
                    string strUserType = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.LEVEL).ToString());
                    string strClientId = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.CLIENTID).ToString());
                    bool bAllClient = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "1";
                    bool isMF = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "5";
                    bool isFrm = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.ALL_CLIENT).ToString()) == "6";
                    bool isProSetup = false;
                    string bracketCode = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.BRACKET_CODE).ToString()), ManagerVersions = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.MANAGER_VERSION).ToString());
                    // Like GetOrderBook, this updates the shared class-level ManagerVersion
                    // member.
                    ManagerVersion = ManagerVersions;
                    string strFilterCode = "0";
                    string strManagerType = "0";
                    string strAssetClass = "0";
                    string isStrategy = GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.QUERYSTAMPID).ToString());
                    long gorderno = Convert.ToInt64(isStrategy);
                    SITemplate oSiTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dicRequest, ((int)Constants.FieldId.TEMPLATE_CODE).ToString()));
                    if (isMF)
                    {
                        bAllClient = isMF;
                    }
                    if (oSiTemplate != null)
                    {
                        DataSet ds = null;
                        int rCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSiTemplate, EncOCToken, ReqProduct, strOCTransactionId, out rCode))
                        {
                            // A separate data-layer call, GetOrderBookNew, supplies the rows. Its
                            // arguments are the same as in GetOrderBook.
                            ds = Reports.GetOrderBookNew(oSiTemplate.OCProfileDBConString, oSiTemplate.OCTransactionDBConString, strUserType, Convert.ToInt32(strUserId), Convert.ToInt32(strAdvisorId), strDealerId, strParticipantCode, strClientId, isProSetup, ManagerVersions, strFilterCode, strManagerType, Convert.ToInt32(bracketCode), strAssetClass, true, bAllClient, isFrm, ReqProductBracketOrder);
                            DataTable dtNetNetColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            DataTable dtTableData = ds.Tables[0].Copy();
                            dtTableData.TableName = "dtData";
                            DataTable dtFormatedTable = new DataTable();
                            // Rows are formatted with the "OB" mode before the columns are
                            // renamed, so the rename acts on the formatted table's columns.
                            dtFormatedTable = CommonMethods.GetFormatedRecoreds(dtTableData, "OB");
                            // The map goes from catalog sColumnId to sColumnName. A repeated
                            // sColumnId makes Hashtable.Add throw, and the call returns NNSL146.
                            Hashtable h = new Hashtable();
                            for (int i = 0; i < dtNetNetColumns.Rows.Count; i++)
                            {
                                h.Add(dtNetNetColumns.Rows[i]["sColumnId"], dtNetNetColumns.Rows[i]["sColumnName"]);
                            }
                            for (int i = 0; i < dtFormatedTable.Columns.Count; i++)
                            {
                                // A column is renamed only if its name is all digits, is present
                                // in the catalog and is not "71". Column "71" and any non-numeric
                                // names keep their original names.
                                if (dtFormatedTable.Columns[i].ColumnName.All(char.IsDigit) && h.ContainsKey(dtFormatedTable.Columns[i].ColumnName) && dtFormatedTable.Columns[i].ColumnName != "71")
                                {
                                    // Spaces, dots and slashes are removed from the catalog name.
                                    // For example, a catalog name "Order No." becomes "OrderNo".
                                    // If two columns end up with the same name, the rename throws
                                    // and the call returns NNSL146.
                                    dtFormatedTable.Columns[i].ColumnName = h[dtFormatedTable.Columns[i].ColumnName].ToString().Replace(" ", string.Empty).Replace(".","").Replace("/","");
                                }
                            }



                            // Only the formatted table is returned. The catalog and
                            // assigned-column tables that GetOrderBook adds are left out.
                            DataSet dtFormattedData = new DataSet();
                            dtFormattedData.Tables.Add(dtFormatedTable);
                            oWebGenericResponse.ResponseObject = dtFormattedData;
                            oWebGenericResponse.ResponseStatus = true;
                        }
                        else
                        {
                            oWebGenericResponse.ResponseStatus = false;
                            oWebGenericResponse.ResponseCode = rCode;
                        }

                    }
                }
                else
                {
                    oWebGenericResponse.ResponseStatus = false;
                    oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL146");
                }
            }
            catch (Exception p_oException)
            {
                // The log entry names GetOrderBookNew, but the message code is the same NNSL146
                // used by GetOrderBook, so callers cannot tell the two apart by message.
                oWebGenericResponse.ResponseStatus = false;
                oWebGenericResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL146");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetOrderBookNew", p_oException);
            }

            return oWebGenericResponse;
        }

    }
}
