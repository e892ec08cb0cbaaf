// Stand-in for the value-added-services (VAS) server: two-way authentication of a user reference,
// user registration and recommended baskets, answered as JSON from tbl_VASUsers,
// tbl_VASRegistrations and tbl_VASBaskets. Served by the host as /stubs/VASTwoWayAuth.ashx,
// /stubs/VASUserRegister.ashx and /stubs/VASBasket.ashx (registered in web.config); a POST
// carries its fields as JSON, a GET in the query string.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Stubs
{
    public class VASService : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> dcFields = context.Request.HttpMethod == "POST"
                ? serializer.Deserialize<Dictionary<string, object>>(new StreamReader(context.Request.InputStream).ReadToEnd())
                : context.Request.QueryString.AllKeys.ToDictionary(x => x, x => (object)context.Request.QueryString[x]);
            Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            object objAnswer;
            switch (Path.GetFileNameWithoutExtension(context.Request.Path))
            {
                case "VASTwoWayAuth":
                    objAnswer = TwoWayAuth(database, Field(dcFields, "userRefId"), Field(dcFields, "applicationToken"));
                    break;
                case "VASUserRegister":
                    objAnswer = Register(database, dcFields);
                    break;
                default:
                    objAnswer = Basket(database, Field(dcFields, "authorization"));
                    break;
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(serializer.Serialize(objAnswer));
        }

        private static string Field(Dictionary<string, object> dcFields, string strName)
        {
            object objValue;
            return dcFields.TryGetValue(strName, out objValue) ? System.Convert.ToString(objValue) : string.Empty;
        }

        private static object Failure(string strMessage)
        {
            return new Dictionary<string, object> { { "success", false }, { "message", strMessage } };
        }

        /// <summary>The trading user behind a user reference of an application.</summary>
        private static object TwoWayAuth(Database database, string strUserRefId, string strAppToken)
        {
            DataTable dt = database.ExecuteDataSet("stp_VASGetUser", strUserRefId, strAppToken).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return Failure("Unknown user reference");
            }
            return new Dictionary<string, object>
            {
                { "success", true },
                { "data", new Dictionary<string, object> { { "userRefId", strUserRefId }, { "tradingUserId", dt.Rows[0]["sTradingUserId"] } } }
            };
        }

        /// <summary>Stores a trading user's registration; a user registers once.</summary>
        private static object Register(Database database, Dictionary<string, object> dcFields)
        {
            string[] arrNames = { "sAuthId", "sTradingUserId", "sName", "sMobileNo", "sEmail", "sPancard", "sSession" };
            int iAdded = System.Convert.ToInt32(database.ExecuteScalar("stp_VASRegisterUser", arrNames.Select(x => (object)Field(dcFields, x)).ToArray()));
            return iAdded == 1
                ? new Dictionary<string, object> { { "success", true }, { "data", new Dictionary<string, object> { { "tradingUserId", Field(dcFields, "sTradingUserId") } } } }
                : Failure("User already registered");
        }

        /// <summary>The basket recommended under an authorization, its scrips in order.</summary>
        private static object Basket(Database database, string strAuthorization)
        {
            DataTable dt = database.ExecuteDataSet("stp_VASGetBasket", strAuthorization).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return Failure("No basket for this authorization");
            }
            List<Dictionary<string, object>> lstScrips = dt.AsEnumerable()
                .Select(dr => dt.Columns.Cast<DataColumn>().Where(dc => dc.ColumnName != "sRecoId").ToDictionary(dc => dc.ColumnName, dc => dr[dc])).ToList();
            return new Dictionary<string, object>
            {
                { "success", true },
                { "data", new Dictionary<string, object> { { "sRecoId", dt.Rows[0]["sRecoId"] }, { "basketData", lstScrips } } }
            };
        }
    }
}
