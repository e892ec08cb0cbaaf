// Stand-in for the second-level-authentication server (a SOAP service of the token vendor): the
// operations WEBBL calls, answered from the tokens table (tbl_SLATokens) and its settings
// (tbl_SLASettings). Served by the host as /stubs/SecondLevelAuth.asmx.
using System;
using System.Data;
using System.Security.Cryptography;
using System.Web.Services;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Stubs
{
    [WebService(Namespace = "http://auth.vendor.example")]
    [WebServiceBinding(Name = "ServiceSoap")]
    public class SecondLevelAuthService : WebService
    {
        private static Database Db
        {
            get { return DatabaseFactory.CreateDatabase(GenericConfigManager.AUTH_SER_CONN_STRING, true); }
        }

        private static DataRow Token(string userId, string groupId)
        {
            DataTable dt = Db.ExecuteDataSet("stp_SLAGetToken", userId, groupId).Tables[0];
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>"status|authStatus" of the user's token for the product; "-1|0" when the user has none.</summary>
        [WebMethod]
        public string CheckTokenAndAuthStatus(string userId, string groupId, int productId)
        {
            DataRow dr = Token(userId, groupId);
            return dr == null ? "-1|0" : dr["nTokenStatus"] + "|" + dr["nAuthStatus"];
        }

        /// <summary>"0|Authenticated" when otp is the user's current cipher (which is then used up), else "1|Invalid OTP".</summary>
        [WebMethod]
        public string AuthenticateWithSSOParams(string userId, string groupId, string otp, bool isLoginLevel, bool isSSO, string appId, string instanceId)
        {
            return Check(userId, groupId, otp) ? "0|Authenticated" : "1|Invalid OTP";
        }

        /// <summary>Re-synchronises the token: both OTPs must be the user's current cipher.</summary>
        [WebMethod]
        public string Synchronize(string userId, string groupId, string otp1, string otp2)
        {
            return otp1 == otp2 && Check(userId, groupId, otp1) ? "0|Token synchronized" : "1|Invalid OTP";
        }

        /// <summary>Generates a six-digit cipher for the user and keeps it; "0|Cipher generated", or "1|No token" for a user without one.</summary>
        [WebMethod]
        public string GenerateValidCipher(string userId, string groupId, int iMode)
        {
            return Token(userId, groupId) == null ? "1|No token" : NewCipher(userId, groupId);
        }

        /// <summary>A new cipher, unless the last one is younger than the cooling period: "2|Retry after N seconds".</summary>
        [WebMethod]
        public string ReGenerateCipher(string userId, string groupId, string ProdScreenId)
        {
            DataRow dr = Token(userId, groupId);
            if (dr == null)
            {
                return "1|No token";
            }
            int iWait = Convert.ToInt32(dr["nCoolingLeft"]);
            return iWait > 0 ? "2|Retry after " + iWait + " seconds" : NewCipher(userId, groupId);
        }

        /// <summary>The seconds a user waits before regenerating a cipher.</summary>
        [WebMethod]
        public string GetRegenerateCoolingPeriod()
        {
            return Convert.ToString(Db.ExecuteScalar("stp_SLAGetCoolingPeriod"));
        }

        private static string NewCipher(string userId, string groupId)
        {
            byte[] arrRandom = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(arrRandom);
            }
            Db.ExecuteNonQuery("stp_SLASaveCipher", userId, groupId, (BitConverter.ToUInt32(arrRandom, 0) % 1000000).ToString("000000"));
            return "0|Cipher generated";
        }

        private static bool Check(string userId, string groupId, string otp)
        {
            return Convert.ToInt32(Db.ExecuteScalar("stp_SLACheckCipher", userId, groupId, otp ?? string.Empty)) == 1;
        }
    }
}
