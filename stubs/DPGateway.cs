// Stand-in for the maker's libraries that the depository files (DPDataFetcher.cs, DP/) use:
// GenericDBManipulation's DataFetcher (raw T-SQL on MariaDB through MySqlConnector, "EXEC name args"
// becoming "CALL name(args)"), the trading manager's DP allocation (DP.clsDPOMSRequest: a message
// into the manager's queue folder, answered from the manager's DP tables), the query-string
// encryption of the notices (CryptoQueryStringHandler) and the PNB answer codes (DPBankResponse).
using System;
using System.Collections.Specialized;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace GenericDBManipulation
{
    /// <summary>Runs raw statements; the first ref argument is the error code (0 = done), the second its text.</summary>
    public class DataFetcher
    {
        private readonly string strConnection;

        /// <summary>Every connection string reaches the one database that web.config names.</summary>
        public DataFetcher(string strConnectionString)
        {
            strConnection = System.Configuration.ConfigurationManager.AppSettings["WEBADMIN_CONN_STRING"];
        }

        /// <summary>Each call opens and closes its own connection, so none stays open.</summary>
        public bool IsConnected
        {
            get { return false; }
        }

        public void CloseConnection()
        {
        }

        public DataTable ExecuteTable(string strSql, ref int iErrNo, ref string strErrMsg, int iTimeOut)
        {
            DataSet ds = new DataSet();
            Run(strSql, ref iErrNo, ref strErrMsg, cmd =>
            {
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                {
                    adapter.Fill(ds);
                }
                return 0;
            });
            return ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }

        public int ExecuteQuery(string strSql, ref int iErrNo, ref string strErrMsg)
        {
            return Run(strSql, ref iErrNo, ref strErrMsg, cmd => cmd.ExecuteNonQuery());
        }

        public object ExecuteScalar(string strSql, ref int iErrNo, ref string strErrMsg)
        {
            object objValue = null;
            Run(strSql, ref iErrNo, ref strErrMsg, cmd =>
            {
                objValue = cmd.ExecuteScalar();
                return 0;
            });
            return objValue == DBNull.Value ? null : objValue;
        }

        private T Run<T>(string strSql, ref int iErrNo, ref string strErrMsg, Func<MySqlCommand, T> execute)
        {
            try
            {
                using (MySqlConnection con = new MySqlConnection(strConnection))
                {
                    con.Open();
                    using (MySqlCommand cmd = new MySqlCommand(ToMySql(strSql, con), con))
                    {
                        iErrNo = 0;
                        return execute(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                iErrNo = -1;
                strErrMsg = ex.Message;
                return default(T);
            }
        }

        /// <summary>
        /// "EXEC name args" as "CALL name(args)"; parameters left out at the end get NULL, as T-SQL
        /// gives a procedure's defaults (the procedures take NULL as their default).
        /// </summary>
        private static string ToMySql(string strSql, MySqlConnection con)
        {
            Match m = Regex.Match(strSql.Trim(), @"^EXEC(?:UTE)?\s+(\w+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
            {
                return strSql;
            }
            string strArgs = m.Groups[2].Value.Trim();
            int iArgs = strArgs.Length == 0 ? 0 : 1;
            bool blInQuote = false;
            foreach (char c in strArgs)
            {
                if (c == '\'')
                {
                    blInQuote = !blInQuote;
                }
                else if (c == ',' && !blInQuote)
                {
                    iArgs++;
                }
            }
            using (MySqlCommand cmdCount = new MySqlCommand("SELECT COUNT(*) FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE'", con))
            {
                cmdCount.Parameters.AddWithValue("@name", m.Groups[1].Value);
                int iParams = Convert.ToInt32(cmdCount.ExecuteScalar());
                for (; iArgs < iParams; iArgs++)
                {
                    strArgs += strArgs.Length == 0 ? "NULL" : ", NULL";
                }
            }
            return "CALL " + m.Groups[1].Value + "(" + strArgs + ")";
        }
    }
}

namespace FT.GenericErrorLog { internal static class Marker { } }

namespace FT.GenericBL
{
    /// <summary>Query strings of the depository notices, encrypted under a key.</summary>
    public static class CryptoQueryStringHandler
    {
        /// <summary>"name=value&amp;..." AES-encrypted under the key (SHA-256 of it), as base64 made safe for a URL.</summary>
        public static string EncryptQueryStrings(NameValueCollection nvcQuery, string strKey)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string strName in nvcQuery.AllKeys)
            {
                sb.Append(sb.Length > 0 ? "&" : string.Empty).Append(HttpUtility.UrlEncode(strName)).Append("=").Append(HttpUtility.UrlEncode(nvcQuery[strName]));
            }
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(strKey));
                byte[] arrPlain = Encoding.UTF8.GetBytes(sb.ToString());
                byte[] arrCipher = aes.CreateEncryptor().TransformFinalBlock(arrPlain, 0, arrPlain.Length);
                byte[] arrAll = new byte[aes.IV.Length + arrCipher.Length];
                aes.IV.CopyTo(arrAll, 0);
                arrCipher.CopyTo(arrAll, aes.IV.Length);
                return "q=" + HttpUtility.UrlEncode(Convert.ToBase64String(arrAll));
            }
        }
    }
}

