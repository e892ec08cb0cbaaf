// Stand-in for the maker's FT.TradingBL market-watch profiles: a user's profiles and their scrips,
// kept in tbl_Profiles and tbl_ProfileScrips; column templates in tbl_ColumnTemplates, a user's own
// column templates in tbl_UserTemplates over the columns of tbl_TemplateColumns.
// GatewayManager also stands in for the trading manager's market data (quotes, depth, indices of
// 18-comm.sql), the smart-order log and the order gateway's REST API client.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public class Profile
    {
        public string UserCode { get; set; }
        public string ProfileId { get; set; }
        public string ProfileName { get; set; }

        /// <summary>The user's profiles (ProfileId, ProfileName) in their saved order.</summary>
        public static DataSet GetProfileListFromDb(string strUserCode, string strOCProfileDBConString, bool blIsWeb)
        {
            return DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetProfileList", strUserCode);
        }

        /// <summary>The scrips of one profile, each row's ScripDetail a "|segment$token" field.</summary>
        public static DataSet GetProfileListForSL(string strUserCode, string strProfileId, string strOCProfileDBConString)
        {
            return DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetProfileScrips", strUserCode, Convert.ToInt32(strProfileId));
        }

        /// <summary>0 when the user's profile was renamed, 1 when there is no such profile.</summary>
        public int ProfileRename(string strUserCode, string strProfileName, string strNewProfileName, int iProfileId, string strOCProfileDBConString)
        {
            object objRenamed = DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteScalar("stp_RenameProfile", strUserCode, iProfileId, strNewProfileName);
            return Convert.ToInt32(objRenamed) > 0 ? 0 : 1;
        }

        /// <summary>0 when the profile and its scrips were removed, 1 when there is no such profile.</summary>
        public int Remove(string strOCProfileDBConString)
        {
            object objRemoved = DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteScalar("stp_RemoveProfile", UserCode, Convert.ToInt32(ProfileId));
            return Convert.ToInt32(objRemoved) > 0 ? 0 : 1;
        }

        /// <summary>Request fields of the profile jobs: the user's product (tag 5006, as the login answers it).</summary>
        public enum ProfileParams
        {
            pProductId = 5006
        }

        /// <summary>Fields of a profile answer, numbered as DataFetcher.LoginAndMWProfiles.cs writes them (305 record count, 5043 ... 5081).</summary>
        public enum ReturnType
        {
            TotalRecords = 305,
            TemplateName = 5043,
            ColumnPreference = 5044,
            IsDefault = 5045,
            SortByColumn = 5046,
            ColumFreezeTill = 5052,
            DefaultColumPreference = 5081
        }

        /// <summary>The predefined index profiles (sIndexCode, pPortfolioName).</summary>
        public static DataSet GetPredefinedIndexProfileList(string strOMConString)
        {
            return DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetPredefinedIndexProfileList");
        }

        /// <summary>One page of an index profile's scrips, each row's ScripDetail a "|segment$token" field; iTotalRecords counts all its scrips.</summary>
        public static DataSet GetPredefinedIndexProfileDetails(string strIndexCode, int iPageNo, int iRecordsPerPage, string strOMConString, out int iTotalRecords)
        {
            DataSet ds = DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetPredefinedIndexProfileDetails", strIndexCode, iPageNo, iRecordsPerPage);
            iTotalRecords = Convert.ToInt32(ds.Tables[1].Rows[0][0]);
            return ds;
        }
    }

    public class Template
    {
        /// <summary>The user's column template of a kind: the one marked default, else the first (stp_GetUserTemplate).</summary>
        public Template(string strOCProfileDBConString, string strUserCode, int iTemplateType, bool blIsDefault, bool blReserved)
        {
            DataRow drTemplate = Db.FirstRow(DatabaseFactory.CreateDatabase(strOCProfileDBConString, true)
                .ExecuteDataSet("stp_GetUserTemplate", strUserCode, iTemplateType));
            TemplateName = Db.Text(drTemplate, "sTemplateName");
            AssignedColumns = Db.Text(drTemplate, "sAssignedColumns");
            SortColumnId = Db.Text(drTemplate, "sSortColumnId");
            ColumnFreezeId = Db.Text(drTemplate, "sColumnFreezeId");
            IsDefault = Db.Text(drTemplate, "cIsDefault") == "Y";
        }

        public string TemplateName { get; private set; }

        /// <summary>The column template (name, column preference, default, sort, freeze) of a user's market watch.</summary>
        public static DataSet GetTemplateDetailsForSL(string strUserCode, string strTemplateId, int iColProfileId)
        {
            return Db.Admin.ExecuteDataSet("stp_GetColumnTemplate", strTemplateId);
        }

        /// <summary>
        /// The user's column template of a kind by name (with no name, the default one), with the
        /// columns the kind offers (CompleteColumnList: sColumnId, sColumnName, cIsDefault).
        /// </summary>
        public Template(string strOCProfileDBConString, string strUserCode, int iTemplateType, string strMarket, string strTemplateName, bool blIsDefault, bool blReserved)
        {
            Database database = DatabaseFactory.CreateDatabase(strOCProfileDBConString, true);
            DataRow drTemplate = Db.FirstRow(database.ExecuteDataSet("stp_GetUserTemplateDetails", strUserCode, iTemplateType, strTemplateName));
            TemplateName = Db.Text(drTemplate, "sTemplateName");
            AssignedColumns = Db.Text(drTemplate, "sAssignedColumns");
            SortColumnId = Db.Text(drTemplate, "sSortColumnId");
            ColumnFreezeId = Db.Text(drTemplate, "sColumnFreezeId");
            IsDefault = Db.Text(drTemplate, "cIsDefault") == "Y";
            CompleteColumnList = Db.FirstTable(database.ExecuteDataSet("stp_GetTemplateColumns", iTemplateType));
            Dictionary<string, string> dcNames = CompleteColumnList.Rows.Cast<DataRow>().ToDictionary(x => Convert.ToString(x["sColumnId"]), x => Convert.ToString(x["sColumnName"]));
            string strName;
            AssignedColumnNames = string.Join("|", AssignedColumns.Split('|').Select(x => dcNames.TryGetValue(x, out strName) ? strName : x));
        }

        public DataTable CompleteColumnList { get; private set; }
        /// <summary>The template's column ids in order, joined by '|'; AssignedColumnNames their names.</summary>
        public string AssignedColumns { get; private set; }
        public string AssignedColumnNames { get; private set; }
        public string SortColumnId { get; private set; }
        public string ColumnFreezeId { get; private set; }
        public bool IsDefault { get; private set; }

        /// <summary>The names of the user's column templates of every kind (column nTemplateName).</summary>
        public static DataSet GetUserTemplateList(string strUserCode)
        {
            return Db.Admin.ExecuteDataSet("stp_GetUserTemplateList", strUserCode);
        }

        /// <summary>Adds or replaces the user's template of a kind; a default one takes the mark from the others.</summary>
        public static bool SaveTemplateDetailsForSL(int iTemplateType, string strUserCode, string strTemplateName, string strAssignedColumns,
            string strSortColumnId, string strColumnFreezeId, string strMarket, bool blIsDefault, object objReserved)
        {
            return Convert.ToInt32(Db.Admin.ExecuteScalar("stp_SaveUserTemplate", strUserCode, iTemplateType, strTemplateName, strAssignedColumns,
                strSortColumnId, strColumnFreezeId, strMarket, blIsDefault)) > 0;
        }

        /// <summary>True when the user had a template of that name (of any kind) and it was deleted.</summary>
        public static bool DeleteUserTemplate(string strOCProfileDBConString, string strUserCode, string strTemplateName)
        {
            return Convert.ToInt32(DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteScalar("stp_DeleteUserTemplate", strUserCode, strTemplateName)) > 0;
        }
    }

    public static class GatewayManager
    {
        /// <summary>Tag of the scrip list "segment$token#segment$token" in a save-profile request.</summary>
        private const int ScripListTag = 306;

        /// <summary>
        /// Saves a profile from the request: a new one when its ProfileId is empty or -1, else the
        /// user's existing one, with the scrips of the request in place of its old ones. Answers
        /// "ProfileId|ProfileName".
        /// </summary>
        public static string ParseModifyProfileRequest(string strRequest, string strUserCode, string strOCProfileDBConString)
        {
            Dictionary<string, string> dcFields = strRequest.Split('|').Where(x => x.Contains("="))
                .Select(x => x.Split(new[] { '=' }, 2)).GroupBy(x => x[0]).ToDictionary(x => x.Key, x => x.First()[1]);
            string strValue;
            string strProfileId = dcFields.TryGetValue(((int)FT.Constant.TagValues.Profile.ProfileId).ToString(), out strValue) && strValue.Length > 0 ? strValue : "-1";
            string strProfileName = dcFields.TryGetValue(((int)FT.Constant.TagValues.Profile.ProfileName).ToString(), out strValue) ? strValue : string.Empty;
            string strScrips = dcFields.TryGetValue(ScripListTag.ToString(), out strValue) ? strValue : string.Empty;

            Database database = DatabaseFactory.CreateDatabase(strOCProfileDBConString, true);
            int iProfileId = Convert.ToInt32(database.ExecuteScalar("stp_SaveProfile", strUserCode, Convert.ToInt32(strProfileId), strProfileName));
            int iSequence = 0;
            foreach (string strScrip in strScrips.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] arrScrip = strScrip.Split('$');
                database.ExecuteNonQuery("stp_AddProfileScrip", iProfileId, Convert.ToInt32(arrScrip[0]), Convert.ToInt32(arrScrip[1]), ++iSequence);
            }
            return iProfileId + "|" + strProfileName;
        }

        /// <summary>
        /// The rows of a table as messages of a type: "64=type|column=value|..." a row, joined by '$'.
        /// The procedures name their columns by tag (1 segment, 7 token, 8 last traded price).
        /// </summary>
        private static string TagRows(DataTable dt, string strMessageType)
        {
            List<string> lstRows = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                List<string> lstFields = new List<string>();
                if (strMessageType != null)
                {
                    lstFields.Add("64=" + strMessageType);
                }
                foreach (DataColumn dc in dt.Columns)
                {
                    lstFields.Add(dc.ColumnName + "=" + Convert.ToString(dr[dc], System.Globalization.CultureInfo.InvariantCulture));
                }
                lstRows.Add(string.Join("|", lstFields));
            }
            return string.Join("$", lstRows);
        }

        /// <summary>
        /// A smart order: written to the order queue (the path's last part names it), and its submission logged
        /// in the SOR log book with the scrip's best bid and offer at that time (stp_InsertSORLog).
        /// </summary>
        public static void SubmitSORLogDepth(string strRequest, string strMsmqPath)
        {
            new MSMQHandler.OrdrEQueuewriter(strMsmqPath, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(System.Text.Encoding.ASCII.GetBytes(strRequest));
            Dictionary<string, string> dcFields = strRequest.Split('|').Where(x => x.Contains("="))
                .Select(x => x.Split(new[] { '=' }, 2)).GroupBy(x => x[0]).ToDictionary(x => x.Key, x => x.First()[1]);
            string strSegment, strToken;
            dcFields.TryGetValue("1", out strSegment);
            dcFields.TryGetValue("7", out strToken);
            Db.Admin.ExecuteNonQuery("stp_InsertSORLog", strSegment, strToken, strRequest);
        }

        /// <summary>The market watch of the scrips: a "64=206|..." message a scrip.</summary>
        public static string ProcessMktWatchResponse(DataSet dsMarketWatch, string strReserved)
        {
            return TagRows(dsMarketWatch.Tables[0], "206");
        }

        /// <summary>The depth of a scrip: a "64=127|..." message a level.</summary>
        public static string ProcessBestFiveResponse(DataSet dsBestFive)
        {
            return TagRows(dsBestFive.Tables[0], "127");
        }

        /// <summary>
        /// The price a market order would get: the best offer for a buy, the best bid for a sell, the last traded
        /// price when that side is empty (stp_GetMarketPrice). arrMktProtectionPert, when given, gets the side
        /// ([0]) and that price ([1]) for GetPriceWithMktProtectionPert.
        /// </summary>
        public static string GetPriceforMktOrder(string strBuyOrSell, string strToken, string strSegmentId, string strOFConString, string strOMConString,
            string[] arrMktProtectionPert = null, string strInstrument = "")
        {
            DataRow dr = Db.FirstRow(DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetMarketPrice", Convert.ToInt32(strSegmentId), Convert.ToInt32(strToken)));
            string strPrice = Db.Text(dr, strBuyOrSell == "SELL" ? "nBestBuy" : "nBestSell");
            if (strPrice == string.Empty || strPrice == "0")
            {
                strPrice = dr == null ? "0" : Db.Text(dr, "nLTP");
            }
            if (arrMktProtectionPert != null && arrMktProtectionPert.Length > 1)
            {
                arrMktProtectionPert[0] = strBuyOrSell;
                arrMktProtectionPert[1] = strPrice;
            }
            return strPrice;
        }

        /// <summary>
        /// The price moved by the market protection percentage against the order's side (up for a buy, down
        /// for a sell), rounded to a whole price unit; unchanged when no side is known.
        /// </summary>
        public static string GetPriceWithMktProtectionPert(string strPrice, double dblMktProtectionPert, string[] arrMktProtectionPert, string strReserved, bool blReserved)
        {
            string strSide = arrMktProtectionPert != null && arrMktProtectionPert.Length > 0 ? arrMktProtectionPert[0] : null;
            if (strSide != "BUY" && strSide != "SELL")
            {
                return strPrice;
            }
            double dblPrice = Convert.ToDouble(strPrice, System.Globalization.CultureInfo.InvariantCulture);
            dblPrice = strSide == "BUY" ? dblPrice * (1 + dblMktProtectionPert / 100) : dblPrice * (1 - dblMktProtectionPert / 100);
            return Math.Round(dblPrice).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The two leg tokens of a spread contract, in columns nFIILimit and nNRILimit (stp_GetSpreadTokens).</summary>
        public static DataSet GetSpreadTokens(string strScripCode, string strSegmentId, string strOMConString)
        {
            return DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetSpreadTokens", Convert.ToInt32(strSegmentId), Convert.ToInt32(strScripCode));
        }

        /// <summary>The indices of the '$'-separated tokens: "7=token|IndexName=..|8=value|Change=.." an index, joined by '$' (stp_GetIndexSubscription).</summary>
        public static string GetIndexSubscriptionResponse(string strTokens, string strOFConString)
        {
            return TagRows(DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetIndexSubscription", strTokens).Tables[0], null);
        }

        /// <summary>
        /// Posts a request to the order gateway's REST API (strUrl); strResponse is its answer. False when the
        /// gateway cannot be reached or answers with an HTTP error.
        /// </summary>
        public static bool SendRequesToOCRestAPI(string strUrl, string strRequest, out string strResponse)
        {
            strResponse = string.Empty;
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(strUrl);
                request.Method = "POST";
                request.ContentType = "text/plain";
                byte[] arrBody = System.Text.Encoding.ASCII.GetBytes(strRequest);
                using (System.IO.Stream stream = request.GetRequestStream())
                {
                    stream.Write(arrBody, 0, arrBody.Length);
                }
                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
                using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    strResponse = reader.ReadToEnd();
                    return response.StatusCode == System.Net.HttpStatusCode.OK;
                }
            }
            catch (System.Net.WebException ex)
            {
                strResponse = ex.Message;
                return false;
            }
        }
    }
}
