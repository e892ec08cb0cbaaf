// Stand-in for names of the maker's libraries that DataFetcher.LimitsMarketMovementAndHistory.cs and DataFetcher.PasswordsLinksAndCharts.cs use: the request
// delimiters (Consts), the user and product fields of the logon requests, the user status and the
// single-sign-on client (SSO), which asks the SSO server at SSO_HOST_IP_ADDRESS (web/stubs/SSO.ashx).
// Tag numbers: where src writes the same field as a literal, that literal is used (67 user, 396 group,
// 68 old password, 69 new password, 5030 vendor / token type, 5015 template); the secret question, its
// answer and the product id are numbered here from 5613.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace FT.Constant
{
    /// <summary>The delimiters of a "tag=value|tag=value" request, as chars.</summary>
    public static class Consts
    {
        public const char PIPE = '|';
        public const char EQUALS = '=';
    }
}

namespace FT.UserBL
{
    /// <summary>Fields of the logon-module requests (forgotten password, unlock, password settings).</summary>
    public enum User_Fields
    {
        USERID = 67,
        OLD_PASSWORD = 68,
        NEW_PASSWORD = 69,
        PASSWORD = 69,
        GROUP_ID = 396,
        OCPROFILEDB_CONNECTION = 5015,
        TOKEN_TYPE = 5030,
        SECRET_QUESTION_ID = 5613,
        SECRET_ANSWER = 5614
    }

    /// <summary>A user's (and a token's) status; 1 is active, as tbl_Users.nStatus and tbl_SLATokens.nTokenStatus hold it.</summary>
    public enum User_Status
    {
        ACTIVE = 1
    }

    /// <summary>Fields of a product request: the product id (5 desktop, 6 mobile).</summary>
    public enum Product_Fields
    {
        PRODUCT_ID = 5615
    }

    /// <summary>The SSO server's answer.</summary>
    public class SSOResponse
    {
        public bool ResponseStatus { get; set; }
        public string ResponseMessage { get; set; }
    }

    /// <summary>The single-sign-on server's client: a form POST to http://host/stubs/SSO.ashx answering "status|message".</summary>
    public static class SSO
    {
        /// <summary>Whether the password is the user's at the SSO server for the application.</summary>
        public static SSOResponse ValidateUserPassword(string strUserId, string strAppId, string strProduct, string strPassword, string strOCToken, string strHost)
        {
            return Call(strHost, new NameValueCollection { { "op", "ValidateUserPassword" }, { "user", strUserId }, { "app", strAppId },
                { "product", strProduct }, { "password", strPassword } });
        }

        /// <summary>Stores the user's secret question and answer at the SSO server for the application.</summary>
        public static SSOResponse SetSecretQuestionAnswer(string strUserId, string strAppId, string strProduct, int iQuestionId, string strAnswer, string strHost)
        {
            return Call(strHost, new NameValueCollection { { "op", "SetSecretQuestionAnswer" }, { "user", strUserId }, { "app", strAppId },
                { "product", strProduct }, { "question", iQuestionId.ToString() }, { "answer", strAnswer } });
        }

        private static SSOResponse Call(string strHost, NameValueCollection fields)
        {
            using (WebClient client = new WebClient())
            {
                string strAnswer = Encoding.UTF8.GetString(client.UploadValues("http://" + strHost + "/stubs/SSO.ashx", fields));
                int iBar = strAnswer.IndexOf('|');
                return new SSOResponse { ResponseStatus = strAnswer.Substring(0, iBar) == "1", ResponseMessage = strAnswer.Substring(iBar + 1) };
            }
        }
    }
}
