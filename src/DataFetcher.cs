/*
 * Serves menu and login data to client front ends as WebGenericResponse objects. Both menu paths
 * run a stored procedure against the web-admin database and return its DataSet; the SL path first
 * checks the caller's session when a request string is given. The login path decodes a
 * pipe-delimited key=value request, builds a User from its fields, then writes that User's
 * properties into a pipe-delimited tag=value reply. Notice-page, time-sync and permission tags are
 * added only when logon succeeded. Each public method catches all exceptions, logs them under this
 * file's name and returns a failed response carrying a message-code text instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Xml;
using System.Net;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;
using FT.TradingBL;
using FT.GenericBL;
using FT.Constant;
using System.Web.Services;
using Newtonsoft.Json;
using System.Data.OleDb;
using NZipLib;
using NetNetSL;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Sql;
using System.Data.SqlClient;
namespace WEBBL
{
    public partial class DataFetcher
    {
        #region WinRT Methods

        private static string DecryptData(string strRequest)
        {
            return strRequest;
            
        }

        /// <summary>
        /// Takes no input: the procedure runs without parameters, and its whole DataSet becomes
        /// ResponseObject with ResponseStatus true. A null DataSet and any exception both give
        /// ResponseStatus false with the NNSL137 message text. Only the exception path also writes
        /// to the WCF error log.
        /// </summary>
        public static WebGenericResponse GetWinRTMenus()
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();

            try
            {
                // A Database object is requested from the factory on every call, using the
                // web-admin connection string setting.
                Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

                #region SP to GET ALL MENUS
                // The procedure name is fixed and takes no arguments, so every caller receives the
                // same menu set.
                DataSet dsMenus = database.ExecuteDataSet("stp_WAGetMenusForWinRT");
                // return the Dataset
                if (dsMenus != null)
                {
                    objWebGenericResponse.ResponseObject = dsMenus;
                    objWebGenericResponse.ResponseStatus = true;
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                    objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                }
                #endregion
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetWinRTMenus", ex);
            }

            // return
            return objWebGenericResponse;
        }
        #endregion

        #region SL Methods

        /// <summary>
        /// [T-O-1-32] Fetches Menu for SL
        /// </summary>
        public static WebGenericResponse GetSLMenus(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            #region Get Menus

            try
            {
                string strTemplateId = string.Empty;
                string strDecryptedData = DecryptData(strRequest);
                if (!string.IsNullOrEmpty(strRequest))
                {
                    // The request is a run of key=value pairs separated by '|'. Each pair is split
                    // on '=' and only its first two parts are used, so a value containing '=' is
                    // cut at that point. A pair without '=' makes y[1] throw, and a repeated key
                    // makes ToDictionary throw; both end in the catch below with the NNSL137 text.
                    // For example "5015=T1|4=S9" gives key 5015 with value T1 and key 4 with value
                    // S9.
                    Dictionary<string, string> dcRequestData = strDecryptedData.Split('|').Select(x => x.Split('=')).ToDictionary(x => x[0], y => y[1]);

                    // Get the Template Id from Request
                    strTemplateId = GenericMethods.FindDictionaryVal(dcRequestData, "5015");
                    // Key 4 carries the application session id, which the session check below
                    // validates together with the template object built from key 5015.
                    string strAppSesID = GenericMethods.FindDictionaryVal(dcRequestData, "4");
                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strTemplateId);

                    int iResponseCode;
                    // Menus are fetched only if the session check returns true. On failure the
                    // code it reports through iResponseCode is passed back in ResponseCode with no
                    // message text.
                    if (NetNetSession.CheckAndUpdateWCFSession(strAppSesID, objSITemplate, false, ReqProduct, strOCTransactionId, out iResponseCode))
                    {
                        objWebGenericResponse = GetMenusForSL(strTemplateId);
                    }
                    else
                    {
                        //Invalid Session, Session Timeout
                        objWebGenericResponse.ResponseStatus = false;
                        objWebGenericResponse.ResponseCode = iResponseCode;
                    }

                }
                else
                {
                    objWebGenericResponse = GetMenusForSL(strTemplateId);
                }
            }
            catch (Exception ex)
            {
                // GetMenusForSL catches its own exceptions, so what arrives here comes from
                // parsing the request, building the template or checking the session.
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetSLMenus", ex);
            }

            #endregion

            return objWebGenericResponse;
        }

        /// <summary>
        /// Runs the SL menu procedure with the template id as its only parameter value and wraps
        /// the result as GetWinRTMenus does. A non-null DataSet becomes ResponseObject with status
        /// true. A null result or an exception gives status false with the NNSL137 text.
        /// </summary>
        private static WebGenericResponse GetMenusForSL(string strTemplateId)
        {
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();

            try
            {
                Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

                #region SP to GET ALL MENUS
                // The template id is passed positionally; the Enterprise Library overload matches
                // parameter values to the procedure's parameters in order.
                DataSet dsMenus = database.ExecuteDataSet("stp_WAGetMenusForSL", strTemplateId);
                // return the Dataset
                if (dsMenus != null)
                {
                    objWebGenericResponse.ResponseObject = dsMenus;
                    objWebGenericResponse.ResponseStatus = true;
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                    objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                }
                #endregion
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL137");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetSLMenus", ex);
            }

            // return
            return objWebGenericResponse;
        }

        #endregion

        #region GetLoginResponse

        /// <summary>
        /// Decodes a login request, builds a User from it and returns the encoded login reply in
        /// ResponseString. IsEncrypted chooses whether the whole request is AES-decrypted first;
        /// callers sending plain text pass false. Any exception yields ResponseStatus false with
        /// the NNSL138 message text.
        /// </summary>
        public static WebGenericResponse GetLoginResponse(string strRequest, bool IsEncrypted = true)
        {
            // Stays empty unless a reply is built, in which case an empty ResponseString is
            // returned.
            string responseString = string.Empty;
            WebGenericResponse objWebGenericResponse = new WebGenericResponse();
            try
            {
                #region BAL methods to Get Products Type and Request String
                // Runs on every call, before the request is parsed, with the configured dynamic
                // product types. If it throws, the login fails through the catch at the end.
                CommonMethods.UpdateProductTypeNameFromDB(GenericConfigManager.DynamicProductTypes);

                string strDecryptedData = IsEncrypted ? SLAESEncryptDecrypt.Decrypt(strRequest, "") : strRequest; // Decrypt using AES

                /// Holding Keys and Values for Login Request
                Dictionary<string, string> dcRequestData = strDecryptedData.Split('|').Select(x => x.Split('=')).ToDictionary(x => x[0], y => y[1]);
                #endregion

                #region Login

                // The request has been split as in GetSLMenus: pairs on '|', then key and value on
                // '='. A malformed pair or a duplicate key has already thrown into the final catch
                // before this point.
                if (dcRequestData.Count > 0)
                {
                    // To find Whether it is Login or Create TPIN //64 = Type of Message
                    string type = GenericMethods.FindDictionaryVal(dcRequestData, "64");
                    string userid = GenericMethods.FindDictionaryVal(dcRequestData, "67"); //67 -> LOGIN_ID
                    bool blIsEncrypted = false;
                    string strEncIsEncrypted = GenericMethods.FindDictionaryVal(dcRequestData, "Encrypted Pwd");
                    // The "Encrypted Pwd" entry is optional. When present it must be text that
                    // Convert.ToBoolean accepts, such as True or false, or the conversion throws
                    // and the login fails. It decides whether the passwords are decrypted below
                    // and whether the notice page is fetched later.
                    if (!string.IsNullOrEmpty(strEncIsEncrypted))
                    {
                        blIsEncrypted = System.Convert.ToBoolean(strEncIsEncrypted);
                    }

                    bool blCreateTPin = false;
                    string strFwdToken = string.Empty;
                    // Transaction code 201 marks the create-TPIN flow. Only then is the forward
                    // token read from key 504. In that flow the passwords below are never
                    // decrypted, even when the encrypted flag is set.
                    if (type == Constants.TransactionCode._201.ToString())
                    {
                        blCreateTPin = true;
                        strFwdToken = GenericMethods.FindDictionaryVal(dcRequestData, "504");
                    }

                    string appSessionId = GenericMethods.FindDictionaryVal(dcRequestData, "4");
                    string password = GenericMethods.FindDictionaryVal(dcRequestData, "68");
                    string tokenPassword = GenericMethods.FindDictionaryVal(dcRequestData, "69");
                    if (!blCreateTPin)
                    {
                        // Encrypted passwords arrive with '/' sent as "::" and '=' sent as "**",
                        // because a literal '=' would be cut off by the key=value split. Both are
                        // restored before CommonMethods.Decryption runs. The external token
                        // password gets the same treatment, but only when it is non-empty.
                        if (blIsEncrypted)
                        {
                            // Password
                            password = password.Replace("::", "/");
                            password = password.Replace("**", "=");
                            password = CommonMethods.Decryption(password, 512);

                            // External Password
                            if (!String.IsNullOrEmpty(tokenPassword))
                            {
                                tokenPassword = tokenPassword.Replace("::", "/");
                                tokenPassword = tokenPassword.Replace("**", "=");
                                tokenPassword = CommonMethods.Decryption(tokenPassword, 512);
                            }
                        }
                    }

                    string groupid = GenericMethods.FindDictionaryVal(dcRequestData, "396");
                    // Convert.ToInt32 turns a null string into 0, while empty or non-numeric text
                    // throws and fails the whole login.
                    int terminalNo = System.Convert.ToInt32(GenericMethods.FindDictionaryVal(dcRequestData, "400"));

                    //Get ClientIP in String Format
                    string clientIP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

                    // Keys 5005 and 5035 are numeric flags. Convert.ToBoolean on the parsed int
                    // treats any non-zero value as true, so "2" enables a feature just as "1"
                    // does. The same null-gives-0 and non-numeric-throws rules as key 400 apply.
                    int iIsXMPPChatAllowedForUser = System.Convert.ToInt32(GenericMethods.FindDictionaryVal(dcRequestData, "5005"));
            
                    int iIsOrderStatusAllowedForUser = System.Convert.ToInt32(GenericMethods.FindDictionaryVal(dcRequestData, "5035"));

                    bool blIsChatAllowedForUser = false;
                    // Either SSO configuration flag overrides the request and enables chat for
                    // every user; otherwise the 5005 flag decides.
                    if (GenericConfigManager.IS_AXIS_SSO_ENABLED || GenericConfigManager.IS_THIRD_PARTY_SSOKEY)
                    {
                        blIsChatAllowedForUser = true;
                    }
                    else
                    {
                        blIsChatAllowedForUser = System.Convert.ToBoolean(iIsXMPPChatAllowedForUser);
                    }

                    bool blIsOrderStatusAllowedForUser = System.Convert.ToBoolean(iIsOrderStatusAllowedForUser);
                   
                    // After any decryption, the control characters U+0011 and U+0012 inside both
                    // passwords are turned back into '|' and '='. This lets a password carry the
                    // two characters that would otherwise break the request framing. It runs on
                    // every path, including create-TPIN.
                    char tmpCommaReplaceChar = '\u0011';
                    char tmpEqualsReplaceChar = '\u0012';

                    tokenPassword = tokenPassword.Replace(tmpCommaReplaceChar.ToString(), "|");
                    tokenPassword = tokenPassword.Replace(tmpEqualsReplaceChar.ToString(), "=");
                    password = password.Replace(tmpCommaReplaceChar.ToString(), "|");
                    password = password.Replace(tmpEqualsReplaceChar.ToString(), "=");

                    // All parsed values go into the User constructor. Every tag written below
                    // reads its value from the resulting object's properties.
                    User objUser = new User(userid, password, tokenPassword, groupid, clientIP, terminalNo, appSessionId,
                        blIsChatAllowedForUser, blIsOrderStatusAllowedForUser, true, type, blCreateTPin, strFwdToken, true);

                    // Code 271 gets a short reply tagged 272, carrying only the auth code,
                    // message, logon result and SSO flag. Every other type, including 201, gets
                    // the full reply tagged 102.
                    if (type == Constants.TransactionCode._271.ToString())
                    {
                        StringBuilder strbLoginResponse1 = new StringBuilder();
                        // Each field is written as tag, the equals delimiter, value and a trailing
                        // vertical bar. The string therefore ends with a bar and can be parsed
                        // with the same split used on requests.
                        strbLoginResponse1.Append(64).Append(Constants.DELIMITER_EQUAL).Append(Constants.TransactionCode._272).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse1.Append(70).Append(Constants.DELIMITER_EQUAL).Append(objUser.AuthCode).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse1.Append(19).Append(Constants.DELIMITER_EQUAL).Append(objUser.AuthMsg).Append(Constants.DELIMITER_VERTICAL_BAR);
                        bool blserLogonstatus = objUser.IsLogonSuccess;
                        strbLoginResponse1.Append(5007).Append(Constants.DELIMITER_EQUAL).Append(objUser.IsLogonSuccess).Append(Constants.DELIMITER_VERTICAL_BAR);
                        // Convert.ToInt32 sends a boolean SSO flag as 1 or 0, while IsLogonSuccess
                        // on the line above is appended as the text True or False.
                        strbLoginResponse1.Append(5054).Append(Constants.DELIMITER_EQUAL).Append(System.Convert.ToInt32(objUser.SSOEnabled)).Append(Constants.DELIMITER_VERTICAL_BAR);
                        responseString = strbLoginResponse1.ToString();
                    }
                    else
                    {
                        StringBuilder strbLoginResponse = new StringBuilder();
                        strbLoginResponse.Append(64).Append(Constants.DELIMITER_EQUAL).Append(Constants.TransactionCode._102).Append(Constants.DELIMITER_VERTICAL_BAR); // RESPONSE TRANSACATION CODE
                        // Tag 4 carries the OC token, while objUser.AppSessionId goes back under
                        // tag 107.
                        strbLoginResponse.Append(4).Append(Constants.DELIMITER_EQUAL).Append(objUser.OCToken).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(107).Append(Constants.DELIMITER_EQUAL).Append(objUser.AppSessionId).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(70).Append(Constants.DELIMITER_EQUAL).Append(objUser.AuthCode).Append(Constants.DELIMITER_VERTICAL_BAR); // AuthCode
                        strbLoginResponse.Append(300).Append(Constants.DELIMITER_EQUAL).Append(objUser.GroupId).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(97).Append(Constants.DELIMITER_EQUAL).Append(objUser.PwdExpiryDays).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(19).Append(Constants.DELIMITER_EQUAL).Append(objUser.AuthMsg).Append(Constants.DELIMITER_VERTICAL_BAR);
                        string strLastLogin = objUser.DateLastLogin.ToString("MMM dd yyyy hh:mmtt"); /// [Dec 24 2012 03:20PM]
                        strbLoginResponse.Append(326).Append(Constants.DELIMITER_EQUAL).Append(strLastLogin).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(397).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserCode).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(5001).Append(Constants.DELIMITER_EQUAL).Append(objUser.LoginMode).Append(Constants.DELIMITER_VERTICAL_BAR);
                        // The logon result decides whether the large block of account, network and
                        // permission tags below is written at all. Failed logons still receive the
                        // tags that follow that block.
                        bool blserLogonstatus = objUser.IsLogonSuccess;
                        strbLoginResponse.Append(5007).Append(Constants.DELIMITER_EQUAL).Append(objUser.IsLogonSuccess).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(5054).Append(Constants.DELIMITER_EQUAL).Append(System.Convert.ToInt32(objUser.SSOEnabled)).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(5055).Append(Constants.DELIMITER_EQUAL).Append(objUser.OCTransactionId).Append(Constants.DELIMITER_VERTICAL_BAR);

                        string wsDefaultWorkspace;
                        string sPIsSIBMenuVisible;
                        if (blserLogonstatus)
                        {
                            #region Notice Page
                            string strNoticePage = string.Empty;
                            // The notice page is looked up only when both notice settings are ON
                            // and the passwords were not marked encrypted. Any failure inside
                            // leaves tag 777 empty instead of failing the login.
                            if (ConfigManager.NOTICE_PAGE_STATUS == "ON" && ConfigManager.NOTICE_PAGE == "ON" && !blIsEncrypted)
                            {
                                try
                                {
                                    string strBaseUrl = HttpContext.Current.Request.Url.AbsoluteUri;
                                    // Everything before the first "WCF" in the current request URL
                                    // is kept and NoticePage.aspx is appended, so a path like
                                    // /app/WCF/Login becomes /app/NoticePage.aspx. If the URL has
                                    // no "WCF", IndexOf gives -1, Substring throws, and the catch
                                    // below clears the notice.
                                    strBaseUrl = strBaseUrl.Substring(0, strBaseUrl.IndexOf("WCF"));
                                    HttpWebRequest objNoticeRequest = (HttpWebRequest)WebRequest.Create(new Uri(strBaseUrl + "NoticePage.aspx"));
                                    objNoticeRequest.Method = "POST";
                                    objNoticeRequest.ContentType = "application/x-www-form-urlencoded";
                                    objNoticeRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; CK={CVxk71YSfgiE6+6P6ftT7lWzblrdvMbRqavYf/6OcMIH8wfE6iK7TNkcwFAsxeChX7qRAlQhvPWso3KI6Jthvnvls9scl+OnAEhsgv+tuvs=}; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
                                    // The form body carries the user's OMIP as ManagerId, plus the
                                    // group id and the trimmed user id. It is encoded as UTF-8,
                                    // and ContentLength is set to the byte count before the
                                    // request stream is opened.
                                    string strPostData = "ManagerId=" + objUser.UserInfo.OMIP + "&GroupID=" + objUser.GroupId + "&DealerId=" + objUser.UserId.Trim();
                                    byte[] arrPostData = Encoding.UTF8.GetBytes(strPostData);
                                    objNoticeRequest.ContentLength = arrPostData.Length;
                                    objNoticeRequest.AllowAutoRedirect = true;
                                    Stream objRequestStream = objNoticeRequest.GetRequestStream();
                                    objRequestStream.Write(arrPostData, 0, arrPostData.Length);
                                    objRequestStream.Close();

                                    // The response is read in 4096-byte chunks until ReadBytes
                                    // returns an empty array. Each chunk is decoded as ASCII on
                                    // its own, so any byte above 127 becomes '?' in the XML text.
                                    HttpWebResponse objNoticeResponse = (HttpWebResponse)objNoticeRequest.GetResponse();
                                    BinaryReader objResponseReader = new BinaryReader(objNoticeResponse.GetResponseStream());
                                    string strNoticeXml = string.Empty;
                                    while (true)
                                    {
                                        byte[] arrBuffer = objResponseReader.ReadBytes(4096);
                                        if (arrBuffer.Length == 0)
                                        {
                                            break;
                                        }
                                        strNoticeXml += Encoding.ASCII.GetString(arrBuffer);
                                    }
                                    objResponseReader.Close();
                                    objNoticeResponse.Close();

                                    XmlDocument objNoticeDoc = new XmlDocument();
                                    // With XmlResolver set to null, LoadXml does not fetch
                                    // external DTDs or entities named in the notice XML.
                                    objNoticeDoc.XmlResolver = null;
                                    objNoticeDoc.LoadXml(strNoticeXml);
                                    // The first URL, Height and Width elements are joined with
                                    // '#'; URL u, Height 300 and Width 400 give "u#300#400". A
                                    // missing element makes the indexer return null, and the
                                    // resulting exception empties the notice.
                                    strNoticePage = Convert.ToString(objNoticeDoc.GetElementsByTagName("URL")[0].InnerText) + "#"
                                        + Convert.ToString(objNoticeDoc.GetElementsByTagName("Height")[0].InnerText) + "#"
                                        + Convert.ToString(objNoticeDoc.GetElementsByTagName("Width")[0].InnerText);
                                }
                                catch (Exception exNotice)
                                {
                                    strNoticePage = string.Empty;
                                    ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetLoginResponse", exNotice);
                                }
                            }
                            #endregion

                            // From here to the end of this block only successful logons add tags.
                            // UserName is trimmed, so a null UserName throws and fails the whole
                            // login through the outer catch.
                            strbLoginResponse.Append(5003).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserName.Trim()).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5004).Append(Constants.DELIMITER_EQUAL).Append(objUser.GroupCode).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(402).Append(Constants.DELIMITER_EQUAL).Append(objUser.NSEEQParticipantID).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(403).Append(Constants.DELIMITER_EQUAL).Append(objUser.NSEDERVParticipantID).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(404).Append(Constants.DELIMITER_EQUAL).Append(objUser.BSEPartType).Append(Constants.DELIMITER_VERTICAL_BAR);
                            // The product string may contain vertical bars, which would split it
                            // into extra fields in the reply, so they are replaced with ':'. A
                            // null product list is sent as an empty value.
                            strbLoginResponse.Append(5006).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserProduct != null ? objUser.UserProduct.Replace(Constants.DELIMITER_VERTICAL_BAR, ":") : "").Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5008).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCInteractiveIPAddress).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5009).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCInteractivePort).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5010).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCInteractivePort2).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5011).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCBroadcastIPAddress).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5012).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCBroadcastPort).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5014).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCPolicyPort).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5037).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCBcastPolicyPort).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5015).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.TemplateId).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5019).Append(Constants.DELIMITER_EQUAL).Append(objUser.GetProductTypeAllowed()).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5016).Append(Constants.DELIMITER_EQUAL).Append(objUser.ManagerVersion).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5017).Append(Constants.DELIMITER_EQUAL).Append(objUser.OdinUser).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5018).Append(Constants.DELIMITER_EQUAL).Append(objUser.LoginThroughOdin).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(10).Append(Constants.DELIMITER_EQUAL).Append(objUser.OrderCount).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5020).Append(Constants.DELIMITER_EQUAL).Append(objUser.LastLoginIPAddr).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5021).Append(Constants.DELIMITER_EQUAL).Append(objUser.LastLoginMACAddr).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5027).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OMIP).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5026).Append(Constants.DELIMITER_EQUAL).Append(objUser.GetProductAllowed()).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(1234).Append(Constants.DELIMITER_EQUAL).Append(objUser.ProductsAllowedList).Append(Constants.DELIMITER_VERTICAL_BAR);
                            // MaxSORID is converted to text explicitly; the other values use
                            // StringBuilder.Append's own formatting.
                            strbLoginResponse.Append(410).Append(Constants.DELIMITER_EQUAL).Append(objUser.MaxSORID.ToString()).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5044).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.SBSBINARYIP).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5045).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.SBSBINARYPort).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5046).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.MultiOC).Append(Constants.DELIMITER_VERTICAL_BAR);
                            // Tag 777 carries the notice as URL#Height#Width, or is empty when the
                            // notice was skipped or failed.
                            strbLoginResponse.Append("777").Append(Constants.DELIMITER_EQUAL).Append(strNoticePage).Append(Constants.DELIMITER_VERTICAL_BAR);
                        
                            #region Login Allowed
                            // Segments whose flag is ON are mapped to normal segment ids and
                            // joined with '$', then the trailing '$' is cut. For flags {1:ON,
                            // 2:OFF, 3:ON} the result is m1$m3, where m is the mapped id. A
                            // non-numeric key throws in Convert.ToInt32 and fails the login. An
                            // empty result still writes an empty LA tag.
                            string strLoginAllowed = string.Empty;
                            if (objUser.LoginAllowed != null)
                            {
                                foreach (KeyValuePair<string, string> pair in objUser.LoginAllowed)
                                {
                                    if (pair.Value == "ON")
                                    {
                                        strLoginAllowed = strLoginAllowed + CommonMethods.ConvertFromMappedSegmentIdToNormal(Convert.ToInt32(pair.Key)) + "$";
                                    }
                                }

                                if (strLoginAllowed.Length > 0)
                                {
                                    strLoginAllowed = strLoginAllowed.Substring(0, strLoginAllowed.Length - 1);
                                }
                            }
                            
                            strbLoginResponse.Append("LA").Append(Constants.DELIMITER_EQUAL).Append(strLoginAllowed).Append(Constants.DELIMITER_VERTICAL_BAR);

                            #endregion

                            #region Exchange Allowed

                            // Built the same way as LA, from ExchangesAllowed, and written as EA
                            // even when empty.
                            string strExchangeAllowed = string.Empty;
                            if (objUser.ExchangesAllowed != null)
                            {
                                foreach (KeyValuePair<string, string> pair in objUser.ExchangesAllowed)
                                {
                                    if (pair.Value == "ON")
                                    {
                                        strExchangeAllowed = strExchangeAllowed + CommonMethods.ConvertFromMappedSegmentIdToNormal(Convert.ToInt32(pair.Key)) + "$";
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(strExchangeAllowed))
                            {
                                strExchangeAllowed = strExchangeAllowed.Substring(0, strExchangeAllowed.Length - 1);
                            }
                            strbLoginResponse.Append("EA").Append(Constants.DELIMITER_EQUAL).Append(strExchangeAllowed).Append(Constants.DELIMITER_VERTICAL_BAR);
                            #endregion

                            #region Brokeage Details Allowed

                            // Brokerage values are joined with '$' in dictionary order and their
                            // keys are ignored. Unlike LA and EA, the BD tag is left out entirely
                            // when there are no values.
                            string strBrokeageDetails = string.Empty;
                            if (objUser.BrokerageDetails != null)
                            {
                                foreach (KeyValuePair<string, string> pair in objUser.BrokerageDetails)
                                {
                                    strBrokeageDetails = strBrokeageDetails + pair.Value + "$";
                                }
                            }
                            if (!string.IsNullOrEmpty(strBrokeageDetails))
                            {
                                strBrokeageDetails = strBrokeageDetails.Substring(0, strBrokeageDetails.Length - 1);
                                strbLoginResponse.Append("BD").Append(Constants.DELIMITER_EQUAL).Append(strBrokeageDetails).Append(Constants.DELIMITER_VERTICAL_BAR);
                            }
                            #endregion

                            #region CRP Product Types

                            string strCRPProductTypesAllowed = string.Empty;

                            // Each CRP product type becomes key, DELIMITER_COLON, value, and the
                            // entries are joined with '$'. Entries A=1 and B=2 give A, the colon
                            // delimiter and 1, then '$', then B, the delimiter and 2, with no
                            // trailing '$' after trimming.
                            foreach (KeyValuePair<string, string> pairCRPProductTypesAllowed in objUser.CRPProductTypesAllowed)
                                strCRPProductTypesAllowed = strCRPProductTypesAllowed + pairCRPProductTypesAllowed.Key + Constants.DELIMITER_COLON + pairCRPProductTypesAllowed.Value + "$";

                            if (strCRPProductTypesAllowed.Length > 0)
                                strCRPProductTypesAllowed = strCRPProductTypesAllowed.Substring(0, strCRPProductTypesAllowed.Length - 1);

                            strbLoginResponse.Append(5036).Append(Constants.DELIMITER_EQUAL).Append(strCRPProductTypesAllowed).Append(Constants.DELIMITER_VERTICAL_BAR);
                            #endregion

                            #region Streaming Allowed
                            // Streaming, AMO licence, participant ids and admin square-off are
                            // appended with Append's default text form of each property.
                            strbLoginResponse.Append(5023).Append(Constants.DELIMITER_EQUAL).Append(objUser.StreamingAllowed).Append(Constants.DELIMITER_VERTICAL_BAR);
                            #endregion

                            #region AMO License
                            strbLoginResponse.Append(5028).Append(Constants.DELIMITER_EQUAL).Append(objUser.AMOLicenseAllowedForUser).Append(Constants.DELIMITER_VERTICAL_BAR);
                            #endregion

                            #region NSX Participant ID
                            strbLoginResponse.Append(5029).Append(Constants.DELIMITER_EQUAL).Append(objUser.NSXParticipantID).Append(Constants.DELIMITER_VERTICAL_BAR);
                            #endregion

                            #region DGCX Participant ID
                            strbLoginResponse.Append(407).Append(Constants.DELIMITER_EQUAL).Append(objUser.DGCXParticipantID).Append(Constants.DELIMITER_VERTICAL_BAR);
                            #endregion

                            #region Admin Square off
                            strbLoginResponse.Append(5024).Append(Constants.DELIMITER_EQUAL).Append(objUser.AdminSquareOffAllowed).Append(Constants.DELIMITER_VERTICAL_BAR);
                            #endregion

                            #region Margin Plus Allowed
                            // Uses the same ON filter and segment mapping as LA, written under tag
                            // 5038.
                            string strMarginPlusAllowed = string.Empty;
                            if (objUser.MarginPlusAllowed != null)
                            {
                                foreach (KeyValuePair<string, string> pair in objUser.MarginPlusAllowed)
                                {
                                    if (pair.Value == "ON")
                                    {
                                        strMarginPlusAllowed = strMarginPlusAllowed + CommonMethods.ConvertFromMappedSegmentIdToNormal(Convert.ToInt32(pair.Key)) + "$";
                                    }
                                }
                            }
                            if (strMarginPlusAllowed.Length > 0)
                            {
                                strMarginPlusAllowed = strMarginPlusAllowed.Substring(0, strMarginPlusAllowed.Length - 1);
                            }
                            strbLoginResponse.Append(5038).Append(Constants.DELIMITER_EQUAL).Append(strMarginPlusAllowed).Append(Constants.DELIMITER_VERTICAL_BAR);

                            #endregion

                            #region Second Level AUTH
                            // Vendor id and tag -110 are sent only when second-level
                            // authentication is configured ON.
                            if (ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS == "ON")
                            {
                                strbLoginResponse.Append(5030).Append(Constants.DELIMITER_EQUAL).Append(objUser.VendorId).Append(Constants.DELIMITER_VERTICAL_BAR);
                                strbLoginResponse.Append(-110).Append(Constants.DELIMITER_EQUAL).Append(objUser.PTNType).Append(Constants.DELIMITER_VERTICAL_BAR);
                            }
                            #endregion

                            // News vendor and categories are sent when either news or
                            // recommendations are enabled.
                            if (ConfigManager.CONST_NEWS_ALLOWED == "ON" || ConfigManager.RECOMMENDATIONS_ALLOWED == "ON")
                            {
                                #region News Vendor Id and News Type Allowed
                                strbLoginResponse.Append(1).Append(Constants.DELIMITER_EQUAL).Append(objUser.NewsVendorId).Append(Constants.DELIMITER_VERTICAL_BAR);
                                strbLoginResponse.Append(424).Append(Constants.DELIMITER_EQUAL).Append(objUser.NewsCategories).Append(Constants.DELIMITER_VERTICAL_BAR);
                                #endregion
                            }

                            #region Time Sync
                            // Time-sync tags 5080 to 5082 are written only for users with a user
                            // code. Both database reads use the OC profile connection string from
                            // the user's info. A result set without a first table throws and fails
                            // the whole login.
                            if (!String.IsNullOrEmpty(objUser.UserCode))
                            {
                                DataSet dsMangerOCTimeFromDB = CommonMethods.GetOCDateTime(objUser.UserInfo.OCProfileDBConString, objUser.UserCode);
                                string[] arrOCLastSyncTime = new string[] { };
                                // The stored time is one '|'-separated value; the DateTime built
                                // below takes its first six parts as year, month, day, hour,
                                // minute and second.
                                if (dsMangerOCTimeFromDB.Tables[0].Rows.Count > 0)
                                    arrOCLastSyncTime = Convert.ToString(dsMangerOCTimeFromDB.Tables[0].Rows[0][0]).Split('|');

                                string strOCTime = "";
                    
                                // With at least six parts, the first six are rejoined with commas
                                // for tag 5080 and any further parts are ignored. With fewer
                                // parts, 5080 is sent empty.
                                if (arrOCLastSyncTime.Length > 5)
                                    strOCTime = arrOCLastSyncTime[0] + ","
                                        + arrOCLastSyncTime[1] + ","
                                        + arrOCLastSyncTime[2] + ","
                                        + arrOCLastSyncTime[3] + ","
                                        + arrOCLastSyncTime[4] + ","
                                        + arrOCLastSyncTime[5];

                                strbLoginResponse.Append(5080).Append(Constants.DELIMITER_EQUAL).Append(strOCTime).Append(Constants.DELIMITER_VERTICAL_BAR);

                                // When no time was parsed, OCLastSyncTime stays at
                                // DateTime.MinValue, so diff spans from year 1 to now rather than
                                // a small offset. Parts that do not form a valid date make the
                                // constructor throw and fail the login.
                                DateTime OCLastSyncTime = default(DateTime);
                                if (arrOCLastSyncTime.Length > 5)
                                    OCLastSyncTime = new DateTime(Convert.ToInt32(arrOCLastSyncTime[0]), Convert.ToInt32(arrOCLastSyncTime[1]), Convert.ToInt32(arrOCLastSyncTime[2]), Convert.ToInt32(arrOCLastSyncTime[3]), Convert.ToInt32(arrOCLastSyncTime[4]), Convert.ToInt32(arrOCLastSyncTime[5]));

                                TimeSpan diff = DateTime.Now.Subtract(OCLastSyncTime);

                                // The TimeSpan is appended in its default text form,
                                // days.hours:minutes:seconds with any fractional seconds. A
                                // 90-second gap is sent as 00:01:30, followed by a fraction if
                                // there is one.
                                strbLoginResponse.Append(5081).Append(Constants.DELIMITER_EQUAL).Append(diff).Append(Constants.DELIMITER_VERTICAL_BAR);
                    
                                DataSet dsManagerOCDiff = CommonMethods.GetMangerOCDiff(objUser.UserInfo.OCProfileDBConString, objUser.UserCode);
                                string strSecondDiff = "0";
                                // Tag 5082 takes the sClo2 column of the first row, or "0" when
                                // the query returns no rows.
                                if (dsManagerOCDiff.Tables[0].Rows.Count > 0)
                                    strSecondDiff = Convert.ToString(dsManagerOCDiff.Tables[0].Rows[0]["sClo2"]);

                                strbLoginResponse.Append(5082).Append(Constants.DELIMITER_EQUAL).Append(strSecondDiff).Append(Constants.DELIMITER_VERTICAL_BAR);
                            }
                            #endregion

                            #region Other Details
                            strbLoginResponse.Append(5043).Append(Constants.DELIMITER_EQUAL).Append(objUser.MCXSXEQ_DQPerc).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5047).Append(Constants.DELIMITER_EQUAL).Append(objUser.MCXSXFAO_DQPerc).Append(Constants.DELIMITER_VERTICAL_BAR);
                        
                            strbLoginResponse.Append("OEPRODUCT").Append(Constants.DELIMITER_EQUAL).Append(objUser.OEProductString).Append(Constants.DELIMITER_VERTICAL_BAR);

                            string strProtectionPercentage = string.Empty;
                            // Market protection pairs are written as key, DELIMITER_COLON, value,
                            // joined by DELIMITER_DOLLAR, and the last character is then cut. An
                            // absent or empty map sends tag 486 empty.
                            if (objUser.MarketProtectionPercentage != null && objUser.MarketProtectionPercentage.Count > 0)
                            {
                                foreach (KeyValuePair<int, int> pair in objUser.MarketProtectionPercentage)
                                {
                                    strProtectionPercentage = strProtectionPercentage + pair.Key + Constants.DELIMITER_COLON + pair.Value + Constants.DELIMITER_DOLLAR;
                                }
                                if (strProtectionPercentage.Length > 0)
                                {
                                    strProtectionPercentage = strProtectionPercentage.Substring(0, strProtectionPercentage.Length - 1);
                                }
                            }
                            strbLoginResponse.Append(486).Append(Constants.DELIMITER_EQUAL).Append(strProtectionPercentage).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(57).Append(Constants.DELIMITER_EQUAL).Append(objUser.IsNSEFAOCOLAllowed).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5051).Append(Constants.DELIMITER_EQUAL).Append(objUser.IsJUMPBothLTPAndTrigPrice).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(514).Append(Constants.DELIMITER_EQUAL).Append(objUser.OdinCategory).Append(Constants.DELIMITER_VERTICAL_BAR);
                            #endregion
                        }

                        // The tags from here to the end go out whether or not logon succeeded.
                        strbLoginResponse.Append(5091).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCInteractiveWSSPort).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append(5092).Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.OCBroadcastWSSPort).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append("PRODUCTTYPENEWNAME").Append(Constants.DELIMITER_EQUAL).Append(CommonMethods.GetOldNewProductTypeMapping()).Append(Constants.DELIMITER_VERTICAL_BAR);
                        // The default workspace is looked up by user code for every reply that is
                        // not of type 271.
                        wsDefaultWorkspace = GetUserDashboard(objUser.UserCode);
                        strbLoginResponse.Append("DEFAULTWORKSPACE").Append(Constants.DELIMITER_EQUAL).Append(wsDefaultWorkspace).Append(Constants.DELIMITER_VERTICAL_BAR);
                        // The MDaaS URL is URL-decoded before it is written.
                        strbLoginResponse.Append("MDaaSURL").Append(Constants.DELIMITER_EQUAL).Append(HttpUtility.UrlDecode(objUser.UserInfo.sMDaaSURL)).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append("MDaaSStatus").Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.bMDaaSStatus).Append(Constants.DELIMITER_VERTICAL_BAR);
                        strbLoginResponse.Append("TSLAllowed").Append(Constants.DELIMITER_EQUAL).Append(objUser.TSLAllowed).Append(Constants.DELIMITER_VERTICAL_BAR);

                        // GTD configuration and GTD products are written only when the configured
                        // HTML5 page title contains the text 12.0.5.0.
                        if (ConfigManager.MAIN_PAGE_TITLE_HTML5.Contains("12.0.5.0"))
                        {
                            strbLoginResponse.Append(5093).Append(Constants.DELIMITER_EQUAL).Append(objUser.strGTDConfiguration).Append(Constants.DELIMITER_VERTICAL_BAR);
                            strbLoginResponse.Append(5094).Append(Constants.DELIMITER_EQUAL).Append(objUser.strGTDAllowedProducts).Append(Constants.DELIMITER_VERTICAL_BAR);
                        }

                        strbLoginResponse.Append("sDPAutoHold").Append(Constants.DELIMITER_EQUAL).Append(objUser.UserInfo.sDPAutoHold).Append(Constants.DELIMITER_VERTICAL_BAR);
                        
                        // SIBMENU is OFF when PG_RALLETIX_SIBHOLD is OFF. For any other setting,
                        // IsSIBMenu decides from the user id and group id.
                        sPIsSIBMenuVisible = "OFF";
                        if (PGConfigManager.PG_RALLETIX_SIBHOLD == "OFF")
                            sPIsSIBMenuVisible = "OFF";
                        else
                            sPIsSIBMenuVisible = IsSIBMenu(objUser.UserId, objUser.GroupId);
                        strbLoginResponse.Append("SIBMENU").Append(Constants.DELIMITER_EQUAL).Append(sPIsSIBMenuVisible).Append(Constants.DELIMITER_VERTICAL_BAR);
                        responseString = strbLoginResponse.ToString();
                    }
                }
                #endregion
                // For a 271 request this holds the short reply, otherwise the full reply.
                objWebGenericResponse.ResponseString = responseString;
            }
            catch (Exception ex)
            {
                // Failures in parsing, conversion, User construction or time sync land here. Any
                // partly built reply is discarded and replaced by the NNSL138 text. The notice
                // fetch has its own catch, so its errors never reach this one.
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL138");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetLoginResponse", ex);
            }
            return objWebGenericResponse;
        }
        #endregion
    }

}
