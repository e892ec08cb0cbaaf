// Stand-in for the single-sign-on (SSO) server at SSO_HOST_IP_ADDRESS: checks a user's password of an
// application and stores the user's secret question and answer, both in its own table tbl_SSOCredentials.
// Served by the host as /stubs/SSO.ashx; a form POST (op, user, app, product, password or question and
// answer) is answered "1|message" or "0|message".
using System;
using System.Web;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Stubs
{
    public class SSOService : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            string strUserId = context.Request.Form["user"] ?? string.Empty;
            string strAppId = context.Request.Form["app"] ?? string.Empty;
            string strAnswer;
            if (context.Request.Form["op"] == "SetSecretQuestionAnswer")
            {
                int iSaved = Convert.ToInt32(database.ExecuteScalar("stp_SSOSetSecretQuestion", strUserId, strAppId,
                    Convert.ToInt32(context.Request.Form["question"]), context.Request.Form["answer"] ?? string.Empty));
                strAnswer = iSaved > 0 ? "1|Secret question saved" : "0|Unknown SSO user";
            }
            else
            {
                int iValid = Convert.ToInt32(database.ExecuteScalar("stp_SSOValidatePassword", strUserId, strAppId,
                    FT.TradingBL.CommonMethods.ConvertToHexStr(context.Request.Form["password"])));
                strAnswer = iValid > 0 ? "1|Password valid" : "0|Invalid SSO password";
            }
            context.Response.ContentType = "text/plain";
            context.Response.Write(strAnswer);
        }
    }
}
