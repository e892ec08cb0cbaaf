using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FT.GenericBL;
using System.Configuration;
using System.Web;
using System.IO;

namespace WEBBL
{
    public static class GenericMethods
    {
        /// <summary>
        /// Get message unique identifier
        /// </summary>
        public static int GetMessageCode(string strData)
        {
            int iCode ;
            try
            {   
                // Splits the pipe-delimited message into "tag=value" fields.
                string[] strQueue = strData.Split("|".ToCharArray());
                iCode = 64;
                // The code is the value under tag 64; a missing tag yields an empty string, which
                // Convert.ToInt32 rejects with a FormatException.
                iCode = Convert.ToInt32(FindValue(strQueue, iCode.ToString()));
            }

            catch(Exception)
            {
                throw;
               
            }
            return iCode;
        }

        /// <summary>
        /// Loop through the array of tags and returns the value of the last matching tag.
        /// If tag is not available returns empty string.
        /// </summary>
        /// <param name="strArr">String Array</param>
        /// <param name="strValue">Tag to look for</param>
        /// <returns>Returns value for given tag</returns>
        public static string FindValue(string[] strArr, string strValue)
        {
            try
            {
                string strReturn = string.Empty;

                if (strArr != null && strArr.Length > 0)
                {
                    char[] cArray = "=".ToCharArray();
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        if (strArr[i].Trim().Length > 0)
                        {
                            string[] strTemp = strArr[i].Split(cArray);

                            if (strTemp.Length > 1 && strTemp[0] == strValue)
                            {
                                strReturn = strArr[i].Substring(strArr[i].IndexOf("=") + 1);
                            }

                        }
                    }
                }
                return strReturn;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// This Method for Setting Message length in properties.
        /// </summary>
        /// <param name="strData"> Request Message</param>
        public static StringBuilder SetMessageLength(StringBuilder strData)
        {
            try
            {
                int iLength = strData.Length;
                string strTemp = iLength.ToString();
                iLength = iLength + strTemp.Length - 1;
                string strWorking = strData.ToString();

                StringBuilder sbData = new StringBuilder();
                int iFirstLength = strWorking.IndexOf("#");
                sbData.Append(strWorking.Substring(0, iFirstLength))
                .Append(iLength).Append(strWorking.Substring(iFirstLength + 1));

                return sbData;
            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// To Find Value from Dictionary
        /// </summary>
        public static string FindDictionaryVal(this Dictionary<string,string>objDictionary, string strValue)
        {
            try
            {
                string strReturn = string.Empty;
                if (objDictionary.ContainsKey(strValue))
                    strReturn = objDictionary[strValue];
                return strReturn;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// To Find Value from Dictionary
        /// </summary>
        public static object FindDictionaryVal(Dictionary<string, object> objDictionary, string strValue)
        {
            try
            {
                object objReturn = null;
                if (objDictionary.ContainsKey(strValue))
                    objReturn = objDictionary[strValue];
                return objReturn;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// To Get Service Instruction Template Object
        /// </summary>
        public static SITemplate GetSITemplateObject(string strSITemplateId)
        {
            try
            {
                //Check in cache  
                Dictionary<string, object> objDictionary = new Dictionary<string, object>();
                SITemplate objSITemplate = null;
                // The cached dictionary is shared by every request, so callers must not change it.
                if (HttpRuntime.Cache["TemplateMaster"] != null)
                {
                    objDictionary = (Dictionary<string, object>)HttpRuntime.Cache["TemplateMaster"];
                }
                else
                {
                    objDictionary = SITemplate.GetTemplate();
                    // Cache.Add leaves an existing entry as is, so two requests that both miss the
                    // cache keep the first stored copy. It expires
                    // ConfigManager.TEMPLATEMASTER_CACHETIME minutes after insertion, with no
                    // sliding expiration.
                    HttpContext.Current.Cache.Add("TemplateMaster", objDictionary, null, System.DateTime.Now.AddMinutes(ConfigManager.TEMPLATEMASTER_CACHETIME), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);

                }
                // An unknown id returns null rather than throwing; a value that is not an
                // SITemplate makes the cast throw.
                if (objDictionary.Count > 0)
                {
                    objSITemplate = (SITemplate)WEBBL.GenericMethods.FindDictionaryVal(objDictionary, strSITemplateId);
                }

                return objSITemplate;

            }
            catch (Exception)
            {
               
                throw;
            }
        }

        /// <summary>
        /// Format string to Comma seperation
        /// </summary>
        public static string FormatStringinInQueryFormat(string strValue)
        {
            string[] strQueue = strValue.Split(',');
            StringBuilder strTemp = new StringBuilder();

            foreach (string str in strQueue)
            {
                strTemp.Append( "'" + str.Replace("'", "''") + "'");
                strTemp.Append(",");
            }

            if (strTemp.ToString().EndsWith(","))
            {
                strTemp.Remove(strTemp.Length - 1, 1);
            }

            return strTemp.ToString();
        }

        /// <summary>
        /// Inflates a base64 text of zlib-compressed UTF-8.
        /// </summary>
        public static string UnCompress(string strCompressed)
        {
            using (Stream input = new NZlib.Streams.InflaterInputStream(new MemoryStream(Convert.FromBase64String(strCompressed))))
            using (StreamReader reader = new StreamReader(input, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// A password or PTN in the form it is stored in (its UTF-8 bytes as hex).
        /// </summary>
        public static string EncryptPassword(string strPassword)
        {
            return FT.TradingBL.CommonMethods.ConvertToHexStr(strPassword);
        }

        /// <summary>
        /// The disclaimers of an id (the payment gateway's), as the generic library reads them.
        /// </summary>
        public static System.Data.DataTable GetDisclaimerDetails(string strDisclaimerId)
        {
            return FT.GenericBL.GenericMethods.GetDisclaimerDetails(strDisclaimerId);
        }
    }


}
