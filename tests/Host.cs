/*
 * Helpers shared by the test classes. They post jobs to the host at a fixed local address, seed
 * its MySQL database, read settings from the host's web.config, and produce encrypted text and
 * passwords. Every job call goes through PostRaw as a form post of the op name followed by the
 * arguments, and Fields, Tables and Rows extract the parts of the answer that tests check. The
 * database helpers open a new connection per statement and bind values as @p0, @p1 and onward in
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using MySqlConnector;
using Newtonsoft.Json.Linq;

namespace WEBBL.Tests
{
    /// <summary>Posts jobs to the running host (web/start.sh) and sets up rows in its database.</summary>
    internal static class Host
    {
        /// <summary>
        /// One client serves every post, so calls share it rather than each building their own.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The cast fails for a job whose answer is not a JSON object.
        /// </summary>
        internal static JObject Post(string strOp, params string[] arrArgs)
        {
            return (JObject)PostRaw(strOp, arrArgs);
        }

        /// <summary>The JSON a job answers when it is no WebGenericResponse (a bool, a map, a table ...).</summary>
        internal static JToken PostRaw(string strOp, params string[] arrArgs)
        {
            // The op name goes first, then one field named arg per argument, in order; the host
            // can tell the arguments apart only by position.
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("op", strOp) };
            foreach (string strArg in arrArgs)
            {
                fields.Add(new KeyValuePair<string, string>("arg", strArg));
            }
            // Blocking on Result keeps the tests synchronous.
            HttpResponseMessage response = client.PostAsync("http://127.0.0.1:8080/Service.ashx", new FormUrlEncodedContent(fields)).Result;
            return JToken.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A user U of group G, password P, template T1, allowed on segments 1 and 2.</summary>
        internal static void AddUser(string strUserId, string strGroupId, string strPassword, string strUserName)
        {
            // The template row is rewritten on every call, so every added user shares T1 with the
            // same addresses.
            Sql("REPLACE INTO tbl_SITemplates (sTemplateId, sOMIP, sOCMsmqPath) VALUES ('T1', '127.0.0.1', 'ocqueue')");
            // The password is stored as HEX of its text, and the user code equals the user id.
            Sql("REPLACE INTO tbl_Users (sUserId, sGroupId, sPassword, sUserCode, sUserName, sTemplateId) VALUES (@p0, @p1, HEX(@p2), @p0, @p3, 'T1')",
                strUserId, strGroupId, strPassword, strUserName);
            Sql("REPLACE INTO tbl_UserSegments VALUES (@p0, @p1, 1, 'ON', 'ON'), (@p0, @p1, 2, 'ON', 'ON')", strUserId, strGroupId);
        }

        /// <summary>Logs in with a plain request; answers the response's fields by tag.</summary>
        internal static Dictionary<string, string> Login(string strUserId, string strGroupId, string strPassword)
        {
            // Sends the password as plain text in tag 68; the trailing "false" is the encrypted
            // flag.
            return Fields(Post("DataFetcher.GetLoginResponse", "64=101|67=" + strUserId + "|68=" + strPassword + "|396=" + strGroupId + "|400=1|5005=0|5035=1|4=APP", "false"));
        }

        internal static Dictionary<string, string> Fields(JObject response)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string strField in ((string)response["ResponseString"]).Split('|'))
            {
                // Splitting at the first '=' keeps any '=' inside a value. A field with no key
                // before '=' is skipped, and a repeated tag keeps its last value.
                int iEquals = strField.IndexOf('=');
                if (iEquals > 0)
                {
                    fields[strField.Substring(0, iEquals)] = strField.Substring(iEquals + 1);
                }
            }
            return fields;
        }

        /// <summary>The response's tables, from the JSON that ProcessResponseForHTML5 puts in ResponseString.</summary>
        internal static JObject Tables(JObject response)
        {
            return JObject.Parse((string)response["ResponseString"]);
        }

        /// <summary>The rows of one of the response's tables.</summary>
        internal static JArray Rows(JObject response, string strTable)
        {
            // Null when the named table is absent.
            return (JArray)Tables(response)[strTable];
        }

        /// <summary>A setting of the host's web.config.</summary>
        internal static string Setting(string strKey)
        {
            // web.config lies four levels above the test binaries; First throws when the key is
            // missing.
            return XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/web.config")).Descendants("add")
                .Where(x => (string)x.Attribute("key") == strKey).Select(x => (string)x.Attribute("value")).First();
        }

        /// <summary>A password as the client sends it: RSA under RSA_PRIVATE_KEY's public half, base64 with '/' as "::" and '=' as "**".</summary>
        internal static string EncryptPassword(string strPassword)
        {
            // Loading the private key also loads its public half, which Encrypt uses; false
            // selects PKCS#1 v1.5 padding over OAEP.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(512))
            {
                rsa.FromXmlString(Setting("RSA_PRIVATE_KEY"));
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(strPassword), false)).Replace("/", "::").Replace("=", "**");
            }
        }

        /// <summary>Text in the client protocol's encryption: base64(IV + AES-CBC ciphertext) under AES_KEY.</summary>
        internal static string Encrypt(string strText)
        {
            using (Aes aes = Aes.Create())
            {
                // Aes.Create makes a new random IV for each call, and the IV is prepended to the
                // ciphertext, so the same text encrypts differently each time.
                aes.Key = Convert.FromBase64String(Setting("AES_KEY"));
                byte[] arrPlain = Encoding.UTF8.GetBytes(strText);
                return Convert.ToBase64String(aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(arrPlain, 0, arrPlain.Length)).ToArray());
            }
        }

        internal static string Decrypt(string strEncrypted)
        {
            byte[] arrData = Convert.FromBase64String(strEncrypted);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(Setting("AES_KEY"));
                // The first 16 bytes are the IV that Encrypt prepended; the rest is decrypted.
                aes.IV = arrData.Take(16).ToArray();
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(arrData, 16, arrData.Length - 16));
            }
        }

        internal static string Scalar(string strSql, params object[] values)
        {
            // Convert.ToString turns a null or DBNull result into an empty string.
            return Run(strSql, values, cmd => Convert.ToString(cmd.ExecuteScalar()));
        }

        internal static void Sql(string strSql, params object[] values)
        {
            Run(strSql, values, cmd => cmd.ExecuteNonQuery());
        }

        private static T Run<T>(string strSql, object[] values, Func<MySqlCommand, T> execute)
        {
            // A new connection for each statement, closed when the using block ends.
            using (MySqlConnection con = new MySqlConnection("Server=127.0.0.1;Port=3306;Database=webbl;User ID=webbl;Password=webbl"))
            using (MySqlCommand cmd = new MySqlCommand(strSql, con))
            {
                con.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    // Values bind as @p0, @p1 and so on, in the order passed.
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return execute(cmd);
            }
        }
    }
}
