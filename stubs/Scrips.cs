// Stand-in for names of the maker's libraries that WEBBL's files use: DataFetcher.16.cs imports only
// FT.Constant (and the aliases GBL and TBL), yet names Scrip, Constants and VendorAdaptor unqualified.
// Scrip and Constants are the trading library's Scrip and FT.Constant's Constants, seen from inside
// namespace WEBBL; the settings of FT.GenericBL, its Constants tags and the market-watch process
// (MWProcess, reference rates from tbl_ReferenceRates) are here too.
// Tag numbers: where src writes the same field as a literal, that literal is used (5015 template,
// 67 user id, 396 group); sLocalLanguage (5216) follows the numbering of FT.Constant.GenericTags.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WEBBL
{
    /// <summary>The trading library's Scrip under the name WEBBL's files use without a using of FT.TradingBL.</summary>
    public class Scrip : FT.TradingBL.Scrip
    {
    }

    /// <summary>FT.Constant's Constants, so that the name stays one type where FT.GenericBL (with its own Constants) is imported too.</summary>
    public class Constants : FT.Constant.Constants
    {
    }
}

namespace FT.Constant
{
    public static class VendorAdaptor
    {
        /// <summary>Fields of a vendor's request: the template (tag 5015, as src writes it elsewhere) and the client's culture.</summary>
        public enum VendorColumn
        {
            pVersionId = 5015,
            sLocalLanguage = 5216
        }
    }
}

namespace FT.GenericBL
{
    /// <summary>Tags of the user and the branch (group): 67 and 396, as src writes them (ChangePTN, the login).</summary>
    public static class Constants
    {
        public const int USERID = 67;
        public const int BRANCH = 396;
    }

    public static class ConfigParams
    {
        public static string PRODUCTS_ALLOWED { get { return Settings.Get("PRODUCTS_ALLOWED"); } }
    }
}

namespace FT.TradingBL
{
    /// <summary>The market watch's requests and figures.</summary>
    public static class MWProcess
    {
        /// <summary>Tag of the scrip list "segment$token#segment$token" (as in a save-profile request).</summary>
        private const int ScripListTag = 306;

        /// <summary>The scrips of a request, "segment$token" entries joined by '#'.</summary>
        public static string ProcessRequestString(string strRequest)
        {
            return strRequest.Split('|').Where(x => x.StartsWith(ScripListTag + "=")).Select(x => x.Substring(x.IndexOf('=') + 1)).LastOrDefault() ?? string.Empty;
        }

        /// <summary>The reference rate (sSymbol, nReferenceRate) of each scrip of the list.</summary>
        public static DataSet GetReferenceRateDataSet(string strScrips, string strOMConString)
        {
            DataSet ds = new DataSet();
            DataTable dt = null;
            Database database = DatabaseFactory.CreateDatabase(strOMConString, true);
            foreach (string strScrip in strScrips.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] arrScrip = strScrip.Split('$');
                DataTable dtRate = database.ExecuteDataSet("stp_GetReferenceRate", Convert.ToInt32(arrScrip[0]), Convert.ToInt32(arrScrip[1])).Tables[0];
                if (dt == null)
                {
                    dt = dtRate.Clone();
                }
                dt.Merge(dtRate);
            }
            ds.Tables.Add(dt ?? Db.FirstTable(database.ExecuteDataSet("stp_GetReferenceRate", -1, -1)));
            return ds;
        }
    }
}
