/*
 * Static request handlers answer order-entry checks, reference-rate lookups, password changes,
 * permission lookups and GTD (good-till-date) order books. Requests arrive either as encrypted
 * key=value pairs decoded by DecryptData, or as plain pipe-separated positional fields. Most
 * handlers then resolve an SITemplate, validate the caller through
 * NetNetSession.CheckAndUpdateWCFSession, query a database through that template's connection
 * names, and serialise the result into a WebGenericResponse. Each method returning
 * WebGenericResponse catches every exception, logs it through ErrorLogInfo and reports failure
 * through ResponseStatus. The two dictionary helpers have no catch, so their exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT.Constant;
using FT.GenericBL;
using FT.TradingBL;
using NetNetSL;
using System.Text;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Converts the menu link to an integer and hands it, with the user id, to
        /// CommonMethods.ProcessUserIdForBackOffice; the processed value is returned as
        /// ResponseString. A non-numeric menu link makes Convert.ToInt32 throw FormatException,
        /// which goes to the catch block.
        /// </summary>
        public static WebGenericResponse ReturnEncryptedUserId(string strUserId, String strMenuLink)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            Object objResponse;
            string strreturn = string.Empty;

            try
            {
                objResponse = CommonMethods.ProcessUserIdForBackOffice(strUserId, Convert.ToInt32(strMenuLink));
                // Convert.ToString turns a null result into an empty string, so ResponseString is
                // empty rather than null in that case.
                strreturn = Convert.ToString(objResponse);
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "ReturnEncryptedUserId", ex);
            }

            objWebGenericResponse.ResponseString = strreturn;
            return objWebGenericResponse;
        }

        /// <summary>
        /// Reads the first row of Scrip.GetOTSCutOffParams for one template, exchange and symbol.
        /// It returns six of that row's columns as a single pipe-joined ResponseString, but only
        /// after the session check succeeds.
        /// </summary>
        public static WebGenericResponse GetOTSCutOffParams(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            DataTable dtOTSCutOffParams = new DataTable();
            string strreturn = string.Empty;
            int iResponseCode = 0;
            try
            {
                // The decrypted text is split on '|' into pairs and each pair on '=', so "1=A|7=B"
                // becomes {"1":"A","7":"B"}. A pair without '=' throws IndexOutOfRangeException
                // and a repeated key throws ArgumentException; both end in the catch block. Text
                // after a second '=' in one pair is dropped.
                Dictionary<string, string> dicRequest = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string strSITemplate = (GenericMethods.FindDictionaryVal(dicRequest, 5015.ToString()));
                string strExchange = (GenericMethods.FindDictionaryVal(dicRequest, 1.ToString()));
                string strSymbol = (GenericMethods.FindDictionaryVal(dicRequest, 7.ToString()));
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);
                // When the template cannot be resolved, no branch runs, ResponseStatus is left
                // untouched and ResponseString stays empty.
                if (objSITemplate!=null)
                {
                    // On a failed check, iResponseCode carries the session result code back to the
                    // caller through ResponseCode.
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iResponseCode))
                    {
                        dtOTSCutOffParams = Scrip.GetOTSCutOffParams(strSITemplate, strExchange, strSymbol);
                        if (dtOTSCutOffParams != null && dtOTSCutOffParams.Rows.Count > 0)
                        {
                            DataRow dr = dtOTSCutOffParams.Rows[0];
                            // Rows beyond the first are ignored. The field order here is CapPrice,
                            // FloorPrice, SetPrice, IsLastClosingPrice, IsCutOffAllowed,
                            // IsSetPrice, and the client must split in that order. DBNull values
                            // become empty fields.
                            strreturn = Convert.ToString(dr["CapPrice"]) + "|" + Convert.ToString(dr["FloorPrice"]) + "|" + Convert.ToString(dr["SetPrice"]) + "|" + Convert.ToString(dr["IsLastClosingPrice"]) + "|" + Convert.ToString(dr["IsCutOffAllowed"]) + "|" + Convert.ToString(dr["IsSetPrice"]);
                        }
                    }
                    else
                    {
                        objWebGenericResponse.ResponseStatus = false;
                        objWebGenericResponse.ResponseCode = iResponseCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetOTSCutOffParams", ex);
            }
            objWebGenericResponse.ResponseString = strreturn;
            return objWebGenericResponse;
        }

        /// <summary>
        /// Takes the old and new values from the encrypted request, decodes and re-encrypts both,
        /// and passes them to User.ChangeUserPTN together with the client id, information set and
        /// caller IP. The status and messages of that call are copied into the response.
        /// </summary>
        public static WebGenericResponse ChangePTN(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            DataTable dtOTSCutOffParams = new DataTable();
            string strreturn = string.Empty;
            int iResponseCode = 0;
            try
            {
                Dictionary<string, string> dicRequest = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string strSITemplate = (GenericMethods.FindDictionaryVal(dicRequest, 5015.ToString()));
                string strClientID = (GenericMethods.FindDictionaryVal(dicRequest, 67.ToString()));
                string strInformationSet = (GenericMethods.FindDictionaryVal(dicRequest, 396.ToString()));
                string strplainoldpasswrd = GenericMethods.FindDictionaryVal(dicRequest, "OLDPTN");
                string strplainnewpasswrd = GenericMethods.FindDictionaryVal(dicRequest, "NEWPTN");

                // Maps "::" back to '/' and "**" back to '=' before decryption. The new value gets
                // the identical treatment below, so both reach Decryption in the same form.
                strplainoldpasswrd = strplainoldpasswrd.Replace("::", "/");
                strplainoldpasswrd = strplainoldpasswrd.Replace("**", "=");
                // Both values are decrypted with the same 512 argument, then re-encrypted below
                // with GenericMethods.EncryptPassword. ChangeUserPTN therefore receives them in
                // that second form, not as plain text.
                strplainoldpasswrd = CommonMethods.Decryption(strplainoldpasswrd, 512);

                strplainnewpasswrd = strplainnewpasswrd.Replace("::", "/");
                strplainnewpasswrd = strplainnewpasswrd.Replace("**", "=");
                strplainnewpasswrd = CommonMethods.Decryption(strplainnewpasswrd, 512);

                strplainoldpasswrd = GenericMethods.EncryptPassword(strplainoldpasswrd);
                strplainnewpasswrd = GenericMethods.EncryptPassword(strplainnewpasswrd);

                // HttpContext.Current is null outside an ASP.NET request. Reading Request from it
                // would then throw, and the catch block would handle it.
                string strUserIP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];                
                int strEntryid = 0;
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);
                if (objSITemplate != null)
                {
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iResponseCode))
                    {                        
                        // The entry id is fixed at 0 and the last argument is an empty string.
                        // ResponseString is not taken from this result; it is set to the empty
                        // strreturn after the try block.
                        var objChangeUserPTN = User.ChangeUserPTN(strClientID, strplainoldpasswrd, strplainnewpasswrd, strInformationSet, strUserIP, strEntryid, "");
                        objWebGenericResponse.ResponseStatus = objChangeUserPTN.ResponseStatus;
                        objWebGenericResponse.Messages = objChangeUserPTN.Messages;
                    }
                    else
                    {
                        objWebGenericResponse.ResponseStatus = false;
                        objWebGenericResponse.ResponseCode = iResponseCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "ChangePTN", ex);
            }
            objWebGenericResponse.ResponseString = strreturn;
            return objWebGenericResponse;
        }

        /// <summary>
        /// Unlike most handlers here, this one reads keys 5015 and 64 straight from the raw request
        /// with CommonMethods.FindValue and makes no DecryptData call.
        /// </summary>
        public static WebGenericResponse GetRefRates(string strRequest, string strOCToken, bool EncOCToken, string strOCTransactionId)
        {

            WebGenericResponse objWebGenericResponse = new WebGenericResponse();

            try
            {
                string _strSITemplate = CommonMethods.FindValue(strRequest, 5015);
                string _uid = CommonMethods.FindValue(strRequest, 64);
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(_strSITemplate);
                if (objSITemplate != null)
                {
                    // The request is rewritten by MWProcess.ProcessRequestString before it is
                    // passed, with the template's OM connection name, to GetReferenceRateDataSet.
                    string strRequestProcessed = MWProcess.ProcessRequestString(strRequest);
                    StringBuilder sbData = new StringBuilder();
                    string responseStrData = string.Empty;
                    DataSet dsData = MWProcess.GetReferenceRateDataSet(strRequestProcessed, objSITemplate.OMConString);
                    if (dsData != null && dsData.Tables.Count > 0)
                    {
                        foreach (DataRow row in dsData.Tables[0].Rows)
                        {
                            // Each row becomes symbol#rate followed by '|'. For example, rows (A,
                            // 1.5) and (B, 2) build "A#1.5|B#2|" before the trailing pipe is
                            // trimmed.
                            sbData.Append(row["sSymbol"].ToString() + "#" + row["nReferenceRate"].ToString());
                            sbData.Append("|");
                        }
                        responseStrData = sbData.ToString();
                        // Only one trailing '|' is removed. An empty first table leaves
                        // responseStrData empty, and the check is then skipped.
                        if (responseStrData.EndsWith("|"))
                        {
                            responseStrData = responseStrData.Substring(0, responseStrData.Length - 1);
                        }
                    }

                    // Status becomes true whenever a DataSet came back, even one with no tables or
                    // rows. The raw DataSet is returned in ResponseObject beside the flattened
                    // string.
                    if (dsData != null)
                    {
                        objWebGenericResponse.ResponseStatus = true;
                        objWebGenericResponse.ResponseObject = dsData;
                        objWebGenericResponse.ResponseString = responseStrData;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetDPRLifeTimeHighLow", ex);
            }
            return objWebGenericResponse;
        }

        /// <summary>
        /// Decodes exchange, segment, scrip code, series, instrument, expiry, strike and option
        /// type from the encrypted request. After the session check, it passes them to
        /// stp_ValidateOEScripDetails and returns that procedure's scalar result as ResponseString.
        /// </summary>
        public static WebGenericResponse ValidateOrderScript(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();

            try
            {
                Dictionary<string, string> dicRequest = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (dicRequest.Count > 0)
                {
                    string strExchange = (GenericMethods.FindDictionaryVal(dicRequest, 1.ToString()));
                    String strSegment = (GenericMethods.FindDictionaryVal(dicRequest, 7.ToString()));
                    string strScripCode = (GenericMethods.FindDictionaryVal(dicRequest, 29.ToString()));
                    string strSeries = (GenericMethods.FindDictionaryVal(dicRequest, 31.ToString()));
                    string strInstrName = (GenericMethods.FindDictionaryVal(dicRequest, 32.ToString()));
                    string strExpDate = (GenericMethods.FindDictionaryVal(dicRequest, 33.ToString()));
                    string strStrikePrice = (GenericMethods.FindDictionaryVal(dicRequest, 34.ToString()));
                    string strOptType = (GenericMethods.FindDictionaryVal(dicRequest, 35.ToString()));
                    string strSITemplate = GenericMethods.FindDictionaryVal(dicRequest, 5015.ToString());

                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);
                    if (objSITemplate != null)
                    {
                        int iResponseCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iResponseCode))
                        {
                            // DatabaseFactory.CreateDatabase resolves a configured database by
                            // name, so OMConString must match an entry in the Enterprise Library
                            // data configuration.
                            Database db = DatabaseFactory.CreateDatabase(objSITemplate.OMConString);
                            // With this overload, parameter values bind by position to the
                            // procedure's discovered parameters, so this argument order must match
                            // the procedure. Exchange, segment and strike price are passed
                            // unchanged and the other text fields are upper-cased. The first
                            // column of the first row is converted to a string, with null giving
                            // "".
                            object oScript = db.ExecuteScalar("stp_ValidateOEScripDetails", strExchange, strSegment, strScripCode.ToUpper(), strSeries.ToUpper(), strInstrName.ToUpper(), strExpDate.ToUpper(), strStrikePrice, strOptType.ToUpper());
                            objWebGenericResponse.ResponseStatus = true;
                            objWebGenericResponse.ResponseString = Convert.ToString(oScript);
                        }
                        else
                        {
                            objWebGenericResponse.ResponseStatus = false;
                            objWebGenericResponse.ResponseCode = iResponseCode;
                        }
                    }
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                    objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "ValidateOrderScript", ex);
            }
            return objWebGenericResponse;
        }

        /// <summary>
        /// Expects exactly positional fields: index 0 is the security id, index 1 the exchange code
        /// and index 2 the template name. Fewer fields or non-numeric ids throw, and the response
        /// then reports false.
        /// </summary>
        public static WebGenericResponse CheckBanSecurity(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            //{SIN = nSecurityId  /nExchange   / strSITemplate }
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();

            bool bRetVal = false;
            try
            {
                string[] arrReqData = strRequest.Split('|');
                int iExCode = Convert.ToInt32(arrReqData[1]);
                int iSIN = Convert.ToInt32(arrReqData[0]);
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(arrReqData[2]);
                if (objSITemplate != null)
                {
                    // A status of 0 maps to false and any other value to true. If the template is
                    // missing, bRetVal keeps its initial false.
                    if (Scrip.GetBannedScripStatus(objSITemplate.OMConString, iExCode, iSIN) == 0)
                    {
                        bRetVal = false;
                    }
                    else
                    {
                        bRetVal = true;
                    }
                }
                objWebGenericResponse.ResponseStatus = bRetVal;
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "CheckBanSecurity", ex);
            }
            return objWebGenericResponse;
        }

        /// <summary>
        /// Returns a map from market segment id to segment name for a user and group, read from the
        /// template's OM database. An unknown template makes GetSITemplateObject's result null, so
        /// reading OMConString throws NullReferenceException out of this method. A repeated segment
        /// id makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetMarketSegmentAllowed(string sUserId, string sGroupId, string strSITemplate)
        {
            Dictionary<string, string> dicToReturn = new Dictionary<string, string>();

            Database db = DatabaseFactory.CreateDatabase(GenericMethods.GetSITemplateObject(strSITemplate).OMConString);
            DataSet dsResult = db.ExecuteDataSet("stp_GetMktSegmentsAllowedForNetNet", sUserId, sGroupId);
            // Accessing Tables[0] throws when the procedure returns no result set. When a table
            // exists, an empty result simply yields an empty dictionary.
            if (dsResult.Tables[0] != null)
            {
                dicToReturn = new Dictionary<string, string>();
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in dsResult.Tables[0].Rows)
                    {
                        dicToReturn.Add(row["nOMMktSegId"].ToString(), row["sMktSegName"].ToString());
                    }
                }
            }
            return dicToReturn;
        }

        /// <summary>
        /// Builds a product id to product name map from stp_GetProductsAllowedRevamp on the web
        /// admin database. When both flags are set, it also guarantees that product "1" is present.
        /// Exceptions from the database call or from duplicate ids in Add reach the caller.
        /// </summary>
        public static Dictionary<string, string> GetAllowedProducts(string sUserId, string sGroupId, bool bOdinUser, bool bLoginThroughOdin)
        {
            Dictionary<string, string> dicToReturn = new Dictionary<string, string>();
            StringBuilder sbProducts = new StringBuilder();
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
            DataSet dsResult = db.ExecuteDataSet("stp_GetProductsAllowedRevamp", sUserId, sGroupId);
            string[] arrConfiguredProducts= ConfigParams.PRODUCTS_ALLOWED.Split(',');
            string sStrategyProducts = string.Empty;
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                dicToReturn = new Dictionary<string, string>();
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in dsResult.Tables[0].Rows)
                    {
                        dicToReturn.Add(row["nProductId"].ToString(), row["sProductName"].ToString());
                    }
                }
            }
            
            // The non-short-circuit '&' evaluates both flags, which gives the same result as '&&'
            // for plain bools. "1" is added only if it is absent, so Add cannot throw here for a
            // product the query already returned.
            if (bLoginThroughOdin & bOdinUser)
            {
                if (dicToReturn == null || !dicToReturn.ContainsKey("1"))
                {
                    if(dicToReturn == null)
                    {
                        dicToReturn = new Dictionary<string, string>();
                    }
                    dicToReturn.Add("1","NetNet");
                }
            }
            return dicToReturn;
        }
        /// <summary>
        /// Uses the same positional layout as CheckBanSecurity (security id, exchange code,
        /// template name). Scrip.GetGSMInfo's dictionary is returned in ResponseDictionary with
        /// status true.
        /// </summary>
        public static WebGenericResponse GetGSMInfo(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {

            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            try
            {
                string[] arrGSMInfo = strRequest.Split(new char[] { '|' });
                int iExCode = Convert.ToInt32(arrGSMInfo[1]);
                int iSIN = Convert.ToInt32(arrGSMInfo[0]);
                string strSITemplate = arrGSMInfo[2];
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);
                if (objSITemplate != null)
                {
                    // The template name string is passed on, not the resolved object. The lookup
                    // above only decides whether the call is made at all.
                    objWebGenericResponse.ResponseDictionary = Scrip.GetGSMInfo(strSITemplate, iExCode, iSIN);
                    objWebGenericResponse.ResponseStatus = true;
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetGSMInfo", ex);
            }
            return objWebGenericResponse;
        }

        /// <summary>
        /// Decodes the filters, checks the session and loads the GTD order book through
        /// Reports.GetGTDOrderBook. It returns a three-table DataSet: the order rows, the column
        /// metadata matching those rows, and a single pipe-separated list of column ids to display.
        /// </summary>
        public static WebGenericResponse GetGTDOrderBook(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProductBracketOrder, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            try
            {

                Dictionary<string, string> dicRequest = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                if (dicRequest.Count > 0)
                {
                    string strUID = GenericMethods.FindDictionaryVal(dicRequest, 397.ToString());
                    string strExchange = GenericMethods.FindDictionaryVal(dicRequest, 1.ToString());
                    string strSegment = GenericMethods.FindDictionaryVal(dicRequest, 7.ToString());
                    string strSymbol = GenericMethods.FindDictionaryVal(dicRequest, 28.ToString());
                    string strSeries = GenericMethods.FindDictionaryVal(dicRequest, 31.ToString());
                    string strProductType = GenericMethods.FindDictionaryVal(dicRequest, 18.ToString());
                    bool bOnlyClosing = false;
                    bool bOnlyStatic = false;
                    bool bOnlyConditional = false;

                    // Key 465 selects one filter. "1" sets closing, "5" sets static, "6" sets
                    // conditional, and any other value or a missing key leaves all three false.
                    if (GenericMethods.FindDictionaryVal(dicRequest, 465.ToString()) == "1")
                        bOnlyClosing = true;
                    else if (GenericMethods.FindDictionaryVal(dicRequest, 465.ToString()) == "5")
                        bOnlyStatic = true;
                    else if (GenericMethods.FindDictionaryVal(dicRequest, 465.ToString()) == "6")
                        bOnlyConditional = true;

                    string strManagerVersion= GenericMethods.FindDictionaryVal(dicRequest, 5016.ToString());
                    // The value is stored in ManagerVersion, a member that must be static for this
                    // static method to use it. It is therefore shared by every caller and holds
                    // whatever the most recent request stored.
                    ManagerVersion = strManagerVersion;
                    string strNoOfDays = "0";
                    string strDaysFilterStatus = "0";
                    string strDaysFilterOperator = "0";
                    bool userType = false;
                    string PageNo = GenericMethods.FindDictionaryVal(dicRequest, 72.ToString());
                    // Non-numeric text under key 5028 makes Convert.ToInt64 throw, which ends in
                    // the NNSL146 error response.
                    long strLoginID = Convert.ToInt64(GenericMethods.FindDictionaryVal(dicRequest, 5028.ToString()));

                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dicRequest, 5015.ToString()));

                    // A static request also counts as a closing request for the query. bOnlyStatic
                    // itself is not passed on and only changes the assigned-column list further
                    // down.
                    if (bOnlyStatic)
                        bOnlyClosing = bOnlyStatic;

                    if (objSITemplate != null)
                    {
                        DataSet dsOrdersData = null;
                        int iResponseCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iResponseCode))
                        {
                            // Exchange, segment and page number are converted with Convert.ToInt32
                            // here, so non-numeric values fail the request. A null result would
                            // make the dsOrdersData.Tables access below throw.
                            dsOrdersData = Reports.GetGTDOrderBook(objSITemplate.OCProfileDBConString, objSITemplate.OCTransactionDBConString, strUID, Convert.ToInt32(strExchange), Convert.ToInt32(strSegment), strSymbol, strSeries, strProductType, userType, strManagerVersion, strNoOfDays, strDaysFilterStatus, Convert.ToInt32(PageNo), strDaysFilterOperator, true, bOnlyClosing, bOnlyConditional, ReqProductBracketOrder);
                        
                            #region Construct response and send to client

                            DataTable dtOrderBookColumns = CommonMethods.GetNetNetColumns().Copy();
                            // The order table is copied because a DataTable can belong to only one
                            // DataSet. Adding Tables[0] itself to dsSend would throw
                            // ArgumentException.
                            DataTable dtDataTable = dsOrdersData.Tables[0].Copy();
                            dtDataTable.TableName = "dtData";

                            String sAssignedColumns = string.Empty;
                            string[] sColIds = new List<string>(from s in dtDataTable.Columns.Cast<DataColumn>()
                                                                select s.ColumnName).ToArray();

                            // Keeps the metadata rows whose sColumnId equals a column name in the
                            // order data. CopyToDataTable throws InvalidOperationException when no
                            // row matches, which turns the whole call into an NNSL146 error.
                            DataTable dtAllColumns = (from r in (dtOrderBookColumns.AsEnumerable())
                                                      where sColIds.Any(id => id == r.Field<string>("sColumnId"))
                                                      select r).CopyToDataTable();

                            dtAllColumns.TableName = "dtAllColumns";


                            // The first cell of the third table holds a pipe-separated list of
                            // column ids. If that table has no rows, sAssignedColumns stays empty.
                            if (dsOrdersData.Tables[2].Rows.Count > 0)
                            {

                                sAssignedColumns = dsOrdersData.Tables[2].Rows[0][0].ToString();

                                // Replace changes every match. For example, "5|12|9" becomes
                                // "5|250|12|7009|9", and "12|5" becomes "250|12|7009|5". "5|9"
                                // only gains a trailing "|7009", giving "5|9|7009". A list that is
                                // just "12" matches neither pattern and becomes "12|7009".
                                if (sAssignedColumns.IndexOf("|12") != -1)
                                {
                                    sAssignedColumns = sAssignedColumns.Replace("|12", "|250|12|7009");
                                }
                                else if (sAssignedColumns.IndexOf("12|") != -1)
                                {
                                    sAssignedColumns = sAssignedColumns.Replace("12|", "250|12|7009|");
                                }
                                else if (sAssignedColumns.IndexOf("|7009") == -1)
                                {
                                    sAssignedColumns += "|7009";
                                }
                            }

                            // Clone copies only the schema, so the source table must have an
                            // AssignedColumns column. The new table always gets exactly one row,
                            // even when the list is empty.
                            DataTable dtAssignedColumns = dsOrdersData.Tables[2].Clone();
                            dtAssignedColumns.TableName = "dtAssignedColumns";

                            DataRow _dr = dtAssignedColumns.NewRow();
                            _dr["AssignedColumns"] = sAssignedColumns;
                            dtAssignedColumns.Rows.Add(_dr);

                            // The client receives tables in this order: dtData, dtAllColumns,
                            // dtAssignedColumns.
                            DataSet dsSend = new DataSet();
                            dsSend.Tables.Add(dtDataTable);
                            dsSend.Tables.Add(dtAllColumns);
                            dsSend.Tables.Add(dtAssignedColumns);

                            // These overrides edit the same row object already added to dsSend, so
                            // they replace the computed list in the response. Static wins over
                            // conditional because the flags are tested in that order.
                            if (bOnlyStatic)
                            {
                                if (dtAssignedColumns != null && dtAssignedColumns.Rows.Count > 0)
                                {
                                    dtAssignedColumns.Rows[0]["AssignedColumns"] = "383|1|31|11|14|7000|7002|7009";
                                }
                            }
                            else if (bOnlyConditional)
                            {
                                if (dtAssignedColumns != null && dtAssignedColumns.Rows.Count > 0)
                                {
                                    dtAssignedColumns.Rows[0]["AssignedColumns"] = "1|31|32|11|12|14|7000|7001|383";
                                }
                            }

                            objWebGenericResponse.ResponseObject = dsSend;
                            objWebGenericResponse.ResponseStatus = true;
                            #endregion
                        }
                        else
                        {
                            objWebGenericResponse.ResponseStatus = false;
                            objWebGenericResponse.ResponseCode = iResponseCode;
                        }
                    }
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                    objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetGTDOrderBook", ex);
            }
            return objWebGenericResponse;
        }

        /// <summary>
        /// Reads twelve positional fields from the request. The fields are: client id, segment, two
        /// booleans, template, criteria, product type, zero-based page, query text, from date, to
        /// date and exchange. The procedure result is returned as a '$'-separated row string with a
        /// page-count trailer.
        /// </summary>
        public static WebGenericResponse GetGTDOrderHistoryTable(string strRequest, string strOCToken, bool EncOCToken, string strOCTransactionId)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            objWebGenericResponse.ResponseStatus = true;

            try
            {
                int iReturnValue = 0;
                string warningMsgs = "";
                string[] data = strRequest.Split(new Char[] { '|' });

                string clientID = data[0];
                string segment = data[1];
                // Convert.ToBoolean accepts only "True" or "False" in any letter case. Any other
                // text throws FormatException, which ends in "Failed to get records".
                bool bClosingOrder = Convert.ToBoolean(data[2]);
                bool bStaticOrder = Convert.ToBoolean(data[3]);
                string SITemplate = data[4];
                string Criteria = data[5];
                string productType = data[6];
                // The page index arrives zero-based and is sent one-based, so "0" becomes "1".
                string pageNo = Convert.ToString(Convert.ToInt32(data[7]) + 1);
                string query = data[8];
                string fromDate = data[9];
                // Dates arrive as three colon-separated parts in day, month, year order. "1:2:3"
                // becomes "1-2-3" here, and the split below rebuilds it as "1/2/3". Fewer than
                // three parts throw IndexOutOfRangeException.
                fromDate = fromDate.Replace(':', '-');
                string toDate = data[10];
                string exchange = data[11];
                toDate = toDate.Replace(':', '-');
                string strSDate = "";
                string strEDate = "";
                strSDate = fromDate;
                strEDate = toDate;
                string strQuery = "";
                object[] param;
                string _month = strSDate.Split(new Char[] { '-' })[1];
                string _day = strSDate.Split(new Char[] { '-' })[0];
                string _year = strSDate.Split(new Char[] { '-' })[2];
                string _sMonth = strEDate.Split(new Char[] { '-' })[1];
                string _sDay = strEDate.Split(new Char[] { '-' })[0];
                string _sYear = strEDate.Split(new Char[] { '-' })[2];

                strSDate = _day + "/" + _month + "/" + _year;
                strEDate = _sDay + "/" + _sMonth + "/" + _sYear;
                strQuery = " Exec stp_GTDOrderBook '" + strQuery + "', '" + strSDate + "', '" + strEDate + "', '" + clientID + "', '" + segment + "', 'N', '" + PGConfigManager.PG_DPReportView + "'";

                // These values bind by position to stp_GTDOrderBook's parameters, so their order
                // must match the procedure. The leading "1" is a fixed first argument.
                param = new object[] { "1", segment, clientID, exchange, strSDate, strEDate, productType, pageNo, query };

                SITemplate objItemplate = GenericMethods.GetSITemplateObject(SITemplate);
                // A failed session check returns at once with the session code, before any query
                // runs.
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, objItemplate, EncOCToken, Constants.RequestProduct.NET, strOCTransactionId, out iReturnValue))
                {
                    objWebGenericResponse.ResponseStatus = false;
                    objWebGenericResponse.ResponseCode = iReturnValue;
                    return objWebGenericResponse;
                }
                DataSet ds = new DataSet();
                    ds = DatabaseFactory.CreateDatabase(objItemplate.OMConString).ExecuteDataSet("stp_GTDOrderBook", param);
                // No result sets set iReturnValue to 1, which selects the failure branch and its
                // info log below.
                if (ds == null || ds.Tables.Count == 0)
                {
                    iReturnValue = 1;
                    warningMsgs = "stp_GTDOrderBook returned empty table";
                }

                if (iReturnValue == 0)
                {
                    // Columns are moved by name into fixed positions 0 to 11, which the indexed
                    // reads below depend on. A column name absent from the result makes the
                    // indexer return null, and SetOrdinal then throws.
                    ds.Tables[0].Columns["GTD Order ID"].SetOrdinal(0);
                    ds.Tables[0].Columns["Exchange"].SetOrdinal(1);
                    ds.Tables[0].Columns["Symbol"].SetOrdinal(2);
                    ds.Tables[0].Columns["Series"].SetOrdinal(3);
                    ds.Tables[0].Columns["Buy/Sell"].SetOrdinal(4);
                    ds.Tables[0].Columns["Total Quantity"].SetOrdinal(5);
                    ds.Tables[0].Columns["Price"].SetOrdinal(6);
                    ds.Tables[0].Columns["GTD Order Status"].SetOrdinal(7);
                    ds.Tables[0].Columns["Status"].SetOrdinal(8);
                    ds.Tables[0].Columns["Quantity Open"].SetOrdinal(9);
                    ds.Tables[0].Columns["Quantity Executed"].SetOrdinal(10);
                    ds.Tables[0].Columns["Prev Traded Quantity"].SetOrdinal(11);
                    StringBuilder sbData = new StringBuilder();
                    // Each row becomes its first twelve fields joined by '|', with '$' between
                    // rows. Two rows give "a0|...|a11$b0|...|b11".
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        if (sbData.Length != 0)
                            sbData.Append("$");

                        sbData.Append(ds.Tables[0].Rows[i][0].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][1].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][2].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][3].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][4].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][5].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][6].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][7].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][8].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][9].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][10].ToString()).Append("|");
                        sbData.Append(ds.Tables[0].Rows[i][11].ToString());
                    }
                    // The trailer is '#' plus column 15 of the first row, or "0" when there are no
                    // rows. An empty book is therefore returned as "#0".
                    sbData.Append("#").Append(ds.Tables[0].Rows.Count == 0 ? "0" : ds.Tables[0].Rows[0][15].ToString());
                    string strReturn = sbData.ToString(0, sbData.Length);
                    objWebGenericResponse.ResponseStatus = true;
                    objWebGenericResponse.ResponseString = "success";
                    objWebGenericResponse.ResponseObject = strReturn;
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                    objWebGenericResponse.ResponseString = "Failed to get records";
                    // Only the warning text is logged here. The client just sees "Failed to get
                    // records".
                    ErrorLogInfo.WriteInfoLog("DPDatafetcher.cs ** getDPTransactionReportTable ** " + warningMsgs);
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "getDPTransactionReportTable", ex);
            }
            return objWebGenericResponse;
        }

        /// <summary>
        /// Reads positional fields: index 1 is the user id, indices 2 and 3 are the from and to
        /// indices, and index 4 is the template. It loads a page of the GTD order summary and
        /// returns "columns#rows#totalPages" in ResponseObject.
        /// </summary>
        public static WebGenericResponse GetGTDOrderSummary(string strRequest, string strOCToken, string strOCTransactionId, bool EncOCToken = false, bool isDetailsReq = false)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            DataSet dsData = new DataSet();
            DataTable refreshedSummaryTable = new DataTable();
            try
            {
                string[] reqData = strRequest.Split('|');
                string _strExperanceTag = reqData[0];
                string _strUserID = reqData[1];
                // The from index arrives zero-based and is shifted by one, while the to index is
                // used as sent. For example, "0|10" requests 1 to 10.
                int _strFromIndex = Convert.ToInt32(reqData[2]) + 1;
                int _strToIndex = Convert.ToInt32(reqData[3]);

                string _strSITemplate;
                _strSITemplate = reqData[4];
                string _strFilterCriteria = reqData[5];

                SITemplate objItemplate = GenericMethods.GetSITemplateObject(_strSITemplate);

                if (objItemplate != null)
                {
                        int iResponseCode;
                        // As in the history handler, a failed session check returns at once with
                        // its code and no data.
                        if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, objItemplate, EncOCToken, Constants.RequestProduct.NET, strOCTransactionId, out iResponseCode))
                        {
                            objWebGenericResponse.ResponseStatus = false;
                            objWebGenericResponse.ResponseCode = iResponseCode;
                            return objWebGenericResponse;
                        }
                        Database dbOmnext = DatabaseFactory.CreateDatabase(objItemplate.OMConString);
                        // Only the OM connection name, user id and the two indices reach
                        // Reports.GetGTDOrderSummaryBook. A null result would make the Tables
                        // access below throw into the catch block.
                        dsData = Reports.GetGTDOrderSummaryBook(objItemplate.OMConString, _strUserID, _strFromIndex, _strToIndex);

                        StringBuilder sbColumns = new StringBuilder();
                        StringBuilder sb = new StringBuilder();
                        bool isFirstRecord = true;

                        // The inner loop stops at Count - 1, so the last result column is never
                        // sent. Rows are separated by '$'.
                        for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                        {
                            if (sb.Length != 0) { sb.Append("$"); }
                            for (int j = 0; j < dsData.Tables[0].Columns.Count - 1; j++)
                            {
                                // Column names are collected only while the first row is
                                // processed, so the header lists each sent column once, each
                                // followed by "|&|".
                                if (isFirstRecord && i == 0)
                                {
                                    sbColumns.Append(dsData.Tables[0].Columns[j].ColumnName.ToString()).Append("|&|").ToString();
                                    if (i > 0) { isFirstRecord = false; }
                                }

                                // Column 1 is parsed as a date and re-emitted as dd-MMM-yyyy, and
                                // a value that cannot be parsed throws FormatException. The last
                                // sent column gets no separator. With four columns A, B, C and D,
                                // a row is "a|&|date|&|c". With only three columns, the date
                                // branch takes column 1 and the row ends in "|&|".
                                if (j == 1)
                                {
                                    DateTime dt = Convert.ToDateTime(dsData.Tables[0].Rows[i][j].ToString().Trim());
                                    sb.Append(dt.ToString("dd-MMM-yyyy").Trim()).Append("|&|");
                                }
                                else if (j == dsData.Tables[0].Columns.Count - 2) { sb.Append(dsData.Tables[0].Rows[i][j].ToString()); }
                                else sb.Append(dsData.Tables[0].Rows[i][j].ToString()).Append("|&|");
                            }
                        }

                        string strData = sb.ToString(0, sb.Length);
                        String strColumns = sbColumns.ToString(0, sbColumns.Length);
                        // The total page count is read from column 17 of the first row, or "0"
                        // when the page is empty.
                        string strTotalPage = dsData.Tables[0].Rows.Count == 0 ? "0" : dsData.Tables[0].Rows[0][17].ToString();
                        // For four result columns A, B, C and D and one row, this yields
                        // "A|&|B|&|C|&|#a|&|date|&|c#N", where N is that row's column 17.
                        string strReturn = strColumns + "#" + strData + "#" + strTotalPage;
                        objWebGenericResponse.ResponseStatus = true;
                        objWebGenericResponse.ResponseObject = strReturn;
                }
            }
            catch (Exception ex)
            {
                // Errors come back as status false with a fixed text in ResponseObject;
                // ResponseString is left unset here.
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseObject = "Error Occurred.";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetGTDOrderSummary", ex);
            }
            return objWebGenericResponse;
        }
    }
}
