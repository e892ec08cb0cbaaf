/*
 * Exposes service operations that return portfolio, auction, workspace-layout, recommendation,
 * scrip and alert data, each wrapped in a WebGenericResponse. Every operation follows the same
 * sequence: read the request tags, resolve an SITemplate from the template id, pass the session
 * check in NetNetSession.CheckAndUpdateWCFSession, and only then call the reports layer, RMS or a
 * stored procedure. Results go back as a DataSet in ResponseObject or as text in ResponseString,
 * and a failed session check puts its error number in ResponseCode. Requests are parsed in three
 * ways: decrypted and searched with CommonMethods.FindValue, decrypted and split into a key=value
 * dictionary, or searched raw without decryption (the workspace, layout and date calls). Two
 * helpers wrap the application-wide ASP.NET cache, so every value they store is shared by all
 * users and requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Configuration;
using System.Xml.Linq;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using Microsoft.Practices.EnterpriseLibrary.Data;
using HtmlAgilityPack;
using FT.TradingBL;
using FT.GenericBL;
using FT.Constant;
using FT.UserBL;
using SLDataContracts;
using NetNetSL;
using MSMQHandler;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Stores an item in the application-wide cache under a name, replacing any earlier entry
        /// with that name.
        /// </summary>
        public static void AddCacheObject(string strCacheName, object objCacheItem)
        {
            // Cache.Add leaves an existing entry in place and does not overwrite it, so the old
            // entry must be removed first or the new object would be silently dropped.
            HttpContext.Current.Cache.Remove(strCacheName);
            // Only the template master gets an absolute expiry, so it is reloaded from the
            // database after the configured number of minutes. For example, a setting of 10 makes
            // an entry expire ten minutes after it is added, whether or not it was read. Every
            // other name is stored with no expiry at High priority, so only memory pressure or a
            // later AddCacheObject call removes it.
            if (strCacheName == "TemplateMaster")
            {
                //Making cache expire after the configured time in order to get updated rows from database
                HttpContext.Current.Cache.Add(strCacheName, objCacheItem, null, DateTime.Now.AddMinutes(ConfigManager.TEMPLATEMASTER_CACHETIME), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);
            }
            else
                HttpContext.Current.Cache.Add(strCacheName, objCacheItem, null, System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.High, null);            
        }

        /// <summary>
        /// Fetch and return the content of a specified web page from the cache, fetch from the source if not present in cache.
        /// </summary>
        /// <param name="strHTMLPath">URL from where the HTML page has to be fetched</param>
        /// <param name="strWrapper">Id of the <div> element with runat='server' attribute which has to be returned</param>
        /// <param name="strHTMLCulture">Culture based in which the HTML page has to be returned</param>
        /// <returns>Return the HTML page in the cache, if URL was found in cache; otherwise Return the HTML page from the URL provided</returns>
        public static HtmlNode GetHTMLPageFromCache(string strHTMLPath, string strWrapper, string strHTMLCulture)
        {
            // The cached value is a one-entry dictionary whose key equals the cache key. For
            // example, wrapper "loginWrapper" with culture "en-US" is stored under
            // "loginWrapper|en-US", in a dictionary that maps that same string to the node.
            Dictionary<string, HtmlNode> objDictionary = new Dictionary<string, HtmlNode>();
            var objWeb = new HtmlAgilityPack.HtmlWeb();
            // The page is downloaded only when no entry exists for this wrapper and culture pair,
            // so later calls are served from the cache until the entry is evicted.
            if (HttpContext.Current.Cache[strWrapper + "|" + strHTMLCulture] == null)
            {
                // The full URL is the NetNetClientURL app setting followed by strHTMLPath.
                // GetElementbyId returns null when no element has that id, and that null is what
                // gets cached and later returned.
                var objNode = objWeb.Load(WebConfigurationManager.AppSettings["NetNetClientURL"] + strHTMLPath).GetElementbyId(strWrapper);
                objDictionary.Add(strWrapper + "|" + strHTMLCulture, objNode);
                AddCacheObject(strWrapper + "|" + strHTMLCulture, objDictionary);
            }

            // Calling with the login wrapper also records the culture under the shared
            // "CultureValue" key. Because the cache is application-wide, the most recent login
            // call decides that value for everyone.
            if (strWrapper == "loginWrapper")
                AddCacheObject("CultureValue", strHTMLCulture);
            // Reads the node back through the cache rather than from the local dictionary, so a
            // hit and a miss go through the same return path.
            return ((Dictionary<string, HtmlNode>)HttpContext.Current.Cache[strWrapper + "|" + strHTMLCulture])[strWrapper + "|" + strHTMLCulture];
        }

        /// <summary>
        /// Method to fetch combined portfolio from RMS based on the filters
        /// </summary>
        /// <param name="strRequest">Filters in encrypted form stating the account number, acount group/user etc based on which the portfolio has to be fetched</param>
        /// <returns>Return dataset having the combined portfolio</returns>
        public static WebGenericResponse GetCombinedPortfolio(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // A response that never reaches the session check (because the template was not found)
            // is returned with its default field values.
            WebGenericResponse objResponse = new WebGenericResponse();
            DataTable objRequestResult = new DataTable();
            // Decryption and tag lookup happen before the try block, so any exception they raise
            // goes to the caller instead of becoming a failed response.
            string strDecryptedText = DecryptData(strRequest);
            string strTemplateID = CommonMethods.FindValue(strDecryptedText, GenericTags.so_SITemplateID),
                   strAccount = CommonMethods.FindValue(strDecryptedText, GenericTags.UserOrAccount.ToString()),
                   strAccountNumber = CommonMethods.FindValue(strDecryptedText, GenericTags.UserorAccountNumber.ToString());
            SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strTemplateID);
            try
            {
                if (objSITemplate != null)
                {
                    int iErrNumber;
                    // The session check must pass before any portfolio data is read. When it
                    // fails, iErrNumber carries the reason code back to the client.
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {
                        objRequestResult = Reports.GetCombinedPortfolio(new User(strAccount, strAccountNumber, false, true, "", ""), null);
                        DataSet objDataSet = new DataSet();

                        // The client locates the rows by the table name "dtData", and the other
                        // portfolio methods in this class use the same name.
                        objRequestResult.TableName = "dtData";

                        // AlterPortfolioRows runs on the table before it is added to the DataSet,
                        // so the client receives the adjusted rows.
                        CommonMethods.AlterPortfolioRows(objRequestResult);
                        objDataSet.Tables.Add(objRequestResult);
                        objResponse.ResponseObject = objDataSet;
                        objResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrNumber;
                    }

                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                // Unlike the other portfolio calls, this one returns the full exception text to
                // the caller instead of a message code.
                objResponse.ResponseString = objException.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetCombinedPortfolio", objException);
            }
            return objResponse;
        }

        /// <summary>
        /// Method to fetch holding portfolio from RMS
        /// </summary>
        /// <param name="strRequest">Filters in encrypted format stating the account number, user id, template etc.</param>
        public static WebGenericResponse GetHoldingPortfolio(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                // The decrypted text is expected to be pipe-separated key=value pairs. For
                // example, "a=1|b=2" becomes {a:"1", b:"2"}. A repeated key, or a segment with no
                // "=", throws inside ToDictionary or the indexer and is reported as NNSL1148 by
                // the catch. A value that itself contains "=" keeps only the part before the
                // second "=".
                string strDecryptedText = DecryptData(strRequest);
                Dictionary<string, string> objDictionaryWCF = strDecryptedText.Split('|')
                                           .Select(x => x.Split('='))
                                           .ToDictionary(y => y[0], y => y[1]);
                if (objDictionaryWCF.Count > 0)
                {
                    string strAccount = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.UserOrAccount.ToString()),
                           strAccountNumber = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.UserorAccountNumber.ToString()),
                           strUserId = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.UserID.ToString()),
                           strOCUniqueKey = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.OCSession.ToString()),
                           strTemplateId = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_SITemplateID.ToString());
                    int iOrderNo = 0;
                    // Looks up the same template id as strTemplateId, this time to load the
                    // template object that supplies the connection strings and the RMS queue path.
                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_SITemplateID.ToString()));
                    if (objSITemplate != null)
                    {
                        DataTable dt = null;
                        int iErrNumber;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                        {
                            // Sends a request to RMS over the template's MSMQ path with request
                            // code 4, and reads the stock view only when the answer is exactly
                            // "Y". Today's portfolio uses code 2 for the same call.
                            if (Reports.GenerateRMSQSRequest(objSITemplate.OMConString, strAccount, strAccountNumber, strUserId, strOCUniqueKey, 4, objSITemplate.RMSMsmqpath, strTemplateId, "") == "Y")
                            {
                                dt = Reports.GetStockView(objSITemplate.OMConString, strAccount, strAccountNumber, iOrderNo, "", "", strTemplateId, objSITemplate.OFConString, 1);
                                // ToTable copies the rows as seen through the default view into a
                                // new standalone table, and that copy is what gets returned.
                                dt = dt.DefaultView.ToTable();
                            }

                            DataSet ds = new DataSet();
                            dt.TableName = "dtData";

                            CommonMethods.AlterPortfolioRows(dt);
                            ds.Tables.Add(dt);
                            objResponse.ResponseObject = ds;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrNumber;
                        }
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    // The same message code is used for an empty request here and for any
                    // exception in the catch below.
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL1148");
                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL1148");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetHoldingPortfolio", objException);
            }
            return objResponse;
        }

        /// <summary>
        /// Method to fetch today portfolio from RMS
        /// </summary>
        /// <param name="strRequest">Filters in encrypted format stating the account number, user id, template etc.</param>
        public static WebGenericResponse GetTodaysPortfolio(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string strDecryptedText = DecryptData(strRequest);
                // Uses the same pipe and equals parsing as the holding portfolio, with the same
                // behaviour on malformed input. Here the errors are reported as NNSL1248.
                Dictionary<string, string> objDictionaryWCF = strDecryptedText.Split('|')
                                           .Select(x => x.Split('='))
                                           .ToDictionary(y => y[0], y => y[1]);
                if (objDictionaryWCF.Count > 0)
                {
                    string strAccount = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.UserOrAccount.ToString()),
                           strAccountNumber = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.UserorAccountNumber.ToString()),
                           strUserId = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.UserID.ToString()),
                           strOCUniqueKey = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.OCSession.ToString()),
                           strTemplateId = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_SITemplateID.ToString());
                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_SITemplateID.ToString()));
                    if (objSITemplate != null)
                    {
                        DataTable dt = null;
                        int iErrNumber;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                        {
                            // This inner try block logs a failure of the RMS request or the
                            // net-position read and then carries on. The response is still built
                            // afterwards, so the outer catch only sees errors raised after this
                            // block.
                            try
                            {
                                // Request code 2 is sent to RMS, and the net position is read only
                                // when RMS answers "Y".
                                if (Reports.GenerateRMSQSRequest(objSITemplate.OMConString, strAccount, strAccountNumber, strUserId, strOCUniqueKey, 2, objSITemplate.RMSMsmqpath, strTemplateId, "") == "Y")
                                {
                                    // Loads the user's open-positions template from the profile
                                    // database only to get its TemplateName, which controls how
                                    // GetNetPosition shapes the result.
                                    FT.TradingBL.Template objTemplate = new FT.TradingBL.Template(objSITemplate.OCProfileDBConString, strUserId, (int)FT.GenericBL.Template.TemplateType.OPEN_POSITIONS, true, false);
                                    dt = Reports.GetNetPosition(objSITemplate.OMConString, "0", "0", strAccount, strAccountNumber, false, "", "", objSITemplate.OFConString, objTemplate.TemplateName);
                                    dt.TableName = "dtData";
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTodaysPortfolio", ex);
                            }
                            DataSet ds = new DataSet();

                            dt.TableName = "dtData";

                            CommonMethods.AlterPortfolioRows(dt);
                            ds.Tables.Add(dt);
                            objResponse.ResponseObject = ds;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrNumber;
                        }
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL1248");
                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL1248");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTodaysPortfolio", objException);
            }
            return objResponse;
        }





        public static WebGenericResponse GetAuctionStatus(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string strDecryptedText = DecryptData(strRequest);
                // The decrypted request is parsed into a dictionary the same way as for the
                // portfolio calls. Malformed input throws and becomes NNSL146.
                Dictionary<string, string> objDictionaryWCF = strDecryptedText.Split('|')
                                           .Select(x => x.Split('='))
                                           .ToDictionary(y => y[0], y => y[1]);
                if (objDictionaryWCF.Count > 0)
                {
                    // The requestor IP taken from the request payload is passed straight to the
                    // auction status query.
                    string strRequestorIP = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.RequestorIP.ToString());
                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_SITemplateID.ToString()));
                    if (objSITemplate != null)
                    {
                        int iErrNumber;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                        {
                            // The auction table is added without a table name, unlike the
                            // portfolio calls that name theirs "dtData".
                            DataTable objResult = FT.TradingBL.CommonMethods.GetAllAuctionStatusForHTML(objSITemplate.OFConString, strRequestorIP);
                            DataSet objDataset = new DataSet();
                            objDataset.Tables.Add(objResult);
                            objResponse.ResponseObject = objDataset;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrNumber;
                        }
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetOrderBook", objException);
            }
            return objResponse;
        }

        public static WebGenericResponse LoadWorkspace(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            // The workspace and layout calls read their tags from strRequest as it arrives,
            // without calling DecryptData. Tag lookup and template resolution also run before the
            // try block, so errors there reach the caller.
            string strUserId = CommonMethods.FindValue(strRequest, GenericTags.UserID);
            SITemplate objSITemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, GenericTags.TemplateId));
            try
            {
                if (objSITemplate != null)
                {
                    int iErrNumber;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {
                        DataSet objresult = new DataSet();
                        // Enterprise Library matches the object array to the procedure's
                        // parameters by position. Only the user id is sent here, while
                        // GetDefaultLayout calls the same procedure with four values.
                        objresult = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_GetCustomLayoutMapping", new object[] { strUserId });
                        // ExecuteDataSet normally returns a DataSet, so in practice a database
                        // error arrives as an exception in the catch rather than through the
                        // NNSL137 branch.
                        if (objresult != null)
                        {
                            objResponse.ResponseObject = objresult;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                        }
                    }
                }

            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "LoadWorkspace", objException);
            }
            return objResponse;
        }
        public static WebGenericResponse GetDefaultLayout(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            string strUserId = CommonMethods.FindValue(strRequest, GenericTags.UserID);
            string strCurrentWindowCount = CommonMethods.FindValue(strRequest, GenericTags.CurrentWindowCount);
            string strClientCode = CommonMethods.FindValue(strRequest, GenericTags.Clientcode);
            string strTemplateId = CommonMethods.FindValue(strRequest, GenericTags.TemplateId);
            // A JavaScript client can send the literal text "undefined" for an unset value, so it
            // is normalised here. A window count of "undefined" or an empty window count becomes
            // "0", and a client code of "undefined" becomes an empty string.
            if (strCurrentWindowCount == "undefined" || String.IsNullOrEmpty(strCurrentWindowCount))
                strCurrentWindowCount = "0";
            if (strClientCode == "undefined")
                strClientCode = "";
            SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strTemplateId);
            try
            {
                if (objSITemplate != null)
                {
                    int iErrNumber;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {
                        DataSet objresult = new DataSet();
                        // Sends the user id, true, the window count and the client code, in that
                        // order, to the same procedure used by LoadWorkspace.
                        objresult = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_GetCustomLayoutMapping", new object[] { strUserId, true, strCurrentWindowCount, strClientCode });
                        if (objresult != null)
                        {
                            objResponse.ResponseObject = objresult;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                        }
                    }

                }

            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "LoadWorkspace", objException);
            }
            return objResponse;
        }
        public static WebGenericResponse SaveWorkspace(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            string strUserId = CommonMethods.FindValue(strRequest, GenericTags.UserID);
            // The position and size values are read as strings and passed to the procedure
            // unchanged, so any numeric conversion happens inside the database.
            string strWindowID = CommonMethods.FindValue(strRequest, GenericTags.WindowID);
            string strWidth = CommonMethods.FindValue(strRequest, GenericTags.WidthOfWindow);
            string strHeight = CommonMethods.FindValue(strRequest, GenericTags.HeightOfWindow);
            string strTop = CommonMethods.FindValue(strRequest, GenericTags.TopOfWindow);
            string strGrouping = CommonMethods.FindValue(strRequest, GenericTags.GroupingFlag);
            string strWindowReqField = CommonMethods.FindValue(strRequest, GenericTags.WindowReqFields);
            // Every single quote in the window fields becomes a double quote before saving. For
            // example, {'c':'x'} is stored as {"c":"x"}.
            strWindowReqField = strWindowReqField.Replace('\'', '"');
            string strWindowName = CommonMethods.FindValue(strRequest, GenericTags.WindowName);
            SITemplate objSITemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, GenericTags.TemplateId));
            try
            {
                if (objSITemplate != null)
                {
                    int iErrNumber;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {
                        DataSet objresult = new DataSet();
                        // The eight values are matched by position to the procedure's parameters:
                        // user, window id, width, height, top, window name, grouping flag and
                        // window fields.
                        objresult = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_SaveCustomLayoutMapping", new object[] { strUserId, strWindowID, strWidth, strHeight, strTop, strWindowName, strGrouping, strWindowReqField });
                        if (objresult != null)
                        {
                            objResponse.ResponseObject = objresult;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                        }
                    }
                }

            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "LoadWorkspace", objException);
            }
            return objResponse;
        }
        public static WebGenericResponse DeleteWorkspace(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            string strUserId = CommonMethods.FindValue(strRequest, GenericTags.UserID);
            string strWindowID = CommonMethods.FindValue(strRequest, GenericTags.WindowID);
            string strWindowName = CommonMethods.FindValue(strRequest, GenericTags.WindowName);
            SITemplate objSITemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, GenericTags.TemplateId));
            try
            {
                if (objSITemplate != null)
                {
                    int iErrNumber;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {
                        DataSet objresult = new DataSet();
                        // ExecuteNonQuery returns the number of affected rows, so deleting zero
                        // rows still counts as success. Only a negative count reaches the NNSL137
                        // branch, which SQL Server reports as -1 when row counting is turned off.
                        if (DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteNonQuery("stp_DeleteCustomLayoutMapping", new object[] { strUserId, strWindowID, strWindowName }) >= 0)
                            objResponse.ResponseStatus = true;
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                        }
                    }
                }

            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "LoadWorkspace", objException);
            }
            return objResponse;
        }

        public static WebGenericResponse GetDynamicDateTime(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            string strUserId = CommonMethods.FindValue(strRequest, GenericTags.UserID);
            SITemplate objSITemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, GenericTags.TemplateId));
            try
            {
                int iErrNumber;
                // The && stops before the session check when no template is found, so the session
                // is checked only for a known template.
                if (objSITemplate != null && NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                {
                    DataSet objresult = new DataSet();
                    // This procedure runs against the template's profile database, not the
                    // web-admin database that the workspace calls use.
                    objresult = DatabaseFactory.CreateDatabase(objSITemplate.OCProfileDBConString, true).ExecuteDataSet("stp_GetOCManagerDiff", new object[] { strUserId });
                    // Only the "sClo2" column of the first row is returned, as text. An empty
                    // result leaves ResponseString unset, and a result with no tables throws into
                    // the catch.
                    if (objresult.Tables[0].Rows.Count > 0)
                        objResponse.ResponseString = objresult.Tables[0].Rows[0]["sClo2"].ToString();
                    return objResponse;
                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetDynamicDateTime", objException);
            }
            return objResponse;
        }

        public static WebGenericResponse GetRecommendations(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string strDecryptedText = DecryptData(strRequest);
                string strTemplateId = CommonMethods.FindValue(strDecryptedText, GenericTags.so_SITemplateID);
                // A missing or non-numeric scrip or ForOne code makes Convert.ToInt32 throw, which
                // ends in the catch. The value -1 is valid input, and the next two lines handle
                // it.
                int? iScripCode = new int?(Convert.ToInt32(CommonMethods.FindVal(strDecryptedText, GenericTags.so_ScripCode))),
                     iForoneCode = new int?(Convert.ToInt32(CommonMethods.FindVal(strDecryptedText, GenericTags.so_ForOneCode)));
                string strISIN = CommonMethods.FindValue(strDecryptedText, GenericTags.so_ISINOrBroadcast);
                // A code of -1 is turned into null, so the procedure receives a database null for
                // it. For example, scrip code "-1" with ForOne code "500" sends (null, 500, ISIN).
                if (iScripCode == -1) iScripCode = null;
                if (iForoneCode == -1) iForoneCode = null;

                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                if (objSITemplate != null)
                {
                    int iErrNumber;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {

                        Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        DataSet objresult = null;
                        // The result DataSet is returned as produced by the procedure, with no
                        // table renaming.
                        objresult = objDB.ExecuteDataSet("stp_GetRecommendationsForScrip", new object[] { iScripCode, iForoneCode, strISIN });
                        objResponse.ResponseObject = objresult;
                        objResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrNumber;
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL142");
                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetRecommendations", objException);
            }
            return objResponse;
        }

        public static WebGenericResponse GetScripDetails(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string strDecryptedText = DecryptData(strRequest);
                string strTemplateId = CommonMethods.FindValue(strDecryptedText, GenericTags.so_SITemplateID);
                // Both codes must be numeric, otherwise Convert.ToInt32 throws and the catch
                // reports a failed response.
                Int32 iScripCode = Convert.ToInt32(CommonMethods.FindVal(strDecryptedText, GenericTags.so_ScripCode)),
                    iForOneCode = Convert.ToInt32(CommonMethods.FindVal(strDecryptedText, GenericTags.so_ForOneCode));
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                if (objSITemplate != null)
                {
                    int iErrNumber;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {
                        Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.ODIN_CONN_STRING, true);
                        // ExecuteScalar returns the first column of the first row.
                        // Convert.ToString turns both a null and a DBNull result into an empty
                        // string, so a scrip that is not found still returns ResponseStatus true
                        // with empty text.
                        string strresult = Convert.ToString(objDB.ExecuteScalar("stp_GetScripDetailsForNetNet", new object[] { iScripCode, iForOneCode }));
                        objResponse.ResponseString = strresult;
                        objResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrNumber;
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL142");
                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripDetails", objException);
            }
            return objResponse;
        }

        public static WebGenericResponse GetScripProductTypeMaster(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string strDecryptedText = DecryptData(strRequest);
                Dictionary<string, string> objDictionaryWCF = strDecryptedText.Split('|')
                           .Select(x => x.Split('='))
                           .ToDictionary(y => y[0], y => y[1]);
                if (objDictionaryWCF.Count > 0)
                {
                    // The scrip code comes from the parsed dictionary and must be numeric. The
                    // sector code, in contrast, is read from the decrypted text with
                    // CommonMethods.FindValue.
                    int iScripCode = Convert.ToInt32(GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_ScripCode.ToString()));
                    string strSector = CommonMethods.FindValue(strDecryptedText, GenericTags.so_SectorCode);
                    string strAssetClass = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_AssetClass.ToString());
                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_SITemplateID.ToString()));
                    if (objSITemplate != null)
                    {
                        DataTable dtData = null;
                        int iErrNumber;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                        {
                            dtData = Reports.GetScripProductTypeMaster(objSITemplate.OMConString, iScripCode, strSector, strAssetClass);
                            dtData.TableName = "dtData";

                            // GetNetNetColumns is copied before it is renamed, so the table it
                            // returns keeps its own name and never becomes attached to this
                            // DataSet.
                            DataTable dtAllColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            dtAllColumns.TableName = "dtAllColumns";

                            DataSet dsResult = new DataSet();
                            // A DataTable can belong to only one DataSet, so a copy of the report
                            // table is added rather than the table itself.
                            dsResult.Tables.Add(dtData.Copy());
                            dsResult.Tables.Add(dtAllColumns);

                            objResponse.ResponseObject = dsResult;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrNumber;
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                // The NNSL163 message is set only in the catch. A missing template leaves the
                // response with its default values.
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL163");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripProductTypeMaster", objException);
            }
            return objResponse;
        }

        public static WebGenericResponse GetAlertDataForSS(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string strDecryptedText = DecryptData(strRequest);
                string strTemplateId = CommonMethods.FindValue(strDecryptedText, GenericTags.so_SITemplateID);
                string strUserId = CommonMethods.FindValue(strDecryptedText, GenericTags.UserOrAccount);
                string strAlertDataForSS = CommonMethods.FindValue(strDecryptedText, GenericTags.AlertsDataForSS);
                // Builds an XML list of the alert records for the procedure. For example,
                // "10$A#20$B" becomes <SDS><SD MSID='10' TN='A' /><SD MSID='20' TN='B' /></SDS>,
                // and an empty value gives <SDS></SDS>.
                string strSXML = "<SDS>";
                if (strAlertDataForSS != String.Empty)
                {
                    // Records are separated by "#" and fields by "$". A record without "$" has no
                    // second field, so strFields[1] throws and the catch records the error.
                    string[] strAllRecords = strAlertDataForSS.Split(Convert.ToChar("#"));
                    foreach (string strRecord in strAllRecords)
                    {
                        string[] strFields = strRecord.Split(Convert.ToChar("$"));
                        // SecurityElement.Escape turns characters such as ' < > & into XML
                        // entities. This matters because the attribute values are enclosed in
                        // single quotes.
                        strSXML = strSXML + "<SD MSID='" + System.Security.SecurityElement.Escape(strFields[0]) + "' TN='" + System.Security.SecurityElement.Escape(strFields[1]) + "' />";
                    }
                }
                strSXML = strSXML + "</SDS>";
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strTemplateId);

                if (objSITemplate != null)
                {
                    int iErrNumber;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {
                        SetAlerts objSetAlerts = new SetAlerts();
                        DataSet dsAlertData = new DataSet();
                        DataTable dtResult = new DataTable();
                        // The alert table is copied before AddExtraAlertRows changes it, so the
                        // table held by SetAlerts is left as it was.
                        DataTable dtAlerts = objSetAlerts.GetNesperAlertsDataForSS(objSITemplate.OMConString, strUserId, strSXML).Copy();

                        CommonMethods.AddExtraAlertRows(dtAlerts);


                        // Projects the listed columns, in this order, into a new table with
                        // duplicate rows kept. A listed column that is missing from dtAlerts
                        // throws.
                        dtResult = dtAlerts.DefaultView.ToTable(false, "Scrip Description", "Alert Condition", "nAlertNumber",
                       "nGTC", "SetTime", "pRemarks", "fDecimals", "nMarketSegmentId",
                       "nToken", "bParam1", "bParam2", "bOperator", "fVal1",
                       "nMessageBox", "nTriggered", "GTC", "pInstrumentName", "pSymbol",
                       "QueryStampId", "PredefinedId");


                        // The client reads this result under the table name "AlertData", not
                        // "dtData".
                        dtResult.TableName = "AlertData";
                        dsAlertData.Tables.Add(dtResult);
                        objResponse.ResponseObject = dsAlertData;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrNumber;
                    }


                }
            }
            catch (Exception objException)
            {
                // The exception text is added to the Messages list, where the other methods in
                // this class use ResponseString.
                objResponse.Messages.Add(objException.ToString());
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAlertData", objException);
            }
            return objResponse;
        }

        public static WebGenericResponse GetScripDetailsForPMS(string strRequest, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            string strData = string.Empty;
            try
            {
                string strDecryptedText = DecryptData(strRequest);
                // Parses the decrypted request into a dictionary the same way as the portfolio
                // calls.
                Dictionary<string, string> objDictionaryWCF = strDecryptedText.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string strTemplateId = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_SITemplateID.ToString());
                string strScripISIN = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_ISINOrBroadcast.ToString());
                // This method takes no separate token parameter. The session is checked with the
                // session id carried inside the decrypted payload.
                string strCurrentSessionId = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_CurrentSessionId.ToString());
                string strForonecode = GenericMethods.FindDictionaryVal(objDictionaryWCF, GenericTags.so_ForOneCode.ToString());
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                if (objSITemplate != null)
                {
                    int iErrNumber;
                    if (NetNetSession.CheckAndUpdateWCFSession(strCurrentSessionId, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iErrNumber))
                    {
                        // The scrip details arrive as a string and are kept in strData until the
                        // end of the method.
                        strData = Scrip.GetScripDetailsForPMS(strTemplateId, strScripISIN, strForonecode);
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseCode = iErrNumber;
                    }
                }
            }
            catch (Exception objException)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripDetailsForPMS", objException);
            }
            // ResponseString is set from strData after the try/catch on every path. When nothing
            // was fetched, strData is still the empty string it started as.
            objResponse.ResponseString = strData;
            return objResponse;
        }


    }
}