namespace WEBBL.DP
{
    /// <summary>The "msg" codes of a PNB answer: 3 hold, 4 release, 5 balance, 6 holding view are src's literals; no literal gives "no record", 7 is chosen here.</summary>
    public enum DPBankResponse
    {
        NoRecordFound = 7
    }

    /// <summary>
    /// The trading manager's DP allocation: the request is written into the manager's queue (the
    /// template's OC queue folder) and applied to the manager's DP stock (tbl_DPManagerStock); the
    /// answer (0 done, -227 not enough quantity) is kept by reference number for CheckResponse.
    /// </summary>
    public class clsDPOMSRequest
    {
        public void DPAllocDeallocRequest(string strManagerId, string strOMConString, string strDPGConString, string strUserId, string strGroupId,
            string strExchange, string strDPBankId, string strISIN, string strBeneficiaryId, int iQuantity, int iCollateralQty, string strDealerCode,
            double dPrice, int iReserved, int iMessageCode, string strResponseMsg, string strReferenceNo, string strTemplateId)
        {
            string strMessage = "MsgCode=" + iMessageCode + "|Manager=" + strManagerId + "|RefNo=" + strReferenceNo + "|UserId=" + strUserId + "|GroupId=" + strGroupId
                + "|Exchange=" + strExchange + "|BankId=" + strDPBankId + "|ISIN=" + strISIN + "|BenId=" + strBeneficiaryId + "|Qty=" + iQuantity
                + "|CollQty=" + iCollateralQty + "|DealerCode=" + strDealerCode + "|Msg=" + strResponseMsg;
            object objTemplate;
            string strQueue = SITemplate.GetTemplate().TryGetValue(strTemplateId ?? string.Empty, out objTemplate) ? ((SITemplate)objTemplate).OCMsmqpath : "dpmanager";
            new MSMQHandler.OrdrEQueuewriter(strQueue, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.ASCII.GetBytes(strMessage));
            DatabaseFactory.CreateDatabase(strDPGConString, true).ExecuteNonQuery("stp_DPManagerAllocDealloc", strReferenceNo, strUserId, strGroupId,
                strISIN, iQuantity, iCollateralQty, iMessageCode);
        }

        /// <summary>"Y|code" once the manager answered the reference, "N|" before, "E" when the look-up fails.</summary>
        public string CheckResponse(string strReferenceNo, string strDPGConString)
        {
            try
            {
                DataSet ds = DatabaseFactory.CreateDatabase(strDPGConString, true).ExecuteDataSet("stp_DPManagerGetResponse", strReferenceNo);
                return ds.Tables[0].Rows.Count > 0 ? "Y|" + Convert.ToString(ds.Tables[0].Rows[0]["nResponseCode"]) : "N|";
            }
            catch (Exception)
            {
                return "E";
            }
        }
    }
}
