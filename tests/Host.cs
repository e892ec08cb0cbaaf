using System.Collections.Generic;
using System.Net.Http;
using MySqlConnector;
using Newtonsoft.Json.Linq;

namespace WEBBL.Tests
{
    /// <summary>Posts jobs to the running host (web/start.sh) and sets up rows in its database.</summary>
    internal static class Host
    {
        private static readonly HttpClient client = new HttpClient();

        internal static JObject Post(string strOp, params string[] arrArgs)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("op", strOp) };
            foreach (string strArg in arrArgs)
            {
                fields.Add(new KeyValuePair<string, string>("arg", strArg));
            }
            HttpResponseMessage response = client.PostAsync("http://127.0.0.1:8080/Service.ashx", new FormUrlEncodedContent(fields)).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A user U of group G, password P, template T1, allowed on segments 1 and 2.</summary>
        internal static void AddUser(string strUserId, string strGroupId, string strPassword, string strUserName)
        {
            Sql("REPLACE INTO tbl_SITemplates (sTemplateId, sOMIP, sOCMsmqPath) VALUES ('T1', '127.0.0.1', 'ocqueue')");
            Sql("REPLACE INTO tbl_Users (sUserId, sGroupId, sPassword, sUserCode, sUserName, sTemplateId) VALUES (@p0, @p1, HEX(@p2), @p0, @p3, 'T1')",
                strUserId, strGroupId, strPassword, strUserName);
            Sql("REPLACE INTO tbl_UserSegments VALUES (@p0, @p1, 1, 'ON', 'ON'), (@p0, @p1, 2, 'ON', 'ON')", strUserId, strGroupId);
        }

        /// <summary>Logs in with a plain request; answers the response's fields by tag.</summary>
        internal static Dictionary<string, string> Login(string strUserId, string strGroupId, string strPassword)
        {
            return Fields(Post("DataFetcher.GetLoginResponse", "64=101|67=" + strUserId + "|68=" + strPassword + "|396=" + strGroupId + "|400=1|5005=0|5035=1|4=APP", "false"));
        }

        internal static Dictionary<string, string> Fields(JObject response)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string strField in ((string)response["ResponseString"]).Split('|'))
            {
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

        internal static void Sql(string strSql, params object[] values)
        {
            using (MySqlConnection con = new MySqlConnection("Server=127.0.0.1;Port=3306;Database=webbl;User ID=webbl;Password=webbl"))
            using (MySqlCommand cmd = new MySqlCommand(strSql, con))
            {
                con.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The first cell of a query's answer, as text.</summary>
        internal static string Scalar(string strSql, params object[] values)
        {
            using (MySqlConnection con = new MySqlConnection("Server=127.0.0.1;Port=3306;Database=webbl;User ID=webbl;Password=webbl"))
            using (MySqlCommand cmd = new MySqlCommand(strSql, con))
            {
                con.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return System.Convert.ToString(cmd.ExecuteScalar());
            }
        }
    }
}
