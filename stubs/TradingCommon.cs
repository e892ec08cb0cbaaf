// Stand-in for the maker's FT.TradingBL helpers: code-to-text lookups read once from the lookups
// table (stp_GetLookups), price and date formatting, scrips, reports and alert messages.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public static class CommonMethods
    {
        private static Dictionary<string, string> dcLookups;

        /// <summary>Product types by OLD_NAME, NEW_NAME and INSTRUMENT; filled by WEBBL at login.</summary>
        public static DataTable ProductTypeNameMaping { get; set; }

        /// <summary>The text of a code of one kind (SEGMENT, EXCHANGE, ORDERTYPE ...); the code itself when none is stored.</summary>
        private static string Lookup(string strKind, string strCode)
        {
            if (dcLookups == null)
            {
                Dictionary<string, string> dcLoaded = new Dictionary<string, string>();
                foreach (DataRow dr in Db.Admin.ExecuteDataSet("stp_GetLookups").Tables[0].Rows)
                {
                    dcLoaded[dr["sKind"] + "|" + dr["sCode"]] = Convert.ToString(dr["sText"]);
                }
                dcLookups = dcLoaded;
            }
            string strText;
            return dcLookups.TryGetValue(strKind + "|" + strCode, out strText) ? strText : strCode;
        }

        public static int ConvertFromMappedSegmentIdToNormal(int iMappedSegmentId)
        {
            return Convert.ToInt32(Lookup("SEGMENT", iMappedSegmentId.ToString()));
        }

        public static int GetMappedMarketSegmentId(int iSegmentId)
        {
            return Convert.ToInt32(Lookup("MAPPEDSEGMENT", iSegmentId.ToString()));
        }

        public static string GetExchangeName(int iSegmentId)
        {
            return Lookup("EXCHANGE", iSegmentId.ToString());
        }

        public static string GetOrderType(string strOrderType, int iSegmentId)
        {
            return Lookup("ORDERTYPE", strOrderType);
        }

        public static string GetOrderStatus(string strStatus)
        {
            return Lookup("ORDERSTATUS", strStatus);
        }

        public static string GetProductType(string strProductType, int iSegmentId, string strManagerVersion)
        {
            return Lookup("PRODUCTTYPE", strProductType);
        }

        public static string GetValdDesc(int iSegmentId, int iValidity)
        {
            return Lookup("VALIDITY", iValidity.ToString());
        }

        public static string GetAlertParamString(int iParam)
        {
            return Lookup("ALERTPARAM", iParam.ToString());
        }

        public static string GetOperatorString(int iOperator)
        {
            return Lookup("OPERATOR", iOperator.ToString());
        }

        /// <summary>Each character's code as two hex digits, the form passwords are stored in.</summary>
        public static string ConvertToHexStr(string strValue)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(strValue ?? string.Empty))
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public static string GetUserPasswordFromDb(string strUserCode, string strOCConnString)
        {
            return Convert.ToString(DatabaseFactory.CreateDatabase(strOCConnString, true).ExecuteScalar("stp_GetUserPassword", strUserCode));
        }

        public static XmlAttribute CreateXmlAttribute(XmlDocument xmlDoc, string strName, string strValue)
        {
            XmlAttribute attribute = xmlDoc.CreateAttribute(strName);
            attribute.Value = strValue;
            return attribute;
        }

        /// <summary>Exchange times are seconds since 1 January 1980.</summary>
        public static string FormatDate(double dblSeconds, string strFormat)
        {
            return new DateTime(1980, 1, 1).AddSeconds(dblSeconds).ToString(strFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>Prices travel as whole numbers of the decimal locator (100 when none is given).</summary>
        public static string GetFormattedPrice(string strPrice, int iSegmentId, string strDecimalLocator, string strReserved)
        {
            double dblLocator = string.IsNullOrEmpty(strDecimalLocator) || strDecimalLocator == "0" ? 100 : Convert.ToDouble(strDecimalLocator);
            return (Convert.ToDouble(strPrice) / dblLocator).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Currency segments (13, 38) show four decimals, the others two.</summary>
        public static string GetPriceFormatter(string strDecimalLocator, int iSegmentId)
        {
            return iSegmentId == 13 || iSegmentId == 38 ? "0.0000" : "0.00";
        }

        public static string FormatScripDesc(Scrip objScrip)
        {
            StringBuilder sb = new StringBuilder(objScrip.Symbol.Trim());
            foreach (string strPart in new[] { objScrip.Series, objScrip.InstrumentName, objScrip.ExpiryDate, objScrip.StrikePrice, objScrip.OptionType })
            {
                if (!string.IsNullOrEmpty(strPart) && strPart.Trim() != "0" && strPart.Trim() != "-1")
                {
                    sb.Append(' ').Append(strPart.Trim());
                }
            }
            return sb.ToString();
        }

        /// <summary>The OC server's clock as "yyyy|MM|dd|HH|mm|ss" in the first cell.</summary>
        public static DataSet GetOCDateTime(string strOCProfileDBConString, string strUserCode)
        {
            return DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetOCDateTime", strUserCode);
        }

        /// <summary>Seconds between the manager's and the OC server's clocks, in column sClo2.</summary>
        public static DataSet GetMangerOCDiff(string strOCProfileDBConString, string strUserCode)
        {
            return DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetManagerOCDiff", strUserCode);
        }

        public static DataTable GetNetNetColumns()
        {
            return Db.Admin.ExecuteDataSet("stp_GetNetNetColumns").Tables[0];
        }
    }

    public class Scrip
    {
        public int MarketSegmentId { get; set; }
        public int TokenNo { get; set; }
        public string InstrumentName { get; set; }
        public string Symbol { get; set; }
        public string Series { get; set; }
        public string ExpiryDate { get; set; }
        public string StrikePrice { get; set; }
        public string OptionType { get; set; }
        public string DecimalLocator { get; set; }

        public static int GetBannedScripStatus(string strOMConString, int iSegmentId, int iToken)
        {
            return Convert.ToInt32(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_GetBannedScripStatus", iSegmentId, iToken));
        }

        /// <summary>The GSM row of a scrip as column name to value, with sData "1" when there is one.</summary>
        public static Dictionary<string, string> GetGSMInfo(string strTemplateId, int iSegmentId, int iToken)
        {
            Dictionary<string, string> dcInfo = new Dictionary<string, string> { { "sData", "0" } };
            DataRow dr = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetGSMInfo", iSegmentId, iToken));
            if (dr != null)
            {
                dcInfo["sData"] = "1";
                foreach (DataColumn dc in dr.Table.Columns)
                {
                    dcInfo[dc.ColumnName] = Convert.ToString(dr[dc]);
                }
            }
            return dcInfo;
        }
    }

    public static class Reports
    {
        public static DataSet GetGTDOrderDetailBook(string strOMConString, string strDealerCode, string strDate, int iPageNo, int iPageSize)
        {
            return DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetGTDOrderDetailBook", strDealerCode, strDate, iPageNo, iPageSize);
        }

        public static DataSet GetTradeBook(string strProfileConString, string strTransactionConString, string strClientCode, int iSegmentId,
            int iDataGroup, string strScripName, string strDealerCode, bool blIsMap, string strInstrumentType, string strBranch,
            string strChartStatus, int iBackOffice, string strGroup, bool blIsWeb, bool blTradesOnly, bool blExecutedOnly)
        {
            return DatabaseFactory.CreateDatabase(strTransactionConString, true).ExecuteDataSet("stp_GetTradeBook", strClientCode, iSegmentId,
                iDataGroup, strScripName, strDealerCode, strInstrumentType, iBackOffice, blTradesOnly, blExecutedOnly);
        }
    }

    public static class InteropConfiguration
    {
        public static DataTable getInteropDetails(string strTemplateId)
        {
            return Db.Admin.ExecuteDataSet("stp_GetInteropDetails", strTemplateId).Tables[0];
        }
    }
}
