// Stand-in for the maker's FT.TradingBL library: users, sessions, scrips and reports, answered from
// the MariaDB tables in db/ through the EntLib Data stand-in.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    internal static class Db
    {
        internal static Database Admin { get { return DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true); } }

        internal static DataRow FirstRow(DataSet ds)
        {
            return ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
        }

        /// <summary>The first table, taken out of its data set so that a caller can put it in its own.</summary>
        internal static DataTable FirstTable(DataSet ds)
        {
            DataTable dt = ds.Tables[0];
            ds.Tables.Remove(dt);
            return dt;
        }

        /// <summary>The rows' values joined by '|', the rows by '$'.</summary>
        internal static string JoinRows(DataTable dt)
        {
            List<string> lstRows = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                lstRows.Add(string.Join("|", dr.ItemArray));
            }
            return string.Join("$", lstRows);
        }

        /// <summary>A column of the row as text; empty when there is no row, no such column or a null.</summary>
        internal static string Text(DataRow dr, string strName)
        {
            return dr != null && dr.Table.Columns.Contains(strName) ? Convert.ToString(dr[strName]) : string.Empty;
        }

        internal static Dictionary<string, string> ToDictionary(DataSet ds, int iTable)
        {
            Dictionary<string, string> dc = new Dictionary<string, string>();
            if (ds.Tables.Count > iTable)
            {
                foreach (DataRow dr in ds.Tables[iTable].Rows)
                {
                    dc[Convert.ToString(dr[0])] = Convert.ToString(dr[1]);
                }
            }
            return dc;
        }
    }

    /// <summary>Where a user's template connects: one row of stp_GetUserInfo.</summary>
    public class UserInfo
    {
        private readonly DataRow drInfo;

        public UserInfo(string strUserId, string strGroupId, string strSingleInterfaceFlag, object objReserved)
        {
            drInfo = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetUserInfo", strUserId, strGroupId));
        }

        private string Col(string strName)
        {
            return Db.Text(drInfo, strName);
        }

        public string TemplateId { get { return Col("sTemplateId"); } }
        public string OMIP { get { return Col("sOMIP"); } }
        public string OCInteractiveIPAddress { get { return Col("sOCInteractiveIP"); } }
        public string OCInteractivePort { get { return Col("nOCInteractivePort"); } }
        public string OCInteractivePort2 { get { return Col("nOCInteractivePort2"); } }
        public string OCBroadcastIPAddress { get { return Col("sOCBroadcastIP"); } }
        public string OCBroadcastPort { get { return Col("nOCBroadcastPort"); } }
        public string OCPolicyPort { get { return Col("nOCPolicyPort"); } }
        public string OCBcastPolicyPort { get { return Col("nOCBcastPolicyPort"); } }
        public string OCInteractiveWSSPort { get { return Col("nOCInteractiveWSSPort"); } }
        public string OCBroadcastWSSPort { get { return Col("nOCBroadcastWSSPort"); } }
        public string SBSBINARYIP { get { return Col("sSBSBinaryIP"); } }
        public string SBSBINARYPort { get { return Col("nSBSBinaryPort"); } }
        public string MultiOC { get { return Col("sMultiOC"); } }
        public string sMDaaSURL { get { return Col("sMDaaSURL"); } }
        public bool bMDaaSStatus { get { return Col("bMDaaSStatus") == "1"; } }
        public string sDPAutoHold { get { return Col("sDPAutoHold"); } }
        public string OCProfileDBConString { get { return GenericConfigManager.OCPROFILEDB_CONN_STRING; } }
        public string WEBADMINConString { get { return GenericConfigManager.WEBADMIN_CONN_STRING; } }

        /// <summary>The order manager's database of the user's template (one database here).</summary>
        public string OMConString { get { return Settings.Get("OM_CONN_STRING"); } }

        /// <summary>The risk server's queue of the user's template.</summary>
        public string RMSMsmqpath
        {
            get
            {
                object objTemplate;
                return SITemplate.GetTemplate().TryGetValue(TemplateId, out objTemplate) ? ((SITemplate)objTemplate).RMSMsmqpath : string.Empty;
            }
        }

        public string PGWDBConString { get { return GenericConfigManager.PG_CONN_STRING; } }
    }

    /// <summary>
    /// A trading user, read from the users table and its related rows. The long constructor is the
    /// login: it checks the password and opens a session.
    /// </summary>
    public class User
    {
        private DataRow drUser;

        /// <summary>Login: checks the password and, when it matches, opens a session.</summary>
        public User(string strUserId, string strPassword, string strTokenPassword, string strGroupId, string strClientIP,
            int iTerminalNo, string strAppSessionId, bool blIsChatAllowed, bool blIsOrderStatusAllowed, bool blIsWeb,
            string strMessageType, bool blCreateTPin, string strFwdToken, bool blIsHTML5)
        {
            AppSessionId = strAppSessionId;
            LoadSession(strUserId, strGroupId, Db.Admin.ExecuteDataSet("stp_UserLogin", strUserId, strGroupId, CommonMethods.ConvertToHexStr(strPassword), strClientIP));
        }

        /// <summary>The user of a live session.</summary>
        public User(string strUserId, string strGroupId, string strOCToken)
        {
            LoadSession(strUserId, strGroupId, Db.Admin.ExecuteDataSet("stp_GetUserObject", strUserId, strGroupId, strOCToken));
        }

        /// <summary>Authentication: checks the password and, when a new one is given, changes it; opens no session.</summary>
        public User(string strUserId, string strPassword, string strNewPassword, string strVendorCode, string strClientIP,
            int iOrderCount, string strReserved, bool blIsSklLoginMode, bool blIsBSEFloorReq)
        {
            UserId = strUserId;
            DataRow drResult = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_UserAuthenticate", strUserId, CommonMethods.ConvertToHexStr(strPassword),
                string.IsNullOrEmpty(strNewPassword) ? string.Empty : CommonMethods.ConvertToHexStr(strNewPassword), strClientIP));
            AuthCode = Convert.ToInt32(drResult["nAuthCode"]);
            AuthMsg = Convert.ToString(drResult["sAuthMsg"]);
            GroupId = Convert.ToString(drResult["sGroupId"]);
            IsLogonSuccess = AuthCode == 0;
        }

        public User(string strUserId, string strGroupId)
        {
            Load(strUserId, strGroupId, Db.Admin.ExecuteDataSet("stp_GetUser", strUserId, strGroupId), 0);
        }

        /// <summary>The user by id; an empty group id finds the user's group.</summary>
        public User(string strUserId, string strGroupId, bool blIsUser, bool blIsBranch, string strReserved1, string strReserved2)
            : this(strUserId, strGroupId)
        {
        }

        private void LoadSession(string strUserId, string strGroupId, DataSet ds)
        {
            DataRow drResult = Db.FirstRow(ds);
            AuthCode = Convert.ToInt32(drResult["nAuthCode"]);
            AuthMsg = Convert.ToString(drResult["sAuthMsg"]);
            IsLogonSuccess = AuthCode == 0;
            OCToken = Convert.ToString(drResult["sOCToken"]);
            OCTransactionId = Convert.ToString(drResult["sOCTransactionId"]);
            Load(strUserId, strGroupId, ds, 1);
        }

        private void Load(string strUserId, string strGroupId, DataSet ds, int iFirst)
        {
            drUser = ds.Tables.Count > iFirst && ds.Tables[iFirst].Rows.Count > 0 ? ds.Tables[iFirst].Rows[0] : null;
            UserId = strUserId;
            GroupId = drUser != null ? Convert.ToString(drUser["sGroupId"]) : strGroupId;
            LoginAllowed = Db.ToDictionary(ds, iFirst + 1);
            ExchangesAllowed = Db.ToDictionary(ds, iFirst + 2);
            UserInfo = new UserInfo(UserId, GroupId, "ON", null);
        }

        /// <summary>Ends the session, or all the user's sessions; 0 when a session was ended, else 1.</summary>
        public static int SendLogoutRequest(string strUserId, string strGroupId, string strOCToken, bool blLogOutAll, string strClientIP,
            string strOCProfileDBConString, string strWebAdminConString, string strOCMsmqPath, string strProduct, bool blIsRest, string strReserved)
        {
            object objEnded = DatabaseFactory.CreateDatabase(strWebAdminConString, true).ExecuteScalar("stp_LogoutSession", strUserId, strGroupId, strOCToken, blLogOutAll);
            return Convert.ToInt32(objEnded) > 0 ? 0 : 1;
        }

        /// <summary>The second-level-authentication vendor of the user; empty when none is set.</summary>
        public static string Get2FAVendorId(string strUserId, string strGroupId)
        {
            return Db.Text(Db.FirstRow(Db.Admin.ExecuteDataSet("stp_WAGetSecondLevelAuthDetails", strUserId, strGroupId)), "nVendorId");
        }

        /// <summary>Stores the order of the user's profiles; each entry starts with the profile id before '#'. Answers "0".</summary>
        public static string SaveProfileSequence(System.Collections.ObjectModel.Collection<string> profileSequence, string strOCProfileDBConString, string strUserCode)
        {
            Database database = DatabaseFactory.CreateDatabase(strOCProfileDBConString, true);
            for (int i = 0; i < profileSequence.Count; i++)
            {
                database.ExecuteNonQuery("stp_SetProfileSequence", strUserCode, Convert.ToInt32(profileSequence[i].Split('#')[0]), i + 1);
            }
            return "0";
        }

        private string Col(string strName)
        {
            return Db.Text(drUser, strName);
        }

        private int IntCol(string strName)
        {
            string strValue = Col(strName);
            return strValue.Length > 0 ? Convert.ToInt32(strValue) : 0;
        }

        public string UserId { get; private set; }
        public string GroupId { get; private set; }
        public string AppSessionId { get; private set; }
        public int AuthCode { get; private set; }
        public string AuthMsg { get; private set; }
        public bool IsLogonSuccess { get; private set; }
        public string OCToken { get; private set; }
        public string OCTransactionId { get; private set; }
        public UserInfo UserInfo { get; private set; }
        public Dictionary<string, string> LoginAllowed { get; private set; }
        public Dictionary<string, string> ExchangesAllowed { get; private set; }

        public string UserCode { get { return Col("sUserCode"); } }
        public string UserName { get { return Col("sUserName"); } }
        public string FirstName { get { return Col("sFirstName"); } }
        public string LastName { get { return Col("sLastName"); } }
        public string MobileNo { get { return Col("sMobileNo"); } }
        public string EMailId { get { return Col("sEMailId"); } }
        public string PANNo { get { return Col("sPANNo"); } }
        public string GroupCode { get { return Col("sGroupCode"); } }
        public int PwdExpiryDays { get { return IntCol("nPwdExpiryDays"); } }
        public DateTime DateLastLogin { get { return drUser != null && drUser["dLastLogin"] != DBNull.Value ? Convert.ToDateTime(drUser["dLastLogin"]) : DateTime.MinValue; } }
        public string LastLoginIPAddr { get { return Col("sLastLoginIP"); } }
        public string LastLoginMACAddr { get { return Col("sLastLoginMAC"); } }
        public int LoginMode { get { return IntCol("nLoginMode"); } }
        public bool SSOEnabled { get { return IntCol("bSSOEnabled") == 1; } }
        public string NSEEQParticipantID { get { return Col("sNSEEQParticipantID"); } }
        public string NSEDERVParticipantID { get { return Col("sNSEDERVParticipantID"); } }
        public string BSEPartType { get { return Col("sBSEPartType"); } }
        public string NSXParticipantID { get { return Col("sNSXParticipantID"); } }
        public string DGCXParticipantID { get { return Col("sDGCXParticipantID"); } }
        public string UserProduct { get { return Col("sUserProduct"); } }
        public string ProductsAllowedList { get { return Col("sProductsAllowedList"); } }
        public string ManagerVersion { get { return Col("sManagerVersion"); } }
        public string OdinUser { get { return Col("sOdinUser"); } }
        public bool LoginThroughOdin { get { return IntCol("bLoginThroughOdin") == 1; } }
        public int OrderCount { get { return IntCol("nOrderCount"); } }
        public int MaxSORID { get { return IntCol("nMaxSORID"); } }
        public string StreamingAllowed { get { return Col("sStreamingAllowed"); } }
        public string AMOLicenseAllowedForUser { get { return Col("sAMOLicenseAllowed"); } }
        public string AdminSquareOffAllowed { get { return Col("sAdminSquareOffAllowed"); } }
        public string VendorId { get { return Col("sVendorId"); } }
        public string PTNType { get { return Col("sPTNType"); } }
        public string NewsVendorId { get { return Col("sNewsVendorId"); } }
        public string NewsCategories { get { return Col("sNewsCategories"); } }
        public string MCXSXEQ_DQPerc { get { return Col("sMCXSXEQ_DQPerc"); } }
        public string MCXSXFAO_DQPerc { get { return Col("sMCXSXFAO_DQPerc"); } }
        public string OEProductString { get { return Col("sOEProductString"); } }
        public bool IsNSEFAOCOLAllowed { get { return IntCol("bNSEFAOCOLAllowed") == 1; } }
        public bool IsJUMPBothLTPAndTrigPrice { get { return IntCol("bJUMPBothLTPAndTrigPrice") == 1; } }
        public string OdinCategory { get { return Col("sOdinCategory"); } }
        public string TSLAllowed { get { return Col("sTSLAllowed"); } }
        public string strGTDConfiguration { get { return Col("sGTDConfiguration"); } }
        public string strGTDAllowedProducts { get { return Col("sGTDAllowedProducts"); } }
        public Dictionary<string, string> BrokerageDetails { get { return Pairs("sBrokerageDetails"); } }
        public Dictionary<string, string> CRPProductTypesAllowed { get { return Pairs("sCRPProductTypes"); } }
        public Dictionary<string, string> MarginPlusAllowed { get { return Pairs("sMarginPlusAllowed"); } }

        public Dictionary<int, int> MarketProtectionPercentage
        {
            get { return Pairs("sMarketProtection").ToDictionary(x => Convert.ToInt32(x.Key), x => Convert.ToInt32(x.Value)); }
        }

        public string GetProductTypeAllowed()
        {
            return Col("sProductTypesAllowed");
        }

        public string GetProductAllowed()
        {
            return Col("sProductsAllowed");
        }

        /// <summary>A column holding "key:value$key:value".</summary>
        private Dictionary<string, string> Pairs(string strName)
        {
            return Col(strName).Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split(':')).ToDictionary(x => x[0], x => x.Length > 1 ? x[1] : string.Empty);
        }

        /// <summary>The PTN type in use (nPTNTypeId), from the second-level-authentication settings.</summary>
        public static DataTable GetUserPTNType()
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetUserPTNType"));
        }

        /// <summary>True when the password is the user's, checked as the authentication constructor checks it; changes nothing.</summary>
        public static bool AuthenticateUserPassword(string strUserId, string strBranchId, string strPassword, string strUserType, string strOCProfileDBConString,
            string strOCToken, string strProduct, bool blIsChangePassword, string strReserved)
        {
            return new User(strUserId, strPassword, string.Empty, string.Empty, string.Empty, 0, string.Empty, false, false).IsLogonSuccess;
        }

        /// <summary>
        /// Changes the user's PTN when the old one matches (both in their stored form): ResponseStatus tells whether
        /// it did, Messages the text of stp_ChangeUserPTN.
        /// </summary>
        public static NetNetSL.WebGenericResponse ChangeUserPTN(string strUserId, string strOldPTN, string strNewPTN, string strGroupId, string strClientIP,
            int iEntryId, string strReserved)
        {
            DataRow drResult = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_ChangeUserPTN", strUserId, strGroupId, strOldPTN, strNewPTN, strClientIP));
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            response.ResponseStatus = Convert.ToInt32(drResult["nResult"]) == 0;
            response.Messages.Add(Convert.ToString(drResult["sMessage"]));
            return response;
        }

        /// <summary>
        /// The session check of the other products (ePlatform, eDiet, eApps ...): true when the user of the
        /// group has a live session with this transaction id (stp_CheckDietUserSession); it is then kept alive.
        /// </summary>
        public static bool CheckDietUserSession(string strOCTransactionId, string strProduct, string strUserId, string strGroupId)
        {
            return Convert.ToInt32(Db.Admin.ExecuteScalar("stp_CheckDietUserSession", strOCTransactionId, strProduct, strUserId, strGroupId)) > 0;
        }

        private DataRow drToken;

        /// <summary>The user's second-level-authentication token (stp_GetUserToken), read once.</summary>
        private string TokenCol(string strName)
        {
            if (drToken == null)
            {
                drToken = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetUserToken", UserId, GroupId));
            }
            return Db.Text(drToken, strName);
        }

        /// <summary>The user's status (tbl_Users.nStatus; 1 active).</summary>
        public int Status { get { return IntCol("nStatus"); } }
        public string TokenId { get { return TokenCol("sTokenId"); } }
        public string AuthStatus { get { return TokenCol("nAuthStatus"); } }

        /// <summary>The group of a user id (stp_GetGroupId); empty when there is no such user.</summary>
        public static string GetGroupId(string strUserId, string strConString)
        {
            return Convert.ToString(DatabaseFactory.CreateDatabase(strConString, true).ExecuteScalar("stp_GetGroupId", strUserId));
        }

        /// <summary>The user's token details (nVendorId, nTokenStatus, nAuthStatus); no rows when the user has no token.</summary>
        public static DataTable GetUserDetails(string strUserId, string strGroupId, string strReserved, string strWAConString)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strWAConString, true).ExecuteDataSet("stp_GetUserToken", strUserId, strGroupId));
        }

        /// <summary>
        /// Forgotten password: with iCheckSecret 1 the secret question and answer must be the user's; the new
        /// password must not be the current or a recent one. Answers the text of stp_ResetPassword.
        /// </summary>
        public static string CheckAndUpdatePwd(string strUserId, string strGroupId, int iSecretQuestionId, string strSecretAnswer, string strPassword,
            int iCheckSecret, UserInfo objUserInfo, int iVendorId, string strClientIP, string strReserved1, string strReserved2)
        {
            bool blSecretValid = true;
            if (iCheckSecret == 1)
            {
                DataRow dr = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetPasswordSettings", strUserId, strGroupId));
                blSecretValid = dr != null && Db.Text(dr, "nSecretQuestionId") == iSecretQuestionId.ToString()
                    && Db.Text(dr, "sSecretAnswer") != string.Empty && CommonMethods.Decrypting(Db.Text(dr, "sSecretAnswer")) == strSecretAnswer;
            }
            return Convert.ToString(Db.Admin.ExecuteScalar("stp_ResetPassword", strUserId, strGroupId, CommonMethods.ConvertToHexStr(strPassword),
                blSecretValid, strClientIP));
        }

        /// <summary>Sets the user's token state, vendor and authentication status; succeeds when the user has a token.</summary>
        public static FT.GenericBL.GenericResponse UpdateUserTokenDetails(string strWAConString, string strUserId, string strGroupId, string strTokenId,
            string strVendorId, string strAuthStatus, int iTokenState)
        {
            int iUpdated = Convert.ToInt32(DatabaseFactory.CreateDatabase(strWAConString, true).ExecuteScalar("stp_UpdateUserTokenDetails",
                strUserId, strGroupId, strTokenId, Convert.ToInt32(strVendorId), string.IsNullOrEmpty(strAuthStatus) ? 0 : Convert.ToInt32(strAuthStatus), iTokenState));
            return new FT.GenericBL.GenericResponse { ResponseStatus = iUpdated > 0 };
        }

        /// <summary>Sets the state of a token; succeeds when there is such a token.</summary>
        public static FT.GenericBL.GenericResponse UpdateTokenState(string strWAConString, string strTokenId, string strState)
        {
            int iUpdated = Convert.ToInt32(DatabaseFactory.CreateDatabase(strWAConString, true).ExecuteScalar("stp_UpdateTokenState", strTokenId, Convert.ToInt32(strState)));
            return new FT.GenericBL.GenericResponse { ResponseStatus = iUpdated > 0 };
        }

        /// <summary>True when the user has saved the password settings (password and secret question) after the first login.</summary>
        public static bool CheckPasswordSettings(string strUserId, string strGroupId, string strWAConString)
        {
            DataRow dr = Db.FirstRow(DatabaseFactory.CreateDatabase(strWAConString, true).ExecuteDataSet("stp_GetPasswordSettings", strUserId, strGroupId));
            return Db.Text(dr, "cFirstLogin") == "N";
        }

        /// <summary>The user by id, as the six-argument form.</summary>
        public User(string strUserId, string strGroupId, bool blIsUser, bool blIsBranch)
            : this(strUserId, strGroupId)
        {
        }

        /// <summary>The id that the user's REST session was opened with (the users' sUserUniqueId).</summary>
        public string UserUniqueId { get { return Col("sUserUniqueId"); } }
    }

    public static class NetNetSession
    {
        /// <summary>
        /// True when the session is live; it is then kept alive. Otherwise iResponseCode tells why:
        /// the code comes from stp_CheckAndUpdateSession.
        /// </summary>
        public static bool CheckAndUpdateWCFSession(string strSessionId, SITemplate objSITemplate, bool blEncrypted,
            FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId, out int iResponseCode)
        {
            string strProduct;
            return CheckAndUpdateWCFSessionWithInstanceId(strSessionId, objSITemplate, blEncrypted, ReqProduct, strOCTransactionId, out iResponseCode, out strProduct);
        }

        /// <summary>The same check; strProduct tells the product the session was opened from.</summary>
        public static bool CheckAndUpdateWCFSessionWithInstanceId(string strSessionId, SITemplate objSITemplate, bool blEncrypted,
            FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId, out int iResponseCode, out string strProduct)
        {
            DataRow dr = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_CheckAndUpdateSession", strSessionId, ReqProduct.ToString()));
            iResponseCode = Convert.ToInt32(dr["nResponseCode"]);
            strProduct = Convert.ToString(dr["sProduct"]);
            return iResponseCode == 0;
        }

        /// <summary>The same check, without keeping the session alive (stp_CheckSession).</summary>
        public static bool CheckWCFSession(string strSessionId, SITemplate objSITemplate, bool blEncrypted,
            FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId, out int iResponseCode)
        {
            iResponseCode = Convert.ToInt32(Db.Admin.ExecuteScalar("stp_CheckSession", strSessionId));
            return iResponseCode == 0;
        }

        /// <summary>The REST form of the session check: the same live-session test, the user's ids and unique id not checked again.</summary>
        public static bool CheckAndUpdatRestSession(string strSessionId, SITemplate objSITemplate, bool blEncrypted,
            FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId, bool blReserved, string strReserved, out int iResponseCode,
            string strUserId, string strGroupId, string strUniqueId, bool blIsReadOnly)
        {
            return CheckAndUpdateWCFSession(strSessionId, objSITemplate, blEncrypted, ReqProduct, strOCTransactionId, out iResponseCode);
        }
    }
}

namespace FT.TradingBL
{
    /// <summary>The library's log: lines in the web application's Logs/ErrorLog/TradingBLLog&lt;date&gt;.csv.</summary>
    public static class ErrorLogInfo
    {
        public static void WriteWCFErrorLog(string strPageName, string strFunctionName, Exception ex)
        {
            FT.GenericBL.ErrorLog.Append("TradingBLLog", strPageName + "," + strFunctionName + "," + ex.ToString().Replace(',', '#'));
        }
    }
}
