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
    }
}
