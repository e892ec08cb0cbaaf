/*
 * Calls external VAS endpoints over HTTP and wraps each outcome in a WebGenericResponse for the
 * caller. Every method reads its inputs from a string dictionary, sends one request with
 * HttpWebRequest, reads the whole body in 4096-byte chunks, and sets ResponseStatus from what came
 * back. Two of them POST a JSON body built with JavaScriptSerializer, and one issues a plain GET
 * to a caller-supplied URL. Any exception, such as a missing dictionary key, a network error or a
 * non-success HTTP status, is logged and turned into a false ResponseStatus rather than being
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using NetNetSL;
using FT.GenericBL;
using FT.UserBL;
using FT.TradingBL;
using FT.PGBL;
using FT.eBuzzBL;
using System.Web.Script.Serialization;

namespace WEBBL
{
    public partial class DataFetcher
    {
        public static string ManagerVersion = "";
        /// <summary>
        /// Static, so one dictionary is shared by every request handled in the process.
        /// </summary>
        private static Dictionary<string, string> dSettlementType = new Dictionary<string, string>();

        /// <summary>
        /// Read once from appSettings when the class is first initialised, not on each call.
        /// </summary>
        private static string strSecondLevelAuthURL = System.Web.Configuration.WebConfigurationManager.AppSettings["SecondLevelAuth.Service"];


        /// <summary>
        /// Posts token, userRefId and applicationToken to the two-way auth URL. A non-empty reply
        /// body counts as success and is returned raw in ResponseObject.
        /// </summary>
        public static WebGenericResponse VASTwoWayAuth(Dictionary<string, string> dctRequest)
        {
            WebGenericResponse webResp = new WebGenericResponse();
            try
            {
                var httpProxy = default(System.Net.WebProxy);
                string result = string.Empty;
                // A malformed configured URL makes the Uri constructor throw, and the catch below
                // handles it.
                var request = (HttpWebRequest)WebRequest.Create(new Uri(ConfigManager.VAS_TWOWAYAUTH_URL));
                request.Method = "POST";
                request.ContentType = "application/json";
                if (httpProxy != null)
                {
                    request.Proxy = httpProxy;
                }
                clsVASTwoWayAuth objRequest = new clsVASTwoWayAuth();
                // All three keys must be present. A missing one throws KeyNotFoundException, and
                // the method then returns status false with "Vas TwoWayAuth Failed!".
                objRequest.token = dctRequest["token"].ToString();
                objRequest.userRefId = dctRequest["userRefId"].ToString();
                objRequest.applicationToken = dctRequest["applicationToken"].ToString();

                ErrorLogInfo.WriteInfoLog("Two Way Auth URL :" + ConfigManager.VAS_TWOWAYAUTH_URL + "  ,UserRefId: " + objRequest.userRefId);

                // ContentLength is taken from the UTF-8 byte count, not the string length, and
                // must be set before GetRequestStream is called.
                byte[] postbytes = System.Text.Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(objRequest));
                request.ContentLength = postbytes.Length;
                request.AllowAutoRedirect = true;
                Stream RequestStream = request.GetRequestStream();
                RequestStream.Write(postbytes, 0, postbytes.Length);
                RequestStream.Close();

                HttpWebResponse response = default(HttpWebResponse);
                // HttpWebRequest throws WebException for 4xx/5xx statuses, so such replies reach
                // the catch block instead of the length check below.
                response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                BinaryReader reader = new BinaryReader(stream);
                // ReadBytes returns an empty array only at end of stream. A 10000-byte body is
                // read as 4096, 4096 and 1808 bytes, then 0 ends the loop, and each chunk is
                // decoded and appended separately.
                while (true)
                {
                    var data = reader.ReadBytes(4096);
                    if (data.Length == 0)
                    {
                        break;
                    }
                    result += Encoding.ASCII.GetString(data);
                }
                reader.Close();
                response.Close();
                ErrorLogInfo.WriteInfoLog("VAS TWOWAYAUTH Request" + result);
                // Only the length is checked. Any non-empty body, whatever it contains, is treated
                // as success.
                if (result.Length > 0)
                {
                    webResp.ResponseObject = result;
                    webResp.ResponseStatus = true;
                }
                else
                {
                    webResp.ResponseStatus = false;
                    webResp.ResponseCode = 0;
                }
            }
            catch (Exception ex)
            {
                webResp.ResponseStatus = false;
                webResp.ResponseString = "Vas TwoWayAuth Failed!";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "TwoWayAuth", ex);
            }

            // Clearing ResponseString on success means only failed calls carry a message.
            if (webResp.ResponseStatus)
            {
                webResp.ResponseString = string.Empty;
            }
            return webResp;
        }


        /// <summary>
        /// GETs whatever URL the caller passes under "sTWOWayResponseURL" and returns the non-empty
        /// body as ResponseObject.
        /// </summary>
        public static WebGenericResponse VASResponseURL(Dictionary<string, string> dctRequest)
        {
            WebGenericResponse webResp = new WebGenericResponse();
            try
            {
                var httpProxy = default(System.Net.WebProxy);
                string result = string.Empty;
                var request = (HttpWebRequest)WebRequest.Create(new Uri(dctRequest["sTWOWayResponseURL"].ToString()));
                request.Method = "GET";
                request.ContentType = "application/json";
                if (httpProxy != null)
                {
                    request.Proxy = httpProxy;
                }

                // No request body is written, so the response is fetched directly.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                Stream stream = response.GetResponseStream();
                BinaryReader reader = new BinaryReader(stream);
                while (true)
                {
                    var data = reader.ReadBytes(4096);
                    if (data.Length == 0)
                    {
                        break;
                    }
                    result += Encoding.ASCII.GetString(data);
                }
                reader.Close();
                response.Close();
                if (result.Length > 0)
                {
                    webResp.ResponseObject = result;
                    webResp.ResponseStatus = true;
                }
                else
                {
                    webResp.ResponseStatus = false;
                    webResp.ResponseCode = 0;
                }
            }
            catch (Exception ex)
            {
                webResp.ResponseStatus = false;
                // This single message covers every failure, including a missing key, a bad URL, an
                // HTTP error status or a network fault.
                webResp.ResponseString = "Call Back URL Not Found For This Product";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "TwoWayAuthResponse", ex);
            }

            if (webResp.ResponseStatus)
            {
                webResp.ResponseString = string.Empty;
            }
            return webResp;
        }

        /// <summary>
        /// Builds a registration payload from the trading user's profile, posts it to the VAS
        /// register URL, and succeeds only when the JSON reply has success set to true.
        /// </summary>
        public static WebGenericResponse CreateVASUserRegistration(Dictionary<string, string> dctRequest)
        {
            WebGenericResponse webResp = new WebGenericResponse();
            try
            {
                var httpProxy = default(System.Net.WebProxy);
                string result = string.Empty;

                // "OCToken", "authorization", "UserID", "GroupID" and "SITemplateId" must all be
                // present, or the call fails through the catch block.
                string OCToken = dctRequest["OCToken"].ToString();

                string authorization = dctRequest["authorization"].ToString();

                string userid = dctRequest["UserID"].ToString() == null ? "" : dctRequest["UserID"].ToString();
                string groupid = dctRequest["GroupID"].ToString() == null ? "" : dctRequest["GroupID"].ToString();
                SITemplate objSIT = GenericMethods.GetSITemplateObject(dctRequest["SITemplateId"].ToString());

                Uri uri = new Uri(ConfigManager.VAS_USER_REGISTER_URL);

                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/json";
                if (httpProxy != null)
                {
                    request.Proxy = httpProxy;
                }


                // The user is loaded from the user and group ids, and its fields supply name,
                // mobile, email and PAN for the payload.
                User user = new User(userid, groupid);

                clsVASUserRegistration objRequest = new clsVASUserRegistration();
                objRequest.sAuthId = authorization;
                objRequest.sTradingUserId = user.UserId;
                // The name is first and last name joined by a single space.
                objRequest.sName = user.FirstName + " " + user.LastName;
                // Mobile number and email pass through GenericMethods.UnCompress before being
                // sent.
                objRequest.sMobileNo = GenericMethods.UnCompress(user.MobileNo);
                objRequest.sEmail = GenericMethods.UnCompress(user.EMailId);
                objRequest.sPancard = user.PANNo;
                // The OCToken value is forwarded as the session field.
                objRequest.sSession = OCToken;

                ErrorLogInfo.WriteInfoLog("VAS User register Request URL " + uri + " ,UserId :" + objRequest.sTradingUserId);

                byte[] postbytes = System.Text.Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(objRequest));
                request.ContentLength = postbytes.Length;
                request.AllowAutoRedirect = true;
                Stream RequestStream = request.GetRequestStream();
                RequestStream.Write(postbytes, 0, postbytes.Length);
                RequestStream.Close();

                HttpWebResponse response = default(HttpWebResponse);
                response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                BinaryReader reader = new BinaryReader(stream);
                while (true)
                {
                    var data = reader.ReadBytes(4096);
                    if (data.Length == 0)
                    {
                        break;
                    }
                    result += Encoding.ASCII.GetString(data);
                }
                reader.Close();
                response.Close();
                ErrorLogInfo.WriteInfoLog("VAS User register strResponse" + result);
                // A body that is not a JSON object makes Parse throw. The method then returns
                // status false with an empty ResponseString.
                dynamic resultObject = Newtonsoft.Json.Linq.JObject.Parse(result);

                // Only a true success flag sets ResponseStatus. Other replies are logged above but
                // not returned in ResponseObject.
                if (resultObject.success == true)
                {
                    webResp.ResponseObject = result;
                    webResp.ResponseStatus = true;
                }
                else
                {
                    webResp.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                // Failures here carry an empty message, so callers must rely on ResponseStatus.
                webResp.ResponseStatus = false;
                webResp.ResponseString = "";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "CreateVASUserRegistration", ex);
            }
            return webResp;
        }

    }
}
