using System;
using System.Linq;
using System.Web;
using System.IO;
namespace WEBBL
{
    /// <summary>
    /// Static logger writing one CSV file per day per kind, appending on each call; every write
    /// opens and closes its own StreamWriter.
    /// </summary>
    public class ErrorLogInfo
    {
        #region Global Declaration
        static  string FolderPath;
        static  string ErrorFolderPath;
        [ThreadStatic]
        static StreamWriter sw;
        //Seperator for Info log data
        const char C_S_Alpha = 'à';    // Used to seperate data 
        #endregion

        /// <summary>
        /// Runs once on first use and needs HttpContext.Current; outside a request it throws, the
        /// catch swallows it, the paths stay null and every later write fails silently.
        /// </summary>
        static ErrorLogInfo()
        {
           
            try
            {
                FolderPath = HttpContext.Current.Server.MapPath("~/Logs/InfoLog");
                ErrorFolderPath = HttpContext.Current.Server.MapPath("~/Logs/ErrorLog");
                if (!System.IO.Directory.Exists(FolderPath))
                {
                    System.IO.Directory.CreateDirectory(FolderPath);
                }
                // Each path gets a trailing backslash so a file name can be concatenated straight
                // on.
                if(!FolderPath.EndsWith("\\"))
                {
                    FolderPath += "\\";
                }
                if (!System.IO.Directory.Exists(ErrorFolderPath))
                {
                    System.IO.Directory.CreateDirectory(ErrorFolderPath);
                }
                if (!ErrorFolderPath.EndsWith("\\"))
                {
                    ErrorFolderPath += "\\";
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// to write msg queue data into log file.
        /// </summary>
        /// <param name="message">data to write in log file</param>
        public static void WriteInfoLog(string message)
        {
            try
            {
                // The file name carries the date as yyyyMMdd, so a new file starts each day; the
                // true argument appends rather than overwrites.
                sw = new StreamWriter(FolderPath + "InfoLog" + DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + ".csv", true);
                // One message can carry several records split on the separator character; each
                // non-blank record becomes its own timestamped row.
                foreach (string strMsg in message.Split(C_S_Alpha).ToList())
                {
                    if (strMsg.Trim().Length > 0)
                    {
                        sw.WriteLine(DateTime.Now.ToString() + "," + strMsg.ToString());                        
                    }
                }
                sw.Close();
            }
            catch (Exception)
            {
                //Ignore As the error may be file didn't got created or any another.
            }
        }

        /// <summary>
        /// to write error data into log file.
        /// </summary>
        /// <param name="strPageName">page name to write in log file</param>
        /// <param name="strFunctionName">function name to write in log file</param>
        /// <param name="ex">exception to write in log file</param>
        public static void WriteWCFErrorLog(string strPageName, string strFunctionName, Exception ex)
        {
            try
            {
                sw = new StreamWriter(ErrorFolderPath + "WCFLog" + DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + ".csv", true);
                // Commas in the stack trace and exception text become '#' so the row keeps its CSV
                // column count; a null StackTrace is written as an empty column.
                sw.WriteLine(DateTime.Now.ToString() + ",PageName: " + strPageName + ",Function: " + strFunctionName + "," + (ex.StackTrace ?? string.Empty).Replace(',', '#') + "," + ex.ToString().Replace(',', '#'));
                sw.Close();
            }
            catch (Exception)
            {
                //Ignore As the error may be file didn't got created or any another.
            }
        }

        /// <summary>
        /// to write error data into log file.
        /// </summary>
        /// <param name="message">data to write in log file</param>
        public static void WriteExceptionLog(string message)
        {
            try
            {
                sw = new StreamWriter(ErrorFolderPath + "ErrorLog" + DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + ".csv", true);
                // Unlike WriteInfoLog, rows are written without a timestamp column.
                foreach (string strMsg in message.Split(C_S_Alpha).ToList())
                {
                    if (strMsg.Trim().Length > 0)
                    {
                        sw.WriteLine(strMsg.ToString());
                    }
                    
                }
                sw.Close();
            }
            catch (Exception)
            {
                //Ignore As the error may be file didn't got created or any another.
            }
        }


        
        /// <summary>
        /// to write error/information data into log file.
        /// </summary>
        internal static void LogError(string strMessage, string strFnName, string strPageName, string strFlag)
        {
            try
            {
                // Only the flag "E" goes to the error log; any other value, including null, goes
                // to the info log.
                if (strFlag == "E")
                {
                    sw = new StreamWriter(ErrorFolderPath + "ErrorLog" + DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + ".csv", true);
                  
                }
                else
                {
                    sw = new StreamWriter(FolderPath + "InfoLog" + DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + ".csv", true);
                 
                }
                // A null message throws on Replace and nothing is written.
                sw.WriteLine(DateTime.Now.ToString() + ",PageName: " + strPageName + ",Function: " + strFnName + "," + strMessage.Replace(',', '#'));
                sw.Close();
            }
            catch (Exception)
            {
                //Ignore As the error may be file didn't got created or any another.
            }
        }
    }
}
