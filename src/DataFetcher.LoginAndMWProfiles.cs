/*
 * Serves login, logout and market-watch profile requests. Each public method reads a request
 * string of tag=value pairs separated by '|', which is usually decrypted first, and looks up
 * values by numeric tag. It then calls TradingBL business objects and returns a WebGenericResponse
 * whose ResponseString carries the result. The login methods build an FT.TradingBL.User and write
 * its properties back as tag=value pairs; GetUserObject calls GetLoginGroupId first to obtain the
 * group id. The profile methods share one pattern: resolve an SITemplate from the request's
 * template id, pass CheckAndUpdateWCFSession, and only then touch the profile database named by
 * the template's connection string. Every public method catches all exceptions, logs them through
 * ErrorLogInfo and sets ResponseStatus to false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Rebuilds the full login reply for a user identified by login id and OC token. It parses
        /// the request, constructs a User from login id, group id and token, and writes that user's
        /// properties as tag=value pairs, each ended by '|'. A fixed header of fields is always
        /// written. The large block of address, segment, permission and clock fields is written
        /// only when IsLogonSuccess is true. The two WSS port pairs close the reply either way.
        /// Pass IsEncrypted as false when strRequest is already plain text.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetUserObject(string strRequest, bool IsEncrypted = true)
        {
            string strResponse = string.Empty;
            // Only ResponseString is set on the success path; ResponseStatus is assigned only in
            // the catch.
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                // Splits on '|' into pieces and each piece on '=', keeping only the first two
                // parts, so "5=a=b" gives key "5" and value "a". A piece without '=' throws
                // IndexOutOfRangeException, and a repeated key throws ArgumentException from
                // ToDictionary. Both end in the catch below with the NNSL138 message.
                Dictionary<string, string> strDict = (IsEncrypted ? SLAESEncryptDecrypt.Decrypt(strRequest, "") : strRequest).Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' }))
                    .ToDictionary(y => y[0], y => y[1]);

                if (strDict.Count > 0)
                {
                    // Dictionary keys are tag numbers held as text, so each enum tag is cast to
                    // int and converted to a string before the lookup.
                    string strUserId = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.LoginID));  //Login ID

                    string strOCToken = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.OCToken));  //OC Token

                    // Looks up the group id through a separate User construction. A failure there
                    // is logged inside GetLoginGroupId and does not reach this method's catch.
                    string strLoginGroupId = GetLoginGroupId(strUserId).ResponseString;

                    // Every value written below is read from this one object, so its state after
                    // construction decides both the content and the length of the reply.
                    FT.TradingBL.User objUser = new FT.TradingBL.User(strUserId, strLoginGroupId, strOCToken);
                    StringBuilder sbResponse = new StringBuilder();

                    // The header pairs up to ISLOGONSUCCESS are written whatever the logon
                    // outcome, and the message type is always the literal 102.
                    sbResponse.Append((int)FT.Constant.TagValues.Login.MessageType).Append("=").Append("102").Append("|");
                    sbResponse.Append((int)FT.Constant.TagValues.Login.OCToken).Append("=").Append(objUser.OCToken).Append("|");
                    sbResponse.Append((int)FT.Constant.TagValues.Login.AuthCode).Append("=").Append(objUser.AuthCode).Append("|");
                    sbResponse.Append((int)FT.Constant.TagValues.Login.GroupId).Append("=").Append(objUser.GroupId).Append("|");
                    sbResponse.Append((int)FT.Constant.TagValues.Login.PwdExpiryDays).Append("=").Append(objUser.PwdExpiryDays).Append("|");
                    sbResponse.Append((int)FT.Constant.TagValues.Login.AuthMsg).Append("=").Append(objUser.AuthMsg).Append("|");

                    // Formatted as a three-letter month, two-digit day, four-digit year and
                    // 12-hour time with the AM/PM marker directly after the minutes. No culture is
                    // passed, so the month name and marker follow the current culture.
                    string strDateLastLogin = objUser.DateLastLogin.ToString("MMM dd yyyy hh:mmtt");
                    sbResponse.Append((int)FT.Constant.TagValues.Login.DateLastLogin).Append("=").Append(strDateLastLogin).Append("|");

                    sbResponse.Append((int)FT.Constant.TagValues.Login.ActLogonId).Append("=").Append(objUser.UserCode).Append("|");

                    sbResponse.Append((int)FT.Constant.TagValues.Login.LoginMode).Append("=").Append(objUser.LoginMode).Append("|");

                    bool isLogonSuccess = objUser.IsLogonSuccess;

                    // Append(bool) writes "True" or "False", so the client receives the words
                    // rather than 1 or 0.
                    sbResponse.Append((int)FT.Constant.TagValues.Login.ISLOGONSUCCESS).Append("=").Append(objUser.IsLogonSuccess).Append("|");

                    if (isLogonSuccess)
                    {
                        // Trim removes padding around the stored name. A null UserName throws here
                        // and the whole reply falls to the catch.
                        sbResponse.Append((int)FT.Constant.TagValues.Login.UserName).Append("=").Append(objUser.UserName.Trim()).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.GroupCode).Append("=").Append(objUser.GroupCode).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.NSEEQParticipantID).Append("=").Append(objUser.NSEEQParticipantID).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.NSEDERVParticipantID).Append("=").Append(objUser.NSEDERVParticipantID).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.BSEPartType).Append("=").Append(objUser.BSEPartType).Append("|");

                        // Any '|' inside the product string becomes ':' so that it is not read as
                        // a pair separator when this reply is split.
                        sbResponse.Append((int)FT.Constant.TagValues.Login.UserProduct).Append("=").Append(objUser.UserProduct.Replace("|", ":")).Append("|");

                        // These connection fields come from objUser.UserInfo. The WSS pairs at the
                        // end read UserInfo on every path, so it has to be non-null even for a
                        // failed logon.
                        sbResponse.Append((int)FT.Constant.TagValues.Login.OCIPAddress).Append("=").Append(objUser.UserInfo.OCInteractiveIPAddress).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.OCInteractivePort1).Append("=").Append(objUser.UserInfo.OCInteractivePort).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.OCInteractivePort2).Append("=").Append(objUser.UserInfo.OCInteractivePort2).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.OCBcastIPAddress).Append("=").Append(objUser.UserInfo.OCBroadcastIPAddress).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.OCBroadcastPort).Append("=").Append(objUser.UserInfo.OCBroadcastPort).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.OCPolicyPort).Append("=").Append(objUser.UserInfo.OCPolicyPort).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.OCBcastPolicyPort).Append("=").Append(objUser.UserInfo.OCBcastPolicyPort).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.TemplateId).Append("=").Append(objUser.UserInfo.TemplateId).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.IsAllowedProduct).Append("=").Append(objUser.GetProductTypeAllowed()).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.ManagerVersion).Append("=").Append(objUser.ManagerVersion).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.COUserId).Append("=").Append(objUser.OdinUser).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.IsLoginThroughOdin).Append("=").Append(objUser.LoginThroughOdin).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.OrderCount).Append("=").Append(objUser.OrderCount).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.LastLoginIpAddr).Append("=").Append(objUser.LastLoginIPAddr).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.LastLoginMACAddr).Append("=").Append(objUser.LastLoginMACAddr).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.OMIPAdress).Append("=").Append(objUser.UserInfo.OMIP).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.AllowedProduct).Append("=").Append(objUser.GetProductAllowed()).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.AllowedMessages).Append("=").Append(objUser.ProductsAllowedList).Append("|");

                        // This tag number comes from the Order tag group rather than Login; only
                        // its numeric value appears in the reply.
                        sbResponse.Append((int)FT.Constant.TagValues.Order.MaxSORId).Append("=").Append(objUser.MaxSORID).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.SBSBINARYIP).Append("=").Append(objUser.UserInfo.SBSBINARYIP).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.SBSBINARYPort).Append("=").Append(objUser.UserInfo.SBSBINARYPort).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.MultiOC).Append("=").Append(objUser.UserInfo.MultiOC).Append("|");

                        // Builds a '$'-joined list of the keys whose LoginAllowed value is exactly
                        // "ON", each converted by ConvertFromMappedSegmentIdToNormal. For
                        // {"1":"ON","2":"OFF","4":"ON"} it yields converted(1), then "$", then
                        // converted(4). A key that is not an integer makes Convert.ToInt32 throw,
                        // which fails the whole reply.
                        string loginAllowedString = string.Empty;

                        foreach (KeyValuePair<string, string> segment in objUser.LoginAllowed)
                        {
                            if (segment.Value == "ON")
                            {
                                loginAllowedString = loginAllowedString + FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(Convert.ToInt32(segment.Key)) + "$";
                            }
                        }

                        // Drops the trailing '$' left by the loop. When nothing is "ON", the
                        // string stays empty and "LA=" is still written.
                        if (loginAllowedString.Length > 0)
                        {
                            loginAllowedString = loginAllowedString.Substring(0, loginAllowedString.Length - 1);
                        }
                        // This pair uses the literal key "LA" instead of a numeric tag.
                        sbResponse.Append("LA").Append("=").Append(loginAllowedString).Append("|");

                        // Applies the same "ON" filter and segment conversion as LA, over
                        // ExchangesAllowed, and writes the result under the literal key "EA" even
                        // when it is empty.
                        string exAllowedLIst = string.Empty;

                        foreach (KeyValuePair<string, string> exAllowed in objUser.ExchangesAllowed)
                        {
                            if (exAllowed.Value == "ON")
                            {
                                exAllowedLIst = exAllowedLIst + FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(Convert.ToInt32(exAllowed.Key)) + "$";
                            }
                        }

                        if (exAllowedLIst.Length > 0)
                        {
                            exAllowedLIst = exAllowedLIst.Substring(0, exAllowedLIst.Length - 1);
                        }
                        sbResponse.Append("EA").Append("=").Append(exAllowedLIst).Append("|");

                        // Joins every value of BrokerageDetails with '$', with no filter and
                        // ignoring the keys. A null dictionary is simply skipped.
                        string BrokerageDetails = string.Empty;
                        if (objUser.BrokerageDetails != null)
                        {
                            foreach (KeyValuePair<string, string> kyp in objUser.BrokerageDetails)
                            {
                                BrokerageDetails += (kyp.Value + "$");
                            }
                        }

                        // Unlike LA and EA, the BD pair is omitted entirely when the joined text
                        // is empty. A single empty value gives "$", which trims to "" and is still
                        // written.
                        if (!string.IsNullOrEmpty(BrokerageDetails))
                        {
                            BrokerageDetails = BrokerageDetails.Substring(0, BrokerageDetails.Length - 1);
                            sbResponse.Append("BD").Append("=").Append(BrokerageDetails).Append("|");
                        }

                        // For CRPProductTypesAllowed

                        string strCRPProductTypesAllowed = string.Empty;

                        // Writes every pair as key:value joined by '$', with no "ON" filter and no
                        // key conversion, so {"A":"1","B":"0"} becomes "A:1$B:0".
                        foreach (KeyValuePair<string, string> mplus in objUser.CRPProductTypesAllowed)
                        {
                            strCRPProductTypesAllowed += mplus.Key + ":" + mplus.Value + "$";
                        }

                        if (strCRPProductTypesAllowed.Length > 0)
                        {
                            strCRPProductTypesAllowed = strCRPProductTypesAllowed.Substring(0, strCRPProductTypesAllowed.Length - 1);
                        }

                        sbResponse.Append((int)FT.Constant.TagValues.Login.CRPProductTypesAllowed).Append("=").Append(strCRPProductTypesAllowed).Append("|");

                        //For StreaminAllowed
                        sbResponse.Append((int)FT.Constant.TagValues.Login.StreamingAllowed).Append("=").Append(objUser.StreamingAllowed).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.AMOLicenseAllowed).Append("=").Append(objUser.AMOLicenseAllowedForUser).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.NSXParticipantID).Append("=").Append(objUser.NSXParticipantID).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.DGCXParticipantID).Append("=").Append(objUser.DGCXParticipantID).Append("|");

                        sbResponse.Append((int)FT.Constant.TagValues.Login.AdminSquareOffAllowed).Append("=").Append(objUser.AdminSquareOffAllowed).Append("|");

                        // Applies the same "ON" filter and segment conversion as LA, over
                        // MarginPlusAllowed. The tag is written even when the list is empty.
                        string marginPlusList = string.Empty;

                        foreach (KeyValuePair<string, string> mplus in objUser.MarginPlusAllowed)
                        {
                            if (mplus.Value == "ON")
                            {
                                marginPlusList = marginPlusList + FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(Convert.ToInt32(mplus.Key)) + "$";
                            }
                        }

                        if (marginPlusList.Length > 0)
                        {
                            marginPlusList = marginPlusList.Substring(0, marginPlusList.Length - 1);
                        }

                        sbResponse.Append((int)FT.Constant.TagValues.Login.MPlusExchgAllowed).Append("=").Append(marginPlusList).Append("|");

                        // The vendor and PTN pairs are added only when the second-level auth
                        // setting is exactly "ON".
                        if (FT.GenericBL.ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS == "ON")
                        {
                            sbResponse.Append((int)FT.Constant.TagValues.Login.VendorID).Append("=").Append(objUser.VendorId).Append("|");
                            sbResponse.Append((int)FT.Constant.TagValues.Login.PTNType).Append("=").Append(objUser.PTNType).Append("|");
                        }

                        // The news vendor and categories are added when either the news setting or
                        // the recommendations setting is exactly "ON".
                        if (FT.GenericBL.ConfigManager.CONST_NEWS_ALLOWED == "ON" || FT.GenericBL.ConfigManager.RECOMMENDATIONS_ALLOWED == "ON")
                        {
                            sbResponse.Append((int)FT.Constant.TagValues.Login.NewsVendorID).Append("=").Append(objUser.NewsVendorId).Append("|");
                            sbResponse.Append((int)FT.Constant.TagValues.Login.NewsCategories).Append("=").Append(objUser.NewsCategories).Append("|");
                        }
                        // The OC clock and difference pairs need a user code. Without one, all
                        // three pairs, including tag 5082, are left out.
                        if (!string.IsNullOrEmpty(objUser.UserCode))
                        {
                            // Tables[0] is read without a table count check, so this call has to
                            // return at least one table.
                            System.Data.DataSet ds = FT.TradingBL.CommonMethods.GetOCDateTime(objUser.UserInfo.OCProfileDBConString, objUser.UserCode);
                            string[] str = new string[] { };
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // The first column of the first row is read as '|'-separated parts
                                // in DateTime constructor order: year, month, day, hour, minute,
                                // second.
                                str = Convert.ToString(ds.Tables[0].Rows[0][0]).Split('|');
                            }
                            // With six or more parts, the first six are rejoined with commas, so
                            // "Y|M|D|h|m|s" becomes "Y,M,D,h,m,s" and any further parts are
                            // ignored. With fewer parts, or no row, the value is empty.
                            string strCODateTime = str.Length > 5 ? str[0] + "," + str[1] + "," + str[2] + "," + str[3] + "," + str[4] + "," + str[5] : "";
                            sbResponse.Append((int)FT.Constant.TagValues.Other.CO_DB_CurrentDateTime).Append("=").Append(strCODateTime).Append("|");

                            // A non-numeric or out-of-range part throws here and fails the reply.
                            // With fewer than six parts, DB_dt is DateTime.MinValue.
                            DateTime DB_dt = str.Length > 5 ? new DateTime(Convert.ToInt32(str[0]), Convert.ToInt32(str[1]), Convert.ToInt32(str[2]), Convert.ToInt32(str[3]), Convert.ToInt32(str[4]), Convert.ToInt32(str[5])) : default(DateTime);

                            // Local server time minus the database time, so the span is negative
                            // when the database clock is ahead. Append(TimeSpan) writes the
                            // default form; for example, a lead of 3.25 seconds gives
                            // "00:00:03.2500000". After the MinValue fallback, the span covers
                            // almost the whole DateTime range.
                            TimeSpan ts = DateTime.Now.Subtract(DB_dt);
                            sbResponse.Append((int)FT.Constant.TagValues.Other.Col_DateTimeDifference).Append("=").Append(ts).Append("|");

                            System.Data.DataSet diff = FT.TradingBL.CommonMethods.GetMangerOCDiff(objUser.UserInfo.OCProfileDBConString, objUser.UserCode);

                            // Defaults to "0" when no row is returned; otherwise the sClo2 column
                            // of the first row is sent under tag 5082.
                            string Diff = "0";
                            if (diff.Tables[0].Rows.Count > 0)
                                Diff = Convert.ToString(diff.Tables[0].Rows[0]["sClo2"]);
                            sbResponse.Append(5082).Append("=").Append(Diff).Append("|");
                        }

                        sbResponse.Append((int)FT.Constant.TagValues.Login.MCXSXEQ_DQPerc).Append("=").Append(objUser.MCXSXEQ_DQPerc).Append("|");
                        sbResponse.Append((int)FT.Constant.TagValues.Login.MCXSXFAO_DQPerc).Append("=").Append(objUser.MCXSXFAO_DQPerc).Append("|");

                        sbResponse.Append("OEPRODUCT").Append("=").Append(objUser.OEProductString).Append("|");

                        string segMarPer = String.Empty;
                        // Joins each int key and its percentage as key:value, separated by '$', so
                        // {1:5, 2:10} gives "1:5$2:10" in the dictionary's enumeration order. A
                        // null or empty dictionary leaves the tag value empty.
                        if (objUser.MarketProtectionPercentage != null && objUser.MarketProtectionPercentage.Count > 0)
                        {
                            foreach (int seg in objUser.MarketProtectionPercentage.Keys)
                                segMarPer += seg + ":" + objUser.MarketProtectionPercentage[seg] + "$";
                            if (segMarPer.Length > 0)
                                segMarPer = segMarPer.Substring(0, segMarPer.Length - 1);
                        }
                        
                        sbResponse.Append((int)FT.Constant.TagValues.Login.MarketProtectionPercentage).Append("=").Append(segMarPer).Append("|");
                        sbResponse.Append((int)FT.Constant.TagValues.Login.IsNSEFAOCOLAllowed).Append("=").Append(objUser.IsNSEFAOCOLAllowed).Append("|");
                        sbResponse.Append((int)FT.Constant.TagValues.Login.IsJUMPBothLTPAndTrigPrice).Append("=").Append(objUser.IsJUMPBothLTPAndTrigPrice).Append("|");
                    }
                    // These two WSS port pairs are written for failed logons as well, after the
                    // success block.
                    sbResponse.Append((int)FT.Constant.TagValues.Login.OCIPWSSInteractivePort).Append("=").Append(objUser.UserInfo.OCInteractiveWSSPort).Append("|");
                    sbResponse.Append((int)FT.Constant.TagValues.Login.OCWSSBcastPort).Append("=").Append(objUser.UserInfo.OCBroadcastWSSPort).Append("|");
                    strResponse = sbResponse.ToString();
                }
                // Reached only when parsing and building finished; the catch below replaces this
                // value with a message.
                objWebResponse.ResponseString = strResponse;
            }
            catch (Exception ex)
            {
                // Any failure in parsing or building discards the partly built reply and returns
                // the NNSL138 message text instead.
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL138");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetUserObject", ex);
            }

            return objWebResponse;
        }

        /// <summary>
        /// Performs the password logon. It reads credentials and flags from the always-decrypted
        /// request, passes them with the caller's address to the User constructor, and returns a
        /// short reply. That reply holds message type 102, group id, auth code, auth message and
        /// the logon flag. Unlike GetUserObject, it carries no connection, segment or profile
        /// details.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetAuthenticationResponse(string strRequest)
        {
            string strResponse = string.Empty;
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                // Uses the same parse as GetUserObject, but always through DecryptData. Pieces
                // without '=' and duplicate keys end in the catch in the same way.
                Dictionary<string, string> strDict = DecryptData(strRequest).Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' })).ToDictionary(y => y[0], y => y[1]);

                if (strDict.Count > 0)
                {
                    // Reads login id, password, new password, vendor code, order count under tag
                    // 400 and SklLoginMode. The client address comes from REMOTE_ADDR of the
                    // current HTTP request, so this method has to run inside an HTTP request
                    // context.
                    string strUserId = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.LoginID));
                    //Login ID

                    string strPassword = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.PassWord));
                    //Password

                    string strNewPassword = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.NewPassword));
                    //New Password

                    string strVendorCode = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.VendorCode));
                    //Vendor Code

                    string strLoginFromIP = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

                    //Login From IP

                    int intOrderCount = Convert.ToInt32(GenericMethods.FindDictionaryVal(strDict, Convert.ToString(400)));
                    //Order Count

                    int sklLoginMode = Convert.ToInt32(GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.SklLoginMode)));

                    // Convert.ToInt32 gives 0 for a null value, but an empty or non-numeric value
                    // throws FormatException and ends in the catch.
                    int isBSEBinaryReq = Convert.ToInt32(GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Other.BSEBinaryReq)));


                    // Any non-zero number counts as true, so "2" enables the mode just as "1"
                    // does.
                    bool isSklLoginMode = Convert.ToBoolean(sklLoginMode);
                    bool isBSEFloorReq = Convert.ToBoolean(isBSEBinaryReq);

                    // Characters 17 and 18 stand in for '|' and '=' inside passwords, because
                    // those two characters are the request's own separators. They are restored
                    // only after the split, so "a" + (char)17 + "b" becomes "a|b".
                    char resValue = (char)17;
                    char reqValue = (char)18;
                    strNewPassword = strNewPassword.Replace(resValue.ToString(), "|");
                    strNewPassword = strNewPassword.Replace(reqValue.ToString(), "=");
                    strPassword = strPassword.Replace(resValue.ToString(), "|");
                    strPassword = strPassword.Replace(reqValue.ToString(), "=");

                    // The reply fields below are all read from this object after construction. The
                    // order count and the two parsed flags are passed straight through.
                    FT.TradingBL.User objUser = new FT.TradingBL.User(strUserId, strPassword, strNewPassword, strVendorCode, strLoginFromIP, intOrderCount, string.Empty, isSklLoginMode, isBSEFloorReq);
                    StringBuilder sbResponse = new StringBuilder();

                    sbResponse.Append((int)FT.Constant.TagValues.Login.MessageType).Append("=").Append("102").Append("|");

                    sbResponse.Append((int)FT.Constant.TagValues.Login.GroupId).Append("=").Append(objUser.GroupId).Append("|");

                    sbResponse.Append((int)FT.Constant.TagValues.Login.AuthCode).Append("=").Append(objUser.AuthCode).Append("|");

                    sbResponse.Append((int)FT.Constant.TagValues.Login.AuthMsg).Append("=").Append(objUser.AuthMsg).Append("|");

                    bool isLogonSuccess = objUser.IsLogonSuccess;

                    // As in GetUserObject, the flag is written as "True" or "False".
                    sbResponse.Append((int)FT.Constant.TagValues.Login.ISLOGONSUCCESS).Append("=").Append(objUser.IsLogonSuccess).Append("|");

                    strResponse = sbResponse.ToString();
                    objWebResponse.ResponseString = strResponse;
                }
            }
            catch (Exception ex)
            {
                // Parsing, conversion or construction failures return the NNSL138 message, the
                // same text as GetUserObject.
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL138");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAuthenticationResponse", ex);
            }

            return objWebResponse;
        }

        /// <summary>
        /// Resolves a user's group id by constructing a User with only the id and fixed remaining
        /// arguments, then reading GroupId. On success ResponseStatus is true. On failure it is
        /// false, the error is logged under the name "GetGroupId", and ResponseString is not set
        /// here.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetLoginGroupId(string strUserId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                FT.TradingBL.User objUser = new FT.TradingBL.User(strUserId, string.Empty, false, true, "", "");

                objWebResponse.ResponseStatus = true;
                objWebResponse.ResponseString = objUser.GroupId;
            }
            catch (Exception ex)
            {
                objWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetGroupId", ex);
            }

            return objWebResponse;
        }


        /// <summary>
        /// Handles logout and the saving of the favourite menu. When the request carries a
        /// non-empty CLOSERELOAD value, no logout is sent; only the menu is saved, and only when
        /// FAVMOD is 1. Otherwise the session is checked, a logout request goes out through
        /// SendLogoutRequest, and the menu is saved under the same FAVMOD rule. The reply string is
        /// always the numeric logout result.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetLogOutResponse(string strRequest, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            // Stays 1 unless SendLogoutRequest runs. A missing template, a failed session check, a
            // CLOSERELOAD request or an early exception therefore all return "1".
            int iResult = 1;
            try
            {
                // Uses the same decrypt-and-split parse as the login methods, with the same
                // failure cases.
                Dictionary<string, string> strDict = DecryptData(strRequest).Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' })).ToDictionary(y => y[0], y => y[1]);



                // Reads login id, group id under tag 396, OC token, the current request's
                // REMOTE_ADDR and the log-out-all flag. User id, group id and menu ids are also
                // the parameters of the menu save.
                string strUserId = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.LoginID));

                //Login ID

                string strGroupId = GenericMethods.FindDictionaryVal(strDict, Convert.ToString(396));

                //Group Id

                string strOCToken = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.OCToken));

                //OC Token

                string strLoginFromIP = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

                //Login From IP

                int intlogOutAll = Convert.ToInt32(GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.LogOutAllContainers)));

                // Site template id, used below to look up the SITemplate that supplies the profile
                // database connection and message queue path for the logout.
                string strSiTemplateId = GenericMethods.FindDictionaryVal(strDict, Convert.ToString((int)FT.Constant.TagValues.Login.TemplateId));
                //Site Template ID

                string strMenuId = string.Empty;

                string strCloseReload = string.Empty;

                // FAVMOD is parsed only when present and non-empty, so an absent value leaves
                // favmod at 0 and skips both saves. A non-numeric value throws and ends in the
                // outer catch.
                int favmod = 0;
                if (GenericMethods.FindDictionaryVal(strDict, "FAVMOD").Length > 0)
                {
                    favmod = Convert.ToInt32(GenericMethods.FindDictionaryVal(strDict, "FAVMOD"));
                }

                // MID lists menu ids separated by '#', which are rewritten with commas before
                // saving, so "12#15#20" becomes "12,15,20". Any exception here just leaves the
                // menu text empty.
                try
                {
                    strMenuId = GenericMethods.FindDictionaryVal(strDict, "MID");
                    strMenuId = strMenuId.Replace("#", ",");
                }
                catch (Exception)
                {
                    strMenuId = string.Empty;
                }
                // CLOSERELOAD is read the same way. An exception leaves it empty, which sends
                // control to the logout branch.
                try
                {
                    strCloseReload = GenericMethods.FindDictionaryVal(strDict, "CLOSERELOAD");
                }
                catch (Exception)
                {
                    strCloseReload = string.Empty;
                }
                // A non-empty CLOSERELOAD value skips the session check and the logout entirely.
                if (!string.IsNullOrEmpty(strCloseReload))
                {
                    if (favmod == 1)
                    {
                        // Opens the database named by WEBADMIN_CONN_STRING and calls
                        // stp_SaveNetNetFAVMenu with user id, group id and the comma-separated
                        // menu ids as positional parameters.
                        Database objDatabase = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);

                        objDatabase.ExecuteNonQuery("stp_SaveNetNetFAVMenu", new object[] { strUserId, strGroupId, strMenuId });
                    }
                }
                else
                {

                    // A null template skips the logout call and leaves iResult at 1, but the
                    // favourite menu save below still runs.
                    FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);

                    if (objSITemplate != null)
                    {

                        int oc_Result;
                        // The out argument of the session check below always assigns strProduct,
                        // and that value is the one SendLogoutRequest receives.
                        string strProduct = ReqProduct == FT.Constant.Constants.RequestProduct.UI_NetNetHT ? "Net.NetHT" : "Net.Net+";
                        // The logout is sent only when the session check returns true. Unlike the
                        // profile methods, oc_Result is not returned to the caller here.
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSessionWithInstanceId(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out oc_Result, out strProduct))
                        {
                            //Instead of removing session, Gateway will do all the validation and respond with approproate rejection
                            iResult = FT.TradingBL.User.SendLogoutRequest(strUserId, strGroupId, strOCToken, Convert.ToBoolean(intlogOutAll), strLoginFromIP,
                                                                            objSITemplate.OCProfileDBConString, FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, objSITemplate.OCMsmqpath, strProduct, false, "");
                        }
                    }


                    // Runs after the logout attempt whatever its outcome, so the menu is saved
                    // even when the session check fails.
                    if (favmod == 1)
                    {
                        Database objDatabase = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        objDatabase.ExecuteNonQuery("stp_SaveNetNetFAVMenu", new object[] { strUserId, strGroupId, strMenuId });
                    }
                }
            }
            catch (Exception ex)
            {
                // The NNSL139 message set here is replaced by iResult below. After an exception
                // the caller gets ResponseStatus false with "1", or with the logout result if
                // SendLogoutRequest had already returned.
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL139");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetLogOutResponse", ex);
            }
            // Runs after both try and catch, so ResponseString always ends as the logout result
            // number.
            objWebResponse.ResponseString = iResult.ToString();
            return objWebResponse;
        }

        /// <summary>
        /// Returns the user's market-watch profiles as "id|name$" entries, followed by the system
        /// profile entry when it is missing. It needs a known site template and a passing session
        /// check. A failed check returns status false with oc_Result as ResponseCode. A missing
        /// template returns status false with no message.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetProfileList(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string strDecryptedString = DecryptData(strRequest);
                StringBuilder userProfileList = new StringBuilder();
                string strReqOCToken = CommonMethods.FindValue(strDecryptedString, 67);

                // The user id here comes from the ActLogonId tag, not LoginID.
                string strUserId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.ActLogonId);
                string strSiTemplateId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.TemplateId);
                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);
                if (objSITemplate != null)
                {
                    int oc_Result;

                    // The profile database is read only when CheckAndUpdateWCFSession returns
                    // true.
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out oc_Result))
                    {

                        // The third argument is passed as true to the profile lookup. A null
                        // DataSet or one without tables simply yields no user entries.
                        System.Data.DataSet ds = FT.TradingBL.Profile.GetProfileListFromDb(strUserId, objSITemplate.OCProfileDBConString, true);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            foreach (System.Data.DataRow comp in ds.Tables[0].Rows)
                            {
                                // Each row becomes ProfileId, '|', ProfileName, '$'; rows
                                // (5,"Equity") and (7,"FNO") give "5|Equity$7|FNO$". The chars
                                // join as text because a string is on the left.
                                userProfileList.Append(Convert.ToString(comp["ProfileId"]) + '|' + Convert.ToString(comp["ProfileName"]) + '$');
                            }
                        }

                        // With the example above, the result is "5|Equity$7|FNO$100|" followed by
                        // DEFAULT_PROFILE_VALUE. When the list already contains "100|", nothing is
                        // added.
                        userProfileList.Append(AddSystemProfile(userProfileList.ToString()));

                        objWebResponse.ResponseString = userProfileList.ToString();
                    }
                    else
                    {
                        // A rejected session returns status false with the session code and no
                        // message text.
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = oc_Result;
                    }
                }
                else
                {
                    // A missing template returns status false with no message or code.
                    objWebResponse.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL141");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetProfileList", ex);
            }

            return objWebResponse;
        }

        /// <summary>
        /// Returns the system profile entry, with id 100 and DEFAULT_PROFILE_VALUE as its name
        /// part, when the list text lacks "100|"; otherwise it returns an empty string. The caller
        /// appends the result, and no '$' is added after the entry here.
        /// </summary>
        private static string AddSystemProfile(string strProfileList)
        {
            string strSystemProfileList = string.Empty;

            if (!strProfileList.Contains("100|"))
            {

                strSystemProfileList = strSystemProfileList + "100|" + FT.GenericBL.ConfigManager.DEFAULT_PROFILE_VALUE;
            }

            return strSystemProfileList;
        }

        /// <summary>
        /// Returns the scrips and column layout of one profile. The reply has header pairs for
        /// profile id, template id and row count, then column settings from the template data, then
        /// the ScripDetail text of every row. It applies the same template and session checks as
        /// GetProfileList, but a missing template or an exception returns the NNSL142 message.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetProfileScrips(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();

            try
            {

                string strDecryptedString = DecryptData(strRequest);
                StringBuilder strResponse = new StringBuilder();
                string strReqOCToken = CommonMethods.FindValue(strDecryptedString, 67);
                string strUserId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.ActLogonId);
                // The column template id and the profile id use the TradingBL tag enum, while the
                // site template id uses the Constant one.
                string sTemplateId = CommonMethods.FindValue(strDecryptedString, (int)FT.TradingBL.Constants.TagValues.Profile.TemplateId);
                string profileId = CommonMethods.FindValue(strDecryptedString, (int)FT.TradingBL.Constants.TagValues.Profile.ProfileId);
                string strSiTemplateId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.TemplateId);
                // ColProfileId is looked up by name, not by number. An empty or non-numeric value
                // throws FormatException before any session check.
                int colProfileId = System.Convert.ToInt32(CommonMethods.FindValue(strDecryptedString, "ColProfileId"));
                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);
                if (objSITemplate != null)
                {
                    int oc_Result;

                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out oc_Result))
                    {

                        // An empty profile id is sent to the database as "-1" and echoed back as
                        // "-1" in the reply.
                        if (string.IsNullOrEmpty(profileId))
                        {
                            profileId = "-1";
                        }

                        System.Data.DataSet ds = FT.TradingBL.Profile.GetProfileListForSL(strUserId, profileId, objSITemplate.OCProfileDBConString);
                        // Column details are read by user, column template id and ColProfileId.
                        // Rows[0] of the first table is read below without checks, so a template
                        // with no row fails the request with NNSL142.
                        System.Data.DataSet dsColumDetails = FT.TradingBL.Template.GetTemplateDetailsForSL(strUserId, sTemplateId, colProfileId);

                        // When no profile table comes back, ResponseString is empty and
                        // ResponseStatus is not set to false.
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            int recordCount = ds.Tables[0].Rows.Count;

                            strResponse.Append((int)FT.Constant.TagValues.Profile.ProfileId + "=" + profileId + "|");
                            strResponse.Append((int)FT.Constant.TagValues.Profile.TemplateId + "=" + sTemplateId + "|");
                            strResponse.Append((int)FT.Constant.TagValues.Common.RecordCount + "=" + recordCount + "|");

                            // Tags 5043 to 5046 and 5052 carry template name, column preference,
                            // default flag, sort column and freeze column straight from the row.
                            // DB nulls become empty strings through Convert.ToString.
                            strResponse.Append(5043 + "=" + Convert.ToString(dsColumDetails.Tables[0].Rows[0]["sTemplateName"]) + "|");
                            strResponse.Append(5044 + "=" + Convert.ToString(dsColumDetails.Tables[0].Rows[0]["sColumnPreference"]) + "|");
                            strResponse.Append(5045 + "=" + Convert.ToString(dsColumDetails.Tables[0].Rows[0]["cIsDefault"]) + "|");
                            strResponse.Append(5046 + "=" + Convert.ToString(dsColumDetails.Tables[0].Rows[0]["sSortByColumn"]) + "|");
                            strResponse.Append(5052 + "=" + Convert.ToString(dsColumDetails.Tables[0].Rows[0]["sColumnFreezeTill"]) + "|");

                            // This fixed list is used only when sDefaultColumnPreference is DB
                            // null. Any non-null value, even an empty one, replaces it.
                            string strDefColWidth = "1003$40$Remove$TrendIndicator$1001$2$3$5$6$8$9$73$74$75$77$78$76$79$88$99$80$81$82$380$393";
                            if (dsColumDetails.Tables[0].Rows[0]["sDefaultColumnPreference"] != DBNull.Value)
                            {
                                strDefColWidth = Convert.ToString(dsColumDetails.Tables[0].Rows[0]["sDefaultColumnPreference"]);
                            }
                            // Written without a trailing '|'; the next pair supplies its own
                            // leading '|'.
                            strResponse.Append(5081 + "=" + strDefColWidth);

                            // Tag 5082 always carries this fixed list, whatever the database
                            // holds.
                            string strDefHidCol = "1003$40$Remove$TrendIndicator$1001$2$3$5$6$8$9$73$74$75$77$78$76$79$88$99$80$81$82$380$393";
                            strResponse.Append("|" + 5082 + "=" + strDefHidCol);

                            // ScripDetail texts are appended with no separator before or between
                            // them, so any '|' between pairs has to come from the stored text.
                            // With no rows, a single '|' closes the 5082 pair instead.
                            if (recordCount > 0)
                            {
                                foreach (System.Data.DataRow comp in ds.Tables[0].Rows)
                                {
                                    strResponse.Append(Convert.ToString(comp["ScripDetail"]));
                                }
                            }
                            else
                            {
                                strResponse.Append("|");
                            }
                        }

                        objWebResponse.ResponseString = strResponse.ToString();
                    }
                    else
                    {
                        // A rejected session returns status false with oc_Result as ResponseCode
                        // and no message text.
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = oc_Result;
                    }
                }
                else
                {
                    objWebResponse.ResponseStatus = false;
                    // A missing template and an exception both produce the same NNSL142 text.
                    objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL142");
                }
            }
            catch (Exception ex)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL142");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetProfileScrips", ex);
            }

            return objWebResponse;
        }

        /// <summary>
        /// Saves changes to a market-watch profile after the template and session checks. The whole
        /// decrypted request, the user id and the profile connection string go to
        /// GatewayManager.ParseModifyProfileRequest, and its string is returned unchanged. A
        /// missing template or an exception returns NNSL143.
        /// </summary>
        public static NetNetSL.WebGenericResponse SaveMWProfile(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string strDecryptedString = DecryptData(strRequest);
                StringBuilder strResponse = new StringBuilder();
                string strReqOCToken = CommonMethods.FindValue(strDecryptedString, 67);
                string strUserId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.ActLogonId);
                string strSiTemplateId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.TemplateId);
                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);
                if (objSITemplate != null)
                {
                    int oc_Result;

                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out oc_Result))
                    {

                        // The full decrypted string is passed on, so every profile field is parsed
                        // inside ParseModifyProfileRequest, not here.
                        objWebResponse.ResponseString = FT.TradingBL.GatewayManager.ParseModifyProfileRequest(strDecryptedString, strUserId, objSITemplate.OCProfileDBConString);
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = oc_Result;
                    }
                }
                else
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL143");
                }
            }
            catch (Exception ex)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL143");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveMWProfile", ex);
            }

            return objWebResponse;
        }

        /// <summary>
        /// Renames a profile after the template and session checks. ProfileRename receives user id,
        /// old name, new name, numeric profile id and the profile connection string, and its result
        /// converted to text becomes the reply. A missing template or an exception returns NNSL143,
        /// the same text SaveMWProfile uses.
        /// </summary>
        public static NetNetSL.WebGenericResponse RenameMWProfile(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string strDecryptedString = DecryptData(strRequest);
                StringBuilder strResponse = new StringBuilder();
                string strReqOCToken = CommonMethods.FindValue(strDecryptedString, 67);
                string strUserId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.ActLogonId);

                string strSiTemplateId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.TemplateId);
                // Parsed before the template lookup, so an empty or non-numeric profile id throws
                // FormatException and returns NNSL143 without any session check.
                int profileId = Convert.ToInt32(CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Profile.ProfileId));
                string profileName = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Profile.ProfileName);
                string RenamedUserProfileName = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Profile.RenamedUserProfileName);
                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);

                if (objSITemplate != null)
                {
                    int oc_Result;

                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out oc_Result))
                    {
                        FT.TradingBL.Profile objProfile = new FT.TradingBL.Profile();
                        // Convert.ToString turns whatever ProfileRename returns into text; nothing
                        // else is added to the reply.
                        objWebResponse.ResponseString = Convert.ToString(objProfile.ProfileRename(strUserId, profileName, RenamedUserProfileName, profileId, objSITemplate.OCProfileDBConString));
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = oc_Result;
                    }
                }
                else
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL143");
                }
            }
            catch (Exception ex)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL143");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "RenameMWProfile", ex);
            }

            return objWebResponse;

        }

        /// <summary>
        /// Removes a profile after the template and session checks. A Profile is filled with user
        /// code, id and name, and Remove is called with the profile connection string. The reply is
        /// the result code, '|' and the profile id, so result 0 for id 7 gives "0|7".
        /// </summary>
        public static NetNetSL.WebGenericResponse RemoveMWProfile(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();

            try
            {

                string strDecryptedString = DecryptData(strRequest);
                StringBuilder strResponse = new StringBuilder();
                string strReqOCToken = CommonMethods.FindValue(strDecryptedString, 67);
                string strUserId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.ActLogonId);
                string strProfileId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Profile.ProfileId);
                string strProfileName = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Profile.ProfileName);
                string strSiTemplateId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.TemplateId);
                int resultCode = 0;
                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);
                if (objSITemplate != null)
                {
                    int oc_Result;

                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out oc_Result))
                    {
                        FT.TradingBL.Profile objProfile = new FT.TradingBL.Profile();
                        objProfile.UserCode = strUserId;
                        objProfile.ProfileId = strProfileId;
                        objProfile.ProfileName = strProfileName;
                        // The id is passed on as text, with no numeric check, unlike
                        // RenameMWProfile.
                        resultCode = objProfile.Remove(objSITemplate.OCProfileDBConString);
                        objWebResponse.ResponseString = resultCode.ToString() + "|" + strProfileId;
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = oc_Result;
                    }
                }
                else
                {
                    // Here "1" is concatenated straight onto the NNSL144 text with no '|', unlike
                    // the success form. After an exception, the message is returned alone.
                    resultCode = 1;
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseString = resultCode.ToString() + FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL144");
                }
            }
            catch (Exception ex)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL144");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "RemoveMWProfile", ex);
            }

            return objWebResponse;
        }

        /// <summary>
        /// Saves the display order of the user's profiles. Tag 600 holds entries, each followed by
        /// '$'. Duplicate entries are dropped, keeping the first occurrence, and the ordered
        /// collection goes to User.SaveProfileSequence, whose string becomes the reply. A missing
        /// template or an exception returns NNSL212.
        /// </summary>
        public static NetNetSL.WebGenericResponse SaveProfileSequence(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string strDecryptedString = DecryptData(strRequest);
                StringBuilder strResponse = new StringBuilder();
                string strUserId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.ActLogonId);
                string strSiTemplateId = CommonMethods.FindValue(strDecryptedString, (int)FT.Constant.TagValues.Login.TemplateId);
                string profileSequence = CommonMethods.FindValue(strDecryptedString, 600);
                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);
                if (objSITemplate != null)
                {
                    int oc_Result;

                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out oc_Result))
                    {

                        // Split keeps the empty text after the final '$' as the last piece.
                        string[] profileArray = profileSequence.Split('$');

                        Collection<string> profileSequenceCol = new Collection<string>();

                        // The loop stops one short of the last piece. "3#A$5#B$3#A$" splits into
                        // 3#A, 5#B, 3#A and an empty piece, and the collection ends as 3#A, 5#B. A
                        // sequence sent without the trailing '$' therefore loses its last entry.
                        for (int i = 0; i < profileArray.Length - 1; i++)
                        {
                            string[] profileArr = profileArray[i].Split('#');

                            // Whole entries are compared, so "3#A" and "3#B" both stay. IndexOf is
                            // a linear search, which makes the deduplication quadratic in the
                            // number of entries.
                            if (profileSequenceCol.IndexOf(profileArray[i]) == -1)
                            {
                                profileSequenceCol.Add(profileArray[i]);
                            }
                        }
                        // Entries keep the order in which they first appeared in the request.
                        objWebResponse.ResponseString = FT.TradingBL.User.SaveProfileSequence(profileSequenceCol, objSITemplate.OCProfileDBConString, strUserId);
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = oc_Result;
                    }
                }
                else
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL212");
                }
            }
            catch (Exception ex)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL212");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveProfileSequence", ex);
            }

            return objWebResponse;
        }

    }
}
