/*
 * Sends a text request either to a REST gateway or to a message queue and returns 0 for success or
 * 1 for failure. CommonMethods.IsRestCall decides the route from the path. The REST route posts
 * through GatewayManager and inspects the parsed reply. The queue route ASCII-encodes the request,
 * optionally compresses it, and writes it with an OrdrEQueuewriter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using FT.GenericBL;
using NetNetSL.Common;
using SLDataContracts.GenericBL;

using MSMQHandler;
using System.Configuration;
using System.Net.Mail;
using System.Security.Cryptography;
using FT.TradingBL;

namespace WEBBL
{
   public class QueueHandler
    {
        /// <summary>
        /// Returns 1 only on the REST route, when the send reports failure or the reply marks an
        /// error; any exception is rethrown instead of returned.
        /// </summary>
        public static int WriteRequestToQueue(string request, string msmqPath)
        {
            int result = 0;
            try
            {
                string result1 = string.Empty;
                Dictionary<string, string> jsonContent = new Dictionary<string, string>();
                if (CommonMethods.IsRestCall(msmqPath)) //Check if request is through Rest API and OC is configured
                {
                    bool restCall = GatewayManager.SendRequesToOCRestAPI(msmqPath, request, out result1);
                    jsonContent = CommonMethods.FormatOCRestResponse(result1);
                    //Validate Rest Response
                    if (jsonContent.ContainsKey("64") == true)
                    {
                        // A reply whose field "64" equals "603" is logged and counted as a failure
                        // even when the send itself reported success.
                        if (CommonMethods.FindDictionaryVal(jsonContent, "64") == "603")
                        {
                            restCall = false;
                            ErrorLog.WriteLog("GatewayManager", "WriteRequestToQueueforLoginLogout", "OC Rest API Order ERROR : " + result1);
                        }
                    }
                    //END
                    if (restCall)
                        result = 0;
                    else
                        result = 1;
                }
                else
                {
                    byte[] data = new byte[request.Length];
                    // Encoding.ASCII turns any character outside ASCII into '?', so such text is
                    // not sent as written.
                    data = System.Text.Encoding.ASCII.GetBytes(request);

                    if (ConfigurationSettings.AppSettings["MSMQLogEnabled"] == "ON")
                        ErrorLog.WriteLog("GatewayManager", "WriteRequestToQueueforLoginLogout", "About to Write in " + msmqPath);
                    OrdrEQueuewriter objOQW = new OrdrEQueuewriter(msmqPath, MSMQHandler.MessageFormat.Byte, 0);
                    // Like the logging switch, compression acts only on the exact value "ON".
                    if (ConfigManager.MSMQ_COMPRESSION_ENABLED == "ON")
                    {
                        byte[] dataCompress = new byte[data.Length];
                        dataCompress = CompressionObject.GetDataToSend(data, null, 1);
                        objOQW.WriteMessage(dataCompress);
                    }
                    else
                    {
                        objOQW.WriteMessage(data);
                    }
                    // Success here just means WriteMessage returned without throwing.
                    result = 0;
                    if (ConfigurationSettings.AppSettings["MSMQLogEnabled"] == "ON")
                        ErrorLog.WriteLog("GatewayManager", "WriteRequestToQueueforLoginLogout", "Data Write in Queue --> " + request + " status of write " + result);
                }
            }
            catch (Exception)
            {
                result = 1;
                throw;
            }
            return result;
        }
    }
}
