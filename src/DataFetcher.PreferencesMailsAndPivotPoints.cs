/*
 * Serves client requests for per-user trading preferences, mailbox messages, a bulk-order symbol
 * lookup, a currency list, a facility template, and pivot-point and price-band data. Each request
 * is handled by a static method that returns a NetNetSL.WebGenericResponse. Most methods decrypt
 * the request with DecryptData, split it into key=value pairs separated by '|', and resolve an
 * SITemplate from it. They then call FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession before
 * touching a database, and most copy its status code into ResponseCode when the check fails. The
 * pivot and price-band methods read the raw request with CommonMethods.FindValue instead, and
 * SymbolLookupForBulkOrder and GetDPRLifeTimeHighLow make no session check. Preference, mail and
 * currency calls use GenericConfigManager.WEBADMIN_CONN_STRING, while lookup, facility and pivot
 * calls use connection strings held by the SITemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using FT.Constant;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WEBBL
{
    public partial class DataFetcher
    {
        
        #region User Preferences

        /// <summary>
        /// Returns the DataSet produced by stp_NetNetSLRestoreUserMWPreferences for the client id
        /// in the request. Unlike the methods that take strOCToken, it reads the session token from
        /// the request itself under REQUEST_SESSIONID and always passes false as the
        /// token-encryption flag to the session check.
        /// </summary>
        public static NetNetSL.WebGenericResponse RestoreUserMWPreferences(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();

            // Decryption and parsing run before the try block, so an exception here reaches the
            // caller directly instead of being logged and folded into the response.
            strRequest = DecryptData(strRequest);

            // Turns "a=1|b=2" into {a:"1", b:"2"}. Only the text between the first and second '='
            // is kept, so "k=x=y" yields k:"x". A segment with no '=' fails on y[1], and a
            // repeated key makes ToDictionary throw.
            Dictionary<string, string> sRequestValues = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

            try
            {
                
                string clientid = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_CLIENTID.ToString());

                string sitemplate = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SITEMPLATE.ToString());

                string ocToken = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SESSIONID.ToString());

                int responsestatus;

                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(sitemplate);
                // With no matching template, the response is returned without any of its fields
                // set here.
                if (sitTemplate != null)
                {
                    // The database is queried only when the session check passes. On failure, the
                    // status it reports through the out parameter becomes the response code.
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(ocToken, sitTemplate, false, ReqProduct, strOCTransactionId, out responsestatus))
                    {

                        Database _GenericDBFactory = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // Enterprise Library assigns the array values to the stored procedure's
                        // parameters by position, so the client id must stay first.
                        DataSet ds = _GenericDBFactory.ExecuteDataSet("stp_NetNetSLRestoreUserMWPreferences", new object[] { clientid });
                        objWebResp.ResponseObject = ds;
                        objWebResp.ResponseStatus = true;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure in the try block, including a database error, ends here. The full
                // exception text is returned to the client and also written to the WCF error log.
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "RestoreUserMWPreferences", ex);
            }
            return objWebResp;
        }

        /// <summary>
        /// Parses a full set of order-entry defaults for one segment, maps the product type name
        /// back to its stored form, and saves everything with
        /// stp_NetNetSLSaveUserSegmentPreferences. It is only reached after a session check that
        /// uses the caller's token and encryption flag.
        /// </summary>
        public static NetNetSL.WebGenericResponse SaveUserOrderPreferences(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            try
            {
                // Unlike the restore methods, decryption and parsing sit inside the try block, so
                // a malformed request is logged and reported as ResponseStatus false.
                strRequest = DecryptData(strRequest);
                Dictionary<string, string> sRequestValues = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string clientid = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_CLIENTID.ToString());

                // Convert.ToInt32 throws FormatException on non-numeric text. The numeric fields
                // below behave the same way, so one bad value aborts the whole save through the
                // catch block.
                int segment = Convert.ToInt32(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SEGMENTID.ToString()));

                string orderType = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERTYPE.ToString());

                string productType = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_PRODUCTTYPE.ToString());

                string validity = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_VALIDITY.ToString());

                // Convert.ToBoolean accepts "True" or "false" in any letter case and throws on
                // other text such as "1".
                bool showDialog = Convert.ToBoolean(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYSHOWDIALOG.ToString()));

                int quantityMultiplier = Convert.ToInt32(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYQUANTITYMULTIPLIER.ToString()));

                int priceMultiplier = Convert.ToInt32(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYPRICEMULTIPLIER.ToString()));

                int quantityCleanMode = Convert.ToInt32(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYQUANTITYCLEANMODE.ToString()));

                int priceCleanMode = Convert.ToInt32(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYPRICECLEANMODE.ToString()));

                double stopLossThreshold = Convert.ToDouble(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYSTOPLOSSTHRESHOLD.ToString()));

                double takeProfitThreshold = Convert.ToDouble(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYTAKEPROFITTHRESHOLD.ToString()));

                int displayQty = Convert.ToInt32(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYDISPLAYQUANTITY.ToString()));

                int discQty = Convert.ToInt32(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYDISCLOSEDQUANTITY.ToString()));

                string orderEntryThreshold = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ORDERENTRYTHRESHOLD.ToString());

                // The threshold is optional. It stays 0 here and is only parsed when the request
                // carries a non-empty value.
                double Threshold = 0d;

                if (orderEntryThreshold != "")
                {
                    Threshold = Convert.ToDouble(orderEntryThreshold);
                }

                // Looks up the incoming product type in the NEW_NAME column of the shared mapping
                // table. No matching row leaves productType unchanged.
                DataRow[] row = FT.TradingBL.CommonMethods.ProductTypeNameMaping.Select("NEW_NAME='" + productType + "'");

                if (row.Length > 0)
                {
                    // A single match is unambiguous, so that row's OLD_NAME value is used
                    // directly.
                    if (row.Length == 1)
                    {
                        productType = row[0]["OLD_NAME"] as String;
                    }
                    else if (segment == 1 || segment == 3)
                    {
                        productType = FT.TradingBL.CommonMethods.ProductTypeNameMaping.Select("NEW_NAME='" + productType + "' and INSTRUMENT=1")[0][0] as String;
                    }
                    else
                    {
                        // If no row also matches INSTRUMENT=2, indexing [0] throws
                        // IndexOutOfRangeException, which the catch block turns into a failed
                        // response.
                        productType = FT.TradingBL.CommonMethods.ProductTypeNameMaping.Select("NEW_NAME='" + productType + "' and INSTRUMENT=2")[0][0] as String;
                    }
                }


                

                // The template name is read only after all fields have parsed, so a bad numeric
                // field fails before any session check is made.
                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SITEMPLATE.ToString()));
                if (sitTemplate != null)
                {
                    int responsestatus;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        Database _GenericDBFactory = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // The values are bound to the stored procedure's parameters by position,
                        // so their order, including the fixed empty string in the second-to-last
                        // slot, must match the procedure. An absent threshold is sent as DBNull
                        // rather than 0, so the database can tell "not set" apart from zero.
                        _GenericDBFactory.ExecuteNonQuery("stp_NetNetSLSaveUserSegmentPreferences", clientid, segment, orderType, productType, validity, showDialog, quantityMultiplier, priceMultiplier, quantityCleanMode, priceCleanMode, stopLossThreshold, takeProfitThreshold, displayQty, discQty, "", orderEntryThreshold != "" ? (object)Threshold : Convert.DBNull);


                        objWebResp.ResponseStatus = true;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }

            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                // The log entry uses the label SaveUserSegmentPreferences, not this method's name,
                // so search the error log under that label.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveUserSegmentPreferences", ex);
            }
            return objWebResp;
        }

        /// <summary>
        /// Returns the saved order-entry defaults for one client and segment from
        /// stp_NetNetSLRestoreUserSegmentPreferences. The session is checked with the caller's
        /// token and encryption flag.
        /// </summary>
        public static NetNetSL.WebGenericResponse RestoreUserOrderPreferences(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();

            // As in RestoreUserMWPreferences, decryption and parsing happen outside the try block,
            // so their failures propagate to the caller.
            strRequest = DecryptData(strRequest);

            Dictionary<string, string> sRequestValues = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

            try
            {

                string clientid = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_CLIENTID.ToString());

                // A non-numeric segment throws FormatException inside the try block and yields
                // ResponseStatus false with the exception text.
                int segment = Convert.ToInt32(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SEGMENTID.ToString()));

                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SITEMPLATE.ToString()));

                if (sitTemplate != null)
                {

                    int responsestatus;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        Database _GenericDBFactory = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // Client id and segment are bound positionally in that order.
                        DataSet ds = _GenericDBFactory.ExecuteDataSet("stp_NetNetSLRestoreUserSegmentPreferences", new object[] { clientid, segment });
                        objWebResp.ResponseObject = ds;
                        objWebResp.ResponseStatus = true;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                // Logged under the label RestoreUserSegmentPreferences rather than this method's
                // name.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "RestoreUserSegmentPreferences", ex);
            }
            return objWebResp;
        }

        /// <summary>
        /// Saves a client's pivot-point calculation settings: calculation method, formula type,
        /// formula text and four Fibonacci ratio strings. They go to
        /// stp_NetNetSLSaveUserPivotPointPreferences after a session check.
        /// </summary>
        public static NetNetSL.WebGenericResponse SaveUserPivotPointPreferences(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();

            try
            {

                strRequest = DecryptData(strRequest);

                // Must run before splitting. A formula cannot carry a raw "/" through the request,
                // so the caller sends "::" and it is restored here; "Formula=H::L" becomes
                // "Formula=H/L". Any literal "::" in any value is also converted.
                strRequest = strRequest.Replace("::", "/");

                Dictionary<string, string> sRequestValues = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string clientid = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_CLIENTID.ToString());

                // These keys are literal names, unlike the numeric constant keys used for client
                // id and template.
                string calcmethod = GenericMethods.FindDictionaryVal(sRequestValues, "CalcMethod");

                string formulatype = GenericMethods.FindDictionaryVal(sRequestValues, "FormulaType");

                string formula = GenericMethods.FindDictionaryVal(sRequestValues, "Formula");

                string fibo1 = GenericMethods.FindDictionaryVal(sRequestValues, "FibRatio1");

                string fibo2 = GenericMethods.FindDictionaryVal(sRequestValues, "FibRatio2");

                string fibo3 = GenericMethods.FindDictionaryVal(sRequestValues, "FibRatio3");

                string fibo4 = GenericMethods.FindDictionaryVal(sRequestValues, "FibRatio4");

                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SITEMPLATE.ToString()));

                if (sitTemplate != null)
                {
                    int responsestatus;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        Database _GenericDBFactory = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // All eight values are passed as strings exactly as received and bound
                        // positionally, so any numeric validation of the ratios happens only in
                        // the database.
                        _GenericDBFactory.ExecuteNonQuery("stp_NetNetSLSaveUserPivotPointPreferences", clientid, calcmethod, formulatype, formula, fibo1, fibo2, fibo3, fibo4);

                        objWebResp.ResponseStatus = true;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }

            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveUserPivotPointPreferences", ex);
            }
            return objWebResp;
        }

        /// <summary>
        /// Returns the stored pivot-point settings for the client in the request, read with
        /// stp_NetNetSLRestoreUserPivotPointPreferences.
        /// </summary>
        public static NetNetSL.WebGenericResponse RestoreUserPivotPointPreferences(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();

            // Runs before the try block, so a malformed request throws to the caller instead of
            // being logged.
            strRequest = DecryptData(strRequest);

            Dictionary<string, string> sRequestValues = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

            try
            {

                string clientid = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_CLIENTID.ToString());

                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SITEMPLATE.ToString()));
                if (sitTemplate != null)
                {

                    int responsestatus;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        Database _GenericDBFactory = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // The single client id is passed directly as the params argument.
                        DataSet ds = _GenericDBFactory.ExecuteDataSet("stp_NetNetSLRestoreUserPivotPointPreferences", clientid);
                        objWebResp.ResponseObject = ds;
                        objWebResp.ResponseStatus = true;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "RestoreUserPivotPointPreferences", ex);
            }
            return objWebResp;
        }

        #endregion

        #region Client Mails
        /// <summary>
        /// Fetches inbox messages through FT.TradingBL.MyMailbox using filters from the request,
        /// and returns the DataSet together with the unread count.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetClientInboxDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            // Decryption happens before the try block, but parsing happens inside it, so only
            // decryption errors escape unlogged.
            string strRes = DecryptData(strRequest);
            try
            {
                var sRequestValues = strRes.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);


                string MsgID = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_NID.ToString());
                int messageid = 0;
                // A missing or non-numeric message id leaves messageid at 0 instead of failing the
                // request.
                int.TryParse(MsgID, out messageid);

                // The key is the literal text "67". The same key supplies ClientId in
                // InsertClientMails.
                string ContractNo = GenericMethods.FindDictionaryVal(sRequestValues, 67.ToString());

                // The key is the literal text "396". InsertClientMails reads the group id from the
                // same key.
                string GroupId = GenericMethods.FindDictionaryVal(sRequestValues, 396.ToString());

                string Flag = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_FLAG.ToString());

                string FromDate = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_FROMDATE.ToString());

                string ToDate = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_TODATE.ToString());

                string Category = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SUBJECT.ToString());

                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SITEMPLATE.ToString()));

                if (sitTemplate != null)
                {

                    int responsestatus;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        //GET CLIENT INBOX DETAILS

                        FT.TradingBL.MyMailbox objMyMailBox = new FT.TradingBL.MyMailbox(GenericConfigManager.WEBADMIN_CONN_STRING);
                        // UnReadCount is read from the mailbox object after this call, so it
                        // reflects whatever state the call leaves on objMyMailBox.
                        GenericResponse res = objMyMailBox.GetClientInboxDetails(messageid, ContractNo, GroupId, Flag, FromDate, ToDate, Category);
                        objWebResp.ResponseStatus = res.ResponseStatus;
                        // The unread count is sent twice: as text in ResponseString and as a
                        // number in ResponseCode.
                        objWebResp.ResponseString = objMyMailBox.UnReadCount.ToString();
                        objWebResp.ResponseCode = objMyMailBox.UnReadCount;
                        objWebResp.ResponseObject = res.ResponseDataset;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }

            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetClientInboxDetails", ex);
            }
            return objWebResp;
        }

        /// <summary>
        /// Returns the list of mail subject categories from MyMailbox. The request is used only to
        /// find the template.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetSubjectCategory(string strRequest, string strOCToken,  bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            // Decrypting and parsing in the variable initializer places them outside the try
            // block, so a malformed request throws to the caller.
            SITemplate sitTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(
                DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]), Constants.REQUEST_SITEMPLATE.ToString()));

            try
            {
                if (sitTemplate != null)
                {
                    int responsestatus;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        FT.TradingBL.MyMailbox objMyMailBox = new FT.TradingBL.MyMailbox(GenericConfigManager.WEBADMIN_CONN_STRING);
                        GenericResponse res = objMyMailBox.GetSubjectCategory();
                        objWebResp.ResponseStatus = res.ResponseStatus;
                        objWebResp.ResponseObject = res.ResponseDataset;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetSubjectCategory", ex);
            }
            return objWebResp;
        }

        /// <summary>
        /// Stores one client mail message built from the request fields through
        /// MyMailbox.InsertClientMails. Only the resulting status is returned.
        /// </summary>
        public static NetNetSL.WebGenericResponse InsertClientMails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            // The request arrives URL-encoded around the encrypted text, so it is URL-decoded
            // first and decrypted second. Reversing the two would feed percent-escapes into
            // DecryptData.
            string strRes = DecryptData(System.Web.HttpUtility.UrlDecode(strRequest));
            try
            {


                var sRequestValues = strRes.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);


                string MsgID = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_NID.ToString());
                int messageid = 0;
                // A missing or invalid message id becomes 0.
                int.TryParse(MsgID, out messageid);

                
                // The client id comes from key "67", which GetClientInboxDetails reads as the
                // contract number.
                string clientid = GenericMethods.FindDictionaryVal(sRequestValues, 67.ToString());

                string groupid = GenericMethods.FindDictionaryVal(sRequestValues, 396.ToString());

                string subcategory = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SUBJECT.ToString());

                string content = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_CONTENT.ToString());

                content = content.Replace("#$", "/");

                string clientname = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_CLIENTNAME.ToString());

                string adminname = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_ADMINNAME.ToString());

                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SITEMPLATE.ToString()));
                if (sitTemplate != null)
                {

                    int responsestatus;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        FT.TradingBL.MyMailbox objMyMailBox = new FT.TradingBL.MyMailbox(GenericConfigManager.WEBADMIN_CONN_STRING);
                        // All fields are set on the mailbox object before InsertClientMails is
                        // called, which takes no arguments and reads them from the object.
                        objMyMailBox.MsgID = messageid;
                        objMyMailBox.ClientId = clientid;
                        objMyMailBox.GroupId = groupid;
                        objMyMailBox.ClientName = clientname;
                        objMyMailBox.AdminName = adminname;
                        objMyMailBox.SubCategory = subcategory;
                        objMyMailBox.Content = content;

                        GenericResponse res = objMyMailBox.InsertClientMails();
                        // Only the status is copied, so the client gets no message id or error
                        // text back when the insert reports failure.
                        objWebResp.ResponseStatus = res.ResponseStatus;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "InsertClientMails", ex);
            }
            return objWebResp;
        }

        #endregion

        #region BulkOrder

        /// <summary>
        /// Finds a single instrument for bulk-order entry and returns its token number, market lot
        /// and price tick as strings. It makes no session check and has no try block, so any
        /// exception reaches the caller.
        /// </summary>
        public static NetNetSL.WebGenericResponse SymbolLookupForBulkOrder(string strRequest)
        {
            NetNetSL.WebGenericResponse _ResponseWrapper = new NetNetSL.WebGenericResponse();
            string decReq = DecryptData(strRequest);

            // Fields are read from the decrypted string with CommonMethods.FindValue and numeric
            // constant keys, not through the dictionary parsing used elsewhere.
            string sitemplate = CommonMethods.FindValue(decReq, Constants.REQUEST_SITEMPLATE);
            string segment = CommonMethods.FindValue(decReq, Constants.REQUEST_MARKETSEGEMENTID);
            string exchange = CommonMethods.FindValue(decReq, Constants.REQUEST_SEARCHTYPE);
            string instrumentName = CommonMethods.FindValue(decReq, Constants.REQUEST_INSTRUMENT);
            string symbol = CommonMethods.FindValue(decReq, Constants.REQUEST_SYMBOL);
            string series = CommonMethods.FindValue(decReq, Constants.REQUEST_SERIES);
            string expirydate = CommonMethods.FindValue(decReq, Constants.REQUEST_EXPIRYDATE);
            string optype = CommonMethods.FindValue(decReq, Constants.REQUEST_OPTIONTYPE);
            string mapsegment = CommonMethods.FindValue(decReq, Constants.REQUEST_SELECTEDSEGMENTID);

            // For NSE and BSE, an equities instrument name is cleared to an empty string before
            // the lookup, so the equity lookup runs with no instrument filter.
            if (exchange == Constants.EXCHANGE_NSE || exchange == Constants.EXCHANGE_BSE)
            {
                if (instrumentName == Constants.INSTRUMENT_EQUITIES)
                {
                    instrumentName = string.Empty;
                }
            }

            FT.GenericBL.SITemplate sitTemplate = GenericMethods.GetSITemplateObject(sitemplate);
            FT.TradingBL.Scrip _Scrip = new FT.TradingBL.Scrip();
            _Scrip.ExchangeName = exchange;
            _Scrip.InstrumentName = instrumentName;
            _Scrip.Symbol = symbol;
            _Scrip.Series = series;
            _Scrip.ExpiryDate = expirydate;
            _Scrip.OptionType = optype;
            // Convert.ToInt32 gives 0 for a null string but throws on empty or non-numeric text,
            // and here nothing catches it.
            _Scrip.MarketSegmentId = Convert.ToInt32(segment);
            _Scrip.MapMarketSegmentId = Convert.ToInt32(mapsegment);
            // The lookup uses the template's OMConString database.
            System.Collections.ObjectModel.Collection<FT.TradingBL.Scrip> scrip = FT.TradingBL.Scrip.GetLookupFromDbForBulkOrder(sitTemplate.OMConString, _Scrip);
            // The list is always created, so an unmatched lookup returns an empty list rather than
            // null.
            _ResponseWrapper.ResponseList = new List<string>();
            if (scrip.Count > 0)
            {
                // Only the first match is used. The client reads the three entries by position:
                // token number, then market lot, then price tick.
                _ResponseWrapper.ResponseList.Add(scrip[0].TokenNo.ToString());
                _ResponseWrapper.ResponseList.Add(scrip[0].MarketLot.ToString());
                _ResponseWrapper.ResponseList.Add(scrip[0].PriceTick.ToString());
            }
            return _ResponseWrapper;
        }

        #endregion

        #region NetNet SL Wrapper Methods
        /// <summary>
        /// Returns the currency list from FT.TradingBL.CurrencyCalc once the session check passes.
        /// The request is used only to find the template.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetMasterCurrencyList(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            // As in GetSubjectCategory, decryption and parsing run outside the try block.
            SITemplate sitTemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(
                DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]), Constants.REQUEST_SITEMPLATE.ToString()));

            try
            {
                if (sitTemplate != null)
                {
                    int responsestatus;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        FT.TradingBL.CurrencyCalc objComm = new FT.TradingBL.CurrencyCalc();
                        // Fixed arguments are passed: two empty strings, the text "1" and the
                        // web-admin connection string.
                        GenericResponse res = objComm.GetCurrencyList(string.Empty, string.Empty, "1", GenericConfigManager.WEBADMIN_CONN_STRING);
                        objWebResp.ResponseStatus = res.ResponseStatus;
                        objWebResp.ResponseStatus = res.ResponseStatus;
                        objWebResp.ResponseObject = res.ResponseDataset;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMasterCurrencyList", ex);
            }
            return objWebResp;
        }

        /// <summary>
        /// Serializes an SLDataSet to bytes with NetNetSL.SilverlightSerializer and returns the
        /// result unchanged.
        /// </summary>
        private static byte[] WCFSerializeData(NetNetSL.SLDataSet ftds)
        {
            return NetNetSL.SilverlightSerializer.Serialize(ftds);
        }

        /// <summary>
        /// Returns the client's facility template from stp_GetClientFacilityTemplateForSL in the
        /// template's OMConString database. Like RestoreUserMWPreferences, it takes the session
        /// token from the request and passes false for encryption.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetClientFacilityTemplate(string strRequest, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            try
            {
                Dictionary<string, string> sRequestValues = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strUserId = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_CLIENTID.ToString());

                string templateName = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SITEMPLATE.ToString());

                string ocToken = GenericMethods.FindDictionaryVal(sRequestValues, Constants.REQUEST_SESSIONID.ToString());

                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(templateName);

                if (sitTemplate != null)
                {
                    int responsestatus;
                    // A failed session check sets ResponseStatus false and copies the status code,
                    // as elsewhere.
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(ocToken, sitTemplate, false, ReqProduct, strOCTransactionId, out responsestatus))
                    {
                        Database _db = DatabaseFactory.CreateDatabase(sitTemplate.OMConString, true);
                        DataSet ds = _db.ExecuteDataSet("stp_GetClientFacilityTemplateForSL", strUserId);
                        // On success only ResponseObject is filled. ResponseStatus is not assigned
                        // in this branch.
                        objWebResp.ResponseObject = ds;
                    }
                    else
                    {
                        objWebResp.ResponseStatus = false;
                        objWebResp.ResponseCode = responsestatus;
                    }
                }
            }
            catch (Exception)
            {

            }
            // The catch block above discards exceptions without logging them, so on an error the
            // response comes back exactly as it stood when the exception occurred.
            return objWebResp;
        }

        #endregion

        /// <summary>
        /// Returns price-band and lifetime high/low data from the template's OFConString database.
        /// It makes no session check.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetDPRLifeTimeHighLow(string strRequest)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            try
            {
                // The raw request is read with FindValue and is not decrypted here.
                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, Constants.REQUEST_SITEMPLATE));

                if (sitTemplate != null)
                {
                    // FT.TradingBL.MWProcess.ProcessReuqestString reshapes the raw request into
                    // the input that GetDPRLifeTimeHighLow expects.
                    DataSet ds = FT.TradingBL.MWProcess.GetDPRLifeTimeHighLow(FT.TradingBL.MWProcess.ProcessReuqestString(strRequest), sitTemplate.OFConString);
                    // ResponseStatus becomes true only when a DataSet comes back. A null result
                    // leaves the response empty with no error text.
                    if (ds != null)
                    {
                        objWebResp.ResponseStatus = true;
                        objWebResp.ResponseObject = ds;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetDPRLifeTimeHighLow", ex);
            }
            return objWebResp;
        }

        #region PIVOTPOINTDATA

        /// <summary>
        /// To Get DataTable for PivotPoint Object(this will return dataset for whole market for pivotpoint data).
        /// </summary>
        /// <param name="strRequest"></param>
        /// <returns>NetNetSL.WebGenericResponse</returns>
        public static NetNetSL.WebGenericResponse GetPivotPointData(string strRequest,string strOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Reads the raw, undecrypted request and checks the session with the encryption flag
            // fixed at false.
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            try
            {
                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, Constants.REQUEST_SITEMPLATE));
                int responsestatus;
                if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, false, ReqProduct, strOCTransactionId, out responsestatus))
                {
                    Database _GenericBL = DatabaseFactory.CreateDatabase(sitTemplate.OMConString, true);
                    // The stored procedure takes no parameters, so the result covers every scrip.
                    DataSet pivotdata = _GenericBL.ExecuteDataSet("stp_GetPivotPointDataForSL");

                    // ResponseObject is set only when at least one table is returned.
                    // ResponseStatus is never set true in this method.
                    if (pivotdata != null && pivotdata.Tables.Count > 0)
                    {
                        objWebResp.ResponseObject = pivotdata;
                    }
                }

            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPivotPointData", ex);
            }
            return objWebResp;
        }

        /// <summary>
        /// To Get DataTable for PivotPoint Object to be used for NetNet(this will return dataset for specified scrip if given else whole market data).
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns>NetNetSL.WebGenericResponse</returns>
        public static NetNetSL.WebGenericResponse GetPivotPointDataForNetNet(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            try
            {
                // The template name is read from the raw request.
                SITemplate sitTemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, Constants.REQUEST_SITEMPLATE));

                // The scrip list is taken by position, as the fourth '|'-separated segment: for
                // "a|b|c|S", the segment "S" is passed to CreateScripXmlForPivotPoint. A request
                // with fewer than four segments throws IndexOutOfRangeException, which is caught
                // and logged. This runs before the session check.
                string scripXml = CommonMethods.CreateScripXmlForPivotPoint(strRequest.Split('|')[3]);

                int responsestatus;
                if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                {
                    Database _GenericBL = DatabaseFactory.CreateDatabase(sitTemplate.OMConString, true);
                    // The scrip XML is the single positional parameter of
                    // stp_GetPivotPointDataForNetNet.
                    DataSet pivotdata = _GenericBL.ExecuteDataSet("stp_GetPivotPointDataForNetNet", scripXml);

                    if (pivotdata != null && pivotdata.Tables.Count > 0)
                    {
                        // As in GetPivotPointData, success is signalled only by a non-null
                        // ResponseObject.
                        objWebResp.ResponseObject = pivotdata;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPivotPointDataForNetNet", ex);
            }
            return objWebResp;
        }
        #endregion

        #region PerScrip Pivot Point Data

        /// <summary>
        /// Returns pivot-point data for one scrip, identified by market segment id and token
        /// number, from the template's OMConString database.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPPDataForSpecifiedScrip(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResp = new NetNetSL.WebGenericResponse();
            try
            {
                string sitemplate = CommonMethods.FindValue(strRequest, Constants.REQUEST_SITEMPLATE);
                // Both ids must be numeric text. Otherwise Convert.ToInt32 throws before the
                // session check, and the catch block reports the error.
                int msid = Convert.ToInt32(CommonMethods.FindValue(strRequest, Constants.REQUEST_MARKETSEGEMENTID));
                int tokenno = Convert.ToInt32(CommonMethods.FindValue(strRequest, Constants.REQUEST_TOKENNO));
                FT.GenericBL.SITemplate sitTemplate = GenericMethods.GetSITemplateObject(sitemplate);
                int responsestatus;
                if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, sitTemplate, EncOCToken, ReqProduct, strOCTransactionId, out responsestatus))
                {
                    Database _GenericDBFactory = DatabaseFactory.CreateDatabase(sitTemplate.OMConString, true);
                    // Market segment id and token number are bound positionally in that order.
                    DataSet pivotdata = _GenericDBFactory.ExecuteDataSet("stp_GetPivotPointDataForScripForSL", msid, tokenno);

                    if (pivotdata != null && pivotdata.Tables.Count > 0)
                    {
                        // Only ResponseObject is filled on success. An empty result leaves the
                        // response blank without an error.
                        objWebResp.ResponseObject = pivotdata;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebResp.ResponseStatus = false;
                objWebResp.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPPDataForSpecifiedScrip", ex);
            }
            return objWebResp;
        }

        #endregion
    }
}
