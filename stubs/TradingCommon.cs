// Stand-in for the maker's FT.TradingBL helpers: code-to-text lookups read once from the lookups
// table (stp_GetLookups), price and date formatting, scrips, reports and alert messages.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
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
            return DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetOCManagerDiff", strUserCode);
        }

        public static DataTable GetNetNetColumns()
        {
            return Db.Admin.ExecuteDataSet("stp_GetNetNetColumns").Tables[0];
        }

        /// <summary>A password the client sent: base64 RSA ciphertext under the public half of RSA_PRIVATE_KEY.</summary>
        public static string Decryption(string strEncrypted, int iKeySize)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(iKeySize))
            {
                rsa.FromXmlString(ConfigManager.RSA_PRIVATE_KEY);
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(strEncrypted), false));
            }
        }

        /// <summary>Text the client encrypted with the client protocol's key: base64(IV + AES-CBC ciphertext) under AES_KEY.</summary>
        public static string Decrypting(string strEncrypted)
        {
            byte[] arrData = Convert.FromBase64String(strEncrypted);
            using (Aes aes = ClientAes())
            {
                byte[] arrIV = new byte[aes.BlockSize / 8];
                Array.Copy(arrData, arrIV, arrIV.Length);
                aes.IV = arrIV;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(arrData, arrIV.Length, arrData.Length - arrIV.Length));
            }
        }

        /// <summary>A second-level-authentication answer for the client, in the scheme Decrypting reads.</summary>
        public static string Encryption2FA(string strPlain, int iKeySize)
        {
            using (Aes aes = ClientAes())
            {
                byte[] arrPlain = Encoding.UTF8.GetBytes(strPlain);
                byte[] arrCipher = aes.CreateEncryptor().TransformFinalBlock(arrPlain, 0, arrPlain.Length);
                byte[] arrData = new byte[aes.IV.Length + arrCipher.Length];
                aes.IV.CopyTo(arrData, 0);
                arrCipher.CopyTo(arrData, aes.IV.Length);
                return Convert.ToBase64String(arrData);
            }
        }

        private static Aes ClientAes()
        {
            Aes aes = Aes.Create();
            aes.Key = Convert.FromBase64String(System.Configuration.ConfigurationManager.AppSettings["AES_KEY"]);
            return aes;
        }

        /// <summary>The auction status of each segment (stp_GetAllAuctionStatus).</summary>
        public static DataTable GetAllAuctionStatusForHTML(string strOFConString, string strRequestorIP)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetAllAuctionStatus"));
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

        /// <summary>"segment|token|symbol|series|instrument" of each scrip with the ISIN (and for-one code, unless empty), joined by '$'.</summary>
        public static string GetScripDetailsForPMS(string strTemplateId, string strISIN, string strForOneCode)
        {
            List<string> lstScrips = new List<string>();
            foreach (DataRow dr in Db.Admin.ExecuteDataSet("stp_GetScripDetailsForPMS", strISIN, strForOneCode).Tables[0].Rows)
            {
                lstScrips.Add(string.Join("|", dr.ItemArray));
            }
            return string.Join("$", lstScrips);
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

        /// <summary>Fields of a scrip look-up request: the symbol, its exchange and instrument, the expiry ("eToken", as the
        /// contract list names it; an option is pinned by expiry, call/put and strike), call/put and strike. Numbers as src
        /// writes them in ValidateOrderScript (1 exchange, 29 scrip, 32 instrument, 33 expiry, 34 strike, 35 option type).</summary>
        public enum ScripParams
        {
            Exchange = 1,
            sScripCode = 29,
            Instrument = 32,
            eToken = 33,
            StrikePrice = 34,
            CallOption = 35
        }

        /// <summary>The expiries of a symbol's contracts, then their option types: "expiry$expiry|CE$PE".</summary>
        public static string GetScripExpDateAndOptionType(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange)
        {
            DataSet ds = Db.Admin.ExecuteDataSet("stp_GetScripExpDateAndOptionType", strSymbol, strInstrument, strExchange);
            return JoinColumn(ds.Tables[0]) + "|" + JoinColumn(ds.Tables[1]);
        }

        /// <summary>The strike prices of a symbol's contracts of one expiry, joined by '$'.</summary>
        public static string GetScripStrikePrice(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange, string strExpiry)
        {
            return JoinColumn(Db.Admin.ExecuteDataSet("stp_GetScripStrikePrice", strSymbol, strInstrument, strExchange, strExpiry).Tables[0]);
        }

        public static string GetScripDetailsforFutures(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange, string strExpiry)
        {
            return ContractDetails(strSymbol, strInstrument, strExchange, strExpiry, string.Empty, string.Empty);
        }

        public static string GetScripDetailsforOptions(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange, string strExpiry,
            string strOptionType, string strStrikePrice)
        {
            return ContractDetails(strSymbol, strInstrument, strExchange, strExpiry, strOptionType, strStrikePrice);
        }

        public static string GetScripDetailsforSPOT(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange)
        {
            return ContractDetails(strSymbol, strInstrument, strExchange, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>The exchange's contract code of a symbol's contract of one expiry; empty when there is none.</summary>
        public static string GetScripContractCode(string strTemplateId, string strSymbol, string strExchange, string strInstrument, string strExpiry)
        {
            return Convert.ToString(Db.Admin.ExecuteScalar("stp_GetScripContractCode", strSymbol, strExchange, strInstrument, strExpiry));
        }

        /// <summary>The spread symbols of an instrument, joined by '$'.</summary>
        public static string GetSpreadSymbols(string strTemplateId, string strInstrument)
        {
            return JoinColumn(Db.Admin.ExecuteDataSet("stp_GetSpreadSymbols", strInstrument).Tables[0]);
        }

        /// <summary>The contract a spread symbol trades, in the form of ContractDetails.</summary>
        public static string GetScripFromSpreadSymbol(string strTemplateId, string strSpreadSymbol, string strExchange, string strInstrument)
        {
            return JoinRows(Db.Admin.ExecuteDataSet("stp_GetScripFromSpreadSymbol", strSpreadSymbol, strExchange, strInstrument).Tables[0]);
        }

        /// <summary>The decimal locator of the scrip of a request (tag 1 market segment, tag 7 token, as GetIndexTickInforForSL reads 7).</summary>
        public static string GetScripDecimalLocator(string strOMConString, string strRequest)
        {
            string strSegment = string.Empty;
            string strToken = string.Empty;
            foreach (string strField in strRequest.Split('|'))
            {
                if (strField.StartsWith("1="))
                {
                    strSegment = strField.Substring(2);
                }
                else if (strField.StartsWith("7="))
                {
                    strToken = strField.Substring(2);
                }
            }
            return Convert.ToString(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_GetScripDecimalLocator", strSegment, strToken));
        }

        /// <summary>The cut-off parameters (CapPrice, FloorPrice, SetPrice, IsLastClosingPrice, IsCutOffAllowed, IsSetPrice) of a symbol.</summary>
        public static DataTable GetOTSCutOffParams(string strTemplateId, string strExchange, string strSymbol)
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetOTSCutOffParams", strExchange, strSymbol));
        }

        /// <summary>"segment|token|symbol|series|instrument|expiry|strike|option type|decimal locator" of each matching contract, joined by '$'; an empty filter matches all.</summary>
        private static string ContractDetails(string strSymbol, string strInstrument, string strExchange, string strExpiry, string strOptionType, string strStrikePrice)
        {
            return JoinRows(Db.Admin.ExecuteDataSet("stp_GetScripContractDetails", strSymbol, strInstrument, strExchange, strExpiry, strOptionType, strStrikePrice).Tables[0]);
        }

        private static string JoinColumn(DataTable dt)
        {
            List<string> lstValues = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                lstValues.Add(Convert.ToString(dr[0]));
            }
            return string.Join("$", lstValues);
        }

        private static string JoinRows(DataTable dt)
        {
            List<string> lstRows = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                lstRows.Add(string.Join("|", dr.ItemArray));
            }
            return string.Join("$", lstRows);
        }
    }

    public static class Reports
    {
        /// <summary>Asks the risk server to refresh an account's figures: the request goes to its queue; "Y" once written.</summary>
        public static string GenerateRMSQSRequest(string strOMConString, string strAccount, string strAccountNumber, string strUserId,
            string strOCSession, int iRequestType, string strRMSMsmqPath, string strTemplateId, string strReserved)
        {
            string strRequest = "64=" + iRequestType + "|67=" + strAccount + "|396=" + strAccountNumber + "|397=" + strUserId + "|4=" + strOCSession + "|5015=" + strTemplateId;
            new MSMQHandler.OrdrEQueuewriter(strRMSMsmqPath, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.ASCII.GetBytes(strRequest));
            return "Y";
        }

        /// <summary>The account's holdings as the risk server values them.</summary>
        public static DataTable GetStockView(string strOMConString, string strAccount, string strAccountNumber, int iOrderNo,
            string strISIN, string strReserved, string strTemplateId, string strOFConString, int iView)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetStockView", strAccount, strAccountNumber));
        }

        /// <summary>The account's open positions of the day.</summary>
        public static DataTable GetNetPosition(string strOMConString, string strSegment, string strToken, string strAccount, string strAccountNumber,
            bool blIsMap, string strReserved1, string strReserved2, string strOFConString, string strTemplateName)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetNetPosition", strAccount, strAccountNumber));
        }

        /// <summary>Holdings and the day's positions of the user's account, one row a scrip.</summary>
        public static DataTable GetCombinedPortfolio(User objUser, object objReserved)
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetCombinedPortfolio", objUser.UserId, objUser.GroupId));
        }

        /// <summary>The product types a scrip may be traded under; -1 or empty filters match all.</summary>
        public static DataTable GetScripProductTypeMaster(string strOMConString, int iScripCode, string strSector, string strAssetClass)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetScripProductTypeMaster", iScripCode, strSector, strAssetClass));
        }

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

        /// <summary>
        /// The GTD orders of a user code: the page's rows (columns named by their column ids), the number of
        /// orders, and the user's assigned columns (AssignedColumns). Only closing, or only conditional, orders when asked.
        /// </summary>
        public static DataSet GetGTDOrderBook(string strProfileConString, string strTransactionConString, string strUserCode, int iExchange, int iSegmentId,
            string strSymbol, string strSeries, string strProductType, bool blUserType, string strManagerVersion, string strNoOfDays,
            string strDaysFilterStatus, int iPageNo, string strDaysFilterOperator, bool blIsWeb, bool blOnlyClosing, bool blOnlyConditional,
            FT.Constant.Constants.RequestProduct ReqProduct)
        {
            return DatabaseFactory.CreateDatabase(strTransactionConString, true).ExecuteDataSet("stp_GetGTDOrderBook", strUserCode, iExchange, iSegmentId,
                strSymbol, strSeries, strProductType, iPageNo, blOnlyClosing, blOnlyConditional);
        }

        /// <summary>The GTD orders of a user, rows iFrom to iTo (counted from 1); each row carries the number of orders (column 17).</summary>
        public static DataSet GetGTDOrderSummaryBook(string strOMConString, string strUserId, int iFrom, int iTo)
        {
            return DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetGTDOrderSummaryBook", strUserId, iFrom, iTo);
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
