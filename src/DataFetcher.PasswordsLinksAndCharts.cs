/*
 * Serves encrypted client requests for logon support, password settings, link menus, index
 * settings and chart feeds. Every public handler returns a NetNetSL.WebGenericResponse whose
 * status, string, object, byte data or code fields carry the outcome. Most request handlers
 * decrypt the request with DecryptData and split it on pipes into fields, either as key=value
 * pairs keyed by the string of a field enum's GetHashCode() or by fixed position. Handlers that
 * take an OC token first resolve an SITemplate from a profile name and pass it, with the token and
 * transaction id, to the WCF session check before reading or writing data. Database work goes
 * through Enterprise Library Database objects built from configured connection strings, and
 * exceptions inside the try blocks are logged or swallowed and reported as failure in the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Xml;

using Microsoft.Practices.EnterpriseLibrary.Data;

using FT.GenericBL;
using System.Linq;
using FT.UserBL;
using FT.Constant;
using Newtonsoft.Json;
using TradingBL = FT.TradingBL;
using User = FT.TradingBL.User;
using UserInfo = FT.TradingBL.UserInfo;
using System.Data.Common;

namespace WEBBL 
{
    public partial class DataFetcher
    {
        #region LogOn Module

        /// <summary>
        /// Checks whether a user is mapped to the numeric grid, but only when second-level
        /// authentication is on and the request's token type equals TOKEN_TYPE_99. A non-empty
        /// ResponseString carries the refusal text while ResponseStatus is still true, so callers
        /// must test the string rather than the status. Any parse or lookup failure sets status
        /// false with an empty string.
        /// </summary>
        public static NetNetSL.WebGenericResponse ValidateCipher(string strRequest)
        {
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string[] strArrUserInfo = DecryptData(strRequest).Split(Constants.CHAR_PIPELINE);
                // The decrypted text is a pipe list of key=value pairs; for "3=ABC|5=G1" the
                // dictionary becomes {"3":"ABC","5":"G1"}, and for a segment "a=b=c" only "b" is
                // kept as the value. A segment without '=' throws IndexOutOfRangeException and a
                // repeated key throws ArgumentException, both landing in the catch.
                Dictionary<string, string> dicMessages = strArrUserInfo.Select(y => y.Split(Constants.CHAR_EQUALS))
                    .ToDictionary(x => x[0], y => y[1]);
                if (dicMessages.Count > 0)
                {

                    // Keys are the string form of each User_Fields member's GetHashCode(), so the
                    // sender must build its keys with the same numbering.
                    string strAccountNumber = dicMessages.FindDictionaryVal(User_Fields.USERID.GetHashCode().ToString());
                    string strGroupId = dicMessages.FindDictionaryVal(User_Fields.GROUP_ID.GetHashCode().ToString());
                    // The token type is kept as text and only compared with TOKEN_TYPE_99 below.
                    string TokenType = dicMessages.FindDictionaryVal(User_Fields.TOKEN_TYPE.GetHashCode().ToString());
                    // UserInfo is built from the group id as sent, before any lookup below; in
                    // this method only its two connection strings are used afterwards.
                    UserInfo objUserInfo = new UserInfo(strAccountNumber, strGroupId, GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS, null);
                    // With the XPLAZA switch off, the group id from the request is replaced by the
                    // one stored in the profile database, and if that is empty, by stp_GetGroupId
                    // in the web-admin database; with the switch on, the request's value is used
                    // as is.
                    if (ConfigManager.XPLAZA_ACTIVE_STATUS == Constants.STATUS_OFF)
                    {
                        strGroupId = TradingBL.User.GetGroupId(strAccountNumber, objUserInfo.OCProfileDBConString);

                        if (string.IsNullOrEmpty(strGroupId))
                            strGroupId = GetGroupId(strAccountNumber, objUserInfo.WEBADMINConString);

                    }

                    string strMessage = string.Empty;
                    // Only this combination triggers the vendor check; otherwise strMessage stays
                    // empty and the call reports success with an empty string.
                    if (ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS == Constants.STATUS_ON && TokenType == Constants.TOKEN_TYPE_99)
                    {
                        DataTable dtUserDetails = TradingBL.User.GetUserDetails(strAccountNumber, strGroupId, "N", objUserInfo.WEBADMINConString);
                        if (dtUserDetails != null)
                        {
                            if (dtUserDetails.Rows.Count > 0)
                            {
                                // A null table, an empty table and a first row whose nVendorId is
                                // not "4" all yield the same message; only the first row is
                                // inspected.
                                if (dtUserDetails.Rows[0]["nVendorId"].ToString() != "4")
                                {
                                    strMessage = "This client is not mapped to ECipher Numeric Grid.";
                                }
                            }
                            else
                            {
                                strMessage = "This client is not mapped to ECipher Numeric Grid.";
                            }
                        }
                        else
                        {
                            strMessage = "This client is not mapped to ECipher Numeric Grid.";
                        }
                    }

                    // Status is true here even when strMessage holds the not-mapped text.
                    objWebGenericResponse.ResponseStatus = true;
                    objWebGenericResponse.ResponseString = strMessage;
                }
            }
            catch (Exception)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = string.Empty;
            }

            return objWebGenericResponse;
        }
        /// <summary>
        /// Runs stp_GetGroupId on the given connection with the user id as its single parameter and
        /// returns the scalar as a string. Convert.ToString turns a null or DBNull result into an
        /// empty string, and any exception is logged and also yields an empty string, so callers
        /// see the same empty value for a user with no group and for a failed query.
        /// </summary>
        private static string GetGroupId(string strUserId, string strWAConn)
        {
            string strGroupId = string.Empty;
            try
            {
                Database db = DatabaseFactory.CreateDatabase(strWAConn, true);

                object value = db.ExecuteScalar("stp_GetGroupId", new object[] { strUserId });
                strGroupId = Convert.ToString(value);

            }
            catch (Exception ex)
            {
                // The error is logged under the "ForgotPwd" source and swallowed, leaving
                // strGroupId empty.
                ErrorLog.WriteLog("ForgotPwd", "GetGroupId", ex.Message);
            }
            return strGroupId;
        }

        /// <summary>
        /// Resets the password of an active user by passing the decrypted account, group, new
        /// password, token type and optional secret question and answer to CheckAndUpdatePwd, whose
        /// returned text becomes ResponseString. Inactive users get the WA361 message without
        /// ResponseStatus being set here. Malformed input or a non-numeric token type ends in the
        /// catch with status false and an empty string.
        /// </summary>
        public static NetNetSL.WebGenericResponse ResetPassword(string strRequest)
        {
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string[] strArrUserInfo = DecryptData(strRequest).Split(Constants.CHAR_PIPELINE);
                Dictionary<string, string> dicMessages = strArrUserInfo.Select(y => y.Split(Constants.CHAR_EQUALS))
                    .ToDictionary(x => x[0], y => y[1]);
                if (dicMessages.Count > 0)
                {

                    string strAccountNumber = dicMessages.FindDictionaryVal(User_Fields.USERID.GetHashCode().ToString());
                    string strGroupId = dicMessages.FindDictionaryVal(User_Fields.GROUP_ID.GetHashCode().ToString());

                    // The user record is loaded with the group id exactly as sent, possibly empty,
                    // and its Status decides whether anything else happens.
                    User user = new User(strAccountNumber, strGroupId);

                    if (user.Status == (int)User_Status.ACTIVE)
                    {
                        // An empty group id is resolved here, before UserInfo is built, so
                        // UserInfo receives the resolved value.
                        if (String.IsNullOrEmpty(strGroupId))
                            strGroupId = TradingBL.CommonMethods.GetGroupId(strAccountNumber, GenericConfigManager.WEBADMIN_CONN_STRING);

                        UserInfo objUserInfo = new UserInfo(strAccountNumber, strGroupId, GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS, null);

                        // HttpContext.Current is only set inside an HTTP request; outside one this
                        // line throws a NullReferenceException and the catch reports failure.
                        string strClientIP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                        string strPassword = dicMessages.FindDictionaryVal(User_Fields.NEW_PASSWORD.GetHashCode().ToString());
                        // The vendor id travels in the TOKEN_TYPE field; int.Parse throws on an
                        // empty or non-numeric value.
                        int iVendorId = int.Parse(dicMessages.FindDictionaryVal(User_Fields.TOKEN_TYPE.GetHashCode().ToString()));

                        string strSecretA = string.Empty;
                        int iSecretQID = 0;
                        if (ConfigManager.SECRET_QUEANS_STATUS == Constants.STATUS_ON)
                        {
                            // The question id and answer are read only when secret Q&A is enabled,
                            // and the answer has every "#@@#" turned back into "/", so an answer
                            // sent as "a#@@#b" arrives as "a/b".
                            iSecretQID = int.Parse(dicMessages.FindDictionaryVal(User_Fields.SECRET_QUESTION_ID.GetHashCode().ToString()));
                            strSecretA = dicMessages.FindDictionaryVal(User_Fields.SECRET_ANSWER.GetHashCode().ToString());
                            strSecretA = strSecretA.Replace("#@@#", "/");
                        }

                        objWebGenericResponse.ResponseStatus = true;
                        // The flag after the password is 1 when secret Q&A is on and 0 otherwise,
                        // matching whether iSecretQID and strSecretA were filled; the two trailing
                        // empty strings are passed as is.
                        objWebGenericResponse.ResponseString = TradingBL.User.CheckAndUpdatePwd(
                            strAccountNumber, strGroupId, iSecretQID, strSecretA, strPassword
                            , (ConfigManager.SECRET_QUEANS_STATUS == Constants.STATUS_ON ? 1 : 0), objUserInfo, iVendorId, strClientIP, string.Empty, string.Empty);
                    }
                    else
                    {
                        // The WA361 text is returned for any status other than ACTIVE.
                        objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA361");
                    }
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                    objWebGenericResponse.ResponseString = string.Empty;
                }
            }
            catch (Exception)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = string.Empty;
            }

            return objWebGenericResponse;
        }

        /// <summary>
        /// UnlockAccount
        /// </summary>
        /// <param name="strRequest"></param>
        /// <returns></returns>
        public static NetNetSL.WebGenericResponse UnlockAccount(string strRequest)
        {
            // Reactivates the token of the user named by the decrypted USERID and GROUP_ID pairs.
            // Users with vendor id 3 or 4 have their token details passed to
            // UpdateUserTokenDetails with ACTIVE status; all others only have the token state set
            // to the ACTIVE code written as a string. Only ResponseStatus is filled, copied from
            // the update result, and failures are logged and reported as false.
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string[] strArrUserInfo = DecryptData(strRequest).Split(Constants.CHAR_PIPELINE);
                Dictionary<string, string> dUserInfo = strArrUserInfo.Select(y => y.Split(Constants.CHAR_EQUALS)).ToDictionary(x => x[0], y => y[1]);
                string userId = dUserInfo.FindDictionaryVal(User_Fields.USERID.GetHashCode().ToString());
                string GroupId = dUserInfo.FindDictionaryVal(User_Fields.GROUP_ID.GetHashCode().ToString());
                User user = new User(userId, GroupId);
                GenericResponse generic = null;
                // VendorId is compared as text, so the match depends on how the property prints,
                // not on its type.
                if (Convert.ToString(user.VendorId) == "3" || Convert.ToString(user.VendorId) == "4")
                {
                    // The stored token id, vendor id and auth status are passed unchanged together
                    // with the ACTIVE status code.
                    generic = TradingBL.User.UpdateUserTokenDetails(GenericConfigManager.WEBADMIN_CONN_STRING, user.UserId, user.GroupId, user.TokenId,
                                                   Convert.ToString(user.VendorId), Convert.ToString(user.AuthStatus), (int)User_Status.ACTIVE);
                }
                else
                {
                    generic = TradingBL.User.UpdateTokenState(GenericConfigManager.WEBADMIN_CONN_STRING, user.TokenId, ((int)User_Status.ACTIVE).ToString());
                }

                // ResponseString is left unset; only the status of the update is reported.
                objWebGenericResponse.ResponseStatus = generic.ResponseStatus;
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "UnlockAccount", ex);
            }

            return objWebGenericResponse;
        }

        /// <summary>
        /// Web Service Methods for SecondLevelAuthentication using WAE CipherRules
        /// </summary>
        public static NetNetSL.WebGenericResponse GetCipherType()
        {
            // Reads the cipher rules XML from stp_WAGetECipher and returns the text of its first
            // CTYPE element in ResponseString. The XML sits in the first column of the first row
            // of the first table; a missing table or row, or an empty cell, leaves the string
            // empty.
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            string output = string.Empty;
            try
            {
                DataSet ds = new DataSet();
                // The empty DataSet created above is replaced by this result.
                ds = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAGetECipher");
                DataTable dt = null;
                if (ds != null && ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
                string strData = string.Empty;
                // A DBNull cell prints as an empty string and is skipped like an empty one.
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0].ToString() != string.Empty)
                {
                    strData = dt.Rows[0][0].ToString();
                    XmlDocument xmlRules = new XmlDocument();
                    xmlRules.LoadXml(strData);
                    // The "//CTYPE" path matches a CTYPE element at any depth and takes the first;
                    // if none exists, SelectSingleNode returns null, the InnerText access throws,
                    // and the catch logs it with output still empty.
                    output = xmlRules.SelectSingleNode("//CTYPE").InnerText;
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetCipherType", ex);
            }
            // ResponseString is set after the try, so it is the empty string on every failure
            // path; ResponseStatus is not set anywhere in this method.
            objWebGenericResponse.ResponseString = output;
            return objWebGenericResponse;
        }

        /// <summary>
        /// Instance helper that returns the raw result of stp_WAGetECipher with no null checks or
        /// error handling, so exceptions reach its caller.
        /// </summary>
        private DataSet LoadECipherRules()
        {
            return DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAGetECipher");
        }

        /// <summary>
        /// SavePasswordSettings
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="EncOCToken"></param>
        /// <returns></returns>
        public static NetNetSL.WebGenericResponse SavePasswordSettings(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Stores a new password and secret question and answer for the account after the
            // session is validated and, depending on SSO settings, the old password or the SSO
            // service approves. The database gets the answer encrypted by
            // TradingBL.CommonMethods.Encrypting while the plain answer is kept for SSO calls.
            // Success sets status true with message WA167, an old-password mismatch gives NNSL175,
            // a failed session gives status false with the session code, and an exception gives a
            // fixed error string.
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            // DecryptData runs before the try, so any exception it raises is not caught here and
            // reaches the caller.
            string strData = DecryptData(strRequest);
            try
            {
                // An empty decrypted string skips everything and returns the response untouched.
                if (strData.Length > 0)
                {
                    #region Get data from request

                    string strAccountNumber, strGroupId, strOldPassword, strOCProfileDBName, strPassword;
                    string strSecretAnswer = String.Empty;
                    string strSecretAns = String.Empty; //Only for SSO
                    int iSecretQuestionId = 0;
                    // Two request layouts are accepted: if the text contains any '=', it is read
                    // as key=value pairs; otherwise it is read by position.
                    if (strData.IndexOf(Constants.CHAR_EQUALS) != -1)
                    {
                        Dictionary<string, string> dicMessages = strData.Split(Constants.CHAR_PIPELINE).Select(x => x.Split(Constants.CHAR_EQUALS))
                            .ToDictionary(x => x[0], y => y[1]);
                        strAccountNumber = dicMessages.FindDictionaryVal(User_Fields.USERID.GetHashCode().ToString());
                        strGroupId = dicMessages.FindDictionaryVal(User_Fields.GROUP_ID.GetHashCode().ToString());
                        strOldPassword = dicMessages.FindDictionaryVal(User_Fields.OLD_PASSWORD.GetHashCode().ToString());
                        strOCProfileDBName = dicMessages.FindDictionaryVal(User_Fields.OCPROFILEDB_CONNECTION.GetHashCode().ToString());
                        // int.Parse throws on a non-numeric question id, sending the call to the
                        // catch.
                        iSecretQuestionId = int.Parse(dicMessages.FindDictionaryVal(User_Fields.SECRET_QUESTION_ID.GetHashCode().ToString()));
                        strSecretAnswer = dicMessages.FindDictionaryVal(User_Fields.SECRET_ANSWER.GetHashCode().ToString());
                        // The "#@@#" marker is turned back into "/" only in this layout; the
                        // positional layout below keeps the answer as sent.
                        strSecretAnswer = strSecretAnswer.Replace("#@@#", "/");
                        strPassword = dicMessages.FindDictionaryVal(User_Fields.PASSWORD.GetHashCode().ToString());
                        // strSecretAns keeps the plain answer for the SSO service, while
                        // strSecretAnswer is replaced by its encrypted form for the database.
                        strSecretAns = strSecretAnswer;
                        strSecretAnswer = TradingBL.CommonMethods.Encrypting(strSecretAnswer);
                    }
                    else
                    {
                        // Positional order is account|group|old password|profile DB name|new
                        // password|question id|answer; fewer than seven fields throws
                        // IndexOutOfRangeException and a non-numeric question id throws in
                        // Convert.ToInt32, both ending in the catch.
                        string[] strInfo = strData.Split(Constants.CHAR_PIPELINE);
                        strAccountNumber = strInfo[0];
                        strGroupId = strInfo[1];
                        strOldPassword = strInfo[2];
                        strOCProfileDBName = strInfo[3];
                        strPassword = strInfo[4];
                        iSecretQuestionId = Convert.ToInt32(strInfo[5]);
                        strSecretAnswer = strInfo[6];
                        strSecretAns = strSecretAnswer;
                        strSecretAnswer = TradingBL.CommonMethods.Encrypting(strSecretAnswer);
                    }
                    #endregion

                    // The profile DB name selects the SITemplate whose connection strings are used
                    // below; if none is found the response is returned untouched.
                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCProfileDBName);
                    if (objSITemplate != null)
                    {
                        string tmpMessage = ((ReqProduct == Constants.RequestProduct.NetHT) ?
                                                      Constants.PRODUCT_NAME_NETHT : Constants.PRODUCT_NAME_NETPLUS);

                        int iSessionValidateStatus;
                        // The session check runs with the token-encrypted flag fixed to false; it
                        // fills tmpMessage, which is later passed to the SSO calls, and on refusal
                        // leaves its status code in iSessionValidateStatus.
                        bool blSessionValidStatus = TradingBL.NetNetSession.CheckAndUpdateWCFSessionWithInstanceId(strOCToken, objSITemplate, false,
                                                     ReqProduct, strOCTransactionId, out iSessionValidateStatus, out tmpMessage); //Authenticate Session and update User IP Address
                        if (blSessionValidStatus)
                        {

                            SSOUser objSSOUser = null;
                            // With SSO switched on globally, each user is handled according to
                            // whether their own SSO profile is enabled.
                            if (GenericConfigManager.IS_SSO_ENABLED)//Only for SSO
                            {
                                bool blUpdateFlag = true;
                                objSSOUser = new SSOUser(strAccountNumber, strGroupId, null);
                                if (objSSOUser.SSOEnabled)
                                {
                                    // For SSO users the token handed to the SSO service is
                                    // decrypted first when EncOCToken is true, with 4096 passed
                                    // through to DecryptionOCToken.
                                    if (EncOCToken)
                                        strOCToken = TradingBL.CommonMethods.DecryptionOCToken(strOCToken, 4096);

                                    // The SSO service validates the new password held in
                                    // strPassword, not the old one. Only if that succeeds are the
                                    // secret question and plain answer sent to SSO, and either
                                    // failure puts the SSO message in ResponseString and blocks
                                    // the local update.
                                    SSOResponse objResponse = SSO.ValidateUserPassword(strAccountNumber, objSSOUser.APPId, tmpMessage, strPassword,
                                                                                       strOCToken, GenericConfigManager.SSO_HOST_IP_ADDRESS);
                                    if (objResponse.ResponseStatus)
                                    {
                                        objResponse = SSO.SetSecretQuestionAnswer(strAccountNumber, objSSOUser.APPId, tmpMessage, iSecretQuestionId,
                                                                                  strSecretAns, GenericConfigManager.SSO_HOST_IP_ADDRESS);
                                        if (!objResponse.ResponseStatus)
                                        {
                                            objWebGenericResponse.ResponseString = objResponse.ResponseMessage;
                                            blUpdateFlag = false;
                                        }
                                    }
                                    else
                                    {
                                        objWebGenericResponse.ResponseString = objResponse.ResponseMessage;
                                        blUpdateFlag = false;
                                    }
                                }
                                else if (!CommonMethods.AuthenticateUserPassword(strOldPassword, strAccountNumber, objSITemplate.OCProfileDBConString))
                                {
                                    // Users whose SSO profile is not enabled must match the old
                                    // password against the profile database instead; a mismatch
                                    // gives NNSL175 and blocks the update.
                                    objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL175");
                                    blUpdateFlag = false;
                                }

                                if (blUpdateFlag)
                                {
                                    //Update password settings
                                    Database WAEDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                                    // Parameter order is account, new password, question id,
                                    // encrypted answer, "N", group id, and it must match the
                                    // stored procedure's parameter order.
                                    WAEDB.ExecuteNonQuery("stp_UpdatePasswordSettings", new object[] { strAccountNumber, strPassword, iSecretQuestionId, strSecretAnswer, "N", strGroupId });
                                    //Status user information
                                    objWebGenericResponse.ResponseStatus = true;
                                    // Message display
                                    objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA167");
                                }


                                // After a successful local update of a user without SSO enabled,
                                // the secret question and answer are also sent to the SSO service;
                                // its result is not checked, so the WA167 success already set
                                // stands either way.
                                if (blUpdateFlag && !objSSOUser.SSOEnabled)
                                {
                                    SSO.SetSecretQuestionAnswer(strAccountNumber, objSSOUser.APPId, tmpMessage, iSecretQuestionId, strSecretAns, GenericConfigManager.SSO_HOST_IP_ADDRESS);// Set secret details in other application
                                }

                            }
                            else if (CommonMethods.AuthenticateUserPassword(strOldPassword, strAccountNumber, objSITemplate.OCProfileDBConString) == true)
                            {
                                //Update password settings
                                Database WAEDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                                // Without SSO configured, the only gate is the old-password check
                                // against the profile database, followed by the same stored
                                // procedure call as the SSO path.
                                WAEDB.ExecuteNonQuery("stp_UpdatePasswordSettings", new object[] { strAccountNumber, strPassword, iSecretQuestionId, strSecretAnswer, "N", strGroupId });
                                //Status user information
                                objWebGenericResponse.ResponseStatus = true;
                                // Message display
                                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("WA167");
                            }
                            else
                            {
                                // Message display
                                objWebGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL175");
                            }
                        }
                        else
                        {
                            objWebGenericResponse.ResponseStatus = false;
                            // ResponseCode carries the status code produced by the session check,
                            // while ResponseString stays unset.
                            objWebGenericResponse.ResponseCode = iSessionValidateStatus;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                // Every exception inside the try, including a malformed request, produces this
                // same fixed text.
                objWebGenericResponse.ResponseString = "Error in SavePasswordSettings";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SavePasswordSettings", ex);
            }

            return objWebGenericResponse;
        }

        // Check Password Settings
        public static NetNetSL.WebGenericResponse CheckPasswordSettings(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Validates the session and then reports in ResponseStatus the boolean returned by
            // TradingBL.User.CheckPasswordSettings for the account and group. The decrypted
            // request is positional, account|group|SITemplate name, and any further fields are
            // ignored. When the template is missing or the session check fails nothing is set, and
            // no session code is returned.
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            // DecryptData runs outside the try, so its exceptions propagate to the caller; fewer
            // than three fields makes the indexing below throw inside the try.
            string strData = DecryptData(strRequest);
            try
            {
                if (strData.Length > 0)
                {
                    string[] strInfo = strData.Split(Constants.CHAR_PIPELINE);
                    string strAccountNumber = strInfo[0];
                    string strGroupId = strInfo[1];
                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strInfo[2]);

                    int iSessionValidateStatus;
                    // The && short-circuits, so the session check is only called when a template
                    // was found.
                    if (objSITemplate != null
                        && TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken,
                                                        ReqProduct, strOCTransactionId, out iSessionValidateStatus))
                    {
                        // The settings check uses the web-admin connection string rather than any
                        // template connection.
                        bool blResult = TradingBL.User.CheckPasswordSettings(strAccountNumber, strGroupId, GenericConfigManager.WEBADMIN_CONN_STRING);
                        objWebGenericResponse.ResponseStatus = blResult;
                        objWebGenericResponse.ResponseString = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                objWebGenericResponse.ResponseString = "Error in CheckPasswordSettings";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "CheckPasswordSettings", ex);
            }
            return objWebGenericResponse;
        }
        #endregion

        #region Links & Menus

        /// <summary>
        /// Returns the link-menu DataSet from stp_WAGetLinkMenusForSL in ResponseObject once the
        /// session is valid. The request carries only an encrypted SITemplate name, either bare or
        /// as the value of a key=value pair.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetLinksMenuDetails(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            string strProductId;
            // For "k=XYZ" the part "XYZ" is decrypted; without '=' the whole request is decrypted.
            // This parsing and DecryptData run outside the try, so a null request or a decryption
            // error escapes to the caller.
            if (strRequest.IndexOf(Constants.CHAR_EQUALS) > -1) strProductId = strRequest.Split(Constants.CHAR_EQUALS)[1];
            else strProductId = strRequest;
            string strData = DecryptData(strProductId);
            try
            {
                // The decrypted value is used only as the SITemplate name for the session check;
                // the menu query itself takes no parameters.
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strData);
                int iSessionValidateStatus;
                if (objSITemplate != null && TradingBL.NetNetSession.CheckAndUpdateWCFSession
                    (strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iSessionValidateStatus))
                {
                    DataSet objResult = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).
                        ExecuteDataSet("stp_WAGetLinkMenusForSL");
                    // A non-null DataSet counts as success even if it holds no tables or rows.
                    if (objResult != null)
                    {
                        objWebGenericResponse.ResponseObject = objResult;
                        objWebGenericResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objWebGenericResponse.ResponseStatus = false;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetLinksMenuDetails", ex);
            }
            return objWebGenericResponse;
        }

        /// <summary>
        /// Returns the DataSet from stp_WAGetLinksForSL called with no parameters and no session
        /// check; the overload below passes a link type instead.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetLinksDetail()
        {
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                DataSet objResult = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true)
                    .ExecuteDataSet("stp_WAGetLinksForSL");
                if (objResult != null)
                {
                    objWebGenericResponse.ResponseObject = objResult;
                    objWebGenericResponse.ResponseStatus = true;
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetLinksDetail", ex);
            }
            return objWebGenericResponse;
        }

        /// <summary>
        /// Chooses the link type from the decrypted PRODUCT_ID pair and returns stp_WAGetLinksForSL
        /// for that type in ResponseObject; no session check is made.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetLinksDetail(string strRequest)
        {
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            // "D" is the starting value, so a null or empty request skips parsing and queries with
            // "D".
            string sLinkType = "D";
            try
            {
                DataSet objResult;
                if (!string.IsNullOrEmpty(strRequest))
                {
                    // Same key=value parsing as the logon handlers; a segment without '=' throws
                    // and the catch reports failure before any query runs.
                    Dictionary<string, string> UInfo = DecryptData(strRequest).Split(Constants.CHAR_PIPELINE).Select
                        (y => y.Split(Constants.CHAR_EQUALS)).ToDictionary(x => x[0], y => y[1]);
                    if (UInfo.Count > 0)
                    {
                        // Product id "6" gives "M"; "5" and every other value fall into the shared
                        // case with default and give "D".
                        switch (UInfo.FindDictionaryVal(Product_Fields.PRODUCT_ID.GetHashCode().ToString()))
                        {
                            case "5":
                            default:
                                sLinkType = "D";
                                break;
                            case "6":
                                sLinkType = "M";
                                break;
                        }
                    }
                }
                // The link type is passed as the stored procedure's only parameter value.
                objResult = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAGetLinksForSL", sLinkType);
                if (objResult != null)
                {
                    objWebGenericResponse.ResponseObject = objResult;
                    objWebGenericResponse.ResponseStatus = true;
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetLinksDetail", ex);
            }
            return objWebGenericResponse;
        }

        #endregion

        #region OtherServices

        /// <summary>
        /// Based on Usercode and strOCConnection will get Indices Values related to indices setting................
        /// </summary>
        public static NetNetSL.WebGenericResponse GetIndicesData(string UserCode, string strOCConnection)
        {
            // Returns the index settings text that ExchangeManager.GetIndicesData builds for the
            // user code from the given OC connection. A null or empty result is reported as status
            // false with no string, and no session check is made.
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string cDefaultIndexResult = TradingBL.ExchangeManager.GetIndicesData(UserCode, strOCConnection);
                if (!string.IsNullOrEmpty(cDefaultIndexResult))
                {
                    objWebGenericResponse.ResponseString = cDefaultIndexResult;
                    objWebGenericResponse.ResponseStatus = true;
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetIndicesData", ex);
            }
            return objWebGenericResponse;
        }

        public static NetNetSL.WebGenericResponse InsertIndicesData(string UserCode, string strOCConnection, string IndiceData)
        {
            // ResponseStatus is true whenever InsertIndicesData returns without throwing, whatever
            // text it returns; that text is passed back in ResponseString.
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                objWebGenericResponse.ResponseString = TradingBL.ExchangeManager.InsertIndicesData(UserCode, strOCConnection, IndiceData);
                objWebGenericResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetIndicesData", ex);
            }
            return objWebGenericResponse;
        }

        #endregion

        #region ChartModule

        /// <summary>
        /// Method to Get Chart Data
        /// </summary>
        /// <returns></returns>
        public static NetNetSL.WebGenericResponse GetChartData(ChartDataParameters chartDataParameters, string strOCToken, string strSITemplate, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Validates the session, then fetches chart text for one instrument from the chart
            // databases of the resolved SITemplate, picking intraday, historic or continuous
            // historic data by DataType 1, 2 or 3. The text is ASCII-encoded into ByteData,
            // compressed only when CompressionLevel is 5, and Messages echoes the market segment
            // and token ids. An exception makes it return null instead of the response object.
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                // The template supplies both the session context and the chart connection strings
                // used in the switch below.
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);
                int iSessionValidateStatus;
                if (TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iSessionValidateStatus)) //Authenticate Session and update User IP Address
                {
                    string strChartData = string.Empty;
                    int iCompressionLevel = chartDataParameters.CompressionLevel;

                    // Any DataType other than 1, 2 or 3 leaves the text empty, which still
                    // produces an empty ByteData and status true.
                    switch (chartDataParameters.DataType)
                    {
                        // Intra Day Chart
                        case 1:
                            // Intraday data is read through ChartIntraConString, while both
                            // historic kinds use ChartHistConString.
                            strChartData = GetIntradayChartData(chartDataParameters.MarketSegmentId, chartDataParameters.TokenId, chartDataParameters.LastUpdatedTime,
                                chartDataParameters.IntraDayDays, chartDataParameters.ProductType, objSITemplate.ChartIntraConString);
                            break;

                        //Historic Chart
                        case 2:
                            // Historic requests also pass ChartType and Records, which go straight
                            // to the stored procedure.
                            strChartData = GetHistoricChartData(chartDataParameters.MarketSegmentId, chartDataParameters.TokenId, chartDataParameters.LastUpdatedTime,
                                chartDataParameters.ChartType, chartDataParameters.Records, chartDataParameters.ProductType, objSITemplate.ChartHistConString);
                            break;

                        //Historic Continuous Chart
                        case 3:
                            // Continuous requests add Symbol and ContinusousFlag to the historic
                            // parameters.
                            strChartData = GetHistoricContiniousChartData(chartDataParameters.MarketSegmentId, chartDataParameters.TokenId, chartDataParameters.LastUpdatedTime, chartDataParameters.Symbol,
                                chartDataParameters.ContinusousFlag, chartDataParameters.ChartType, chartDataParameters.Records, chartDataParameters.ProductType, objSITemplate.ChartHistConString);
                            break;
                    }

                    // Encoding.ASCII replaces any character outside the range 0 to 127 with '?',
                    // so non-ASCII chart text arrives altered.
                    byte[] byteRecords = Encoding.ASCII.GetBytes(strChartData);
                    // Only level 5 triggers compression, and 5 is also passed to Compress; levels
                    // such as 0 or 9 send the raw bytes.
                    if (iCompressionLevel == 5)
                    {
                        objWebGenericResponse.ByteData = CommonMethods.Compress(byteRecords, iCompressionLevel);
                    }
                    else
                    {
                        objWebGenericResponse.ByteData = byteRecords;
                    }

                    objWebGenericResponse.ResponseStatus = true;
                    // Messages holds the segment id then the token id, letting a response be
                    // matched to the instrument it was requested for.
                    objWebGenericResponse.Messages = new List<string>() { chartDataParameters.MarketSegmentId, chartDataParameters.TokenId };
                }
                else
                {
                    objWebGenericResponse.ResponseStatus = false;
                    objWebGenericResponse.ResponseCode = iSessionValidateStatus;
                }
                return objWebGenericResponse;
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetChartData", ex);
                // Callers get null here, not the response whose status was just set to false.
                return null;
            }
        }

        /// <summary>
        /// Get Historic Chart Data
        /// </summary>
        /// <param name="strMktSegId">Market Segment ID</param>
        /// <param name="strToken">Token ID</param>
        /// <param name="strLUT">Last Updated Time</param>
        /// <param name="strChartType">Chart Type 1-EDOHLC,2- Volume 3 Volume Weighted Price</param>
        /// <param name="strRecords">No of Records</param>
        /// <param name="iProductType">NNSL or NNSL+</param>
        /// <param name="odinFeedConStr">Odin Feed Database Connection</param>
        /// <returns>String containing all the data for the Historic chart</returns>
        private static string GetHistoricChartData(string strMktSegId, string strToken, string strLUT, string strChartType, string strRecords, int iProductType, string odinFeedConStr)
        {
            // Runs stp_GetHistoricTickInfoForChart and writes one line per row as date=sData
            // followed by CRLF, so a row with nLastUpdatedDate 12345 and sData "x" becomes
            // "12345=x\r\n" for product types other than 2. Product type 2 first formats the
            // integer date through CommonMethods.ConvertDate. Any failure is logged and returns an
            // empty string, the same value as a query with no rows.
            try
            {
                Database db = DatabaseFactory.CreateDatabase(odinFeedConStr, true);
                // Parameters are positional: segment, token, last-update time, chart type,
                // records, and they must follow the stored procedure's order.
                DbDataReader objDr = (DbDataReader)db.ExecuteReader("stp_GetHistoricTickInfoForChart", new object[] { strMktSegId, strToken, strLUT, strChartType, strRecords });
                StringBuilder strChartInfo = new StringBuilder();

                while (objDr.Read())
                {
                    if (iProductType == 2)
                    {
                        strChartInfo.Append(CommonMethods.ConvertDate(Convert.ToInt32(objDr["nLastUpdatedDate"]))).Append("=").Append(objDr["sData"]);
                        strChartInfo.Append("\r\n");
                    }
                    else
                    {
                        strChartInfo.Append(objDr["nLastUpdatedDate"]).Append("=").Append(objDr["sData"]).Append("\r\n");
                    }
                }
                objDr.Close();
                objDr.Dispose();
                return strChartInfo.ToString();
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetHistoricChartData", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets Intraday Chart Data
        /// </summary>
        /// <param name="strMktSegId">Market Segment ID</param>
        /// <param name="strToken">Token ID</param>
        /// <param name="strLUT">Last Updated Time</param>
        /// <param name="strDays">Days</param>
        /// <param name="iProductType">NNSL or NNSL+</param>
        /// <param name="odinFeedConStr">Odin Feed Database Connection</param>
        /// <returns>String containing all the data for the IntraDay Chart</returns>
        private static string GetIntradayChartData(string strMktSegId, string strToken, string strLUT, string strDays, int iProductType, string odinFeedConStr)
        {
            // Runs stp_GetMarketTickInfoForChart for segment, token, last-update time and day
            // count and writes one time|price|quantity line per tick, ending in CRLF. A tick at
            // time 36000 with price 101.5 and quantity 10 becomes "36000|101.5|10\r\n" for product
            // types other than 2, while type 2 first formats the time through
            // CommonMethods.ConvertDate. Failures are logged and give an empty string.
            try
            {
                StringBuilder strChartInfo = new StringBuilder();
                Database db = DatabaseFactory.CreateDatabase(odinFeedConStr, true);
                // The as cast yields null when Database does not implement IDisposable, and using
                // on null does nothing, so the block disposes the database only if it is
                // disposable.
                using (db as IDisposable)
                {
                    // The reader is disposed by its using block even when reading throws, before
                    // the catch logs the error.
                    using (DbDataReader objDr = (DbDataReader)db.ExecuteReader("stp_GetMarketTickInfoForChart", new object[] { strMktSegId, strToken, strLUT, strDays }))
                    {
                        while (objDr.Read())
                        {
                            if (iProductType == 2)
                            {
                                strChartInfo.Append(CommonMethods.ConvertDate(Convert.ToInt32(objDr["nLastUpdateTime"]))).Append("|");
                                strChartInfo.Append(objDr["nLastTradedPrice"]).Append("|").Append(objDr["nLastTradedQuantity"]).Append("\r\n");
                            }
                            else
                            {
                                strChartInfo.Append(objDr["nLastUpdateTime"]).Append("|").Append(objDr["nLastTradedPrice"]).Append("|");
                                strChartInfo.Append(objDr["nLastTradedQuantity"]).Append("\r\n");
                            }
                        }
                    }
                }
                return strChartInfo.ToString();
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetIntradayChartData", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets Historic Chart Data
        /// </summary>
        /// <param name="strMktSegId">Market Segment ID</param>
        /// <param name="strToken">Token ID</param>
        /// <param name="strLUT">Last Updated Time</param>
        /// <param name="strChartType">Chart Type 1-EDOHLC,2- Volume 3 Volume Weighted Price</param>
        /// <param name="strRecords">No of Records</param>
        /// <param name="iProductType">NNSL or NNSL+</param>
        /// <param name="odinFeedConStr">Odin Feed Database Connection</param>
        /// <returns>String containing all the data for the Historic Chart</returns>
        private static string GetHistoricContiniousChartData(string strMktSegId, string strToken, string strLUT, string sSymbol,
          string sContinuousChartArgs, string strChartType, string strRecords, int iProductType, string odinFeedConStr)
        {
            // Builds the same date=sData line format as GetHistoricChartData, including the type 2
            // date formatting, but reads stp_GetHistoricDataCD, which takes the symbol and
            // continuous-chart arguments in addition to the historic parameters. Failures return
            // an empty string after logging.
            try
            {
                Database db = DatabaseFactory.CreateDatabase(odinFeedConStr, true);
                // The seven values are passed in this order: segment, token, last-update time,
                // symbol, continuous arguments, chart type, records.
                DbDataReader objDr = (DbDataReader)db.ExecuteReader("stp_GetHistoricDataCD",
                                                                      new object[] { strMktSegId, strToken, strLUT, sSymbol, sContinuousChartArgs, strChartType, strRecords });
                StringBuilder strChartInfo = new StringBuilder();

                while (objDr.Read())
                {
                    if (iProductType == 2)
                    {
                        strChartInfo.Append(CommonMethods.ConvertDate(Convert.ToInt32(objDr["nLastUpdatedDate"]))).Append("=").Append(objDr["sData"]);
                        strChartInfo.Append("\r\n");
                    }
                    else
                    {
                        strChartInfo.Append(objDr["nLastUpdatedDate"]).Append("=").Append(objDr["sData"]).Append("\r\n");
                    }
                }
                objDr.Close();
                objDr.Dispose();
                return strChartInfo.ToString();
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetHistoricChartData", ex);
                return string.Empty;
            }
        }

        #endregion

        #region "Utilities"

        /// <summary>
        /// To Validate Session
        /// </summary>
        /// <param name="strOCToken"></param>
        /// <param name="strSITemplate"></param>
        /// <returns></returns>
        public static NetNetSL.WebGenericResponse CheckSession(string strOCToken, string strSITemplate, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Reports whether the OC token is a valid session for the named SITemplate; on refusal
            // ResponseCode holds the session check's status. An unknown template leaves the
            // response untouched, and an exception sets status false after logging.
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();

            try
            {
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);

                if (objSITemplate != null)
                {
                    int iSessionValidateStatus;
                    if (TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iSessionValidateStatus)) //Authenticate Session and update User IP Address
                    {
                        objWebGenericResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objWebGenericResponse.ResponseStatus = false;
                        objWebGenericResponse.ResponseCode = iSessionValidateStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "CheckSession", ex);
            }
            return objWebGenericResponse;
        }
        #endregion
    }
}
