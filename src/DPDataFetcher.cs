using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using FT.TradingBL;
using FT.GenericBL;
using FT.Constant;
using NetNetSL;
using System.Collections.Specialized;
using System.Net;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WEBBL
{
    /// <summary>
    /// Every member is static, so callers use the class name and nothing holds per-request state
    /// apart from locals; the one static field below is shared by all callers in the process.
    /// </summary>
    public class DPDataFetcher
    {
        /// <summary>
        /// Shared by every caller in the process. ProcessBOBBankRequest adds the request
        /// Description as the first entry when the list is empty and then appends every RESPDESC
        /// value it reads from a bank reply; no method in this class removes entries, so the list
        /// keeps growing across requests for as long as the process lives.
        /// </summary>
        public static List<string> strBOBResponseMsgs = new List<string>();

        /// <summary>
        /// To get DP tranaction report
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse getDPTransactionReportTable(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Builds the hold and release transaction report for one user. After splitting on '|',
            // fields are positional: 0 user id, 1 group id, 2 and 3 booleans that must parse or
            // Convert.ToBoolean throws, 4 SI template, 6 template id, 7 manager version, 8
            // selected tab, 9 and 10 from and to dates. The response object is one string of
            // '$'-separated rows, each holding ten '|'-separated columns in the order set by the
            // SetOrdinal calls below; any exception ends as "Failed to get records" and is logged.
            WebGenericResponse response = new WebGenericResponse();
            response.ResponseStatus = true;

            try
            {
                int errorOccured = 0;
                string ErrorDesc = "";

                // A request with fewer than eleven '|' fields throws IndexOutOfRangeException on
                // the indexing below, which the outer catch turns into the generic failure
                // response.
                string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                string strUserId = arrRequest[0];
                string strGroupId = arrRequest[1];

                bool bIsFODealer = Convert.ToBoolean(arrRequest[2]);

                bool bIsReadOnly = Convert.ToBoolean(arrRequest[3]);
                string strUserManagerSITemplate = arrRequest[4];
                string strManagerCurVer = arrRequest[5];

                string strSelTemplateID = arrRequest[6];
                string ManagerVersion = arrRequest[7];
                string selTab = arrRequest[8];
                string strTempfromDate;
                string strTemptoDate;
                string lefttext = arrRequest[9];
                // Colons become dashes so that a date sent as year:month:day can be split on '-'
                // in the same way as year-month-day; both date fields are normalised even though
                // the first tab never reads them.
                lefttext = lefttext.Replace(':', '-');
                string righttext = arrRequest[10];
                righttext = righttext.Replace(':', '-');
                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(strUserManagerSITemplate);
                int nResponseCode;

                // The session is checked before any database work. On failure the method returns
                // at once with ResponseStatus false and the session layer's code in ResponseCode,
                // leaving ResponseString unset, so callers must read the code.
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, SelTemplateObj, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = nResponseCode;
                    return response;
                }

                strTempfromDate = lefttext;
                strTemptoDate = righttext;

                object[] arrParams;
                // Tab "0" sends empty from and to dates to the procedure and never parses the date
                // fields, so they may hold anything there; every other tab value requires both
                // dates to contain at least three '-' separated parts.
                if (selTab == "0")
                {
                    arrParams = new object[] { strSelTemplateID, ManagerVersion, "", "", strUserId, strGroupId, "N", FT.GenericBL.PGConfigManager.PG_DPReportView };
                }
                else
                {
                    // Each date is read as year-month-day and rebuilt with '/' separators, so
                    // "YYYY-MM-DD" becomes "YYYY/MM/DD". A date with fewer than three parts throws
                    // IndexOutOfRangeException; no range or calendar check is made here.
                    string FromMonth = strTempfromDate.Split('-')[1];
                    string FromYear = strTempfromDate.Split('-')[0];
                    string FromDay = strTempfromDate.Split('-')[2];
                    string ToMonth = strTemptoDate.Split('-')[1];
                    string ToYear = strTemptoDate.Split('-')[0];
                    string ToDay = strTemptoDate.Split('-')[2];
                    strTempfromDate = FromYear + "/" + FromMonth + "/" + FromDay;
                    strTemptoDate = ToYear + "/" + ToMonth + "/" + ToDay;
                    // The eight positional parameters must stay in the procedure's order: template
                    // id, manager version, from date, to date, user id, group id, the literal "N",
                    // and the configured report view value.
                    arrParams = new object[] { strSelTemplateID, ManagerVersion, strTempfromDate, strTemptoDate, strUserId, strGroupId, "N", FT.GenericBL.PGConfigManager.PG_DPReportView };
                }

                DataSet dtHoldReleaseDetails = new DataSet();
                // Runs on the DP gateway connection rather than the template's OM connection; the
                // first table of the result carries one row per hold or release transaction and is
                // the only one read.
                dtHoldReleaseDetails = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true).ExecuteDataSet("stp_GetDPHoldReleaseDetails", arrParams);
                if (dtHoldReleaseDetails == null && dtHoldReleaseDetails.Tables.Count == 0)
                {
                    errorOccured = 1;
                    ErrorDesc = "stp_GetDPHoldReleaseDetails returned empty table";
                }
                if (errorOccured == 0)
                {
                    // Two text columns are added and filled per row so the report shows readable
                    // labels instead of the raw transaction id and response code.
                    dtHoldReleaseDetails.Tables[0].Columns.Add("sTranStat", typeof(string));
                    dtHoldReleaseDetails.Tables[0].Columns.Add("sStatusVal", typeof(string));
                    foreach (DataRow drRow in dtHoldReleaseDetails.Tables[0].Rows)
                    {
                        string sTranStat = string.Empty;
                        // sTranId "1" is labelled HOLD and "2" RELEASE; any other value, including
                        // DBNull, which Convert.ToString turns into an empty string, leaves the
                        // label empty.
                        if (Convert.ToString(drRow["sTranId"]) == "1")
                        {
                            sTranStat = "HOLD";
                        }
                        else if (Convert.ToString(drRow["sTranId"]) == "2")
                        {
                            sTranStat = "RELEASE";
                        }

                        drRow["sTranStat"] = sTranStat;

                        string sStatusVal = string.Empty;
                        // Only a response code of exactly "0" counts as SUCCESS; every other
                        // value, an empty one or DBNull included, is reported as FAILURE.
                        if (Convert.ToString(drRow["nResponseCode"]) == "0")
                        {
                            sStatusVal = "SUCCESS";
                        }
                        else
                        {
                            sStatusVal = "FAILURE";
                        }

                        drRow["sStatusVal"] = sStatusVal;
                    }

                    // AcceptChanges commits the added values so every row ends in the Unchanged
                    // state; the output string below is built from the current values either way.
                    dtHoldReleaseDetails.AcceptChanges();

                    // Some result shapes name the account column sDPClientId; it is renamed so the
                    // ordinal step below can address sDPBeneficiaryId. If neither name exists,
                    // Columns["sDPClientId"] is null and the rename throws NullReferenceException,
                    // caught as a generic failure.
                    if (!dtHoldReleaseDetails.Tables[0].Columns.Contains("sDPBeneficiaryId"))
                    {
                        dtHoldReleaseDetails.Tables[0].Columns["sDPClientId"].ColumnName = "sDPBeneficiaryId";
                        dtHoldReleaseDetails.Tables[0].AcceptChanges();
                    }


                    // These moves fix the first ten ordinals so the indexed reads in the loop
                    // below hit the intended columns; every named column must exist or the indexer
                    // returns null and SetOrdinal throws. Moving a column shifts the others right,
                    // and running the sequence from 0 to 9 leaves exactly this order at the front.
                    dtHoldReleaseDetails.Tables[0].Columns["sDPBankName"].SetOrdinal(0);
                    dtHoldReleaseDetails.Tables[0].Columns["nQuantity"].SetOrdinal(1);
                    dtHoldReleaseDetails.Tables[0].Columns["sScripName"].SetOrdinal(2);
                    dtHoldReleaseDetails.Tables[0].Columns["dtDateTime"].SetOrdinal(3);
                    dtHoldReleaseDetails.Tables[0].Columns["sDPTxnRefNo"].SetOrdinal(4);
                    dtHoldReleaseDetails.Tables[0].Columns["sDPBeneficiaryId"].SetOrdinal(5);
                    dtHoldReleaseDetails.Tables[0].Columns["sISINNo"].SetOrdinal(6);
                    dtHoldReleaseDetails.Tables[0].Columns["sTranStat"].SetOrdinal(7);
                    dtHoldReleaseDetails.Tables[0].Columns["sStatusVal"].SetOrdinal(8);
                    dtHoldReleaseDetails.Tables[0].Columns["sInitiatedBy"].SetOrdinal(9);

                    StringBuilder dpreport = new StringBuilder();
                    // Rows are joined with '$' and columns with '|'; testing the builder length
                    // means the first row gets no leading '$'. A table with no rows yields an
                    // empty string and still reports success.
                    for (int i = 0; i < dtHoldReleaseDetails.Tables[0].Rows.Count; i++)
                    {
                        if (dpreport.Length != 0)
                        {
                            dpreport.Append("$");
                        }
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][0].ToString()).Append("|");
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][1].ToString()).Append("|");
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][2].ToString()).Append("|");
                        // Column 3 is parsed from its string form with the current culture and
                        // rewritten in 12-hour form with the culture's AM/PM designator, so
                        // 14:05:09 becomes 02:05:09 PM. A DBNull date becomes an empty string,
                        // which makes Convert.ToDateTime throw FormatException and fails the whole
                        // report.
                        DateTime sDateTime = Convert.ToDateTime(dtHoldReleaseDetails.Tables[0].Rows[i][3].ToString().Trim());
                        dpreport.Append(sDateTime.ToString("dd-MM-yyyy hh:mm:ss tt").Trim()).Append("|");
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][4].ToString()).Append("|");
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][5].ToString()).Append("|");
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][6].ToString()).Append("|");
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][7].ToString()).Append("|");
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][8].ToString()).Append("|");
                        dpreport.Append(dtHoldReleaseDetails.Tables[0].Rows[i][9].ToString());
                    }
                    // ToString(0, Length) copies the whole builder, so this is the same text a
                    // plain ToString call would give.
                    string strFormattedResponse = dpreport.ToString(0, dpreport.Length);

                    response.ResponseStatus = true;
                    response.ResponseString = "success";
                    response.ResponseObject = strFormattedResponse;
                }
                else
                {
                    response.ResponseStatus = false;
                    response.ResponseString = "Failed to get records";
                    ErrorLogInfo.WriteInfoLog("DPDatafetcher.cs ** getDPTransactionReportTable ** " + ErrorDesc);
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "getDPTransactionReportTable", ex);
            }
            return response;
        }
        /// <summary>
        /// To get Bank and beneficiary id
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse getDPBankAndClientBeneficiaryId(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Returns a DataSet of three tables: 0 the active DP banks left after configuration
            // filtering, 1 one row per beneficiary account with BeneficiaryId,
            // ClientBeneficiaryId, sDPBankId, nPriority and sDepository, and 2 a single
            // NewNetNetLink row. Request fields after splitting on '|' are 0 user id, 1 group id,
            // 2 and 3 booleans that must parse, 4 SI template, 5 manager version and an optional 6
            // front-end unique id used by the REST session check.
            WebGenericResponse webResponse = new WebGenericResponse();
            DataTable dtODINDP = new DataTable();
            DataTable dtTable = new DataTable();
            DataTable dtDPBeneficiaryDetails = new DataTable();
            DataTable dtDPDetails = new DataTable();
            try
            {
                string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                string strUserId = arrRequest[0];
                string strGroupId = arrRequest[1];

                bool bIsFODealer = Convert.ToBoolean(arrRequest[2]);

                bool bIsReadOnly = Convert.ToBoolean(arrRequest[3]);

                string strUserManagerSITemplate = arrRequest[4];
                string strManagerCurVer = arrRequest[5];
                string strFEUniqueId = string.Empty;
                // Field 6 is optional; a request with only six fields passes an empty unique id to
                // the session check.
                if (arrRequest.Length > 6)
                {
                    strFEUniqueId = arrRequest[6];
                }

                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(strUserManagerSITemplate);

                int nResponseCode;

                // The REST session check receives user, group, unique id and the read-only flag as
                // well as the token; on failure the method returns the session code without
                // touching any database.
                if (!NetNetSession.CheckAndUpdatRestSession(strOCToken, SelTemplateObj, EncOCToken, ReqProduct, strOCTransactionId, false, string.Empty, out nResponseCode, strUserId, strGroupId, strFEUniqueId, bIsReadOnly))
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nResponseCode;
                    return webResponse;
                }

                // Reads the user's DP accounts from the OM database named by the SI template; the
                // leading empty string is the procedure's first positional parameter. The columns
                // sDPId, nBeneficiaryAccountNumber, sDPBankId, nPriority and sDepository are read
                // later.
                DataSet dsODINDP = DatabaseFactory.CreateDatabase(SelTemplateObj.OMConString, true).ExecuteDataSet("stp_GetODINDPGatewayDetails", "", strUserId, strGroupId);
                if (dsODINDP != null || dsODINDP.Tables.Count != 0)
                {
                    dtODINDP = dsODINDP.Tables[0];
                }
                // Clone copies only the schema, giving an empty table with the same columns that
                // the mapping step below fills with accepted account rows.
                DataTable dtFTTable = dtODINDP.Clone();

                // The list of active DP banks comes from the DP gateway database and does not
                // depend on the user.
                DataSet dsDPGateway = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true).ExecuteDataSet("stp_GetActiveDPDetails");
                if (dsDPGateway != null || dsDPGateway.Tables.Count != 0)
                {
                    dtDPDetails = dsDPGateway.Tables[0];
                }
                if (dtDPDetails != null)
                {
                    // A non-empty DP_ALLOWEDBANKS keeps only banks whose sDPBankId is in that
                    // configured list, turned into an IN list by FormatStringinInQueryFormat; an
                    // empty or blank setting clears every bank row, so table 0 comes back empty.
                    // ToTable returns a new detached table holding just the filtered rows.
                    if (ConfigManager.DP_ALLOWEDBANKS.Trim().Length > 0)
                    {
                        DataView dtView = dtDPDetails.DefaultView;
                        dtView.RowFilter = "sDPBankId in (" + FT.GenericBL.GenericMethods.FormatStringinInQueryFormat(ConfigManager.DP_ALLOWEDBANKS) + ")";
                        dtDPDetails = dtView.ToTable();
                    }
                    else
                    {
                        dtDPDetails.Rows.Clear();
                    }
                }
                // Schema-only copy that collects the banks kept when the mapped-bank display is
                // on.
                DataTable dtDPDetailsFinal = dtDPDetails.Clone();

                // With DISPLAY_MAPPED_DP_BANK "ON", an account is kept only if its DP id appears
                // in the WebAdmin DP list, and a bank is kept only if some kept account points at
                // it; any other setting returns all accounts and the configuration-filtered banks.
                if (FT.GenericBL.GenericConfigManager.DISPLAY_MAPPED_DP_BANK == "ON")
                {
                    int nXplazaStatus = 0;
                    // The XPLAZA switch reaches the WebAdmin procedure as 1 when "ON" and 0
                    // otherwise.
                    if (ConfigManager.XPLAZA_ACTIVE_STATUS == "ON")
                    {
                        nXplazaStatus = 1;
                    }
                    // The positional arguments follow the procedure's parameter order; its first
                    // table must expose string columns "DP Id" and "DP Bank Id", because
                    // Field<string> throws InvalidCastException for other column types.
                    dtDPBeneficiaryDetails = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAGetDPList", "", "", "", 1, "", "", nXplazaStatus, "", "-1").Tables[0];

                    foreach (DataRow dr in dtODINDP.Rows)
                    {
                        // The account's sDPId is trimmed and upper-cased before the comparison,
                        // while the WebAdmin "DP Id" value is compared as stored, so a lower-case
                        // or padded value there never matches. The first match supplies the bank
                        // id; no match gives null and the account is dropped.
                        string sDPBankId = dtDPBeneficiaryDetails.AsEnumerable().Where(dp => dp.Field<string>("DP Id") == Convert.ToString(dr["sDPId"]).ToUpper().Trim()).Select(dp => dp.Field<string>("DP Bank Id")).FirstOrDefault();
                        if (sDPBankId != null)
                        {
                            // The mapped bank id overwrites sDPBankId on the source row before the
                            // import, so both the imported copy and the row in dtODINDP carry the
                            // WebAdmin bank id rather than the one the OM database returned.
                            dr["sDPBankId"] = sDPBankId;
                            dtFTTable.ImportRow(dr);
                        }
                    }

                    foreach (DataRow drBank in dtDPDetails.Rows)
                    {
                        // A bank row survives when any kept account has the same sDPBankId as the
                        // bank's trimmed, upper-cased id; Field<string> returns null for a DBNull
                        // account bank id, which then never matches.
                        string sdpbankId = dtFTTable.AsEnumerable().Where(dp => dp.Field<string>("sDPBankId") == Convert.ToString(drBank["sDPBankId"]).ToUpper().Trim()).Select(dp => dp.Field<string>("sDPBankId")).FirstOrDefault();
                        if (sdpbankId != null)
                        {
                            dtDPDetailsFinal.ImportRow(drBank);
                        }
                    }
                }
                else
                {
                    // Without mapping both tables are used as fetched; dtDPDetails is then either
                    // the gateway set's own table or the filtered detached copy from ToTable.
                    dtFTTable = dtODINDP;
                    dtDPDetailsFinal = dtDPDetails;
                }
                // Table 1 gets its columns and rows only when at least one account survives;
                // otherwise it stays an empty table without columns.
                if (dtFTTable != null && dtFTTable.Rows.Count > 0)
                {
                    DataRow dtRowNew = null;
                    DataColumn colBeneficiaryID = new DataColumn("BeneficiaryId", typeof(string));
                    DataColumn colClientBeneficiaryId = new DataColumn("ClientBeneficiaryId", typeof(string));
                    DataColumn colDPBankId = new DataColumn("sDPBankId", typeof(string));
                    DataColumn colDPPriority = new DataColumn("nPriority", typeof(int));
                    DataColumn colDPDepository = new DataColumn("sDepository", typeof(string));

                    dtTable.Columns.Add(colBeneficiaryID);
                    dtTable.Columns.Add(colClientBeneficiaryId);
                    dtTable.Columns.Add(colDPBankId);
                    dtTable.Columns.Add(colDPPriority);
                    dtTable.Columns.Add(colDPDepository);
                    foreach (DataRow dt in dtFTTable.Rows)
                    {
                        dtRowNew = dtTable.NewRow();
                        // BeneficiaryId joins DP id and account number with '#', so DP id "D1" and
                        // account "12345678" give "D1#12345678"; this matches the '#'-joined value
                        // that GetDPDetails and the hold and release methods split back into DP id
                        // and client id.
                        dtRowNew[0] = Convert.ToString(dt["sDPId"]) + "#" + Convert.ToString(dt["nBeneficiaryAccountNumber"]);
                        // ClientBeneficiaryId goes through GetClientKey, so with the same values
                        // an eight-character account becomes "D112345678", while an account of any
                        // other length is used alone.
                        dtRowNew[1] = GetClientKey(dt["sDPId"], dt["nBeneficiaryAccountNumber"]);
                        dtRowNew[2] = dt["sDPBankId"].ToString();
                        // nPriority is copied into an int column; UserDPDetails later picks the
                        // account with the lowest value through Field<int>, which throws
                        // InvalidCastException if a priority here is DBNull.
                        dtRowNew[3] = dt["nPriority"];
                        dtRowNew[4] = dt["sDepository"].ToString();
                        dtTable.Rows.Add(dtRowNew);
                    }
                }

                DataSet dsDPBankClientDetails = new DataSet();
                // Copy gives the result set tables it alone owns; a DataTable can belong to only
                // one DataSet, and dtDPDetails can still be the gateway set's own table, in which
                // case Tables.Add without Copy would throw ArgumentException.
                dsDPBankClientDetails.Tables.Add(dtDPDetailsFinal.Copy());
                dsDPBankClientDetails.Tables.Add(dtTable.Copy());

                DataTable _dtHoldingConfig = new DataTable();
                // Table 2 carries one row with the configured NewNetNetLink value so the front end
                // receives it with the DP data; GetDPBankAndClientBeneficiaryIdDiet removes this
                // table again.
                _dtHoldingConfig.Columns.Add("NewNetNetLink");
                _dtHoldingConfig.Rows.Add(new object[] { GenericConfigManager.NewNetNetLink });

                dsDPBankClientDetails.Tables.Add(_dtHoldingConfig.Copy());

                // When both banks and accounts exist, the first account row's sDPBankId is
                // overwritten with column 0 of the first bank row; the other account rows keep
                // their own bank ids.
                if (dsDPBankClientDetails != null && dsDPBankClientDetails.Tables.Count > 1 && dsDPBankClientDetails.Tables[0].Rows.Count > 0 && dsDPBankClientDetails.Tables[1].Rows.Count > 0)
                {
                    dsDPBankClientDetails.Tables[1].Rows[0].SetField("sDPBankId", dsDPBankClientDetails.Tables[0].Rows[0][0]);
                }

                webResponse.ResponseStatus = true;
                webResponse.ResponseObject = dsDPBankClientDetails;
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "getDPBankAndClientBeneficiaryId", ex);
            }
            return webResponse;
        }
        /// <summary>
        /// To get the client key
        /// </summary>
        /// <param name="OrigDPId"></param>
        /// <param name="OrigBeneficiaryId"></param>
        /// <returns></returns>
        public static string GetClientKey(object OrigDPId, object OrigBeneficiaryId)
        {
            // check if benendiciary id is 8 chars, then prefix dpid
            // else use as is
            string originalBeneficiaryId = string.Empty;
            // Worked example: DP id "D1" with account "12345678" has a trimmed length of 8 and
            // yields "D112345678", while a 16-character account such as "1234567812345678" is
            // returned unchanged. The length test trims but the concatenation does not, so any
            // padding in the values is kept. Null or DBNull inputs become empty strings through
            // Convert.ToString, so a null account gives an empty key.
            if (Convert.ToString(OrigBeneficiaryId).Trim().Length == 8)
            {
                originalBeneficiaryId = Convert.ToString(OrigDPId) + Convert.ToString(OrigBeneficiaryId);
            }
            else
            {
                originalBeneficiaryId = Convert.ToString(OrigBeneficiaryId);
            }
            return originalBeneficiaryId;
        }
        /// <summary>
        /// To get dp details
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse GetDPDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Requests a holdings view from the user's DP bank and, when that succeeds for most
            // banks, returns the stored holdings as a '$' and '|' string. Fields after splitting
            // on '|' are 0 user id, 1 group id, 2 user code, 3 group code, 4 and 5 booleans, 6 SI
            // template, 7 manager version, 8 user name, 9 the key passed to stp_GetDPDetails, 10
            // the "DP id#client id" value, 11 a non-empty detail flag and 13 the DP bank id
            // recorded with the request. bIsERROR forces a generic failure in the finally block.
            bool bIsERROR = false;
            WebGenericResponse response = new WebGenericResponse();
            response.ResponseStatus = true;
            string _strBankId = "";
            // The full raw request, including any '$' tail, is written to the info log before any
            // parsing.
            ErrorLogInfo.WriteInfoLog("GetDPDetails Step1| Request - " + strRequest + "| ReqProduct " + ReqProduct.ToString() + "| OCTransactionId" + strOCTransactionId);
            try
            {
                string[] arrRequest;
                if (FT.GenericBL.ConfigManager.PGDP_RALLETIX_SIBHOLD == "ON") // Doing it as there is change in holding view request ,just to split 
                {
                    // Only the text before the first '$' is split here; the full string, tail
                    // included, is still passed to GetUsersDPDetailsFromDBSIB at the end, which
                    // reads the tail as its stock-view request.
                    arrRequest = (strRequest.Split(Convert.ToChar("$"))[0]).Split(Convert.ToChar("|"));
                }
                else
                {
                    arrRequest = strRequest.Split(Convert.ToChar("|"));
                }
                string strUserId = arrRequest[0];
                string strGroupId = arrRequest[1];
                string strUserCode = arrRequest[2];
                string strGroupCode = arrRequest[3];
                bool bIsFODealer = Convert.ToBoolean(arrRequest[4]);
                bool bIsReadOnly = Convert.ToBoolean(arrRequest[5]);
                string strUserManagerSITemplate = arrRequest[6];
                string strManagerCurVer = arrRequest[7];
                string strUserName = arrRequest[8];
                string BeneficiaryId = arrRequest[9];
                string ClientBeneficiaryId = arrRequest[10];
                string strtxntDetailReq = arrRequest[11];
                // Index 13 is read, so the pipe part must have at least fourteen fields or
                // IndexOutOfRangeException reaches the catch and produces the generic error
                // message.
                string strDPBankId = arrRequest[13];

                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(strUserManagerSITemplate);
                int nResponseCode;

                // Same WCF session check as the report method; a failure is logged as an expired
                // session and only the session code is returned.
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, SelTemplateObj, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    ErrorLogInfo.WriteInfoLog("GetDPDetails Step 2 CheckAndUpdateWCFSession session expired");
                    response.ResponseStatus = false;
                    response.ResponseCode = nResponseCode;
                    return response;
                }

                // Field 9 is both the key for stp_GetDPDetails here and the value
                // GetUsersDPDetailsFromDB reads as the DP bank id when this request string is
                // passed on; "-" or blank means nothing was chosen and the method answers "Please
                // select DP Bank".
                if ((BeneficiaryId.Trim() != "-" && BeneficiaryId.Trim() != ""))
                {
                    DP.clsDPSendRequest objDPDetailRequest = new DP.clsDPSendRequest();
                    // The request origin is recorded under the page label "DPHoldingView.aspx"
                    // before any bank lookup, so an entry exists even when later steps fail.
                    objDPDetailRequest.InsertDPRequestInitiatedFrom(strUserId,
                                                                strGroupId,
                                                                strUserCode,
                                                                strGroupCode,
                                                                BeneficiaryId,
                                                                strDPBankId, "DPHoldingView.aspx", false);

                    int errorOccured = 0;
                    string ErrorDesc = "";
                    DataTable dtHoldingViewRequest = null;

                    Database DP_DBObj = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true);
                    // Only the first row of this result is used, for the bank's id, URLs, broker
                    // id, relation id and return URL.
                    DataSet dsHoldingViewRequest = DP_DBObj.ExecuteDataSet("stp_GetDPDetails", BeneficiaryId.Trim());
                    if (dsHoldingViewRequest == null && dsHoldingViewRequest.Tables.Count == 0)
                    {
                        errorOccured = 1;
                        ErrorDesc = "stp_GetDPDetails returned empty table";
                    }
                    else
                    {
                        dtHoldingViewRequest = dsHoldingViewRequest.Tables[0];
                    }


                    if (errorOccured == 0)
                    {
                        if (dtHoldingViewRequest != null)
                        {
                            string Url;
                            string BrokerId;
                            // An empty result table makes Rows[0] throw IndexOutOfRangeException,
                            // which the catch turns into the generic error message.
                            _strBankId = Convert.ToString(dtHoldingViewRequest.Rows[0]["sDPBankId"]);
                            string RelationId;
                            Url = Convert.ToString(dtHoldingViewRequest.Rows[0]["sDPBankURL"]);
                            BrokerId = Convert.ToString(dtHoldingViewRequest.Rows[0]["sBrokerId"]);
                            RelationId = Convert.ToString(dtHoldingViewRequest.Rows[0]["sRelationId"]);
                            string ReturnURL = Convert.ToString(dtHoldingViewRequest.Rows[0]["sDPReturnURL"]);
                            // Dispose on a DataTable does not clear its rows or columns, so the
                            // multi-DP URL check below can still read Columns and Rows[0] after
                            // this call.
                            dtHoldingViewRequest.Dispose();

                            // A blank bank URL stops the request with "DP Bank URL not set" and no
                            // bank call.
                            if (Url.Trim() != "")
                            {
                                // An empty field 11 means no account was chosen; the method then
                                // answers "Beneficiary account is not mapped with the Client".
                                if (strtxntDetailReq.Length > 0)
                                {
                                    // Field 10 must have the "DP id#client id" form: part 0
                                    // becomes the DP beneficiary id and part 1 the client id; a
                                    // value without '#' throws IndexOutOfRangeException.
                                    string[] arrClientDetails = ClientBeneficiaryId.Split('#');
                                    string ClientId = arrClientDetails[1];
                                    string DPBenificiaryId = arrClientDetails[0];
                                    string strDPUserId = strUserId;

                                    // The multi-DP URL replaces the bank URL only when the option
                                    // is "ON", the DP id starts with "IN" and the bank row has an
                                    // sMultiDPBankURL column.
                                    if (FT.GenericBL.PGConfigManager.DP_MULTIDP_URL_OPTION != null && FT.GenericBL.PGConfigManager.DP_MULTIDP_URL_OPTION == "ON" && DPBenificiaryId.StartsWith("IN") && dtHoldingViewRequest.Columns.Contains("sMultiDPBankURL"))
                                    {
                                        Url = Convert.ToString(dtHoldingViewRequest.Rows[0]["sMultiDPBankURL"]);
                                    }

                                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** DP Bank details ** DP ** Bank: " + _strBankId + " User Id: " + strDPUserId + " DPId: " + DPBenificiaryId + " ");

                                    // The detail flag is stored for the user before the view. The
                                    // delete that follows clears the stored holding view for this
                                    // user, group and bank, so the stp_GetHoldingView read at the
                                    // end of this method does not return rows from an earlier
                                    // view.
                                    DP_DBObj.ExecuteNonQuery("stp_InsertDPUserDetails", strUserId, strGroupId, strtxntDetailReq);

                                    //Delete query holding view for respective bank
                                    DP_DBObj.ExecuteNonQuery("stp_DeleteHoldingView", strUserId.Trim(), strGroupId.Trim(), _strBankId);

                                    // For "PNB" no server call is made: message value 5 and group
                                    // code "1" build a query string appended to the bank URL, and
                                    // that URL is returned in ResponseString for the caller to
                                    // open; the final refresh step skips this bank.
                                    if (_strBankId == "PNB")
                                    {
                                        DP.clsDPSendRequest objDPRequest = new DP.clsDPSendRequest();
                                        objDPRequest.MessageValue = 5;
                                        objDPRequest.ClientId = ClientId.Trim();
                                        objDPRequest.BrokerId = BrokerId.Trim();
                                        objDPRequest.DPBenificiaryId = DPBenificiaryId.Trim();
                                        string strAdditionParam = objDPRequest.FormQueryString("1", string.Empty);
                                        Url = Url + "?" + strAdditionParam;
                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** HOLDINGS VIEW REQUEST ** DP ** " + ErrorDesc);
                                        response.ResponseStatus = true;
                                        response.ResponseString = Url;
                                    }

                                    // This is a separate if, not part of an else chain with the
                                    // "PNB" test, so it is evaluated after that test; the else-if
                                    // branches below hang off this comparison.
                                    if (_strBankId == Constants.C_S_BANK_ID_UCOHOLDSYNC)
                                    {
                                        DP.clsDPSendRequest objDPSendRequest = new DP.clsDPSendRequest();
                                        objDPSendRequest.ClientId = ClientId.Trim();
                                        objDPSendRequest.BrokerId = BrokerId.Trim();
                                        objDPSendRequest.DPBenificiaryId = ClientId.Trim();
                                        objDPSendRequest.UserId = strUserId;
                                        objDPSendRequest.TransactionReferenceNo = objDPSendRequest.GetDPTransactionRefNo(strUserId);

                                        // The user's bank account for this bank id is looked up in
                                        // the DP gateway database. A returned table with no rows
                                        // stops the method with "Bank account not mapped"; a null
                                        // set or one without tables falls back to the account
                                        // number "0".
                                        DataSet dsBankAccount = DP_DBObj.ExecuteDataSet("stp_GetUserBankDetailsForPG", strUserId, Constants.C_S_BANK_ID_UCOHOLDSYNC, strGroupId);
                                        if (dsBankAccount != null && dsBankAccount.Tables.Count > 0)
                                        {
                                            if (dsBankAccount.Tables[0].Rows.Count == 0)
                                            {
                                                response.ResponseStatus = false;
                                                response.ResponseString = "Bank account not mapped";
                                                return response;
                                            }
                                            objDPSendRequest.BankAccountNo = Convert.ToString(dsBankAccount.Tables[0].Rows[0]["sAccountNo"]);
                                        }
                                        else
                                        {
                                            objDPSendRequest.BankAccountNo = "0";
                                        }

                                        // Group code "11" plus the bank's return URL build the
                                        // parameters. With bank URL U, the caller receives
                                        // "RequestUCOHoldSync.aspx?U&<parameters>&UCOHoldSyncurl=U",
                                        // so the page gets the bank URL twice; this bank is also
                                        // excluded from the final refresh.
                                        string strAdditionParam = objDPSendRequest.FormQueryString("11", ReturnURL);
                                        string AplQualifier = Url;
                                        Url = Url + "&" + strAdditionParam;
                                        Url = Url + "&UCOHoldSyncurl=" + AplQualifier;

                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** HOLDINGS VIEW REQUEST ** DP ** " + Url);
                                        response.ResponseStatus = true;
                                        response.ResponseString = "RequestUCOHoldSync.aspx?" + Url;
                                    }

                                    else if (_strBankId == "BOM" || _strBankId == "SIB"
                                    || _strBankId == "CBI" || _strBankId == "OBC" || _strBankId == "HDFC"
                                    || _strBankId == "ANDHRA" || _strBankId == "UBI" || _strBankId == "BOB" || _strBankId == "AXISNSDL" || _strBankId == "AXISCDSL" || _strBankId == "SHCIL")
                                    {
                                        // The listed banks share one message layout: version
                                        // "DPIF0200", which the "SHCIL" test overrides with
                                        // "DPISHCIL200", type "HDRQ", exchange "NSE", page 1 and
                                        // no ISIN, so the request covers the whole holding rather
                                        // than one scrip.
                                        DP.clsDPSendRequest objDPRequest = new DP.clsDPSendRequest();
                                        objDPRequest.DPBankId = _strBankId;
                                        objDPRequest.MessageVersion = "DPIF0200";
                                        objDPRequest.MessageType = "HDRQ";
                                        if (_strBankId == "SHCIL")
                                        { objDPRequest.MessageVersion = "DPISHCIL200"; }
                                        objDPRequest.RelationID = RelationId;
                                        objDPRequest.SystemID = BrokerId;
                                        objDPRequest.Exchange = "NSE";
                                        // This timestamp format has no separator between the eight
                                        // date digits and the hour, so the hour follows the day
                                        // directly, as in eight digits then 14:05:09.
                                        objDPRequest.DateTime = DateTime.Now.ToString("yyyyMMddHH:mm:ss");
                                        objDPRequest.TransactionReferenceNo = objDPRequest.GetDPTransactionRefNo(strUserId);
                                        objDPRequest.DPBenificiaryId = DPBenificiaryId;
                                        objDPRequest.ClientId = ClientId.Trim();
                                        // ClientKey goes through GetClientKey with the trimmed
                                        // client id, and DematAccNo repeats it, so an
                                        // eight-character client id is sent prefixed with the DP
                                        // id.
                                        objDPRequest.ClientKey = GetClientKey(DPBenificiaryId, ClientId.Trim());
                                        objDPRequest.CurrentPageNo = 1;
                                        objDPRequest.ISIN = string.Empty;
                                        objDPRequest.UserId = strUserId;
                                        objDPRequest.GroupId = strGroupId;
                                        objDPRequest.DematAccNo = objDPRequest.ClientKey;

                                        string strResponse = "";

                                        // Each bank id maps to a fixed group code string passed to
                                        // ProcessBankRequest, which also uses it to choose GET or
                                        // POST; "BOM" has its own sender. Every call targets the
                                        // bank URL plus "/HoldingDetails".
                                        if (_strBankId == "BOM")
                                        {
                                            strResponse = ProcessBOMRequest(Url + "/HoldingDetails", objDPRequest, strUserManagerSITemplate);
                                        }
                                        else if (_strBankId == "SIB")
                                        {

                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "5", objDPRequest, strUserManagerSITemplate);

                                        }
                                        else if (_strBankId == "CBI")
                                        {

                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "6", objDPRequest, strUserManagerSITemplate);

                                        }
                                        else if (_strBankId == "OBC")
                                        {

                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "7", objDPRequest, strUserManagerSITemplate);

                                        }
                                        else if (_strBankId == "HDFC")
                                        {

                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "8", objDPRequest, strUserManagerSITemplate);

                                        }
                                        else if (_strBankId == "ANDHRA")
                                        {

                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "9", objDPRequest, strUserManagerSITemplate);

                                        }
                                        else if (_strBankId == "UBI")
                                        {

                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "10", objDPRequest, strUserManagerSITemplate);

                                        }
                                        else if (_strBankId == "BOB")
                                        {
                                            // For "BOB" the page number is 0 instead of the 1 set
                                            // above for the other banks.
                                            objDPRequest.MessageType = "HDRQ";
                                            objDPRequest.CurrentPageNo = 0;
                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "12", objDPRequest, strUserManagerSITemplate);

                                        }
                                        else if (_strBankId == "AXISNSDL")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "13", objDPRequest, strUserManagerSITemplate);
                                        }
                                        else if (_strBankId == "AXISCDSL")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "14", objDPRequest, strUserManagerSITemplate);
                                        }
                                        else if (_strBankId == "SHCIL")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/HoldingDetails", "15", objDPRequest, strUserManagerSITemplate);
                                        }

                                        // The senders return an empty string on success, so any
                                        // text here is a bank or parsing error shown to the user;
                                        // the failed status also skips the holdings refresh at the
                                        // end.
                                        if (strResponse != "")
                                        {
                                            response.ResponseStatus = false;
                                            response.ResponseString = strResponse;
                                        }
                                    }

                                    else if (_strBankId == "FED")
                                    {
                                        // The "FED" request is fixed-width: broker id is
                                        // right-padded to 10 characters, user id to 16 and the
                                        // client name to 40, with SMID from GetDPSMID and balance
                                        // type "02".
                                        DP.clsDPSendRequest objDPRequest = new DP.clsDPSendRequest();
                                        objDPRequest.SMID = objDPRequest.GetDPSMID(strUserId, _strBankId);
                                        objDPRequest.BrokerId = BrokerId.Trim().PadRight(10, ' ');
                                        objDPRequest.MessageType = "BITB106A";
                                        objDPRequest.DateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                                        objDPRequest.DPBenificiaryId = DPBenificiaryId.Trim();
                                        objDPRequest.ClientId = ClientId.Trim();
                                        objDPRequest.UserId = strDPUserId.Trim().PadRight(16, ' ');
                                        string CLNT_NM = strUserName;
                                        // A name longer than 40 characters after trimming is cut
                                        // to its first 40; shorter names are padded, so a
                                        // 12-character name becomes those 12 characters plus 28
                                        // spaces.
                                        if (CLNT_NM.Trim().Length > 40)
                                        {
                                            CLNT_NM = CLNT_NM.Substring(0, 40);
                                        }
                                        CLNT_NM = CLNT_NM.PadRight(40, ' ');
                                        objDPRequest.ClientName = CLNT_NM;
                                        objDPRequest.BalanceType = "02";
                                        objDPRequest.Description = string.Empty;
                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** HOLDINGS VIEW REQUEST ** DP ** " + Url);
                                        // The "FED" sender receives the bank URL as stored,
                                        // without a path suffix.
                                        string strFedResponse = ProcessFedBankRequest(Url, objDPRequest, strUserManagerSITemplate);
                                        if (strFedResponse != "")
                                        {
                                            response.ResponseStatus = false;
                                            response.ResponseString = strFedResponse;
                                        }
                                    }
                                    else if (_strBankId.Trim() == "ING")
                                    {
                                        // The "ING" branch asks for an account balance, message
                                        // type "AERQ" in version "DPIF0100", through the SOAP
                                        // sender; ClientKey again comes from GetClientKey.
                                        DP.clsDPSendRequest objDPRequest = new DP.clsDPSendRequest();
                                        objDPRequest.MessageVersion = "DPIF0100";
                                        objDPRequest.MessageType = "AERQ";
                                        objDPRequest.RelationID = RelationId;
                                        objDPRequest.SystemID = BrokerId;
                                        objDPRequest.DateTime = DateTime.Now.ToString("yyyyMMddHH:mm:ss");
                                        objDPRequest.TransactionReferenceNo = objDPRequest.GetDPTransactionRefNo(strUserId);
                                        objDPRequest.UserId = strUserId;
                                        objDPRequest.ClientId = ClientId.Trim();
                                        objDPRequest.AuthCode = "123";
                                        objDPRequest.ClientKey = GetClientKey(DPBenificiaryId, ClientId.Trim());
                                        objDPRequest.CurrentPageNo = 1;
                                        string strResponse = ProcessINGRequest(Url, objDPRequest, strUserManagerSITemplate);
                                        if (strResponse != "")
                                        {
                                            response.ResponseStatus = false;
                                            response.ResponseString = strResponse;
                                        }
                                    }
                                }
                                else
                                {
                                    response.ResponseStatus = false;
                                    response.ResponseString = "Beneficiary account is not mapped with the Client";
                                }
                            }
                            else
                            {
                                response.ResponseStatus = false;
                                response.ResponseString = "DP Bank URL not set";
                            }
                        }
                    }
                    else
                    {
                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** GetDPDetails() ** DP ** " + ErrorDesc);
                        bIsERROR = true;
                    }
                }
                else
                {
                    response.ResponseStatus = false;
                    response.ResponseString = "Please select DP Bank";
                }
            }
            catch (Exception ex)
            {
                // Any exception, including index errors from short requests, ends here; the
                // finally block below then writes the same message again.
                bIsERROR = true;
                response.ResponseStatus = false;
                response.ResponseString = "Error occured while making request";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetDPDetails", ex);
            }
            finally
            {
                // The finally block runs before the refresh step below, so a flagged error always
                // leaves ResponseStatus false and the refresh is skipped.
                if (bIsERROR)
                {
                    response.ResponseStatus = false;
                    response.ResponseString = "Error occured while making request";
                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** GetDPDetails() ** DP ** Failed to get records");
                }
            }
            // The refresh runs only when every earlier step kept ResponseStatus true and the bank
            // is neither "PNB" nor the C_S_BANK_ID_UCOHOLDSYNC id, since those two return a URL to
            // open. A bank id that matched no branch above also reaches here with status true. The
            // refresh replaces ResponseString, so the caller receives the stored holdings text or
            // the refresh's own error.
            if (response.ResponseStatus == true && _strBankId != "PNB" && _strBankId != Constants.C_S_BANK_ID_UCOHOLDSYNC)
            {
                WebGenericResponse _getUsersDPDetails = new WebGenericResponse();
                if (FT.GenericBL.ConfigManager.PGDP_RALLETIX_SIBHOLD == "ON" && _strBankId == "SIB")
                {
                    // With the flag "ON" a "SIB" view is refreshed through the variant that also
                    // merges the stock view carried after the '$'.
                    _getUsersDPDetails = DPDataFetcher.GetUsersDPDetailsFromDBSIB(strRequest, strOCToken, EncOCToken, ReqProduct, strOCTransactionId);
                }
                else
                {
                    _getUsersDPDetails = DPDataFetcher.GetUsersDPDetailsFromDB(strRequest, strOCToken, EncOCToken, ReqProduct, strOCTransactionId);
                }
                response.ResponseStatus = _getUsersDPDetails.ResponseStatus;
                response.ResponseString = _getUsersDPDetails.ResponseString;
            }
            return response;
        }
        /// <summary>
        /// To process Bank Request
        /// </summary>
        /// <param name="strTargetUrl"></param>
        /// <param name="strGroupCode"></param>
        /// <param name="objDPRequest"></param>
        /// <param name="SITemplateID"></param>
        /// <returns></returns>
        public static string ProcessBankRequest(string strTargetUrl, string strGroupCode, DP.clsDPSendRequest objDPRequest, string SITemplateID)
        {
            // Sends one DP message to a bank and returns an empty string when the reply is
            // accepted, or the error text otherwise. The parameters come from FormQueryString with
            // the group code and target URL; the reply is read as ASCII, unescaped, cut to the
            // part starting at "<DPIFTXN>", checked by CheckHoldingViewResponse and, only when
            // accepted, handed to DP.AllDPResponse with the SI template id. Any exception,
            // including network failures and a reply without the marker, yields "Error occured
            // while making request".
            string _strResponseStatus = "";
            try
            {
                string strRequestURL = string.Empty;
                string strRequest = "sRequestParm=";
                string strAdditionparam = string.Empty;
                strAdditionparam = objDPRequest.FormQueryString(strGroupCode, strTargetUrl);

                strRequestURL = strTargetUrl + "?" + strRequest + strAdditionparam;
                ErrorLogInfo.WriteInfoLog("GetDPDetails Step 5 - ProcessBankRequest strRequestURL-" + strRequestURL);
                string _strConnectionURLType = "GET";
                // Group codes "12", "13", "14" and "15" are sent as POST; every other code goes as
                // GET with the parameters in the query string. The view, hold and release paths
                // pass the same code per bank, so this choice follows the bank.
                if (strGroupCode == "13" || strGroupCode == "14" || strGroupCode == "15" || strGroupCode == "12")
                { _strConnectionURLType = "POST"; }

                // The log line uses the GET-style URL even for POST, so the logged text still
                // shows the parameters that go into the body.
                string strBankDebugData = "DPDataFetcher.cs ** ProcessBankRequest() **RequestType : " + objDPRequest.MessageType + " \\nRequest to Bank : \\n" + strRequestURL;
                ErrorLogInfo.WriteInfoLog(strBankDebugData);

                // For POST the URL goes back to the bare target because the parameters travel in
                // the body. The ServicePointManager settings are process-wide and affect every
                // later HttpWebRequest: removing the callback before adding it keeps a single
                // subscription across calls, the protocol is limited to TLS 1.2, and the per-host
                // connection limit becomes 9999.
                if (_strConnectionURLType == "POST")
                {
                    strRequestURL = strTargetUrl;
                    ServicePointManager.ServerCertificateValidationCallback -= CustomCertificateValidation;
                    ServicePointManager.ServerCertificateValidationCallback += CustomCertificateValidation;
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    ServicePointManager.DefaultConnectionLimit = 9999;
                }

                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(new Uri(strRequestURL));
                httpWReq.Method = _strConnectionURLType;
                if (_strConnectionURLType == "POST")
                {

                    httpWReq.ContentType = "application/x-www-form-urlencoded";
                    httpWReq.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; CK={CVxk71YSfgiE6+6P6ftT7lWzblrdvMbRqavYf/6OcMIH8wfE6iK7TNkcwFAsxeChX7qRAlQhvPWso3KI6Jthvnvls9scl+OnAEhsgv+tuvs=}; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
                    // The body is "sRequestParm=" plus the parameters, UTF-8 encoded;
                    // ContentLength must equal the byte count and be set before the request stream
                    // is opened.
                    byte[] PostData = Encoding.UTF8.GetBytes(strRequest + strAdditionparam);
                    httpWReq.ContentLength = PostData.Length;

                    httpWReq.AllowAutoRedirect = true;
                    // The request stream is written and closed before GetResponse; a non-success
                    // HTTP status makes GetResponse throw WebException, handled by the catch
                    // below.
                    Stream stream = httpWReq.GetRequestStream();
                    stream.Write(PostData, 0, PostData.Length);
                    stream.Close();
                }
                HttpWebResponse wRspn = (HttpWebResponse)httpWReq.GetResponse();
                BinaryReader reader = new BinaryReader(wRspn.GetResponseStream());
                string strResponse = string.Empty;

                while (true)
                {
                    // Reads 4096 bytes at a time until ReadBytes returns an empty array at end of
                    // stream. ASCII decoding maps each byte to one character, so chunk borders
                    // never split a character, but any byte above 127 becomes '?'.
                    byte[] bytes = reader.ReadBytes(4096);
                    if (bytes.Length == 0)
                        break;
                    strResponse += Encoding.ASCII.GetString(bytes);
                }
                reader.Close();
                wRspn.Close();

                string strBankResponseDebugInfo = "DPDataFetcher.cs ** ProcessBankRequest() **Unformatted Response from Bank: \\n" + strResponse;
                ErrorLogInfo.WriteInfoLog(strBankResponseDebugInfo);

                // Banks wrap the XML as escaped text, so restoring the angle brackets makes it
                // parseable; other entities such as &amp; are left as they are.
                strResponse = strResponse.Replace("&lt;", "<").Replace("&gt;", ">");//Replace control characters into text
                // Everything before "<DPIFTXN>" is dropped. If the marker is absent, IndexOf
                // returns -1 and Substring throws ArgumentOutOfRangeException, which ends in the
                // generic error message.
                int Index = strResponse.IndexOf("<DPIFTXN>");
                strResponse = strResponse.Substring(Index);

                if (objDPRequest.DPBankId == "ANDHRA" || objDPRequest.DPBankId == "UBI" || objDPRequest.DPBankId == "SIB" || objDPRequest.DPBankId == "CBI" || objDPRequest.DPBankId == "AXISNSDL"
                    || objDPRequest.DPBankId == "AXISCDSL" || objDPRequest.DPBankId == "SHCIL" || objDPRequest.DPBankId == "BOB")
                {
                    // For these banks the XML sits inside a wrapper that closes with "</string>";
                    // cutting at the first occurrence leaves only the DPIFTXN document, and
                    // without the tag the text is kept whole.
                    if (strResponse.Contains("</string>"))
                    {
                        strResponse = strResponse.Substring(0, strResponse.IndexOf("</string>"));
                    }
                }

                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessBankRequest() **Response after formatting : \\n" + strResponse);

                // The reply travels under the key "ResponseParameter", which
                // CheckHoldingViewResponse reads and DP.AllDPResponse receives.
                NameValueCollection BankResponse = new NameValueCollection();
                BankResponse.Add("ResponseParameter", strResponse);

                _strResponseStatus = CheckHoldingViewResponse(BankResponse, objDPRequest.DPBankId);

                // DP.AllDPResponse processes only accepted replies; a rejected reply returns its
                // message without any processing.
                if (_strResponseStatus == "")
                {
                    DP.AllDPResponse objProcessDPResponse = new DP.AllDPResponse();
                    objProcessDPResponse.SITemplateID = SITemplateID;
                    objProcessDPResponse.ProcessDPResponse(objDPRequest.DPBankId, BankResponse, objDPRequest);
                }
            }
            catch (Exception ex)
            {
                _strResponseStatus = "Error occured while making request";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "ProcessBankRequest", ex);
            }
            return _strResponseStatus;
        }
        /// <summary>
        /// To check holding view response
        /// </summary>
        /// <param name="nvcResponse"></param>
        /// <param name="strDPBankId"></param>
        /// <returns></returns>
        public static string CheckHoldingViewResponse(NameValueCollection nvcResponse, string strDPBankId)
        {
            // Parses a bank reply and returns an empty string when its response code is "0000" or
            // "00000", the bank's description otherwise, and "Error occured while parsing
            // response" when the XML cannot be loaded or walked. The element holding the code
            // depends on the bank id and, for some banks, on the MSGTP message type. When
            // PGDP_RALLETIX_SIBHOLD is anything other than "OFF", a non-success code also returns
            // an empty string, so every parsable reply is treated as accepted.
            string strHoldingViewResponse = "";
            try
            {
                string strResponseParameter = nvcResponse["ResponseParameter"];
                string strResponseStatus = string.Empty;
                string strErrorDescription = string.Empty;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strResponseParameter);

                // For "HDFC" and "BOB" the MSGTP of the last TXNHDR decides where the code lives:
                // "HDRP" or "AERP" use TXNDTL for "BOB" and TXNDTL1 for "HDFC", while "HARP" and
                // "HRRP" use TXNDTL. Any other message type leaves the node list null, so the
                // foreach throws NullReferenceException and the parse error message is returned.
                if (strDPBankId == "HDFC" || strDPBankId == "BOB")
                {
                    string strMessageType = string.Empty;
                    foreach (XmlElement DP_ACCHLDS in doc.GetElementsByTagName("TXNHDR"))
                    {
                        if (DP_ACCHLDS.GetElementsByTagName("MSGTP")[0] != null)
                        {
                            strMessageType = DP_ACCHLDS.GetElementsByTagName("MSGTP")[0].InnerText;
                        }
                    }
                    XmlNodeList objTxnDetails = null;
                    if (strMessageType == "HDRP" || strMessageType == "AERP")
                    {
                        if (strDPBankId == "BOB")
                        {
                            objTxnDetails = doc.GetElementsByTagName("TXNDTL");
                        }
                        else
                        {
                            objTxnDetails = doc.GetElementsByTagName("TXNDTL1");
                        }
                    }
                    else if (strMessageType == "HARP" || strMessageType == "HRRP")
                    {
                        objTxnDetails = doc.GetElementsByTagName("TXNDTL");
                    }
                    // When several detail elements exist, the last one with RESPCD and the last
                    // one with RESPDESC win; an element without them keeps the earlier value.
                    foreach (XmlElement DP_ACCHLDS in objTxnDetails)
                    {
                        if (DP_ACCHLDS.GetElementsByTagName("RESPCD")[0] != null)
                        {
                            strResponseStatus = DP_ACCHLDS.GetElementsByTagName("RESPCD")[0].InnerText;
                        }
                        if (DP_ACCHLDS.GetElementsByTagName("RESPDESC")[0] != null)
                        {
                            strErrorDescription = DP_ACCHLDS.GetElementsByTagName("RESPDESC")[0].InnerText;
                        }
                    }
                }
                else if (strDPBankId == "SHCIL")
                {
                    // For "SHCIL" a holdings reply ("HDRP") carries no RESPCD, so success is
                    // derived from RECCNT: RECCNT 3 gives code "00000" and success, RECCNT 0 gives
                    // an empty code and the text "No Records available". Other message types read
                    // RESPCD and RESPDESC from TXNDTL.
                    string strMessageType = string.Empty;
                    foreach (XmlElement DP_ACCHLDS in doc.GetElementsByTagName("TXNHDR"))
                    {
                        if (DP_ACCHLDS.GetElementsByTagName("MSGTP")[0] != null)
                        {
                            strMessageType = DP_ACCHLDS.GetElementsByTagName("MSGTP")[0].InnerText;
                        }
                    }
                    var TXNDTLNodeName = "TXNDTL";

                    if (strMessageType == "HDRP")
                    {
                        int nRecordCount = 0;
                        foreach (XmlElement DP_ACCHLDS in doc.GetElementsByTagName(TXNDTLNodeName))
                        {

                            // The last TXNDTL with a RECCNT decides the count; a non-numeric
                            // RECCNT makes Convert.ToInt32 throw FormatException, returned as the
                            // parse error message.
                            if (DP_ACCHLDS.GetElementsByTagName("RECCNT")[0] != null)
                            {
                                if ((Convert.ToString(DP_ACCHLDS.GetElementsByTagName("RECCNT")[0])) != "")
                                    nRecordCount = Convert.ToInt32(DP_ACCHLDS.GetElementsByTagName("RECCNT")[0].InnerText);
                            }


                        }
                        strResponseStatus = nRecordCount > 0 ? "00000" : "";
                        strErrorDescription = nRecordCount > 0 ? "" : "No Records available";

                    }
                    else
                    {
                        foreach (XmlElement DP_ACCHLDS in doc.GetElementsByTagName(TXNDTLNodeName))
                        {
                            if (DP_ACCHLDS.GetElementsByTagName("RESPCD")[0] != null)
                            {
                                strResponseStatus = DP_ACCHLDS.GetElementsByTagName("RESPCD")[0].InnerText;
                            }
                            if (DP_ACCHLDS.GetElementsByTagName("RESPDESC")[0] != null)
                            {
                                strErrorDescription = DP_ACCHLDS.GetElementsByTagName("RESPDESC")[0].InnerText;
                            }
                        }
                    }
                }
                else
                {
                    // All other banks read RESPCD and RESPDESC from TXNDTL elements. A reply
                    // without any TXNDTL leaves both code and description empty; the failure
                    // branch then returns that empty description, so callers treat the reply as
                    // accepted.
                    var TXNDTLNodeName = "TXNDTL";

                    foreach (XmlElement DP_ACCHLDS in doc.GetElementsByTagName(TXNDTLNodeName))
                    {
                        if (DP_ACCHLDS.GetElementsByTagName("RESPCD")[0] != null)
                        {
                            strResponseStatus = DP_ACCHLDS.GetElementsByTagName("RESPCD")[0].InnerText;
                        }
                        if (DP_ACCHLDS.GetElementsByTagName("RESPDESC")[0] != null)
                        {
                            strErrorDescription = DP_ACCHLDS.GetElementsByTagName("RESPDESC")[0].InnerText;
                        }
                    }
                }

                // Both the four-zero and the five-zero codes count as success.
                if (!(strResponseStatus == "0000" || strResponseStatus == "00000"))
                {
                    // With the flag exactly "OFF" the bank's description is returned; with any
                    // other value the method returns an empty string even for a failure code.
                    if (FT.GenericBL.ConfigManager.PGDP_RALLETIX_SIBHOLD == "OFF")
                    {
                        strHoldingViewResponse = strErrorDescription;
                    }
                    else
                    {
                        strHoldingViewResponse = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                strHoldingViewResponse = "Error occured while parsing response";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "CheckHoldingViewResponse", ex);
            }
            return strHoldingViewResponse;
        }
        /// <summary>
        /// To process bom request
        /// </summary>
        /// <param name="strTargetURL"></param>
        /// <param name="objDPRequest"></param>
        /// <param name="SITemplateID"></param>
        /// <returns></returns>
        public static string ProcessBOMRequest(string strTargetURL, DP.clsDPSendRequest objDPRequest, string SITemplateID)
        {
            // Sends one DP message to the "BOM" bank by GET and returns an empty string when
            // accepted. It differs from ProcessBankRequest in three ways: group code "2" and an
            // empty URL go to FormQueryString, the parameters are URL-encoded, and the reply must
            // contain both "<DPIFTXN>" and "</string>"; either marker absent makes Substring
            // throw, giving "Error occured while making request".
            string _strResponseStatus = "";
            try
            {
                string strAdditionParam = objDPRequest.FormQueryString("2", string.Empty);
                // UrlEncode escapes characters such as '&', '=', '<' and spaces in the parameters,
                // so they arrive as a single query value.
                string strRequestURL = strTargetURL + "?sRequestParm=" + System.Web.HttpUtility.UrlEncode(strAdditionParam);

                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessBOMRequest() **RequestType : " + objDPRequest.MessageType + " \\nRequest to BOM : \\n" + strRequestURL);

                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(new Uri(strRequestURL));
                httpWReq.Method = "GET";
                HttpWebResponse wRspn = (HttpWebResponse)httpWReq.GetResponse();
                BinaryReader reader = new BinaryReader(wRspn.GetResponseStream());
                string strResponse = string.Empty;

                while (true)
                {
                    byte[] bytes = reader.ReadBytes(4096);
                    if (bytes.Length == 0)
                        break;
                    strResponse += Encoding.ASCII.GetString(bytes);
                }
                reader.Close();
                wRspn.Close();
                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessBOMRequest() **Unformatted Response from BOM: \\n" + strResponse);

                strResponse = strResponse.Replace("&lt;", "<").Replace("&gt;", ">");//Replace control characters into text
                int Index = strResponse.IndexOf("<DPIFTXN>");
                strResponse = strResponse.Substring(Index);

                // Cuts at the first "</string>", keeping only the DPIFTXN document; an absent tag
                // gives -1 and Substring throws.
                Index = strResponse.IndexOf("</string>");
                strResponse = strResponse.Substring(0, Index);

                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessBOMRequest() **Response after formatting : \\n" + strResponse);

                NameValueCollection BankResponse = new NameValueCollection();
                BankResponse.Add("ResponseParameter", strResponse);

                // The bank id "BOM" is passed as a literal rather than taken from the request
                // object, so the check always uses the generic TXNDTL path.
                _strResponseStatus = CheckHoldingViewResponse(BankResponse, "BOM");

                if (_strResponseStatus == "")
                {
                    DP.AllDPResponse objProcessDPResponse = new DP.AllDPResponse();
                    objProcessDPResponse.SITemplateID = SITemplateID;
                    objProcessDPResponse.ProcessDPResponse("BOM", BankResponse, objDPRequest);
                }
            }
            catch (Exception ex)
            {
                _strResponseStatus = "Error occured while making request";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "ProcessBOMRequest", ex);
            }
            return _strResponseStatus;
        }
        /// <summary>
        /// To process fed bank request
        /// </summary>
        /// <param name="strTargetUrl"></param>
        /// <param name="objDPRequest"></param>
        /// <param name="SITemplateID"></param>
        /// <returns></returns>
        public static string ProcessFedBankRequest(string strTargetUrl, DP.clsDPSendRequest objDPRequest, string SITemplateID)
        {
            // Sends one "FED" message and hands the reply to DP.AllDPResponse without checking it
            // here; the message type travels along as "RequestType". It returns an empty string
            // whenever no exception occurs, so error codes inside a bank reply never reach the
            // caller through this value, and an exception gives "Error occured while making
            // request".
            string _strResponseStatus = "";
            try
            {
                // Group code "3" with no URL builds the parameters, which are appended to the
                // target without URL encoding.
                string strAdditionParam = objDPRequest.FormQueryString("3", string.Empty);
                string strRequestURL = strTargetUrl + "?sRequestParm=" + strAdditionParam;
                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessFedBankRequest() **RequestType : " + objDPRequest.MessageType + " \\nRequest to FED : \\n" + strRequestURL);

                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(new Uri(strRequestURL));
                // The method is POST, but the parameters travel in the query string and no body is
                // written.
                httpWReq.Method = "POST";
                HttpWebResponse wRspn = (HttpWebResponse)httpWReq.GetResponse();
                BinaryReader reader = new BinaryReader(wRspn.GetResponseStream());
                string strResponse = string.Empty;

                while (true)
                {
                    byte[] bytes = reader.ReadBytes(4096);
                    if (bytes.Length == 0)
                        break;
                    strResponse += Encoding.ASCII.GetString(bytes);
                }
                reader.Close();
                wRspn.Close();

                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessFedBankRequest() **UnProcessed Response from FED: \\n" + strResponse);

                // The whole reply, neither unescaped nor trimmed, is stored under
                // "ResponseParameter", together with the message type under "RequestType".
                NameValueCollection BankResponse = new NameValueCollection();
                BankResponse.Add("ResponseParameter", strResponse);
                BankResponse.Add("RequestType", objDPRequest.MessageType);

                DP.AllDPResponse objProcessDPResponse = new DP.AllDPResponse();
                objProcessDPResponse.SITemplateID = SITemplateID;
                objProcessDPResponse.ProcessDPResponse("FED", BankResponse, objDPRequest);
            }
            catch (Exception ex)
            {
                _strResponseStatus = "Error occured while making request";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "ProcessFedBankRequest", ex);
            }
            return _strResponseStatus;
        }
        /// <summary>
        /// To process bob bank request
        /// </summary>
        /// <param name="strTargetUrl"></param>
        /// <param name="strGroupCode"></param>
        /// <param name="objDPRequest"></param>
        /// <param name="SITemplateID"></param>
        /// <returns></returns>
        public static string ProcessBOBBankRequest(string strTargetUrl, string strGroupCode, DP.clsDPSendRequest objDPRequest, string SITemplateID)
        {
            // Sends a "BOB" message that FormQueryString may split into several payloads joined by
            // '^'; each payload is sent as "?XMLDATA=<payload>" with the HTTP method named in
            // DP_BOB_REQUEST_METHOD. Each reply is unescaped, cut at "<DPIFTXN>", checked and
            // processed like ProcessBankRequest. The returned value is the check result of the
            // last payload; the catch only logs, so after an exception the caller receives
            // whatever the last completed check produced, or an empty string.
            string _strResponseStatus = "";
            try
            {
                string strRequestURL = string.Empty;
                string strAdditionparam = string.Empty;
                strAdditionparam = objDPRequest.FormQueryString(strGroupCode, strTargetUrl);

                //This is to split request
                string[] strRequests = strAdditionparam.Split(new char[] { '^' });
                // The HTTP method comes from configuration, so the same loop serves both GET and
                // POST setups.
                string RequestMethod = FT.GenericBL.ConfigManager.DP_BOB_REQUEST_METHOD;
                foreach (string strRequest in strRequests)
                {
                    // Payloads are appended without URL encoding; a parameter string without '^'
                    // produces exactly one request.
                    strRequestURL = strTargetUrl + "?XMLDATA=" + strRequest;

                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessBOBBankRequest() **RequestType : " + objDPRequest.MessageType + "\\nRequest to Bank : \\n" + strRequestURL);

                    HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(new Uri(strRequestURL));
                    httpWReq.Method = RequestMethod;

                    // Only the first call in the process seeds the shared list with the
                    // Description; later calls find it non-empty and only append.
                    if (strBOBResponseMsgs.Count == 0)
                        strBOBResponseMsgs.Add(objDPRequest.Description);
                    HttpWebResponse wRspn = (HttpWebResponse)httpWReq.GetResponse();
                    BinaryReader reader = new BinaryReader(wRspn.GetResponseStream());
                    string strResponse = string.Empty;

                    while (true)
                    {
                        byte[] bytes = reader.ReadBytes(4096);
                        if (bytes.Length == 0)
                            break;
                        strResponse += Encoding.ASCII.GetString(bytes);
                        // The text read so far is parsed after each chunk, so it must already be a
                        // complete XML document whose root has a TXNDTL child; otherwise Parse
                        // throws or Element returns null, and the exception ends every remaining
                        // payload through the catch. Each RESPDESC child found is appended to the
                        // shared list.
                        foreach (System.Xml.Linq.XElement ele in System.Xml.Linq.XElement.Parse(strResponse).Element("TXNDTL").Elements())
                        {
                            if (ele.Name == "RESPDESC")
                            {
                                strBOBResponseMsgs.Add(ele.Value);
                            }
                        }
                    }

                    reader.Close();
                    wRspn.Close();

                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessBOBBankRequest() **Unformatted Response from Bank: \\n" + strResponse);

                    // Unlike ProcessBankRequest, no "</string>" trimming happens here, so the
                    // reply must end with the DPIFTXN document for the check to load it.
                    string strResponseStr = strResponse.Replace("&lt;", "<").Replace("&gt;", ">");//Replace control characters into text
                    int Index = strResponseStr.IndexOf("<DPIFTXN>");
                    strResponseStr = strResponseStr.Substring(Index);

                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessBOBBankRequest() **Response after formatting : \\n" + strResponseStr);

                    NameValueCollection BankResponse = new NameValueCollection();
                    BankResponse.Add("ResponseParameter", strResponseStr);

                    _strResponseStatus = CheckHoldingViewResponse(BankResponse, objDPRequest.DPBankId);

                    if (_strResponseStatus == "")
                    {
                        DP.AllDPResponse objProcessDPResponse = new DP.AllDPResponse();
                        objProcessDPResponse.SITemplateID = SITemplateID;
                        objProcessDPResponse.ProcessDPResponse(objDPRequest.DPBankId, BankResponse, objDPRequest);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "ProcessBOBBankRequest", ex);
            }
            return _strResponseStatus;
        }
        /// <summary>
        /// To process ing request
        /// </summary>
        /// <param name="strTargetUrl"></param>
        /// <param name="objDPRequest"></param>
        /// <param name="SITemplateID"></param>
        /// <returns></returns>
        public static string ProcessINGRequest(string strTargetURL, DP.clsDPSendRequest objDPRequest, string SITemplateID)
        {
            // Talks to the "ING" bank through the generated SOAP client and returns an empty
            // string when the reply is accepted. The operation follows the message type: "AERQ"
            // asks for the account balance, "HARQ" adds a hold and "HRRQ" releases one, each with
            // the payload from FormQueryString group code "4". The raw reply is checked by
            // CheckINGHoldingViewResponse; accepted replies are unescaped and passed with the
            // batch id to ProcessINGResponse.
            string _strResponseStatus = "";
            try
            {
                WEBBL.ALNETROService.OSTDEBOSWSIService obj = new WEBBL.ALNETROService.OSTDEBOSWSIService();
                obj.Url = strTargetURL;

                // Credentials come from the DP gateway table for "ING". With no row the credential
                // stays empty and the proxy is never configured, even when a proxy address is set,
                // because the proxy setup sits inside this check.
                DataTable dtPGDPCredentials = GetDPBankAuthDetails("ING");
                NetworkCredential myCred = new NetworkCredential();
                if (dtPGDPCredentials.Rows.Count > 0)
                {
                    myCred.UserName = Convert.ToString(dtPGDPCredentials.Rows[0]["sUserName"]);
                    // The stored password is decrypted with CommonMethods.Decrypting just before
                    // use; only the proxy address and proxy user name reach the log.
                    myCred.Password = CommonMethods.Decrypting(Convert.ToString(dtPGDPCredentials.Rows[0]["sPassword"]));
                    if (FT.GenericBL.PGConfigManager.PG_PROXY_IP.Trim() != string.Empty)
                    {
                        // A non-empty proxy address requires a numeric PG_PROXY_PORT; anything
                        // else throws FormatException and ends the request with the generic error.
                        WebProxy myProxy = new WebProxy(FT.GenericBL.PGConfigManager.PG_PROXY_IP.Trim(), Convert.ToInt32(FT.GenericBL.PGConfigManager.PG_PROXY_PORT));
                        NetworkCredential myNetCred = new NetworkCredential(FT.GenericBL.PGConfigManager.PG_PROXY_USERNAME, FT.GenericBL.PGConfigManager.PG_PROXY_PWD);
                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessINGRequest() **Proxy IP:" + FT.GenericBL.PGConfigManager.PG_PROXY_IP + "Proxy UserName:" + FT.GenericBL.PGConfigManager.PG_PROXY_USERNAME);
                        Uri uri = myProxy.Address;
                        CredentialCache myCredentialCache = new CredentialCache();
                        // The proxy credentials are registered for Basic authentication against
                        // the proxy's own address.
                        myCredentialCache.Add(uri, "Basic", myNetCred);
                        myProxy.Credentials = myCredentialCache;
                        obj.Proxy = myProxy;
                    }
                }
                Uri myUri = new Uri(obj.Url);
                // GetCredential on a NetworkCredential returns the same credential for any URI and
                // scheme, so the client gets the decrypted user name and password, or empty ones
                // when no row was found.
                ICredentials netcred = myCred.GetCredential(myUri, "Basic");
                obj.Credentials = netcred;

                // Removing before adding keeps exactly one subscription of the validation callback
                // on the process-wide ServicePointManager.
                ServicePointManager.ServerCertificateValidationCallback -= CustomCertificateValidation;
                ServicePointManager.ServerCertificateValidationCallback += CustomCertificateValidation;

                string response = string.Empty;
                // For the balance query a failing call is caught locally and the method goes on
                // with an empty reply; CheckINGHoldingViewResponse then fails to load the empty
                // XML and returns "Error occured while making request", which becomes the result.
                // Hold and release calls are not wrapped, so their exceptions reach the outer
                // catch with the same text.
                if (objDPRequest.MessageType.Trim() == "AERQ")
                {
                    string strAcctBalReq = objDPRequest.FormQueryString("4", string.Empty);
                    WEBBL.ALNETROService.InquireAccountBalance _DPPledge = new WEBBL.ALNETROService.InquireAccountBalance();
                    _DPPledge.acctBalReq = strAcctBalReq;
                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessINGRequest() **Account Bal Request Sent : \\n" + _DPPledge.acctBalReq);
                    try
                    {
                        WEBBL.ALNETROService.InquireAccountBalanceResponse objHoldingRes = obj.InquireAccountBalance(_DPPledge);
                        response = objHoldingRes.@return;
                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessINGRequest() **Account Bal Reponse Received : \\n" + objHoldingRes.@return);
                    }
                    catch (Exception ex)
                    {
                        _strResponseStatus = "Error occured while making request";
                        ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "ProcessINGRequest", ex);
                    }
                }
                else if (objDPRequest.MessageType.Trim() == "HARQ")
                {
                    string strAdditionParam = objDPRequest.FormQueryString("4", string.Empty);
                    WEBBL.ALNETROService.AddHold objAddHold = new WEBBL.ALNETROService.AddHold();
                    objAddHold.addHoldReq = strAdditionParam;
                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessINGRequest() **Hold Request Sent : \\n" + objAddHold.addHoldReq);
                    WEBBL.ALNETROService.AddHoldResponse objAddHoldRes = obj.AddHold(objAddHold);
                    response = objAddHoldRes.@return;
                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessINGRequest() **Hold Reponse Received : \\n" + objAddHoldRes.@return);
                }
                else if (objDPRequest.MessageType.Trim() == "HRRQ")
                {
                    string strAdditionParam = objDPRequest.FormQueryString("4", string.Empty);
                    WEBBL.ALNETROService.ReleaseHold objReleaseHold = new WEBBL.ALNETROService.ReleaseHold();
                    objReleaseHold.releaseHoldReq = strAdditionParam;
                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessINGRequest() **Release Request Sent : \\n" + objReleaseHold.releaseHoldReq);
                    WEBBL.ALNETROService.ReleaseHoldResponse objReleaseHoldRes = obj.ReleaseHold(objReleaseHold);
                    response = objReleaseHoldRes.@return;
                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessINGRequest() **Release Response Received : \\n" + objReleaseHoldRes.@return);
                }
                // The unescaped copy is only logged and processed; the check below works on the
                // raw reply. A message type other than the three above leaves the reply empty,
                // which the check turns into an error message.
                string strResponseStr2 = response.Replace("&lt;", "<").Replace("&gt;", ">");

                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessINGRequest() **Response after formatting : \\n" + strResponseStr2);

                _strResponseStatus = CheckINGHoldingViewResponse(response, objDPRequest.MessageType);

                if (_strResponseStatus == "")
                {
                    DP.AllDPResponse objProcessDPResponse = new DP.AllDPResponse();
                    objProcessDPResponse.SITemplateID = SITemplateID;
                    // ProcessDPHoldRequest and ProcessDPReleaseRequest give every ING sub-request
                    // of a call the same BatchId, so each processed reply carries that call's
                    // batch id.
                    objProcessDPResponse.ReqBatchId = objDPRequest.BatchId;
                    objProcessDPResponse.ProcessINGResponse(strResponseStr2);
                }
            }
            catch (Exception ex)
            {
                _strResponseStatus = "Error occured while making request";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "ProcessINGRequest", ex);
            }
            return _strResponseStatus;
        }
        /// <summary>
        /// To check x certificate validation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="cert"></param>
        /// <param name="chain"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool CustomCertificateValidation(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors error)
        {
            // Registered by ProcessBankRequest for POST calls and by ProcessINGRequest. It accepts
            // a server certificate only when SslPolicyErrors is None, so a name mismatch, a chain
            // error or an absent certificate rejects the connection; the sender, certificate and
            // chain arguments are not inspected beyond that flag.
            return error == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// To get the bank authorization details
        /// </summary>
        /// <param name="strDPBankId"></param>
        /// <returns></returns>
        public static DataTable GetDPBankAuthDetails(string strDPBankId)
        {
            // Returns the first table of stp_DPGetBankAuthDetails for the given bank id from the
            // DP gateway database. On any exception the error is logged and the initial empty
            // DataTable, with no columns and no rows, is returned, which ProcessINGRequest treats
            // as having no credentials.
            DataTable dtDPBankAuthDetails = new DataTable();
            try
            {
                DataSet dsDPBank = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true).ExecuteDataSet("stp_DPGetBankAuthDetails", strDPBankId);
                if (dsDPBank != null || dsDPBank.Tables.Count != 0)
                {
                    dtDPBankAuthDetails = dsDPBank.Tables[0];
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetDPBankAuthDetails", ex);
            }
            return dtDPBankAuthDetails;
        }
        /// <summary>
        /// To check ing holding view response
        /// </summary>
        /// <param name="strResp"></param>
        /// <param name="strMsgType"></param>
        /// <returns></returns>
        public static string CheckINGHoldingViewResponse(string strResp, string strMsgType)
        {
            // Checks a raw "ING" SOAP reply and returns an empty string when it is accepted.
            // ErrorData elements take precedence, and the last Description found is returned.
            // Otherwise the code is read from TXNDTL1 for "AERQ" and from TXNDTL for "HARQ" and
            // "HRRQ", and only "0000" counts as success, unlike CheckHoldingViewResponse, which
            // also accepts "00000" and has a configuration override. Load or walk errors,
            // including an empty reply, return "Error occured while making request".
            string strHoldingViewResponse = "";
            try
            {
                string strResponseParameter = strResp;
                string strResponseStatus = string.Empty;
                string strErrorDescription = string.Empty;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strResponseParameter);
                XmlNodeList objNodeErrorList = doc.GetElementsByTagName("ErrorData");
                // If ErrorData elements exist but none carries a Description, the result stays
                // empty and the reply counts as accepted.
                if (objNodeErrorList.Count > 0)
                {
                    foreach (XmlElement objErrDetails in objNodeErrorList)
                    {
                        if (objErrDetails.GetElementsByTagName("Description")[0] != null)
                        {
                            strHoldingViewResponse = objErrDetails.GetElementsByTagName("Description")[0].InnerText;
                        }
                    }
                }
                else
                {
                    XmlNodeList objTxnDetails = null;
                    // A message type other than the three listed leaves the node list null, so the
                    // foreach throws NullReferenceException and the catch returns the generic
                    // error.
                    if (strMsgType.Trim() == "AERQ")
                    {
                        objTxnDetails = doc.GetElementsByTagName("TXNDTL1");
                    }
                    else if (strMsgType.Trim() == "HARQ" || strMsgType.Trim() == "HRRQ")
                    {
                        objTxnDetails = doc.GetElementsByTagName("TXNDTL");
                    }

                    foreach (XmlElement DP_ACCHLDS in objTxnDetails)
                    {
                        if (DP_ACCHLDS.GetElementsByTagName("RESPCD")[0] != null)
                        {
                            strResponseStatus = DP_ACCHLDS.GetElementsByTagName("RESPCD")[0].InnerText;
                        }
                        if (DP_ACCHLDS.GetElementsByTagName("RESPDESC")[0] != null)
                        {
                            strErrorDescription = DP_ACCHLDS.GetElementsByTagName("RESPDESC")[0].InnerText;
                        }
                    }

                    // With several detail elements, the last RESPCD and last RESPDESC decide; a
                    // non-success code returns the description, which may itself be empty and then
                    // reads as acceptance.
                    if (!(strResponseStatus == "0000"))
                    {
                        strHoldingViewResponse = strErrorDescription;
                    }
                }
            }
            catch (Exception ex)
            {
                strHoldingViewResponse = "Error occured while making request";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "CheckINGHoldingViewResponse", ex);
            }
            return strHoldingViewResponse;
        }
        /// <summary>
        /// To get users dp details from db
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse GetUsersDPDetailsFromDB(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Reads the stored holding view for a user, group and bank and returns it flattened in
            // ResponseString: rows joined with '$' and every column joined with '|', in the
            // table's column order. It shares the pipe layout of its callers: 0 user id, 1 group
            // id, 2 user code, 4 and 5 booleans that must parse, 6 SI template, 9 DP bank id and,
            // for "BOB", "AXISNSDL" and "AXISCDSL", 12 the comma-separated market segments for
            // GetISINDetailsForDP. Those three banks also get price, token and scrip details, and
            // "BOB" rows get blocked sell quantities from stock-view settings.
            WebGenericResponse _response = new WebGenericResponse();
            _response.ResponseStatus = true;

            try
            {
                string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                string strUserId = arrRequest[0];
                string strGroupId = arrRequest[1];
                string strUserCode = arrRequest[2];
                string strGroupCode = arrRequest[3];
                bool bIsFODealer = Convert.ToBoolean(arrRequest[4]);

                bool bIsReadOnly = Convert.ToBoolean(arrRequest[5]);

                string strUserManagerSITemplate = arrRequest[6];
                string strManagerCurVer = arrRequest[7];
                string UserName = arrRequest[8];
                string strDPBankId = arrRequest[9];
                string ClientBeneficiaryId = arrRequest[10];
                string BeneficiaryId = arrRequest[11];

                DataSet dtGetDPFromDB = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true).ExecuteDataSet("stp_GetHoldingView", strUserId.Trim(), strGroupId.Trim(), strDPBankId.Trim());
                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(strUserManagerSITemplate);

                int nResponseCode;

                // The session is checked after the holdings read but before any table is changed;
                // on failure only the session code is returned.
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, SelTemplateObj, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    _response.ResponseStatus = false;
                    _response.ResponseCode = nResponseCode;
                    return _response;
                }

                // These columns must exist before GetISINDetailsForDP runs, because it writes
                // Token, ClosePrice and MktSegId and sets default values on them; added here for
                // every bank, they also give each flattened row the same trailing fields, empty
                // when not enriched.
                dtGetDPFromDB.Tables[0].Columns.Add("Token", typeof(string));
                dtGetDPFromDB.Tables[0].Columns.Add("ClosePrice", typeof(string));
                dtGetDPFromDB.Tables[0].Columns.Add("MktSegId", typeof(string));

                if (strDPBankId == "BOB" || strDPBankId == "AXISNSDL" || strDPBankId == "AXISCDSL")
                {
                    // Field 12 must exist for these banks or indexing throws; GetISINDetailsForDP
                    // updates the DataSet in place and returns the same instance.
                    dtGetDPFromDB = GetISINDetailsForDP(dtGetDPFromDB, SelTemplateObj, arrRequest[12], strDPBankId);
                }

                string strResult = "";
                string strdpholdReleaseDetail = "";
                string strToken = "";
                string strMkt = "";
                string strScripDetails = "";



                // ScripDetails is added for every bank so the row shape stays the same; it stays
                // DBNull, flattened as an empty field, unless one of the three banks fills it
                // below.
                dtGetDPFromDB.Tables[0].Columns.Add("ScripDetails", typeof(string));
                if (strDPBankId == "BOB" || strDPBankId == "AXISNSDL" || strDPBankId == "AXISCDSL")
                {
                    for (int i = 0; i < dtGetDPFromDB.Tables[0].Rows.Count; i++)
                    {
                        strScripDetails = "";
                        // will get values of tokens from dataset  "dtDPValues
                        strToken = Convert.ToString(dtGetDPFromDB.Tables[0].Rows[i]["Token"]);
                        // Rows without a token or segment, for example ISINs that
                        // GetISINDetailsForDP could not match, skip the lookup and keep an empty
                        // detail.
                        strMkt = Convert.ToString(dtGetDPFromDB.Tables[0].Rows[i]["MktSegId"]);

                        try
                        {
                            if (strToken != "" && strMkt != "")
                            {
                                // Lookup failures are swallowed per row, so one bad scrip leaves
                                // an empty detail instead of failing the whole response.
                                strScripDetails = Scrip.GetScripDetailsForPMS(strUserManagerSITemplate, strMkt, strToken); // token and market passesd
                            }
                        }
                        catch (Exception) { }

                        // Pipes inside the scrip details become '^' because the row is joined with
                        // '|' below; "A|B" becomes "A^B", and keeping the pipe would shift every
                        // following field.
                        dtGetDPFromDB.Tables[0].Rows[i]["ScripDetails"] = strScripDetails.Replace("|", "^");

                    }

                    if (strDPBankId == "BOB")
                    {
                        Database objODINdb = DatabaseFactory.CreateDatabase(SelTemplateObj.OMConString, true);
                        DataSet dsUserExchangeAllowed = new DataSet();
                        int nexchangeId = 0;
                        // For "BOB" the viewing segment of the user's first allowed-exchange row
                        // selects the stock-view settings; with no row the segment stays 0.
                        // Tables[0] must exist on a non-null set.
                        dsUserExchangeAllowed = objODINdb.ExecuteDataSet("stp_GetUserExchangeAllowed", strUserId.Trim(), strGroupId.Trim());
                        if (dsUserExchangeAllowed != null && dsUserExchangeAllowed.Tables[0].Rows.Count > 0)
                        {
                            nexchangeId = Convert.ToInt32(Convert.ToString(dsUserExchangeAllowed.Tables[0].Rows[0]["nViewingSegmentId"]));
                        }
                        // The stock-view settings are keyed by the user code from field 2 and the
                        // viewing segment found above.
                        DataSet dsStockViewSaveSettingDefault = objODINdb.ExecuteDataSet("stp_ODINAPP_GetStockView", strUserCode.Trim(), nexchangeId);

                        if (dsStockViewSaveSettingDefault != null && dsStockViewSaveSettingDefault.Tables[0].Rows.Count > 0)
                        {
                            for (int j = 0; j < dtGetDPFromDB.Tables[0].Rows.Count; j++)
                            {
                                // For each holding, the first stock-view row with the same ISIN
                                // supplies sDPBlock, which overwrites nBlockedSellQty; holdings
                                // without a match keep the stored value.
                                DataRow[] dr = dsStockViewSaveSettingDefault.Tables[0].Select("ISIN='" + dtGetDPFromDB.Tables[0].Rows[j]["sISINNo"].ToString() + "'");
                                if (dr != null && dr.Length > 0)
                                {
                                    dtGetDPFromDB.Tables[0].Rows[j]["nBlockedSellQty"] = dr[0]["sDPBlock"];
                                }
                            }
                        }
                    }
                }

                // Two rows with columns a and b flatten to "a1|b1$a2|b2"; DBNull values become
                // empty fields, and an empty table gives an empty string with status true.
                for (int i = 0; i < dtGetDPFromDB.Tables[0].Rows.Count; i++)
                {
                    if (strResult.Length > 0)
                    {
                        strResult = strResult + "$";
                    }
                    strdpholdReleaseDetail = "";
                    for (int j = 0; j < dtGetDPFromDB.Tables[0].Columns.Count; j++)
                    {
                        if (j != 0)
                        {
                            strdpholdReleaseDetail = strdpholdReleaseDetail + "|";
                        }
                        strdpholdReleaseDetail = strdpholdReleaseDetail + dtGetDPFromDB.Tables[0].Rows[i][j].ToString();
                    }

                    strResult = strResult + strdpholdReleaseDetail;
                }

                _response.ResponseString = strResult;
            }
            catch (Exception ex)
            {
                _response.ResponseStatus = false;
                _response.ResponseString = "Error occured while getting DP details";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetUsersDPDetailsFromDB", ex);
            }
            return _response;
        }
        /// <summary>
        /// To get users DP details from database
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse GetUsersDPDetailsFromDBSIB(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Builds the "SIB" holdings screen from the stored DP holdings merged with the stock
            // view. The request has two parts joined by '$': the first holds the pipe fields 0
            // user id, 1 group id, 4 and 5 booleans, 6 SI template, 9 DP bank id and 12 market
            // segments, and the second is passed whole to DataFetcher.GetStockViewNew as its own
            // request. The result is a 26-column table, one row per holding plus a final "(ALL)"
            // totals row, returned both as the DataTable and as a '$' and '|' string.
            WebGenericResponse _response = new WebGenericResponse();
            _response.ResponseStatus = true;

            try
            {
                string[] DpRequest;
                // Only the first two '$' parts are used; a request without a '$' throws
                // IndexOutOfRangeException when the second part is read, ending in the generic
                // error.
                String[] strForSplitFromFE = strRequest.Split(Convert.ToChar("$"));
                DpRequest = strForSplitFromFE[0].Split(Convert.ToChar("|"));

                string strUserId = DpRequest[0];
                string strGroupId = DpRequest[1];
                string strLastTradeDate = DpRequest[2];
                string ResultCount = DpRequest[3];
                bool bIsFODealer = Convert.ToBoolean(DpRequest[4]);

                bool bIsReadOnly = Convert.ToBoolean(DpRequest[5]);

                string strUserManagerSITemplate = DpRequest[6];
                string strManagerCurVer = DpRequest[7];
                string strUserName = DpRequest[8];
                string strDPBankId = DpRequest[9];
                string strLastUpdateDate = DpRequest[10];
                string strFEUniqueId = DpRequest[11];

                DataSet dtGetDPFromDB = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true).ExecuteDataSet("stp_GetHoldingView", strUserId.Trim(), strGroupId.Trim(), strDPBankId.Trim());
                strRequest = strForSplitFromFE[1];

                DataSet dsStockView = new DataSet();
                // The stock view is always requested with product PG whatever the caller's
                // product; its ResponseObject is cast to DataSet, and a null object leads to
                // NullReferenceException when its tables are read below.
                dsStockView = (DataSet)DataFetcher.GetStockViewNew(strRequest, strOCToken, EncOCToken, Constants.RequestProduct.PG, strOCTransactionId).ResponseObject;
                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(strUserManagerSITemplate);

                int nResponseCode;

                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, SelTemplateObj, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    _response.ResponseStatus = false;
                    _response.ResponseCode = nResponseCode;
                    return _response;
                }

                // Every stock-view ISIN that has no stored DP holding is added as a placeholder
                // row, so the screen also lists scrips known only to the stock view. The
                // positional assignments depend on stp_GetHoldingView's column order: 6 scrip
                // name, 7 ISIN, 8 to 10 "0.00" and 11 the current time.
                for (int i = 0; i < dsStockView.Tables[0].Rows.Count; i++)
                {
                    bool bISINPresent = false;
                    for (int j = 0; j < dtGetDPFromDB.Tables[0].Rows.Count; j++)
                    {
                        if (dsStockView.Tables[0].Rows[i]["ISIN"].ToString() == dtGetDPFromDB.Tables[0].Rows[j]["sISINNo"].ToString())
                        {
                            bISINPresent = true;
                            break;
                        }
                    }
                    if (!bISINPresent)
                    {
                        DataRow dtRow = dtGetDPFromDB.Tables[0].NewRow();
                        dtRow[0] = "";
                        dtRow[1] = "";
                        dtRow[2] = "";
                        dtRow[3] = "";
                        dtRow[4] = "";
                        dtRow[5] = "";
                        dtRow[6] = dsStockView.Tables[0].Rows[i]["ScripName"].ToString();
                        dtRow[7] = dsStockView.Tables[0].Rows[i]["ISIN"].ToString();
                        dtRow[8] = "0.00";
                        dtRow[9] = "0.00";
                        dtRow[10] = "0.00";
                        // The round trip through the default string form drops fractions of a
                        // second, so the placeholder time has whole-second precision.
                        dtRow[11] = Convert.ToDateTime(DateTime.Now.ToString());
                        dtGetDPFromDB.Tables[0].Rows.Add(dtRow);
                    }
                }

                // These columns are added after the placeholder rows, so every row, placeholders
                // included, starts with DBNull in them.
                dtGetDPFromDB.Tables[0].Columns.Add("Token", typeof(string));
                dtGetDPFromDB.Tables[0].Columns.Add("ClosePrice", typeof(string));
                dtGetDPFromDB.Tables[0].Columns.Add("MktSegId", typeof(string));

                if (strDPBankId == "SIB")
                {
                    // With PGDP_RALLETIX_SIBHOLD "ON", GetISINDetailsForDP also sets nLTP and
                    // sScripName for "SIB" rows from the price lookup.
                    dtGetDPFromDB = GetISINDetailsForDP(dtGetDPFromDB, SelTemplateObj, DpRequest[12], strDPBankId);

                }

                string strResult = "";
                string strdpholdReleaseDetail = "";
                string strToken = "";
                string strMkt = "";
                string strScripDetails = "";

                dtGetDPFromDB.Tables[0].Columns.Add("ScripDetails", typeof(string));
                // Scrip details are looked up for "SIB" as well as the three banks handled in
                // GetUsersDPDetailsFromDB, with pipes again turned into '^'.
                if (strDPBankId == "BOB" || strDPBankId == "AXISNSDL" || strDPBankId == "AXISCDSL" || strDPBankId == "SIB")
                {
                    for (int i = 0; i < dtGetDPFromDB.Tables[0].Rows.Count; i++)
                    {
                        strScripDetails = "";
                        // will get values of tokens from dataset  "dtDPValues
                        strToken = Convert.ToString(dtGetDPFromDB.Tables[0].Rows[i]["Token"]);
                        strMkt = Convert.ToString(dtGetDPFromDB.Tables[0].Rows[i]["MktSegId"]);

                        try
                        {
                            if (strToken != "" && strMkt != "")
                            {
                                strScripDetails = Scrip.GetScripDetailsForPMS(strUserManagerSITemplate, strMkt, strToken); // token and market passesd
                            }
                        }
                        catch (Exception) { }

                        dtGetDPFromDB.Tables[0].Rows[i]["ScripDetails"] = strScripDetails.Replace("|", "^");
                    }
                }

                // The output table has a fixed 26-column layout written by index below; only
                // nStockValue is decimal, so every other computed number is stored as its string
                // form and parsed again where reused.
                DataTable dt = new DataTable();
                dt.Columns.Add("ISIN", typeof(string));
                dt.Columns.Add("ScripName", typeof(string));
                dt.Columns.Add("TotalFree", typeof(string));
                dt.Columns.Add("LTP", typeof(string));
                dt.Columns.Add("BuyAvgPrice", typeof(string));
                dt.Columns.Add("TotalValue", typeof(string));
                dt.Columns.Add("GainLoss", typeof(string));
                dt.Columns.Add("P/L", typeof(string));
                dt.Columns.Add("MarketValue", typeof(string));
                dt.Columns.Add("DPAvail", typeof(string));
                dt.Columns.Add("DPBlock", typeof(string));
                dt.Columns.Add("DPFree", typeof(string));
                dt.Columns.Add("AvailableWithPool", typeof(string));
                dt.Columns.Add("BlockedWithPool", typeof(string));
                dt.Columns.Add("FreeWithPool", typeof(string));
                dt.Columns.Add("RecvAvail", typeof(string));
                dt.Columns.Add("RecvBlock", typeof(string));
                dt.Columns.Add("RecvFree", typeof(string));
                dt.Columns.Add("TodayAvail", typeof(string));
                dt.Columns.Add("TodayBlock", typeof(string));
                dt.Columns.Add("TodayFree", typeof(string));
                dt.Columns.Add("nStockValue", typeof(decimal));
                dt.Columns.Add("Token", typeof(string));
                dt.Columns.Add("ClosePrice", typeof(string));
                dt.Columns.Add("MktSegId", typeof(string));
                dt.Columns.Add("ScripDetails", typeof(string));
                if (strDPBankId == "SIB")
                {
                    // For "SIB" every stock-view column is copied onto the DP table and filled for
                    // rows with the same ISIN; the last matching stock-view row wins. A stock-view
                    // column whose name already exists in the DP table makes Columns.Add throw
                    // DuplicateNameException, failing the request.
                    foreach (DataColumn col in dsStockView.Tables[0].Columns)
                    {
                        dtGetDPFromDB.Tables[0].Columns.Add(col.ColumnName).DataType = col.DataType;
                        for (int i = 0; i < dtGetDPFromDB.Tables[0].Rows.Count; i++)
                        {
                            for (int j = 0; j < dsStockView.Tables[0].Rows.Count; j++)
                            {
                                if (dtGetDPFromDB.Tables[0].Rows[i]["sISINNo"].ToString() == dsStockView.Tables[0].Rows[j]["ISIN"].ToString())
                                {
                                    dtGetDPFromDB.Tables[0].Rows[i][col.ColumnName] = dsStockView.Tables[0].Rows[j][col.ColumnName];
                                }
                            }
                        }
                    }
                }

                DataRow dr = null;
                foreach (DataRow row in dtGetDPFromDB.Tables[0].Rows)
                {
                    // Rows filled from the stock view, with a non-empty ScripName, take the first
                    // branch and read stock-view names such as ISIN, LTP and BuyAvgPrice; other
                    // rows take the second branch, which first replaces DBNull quantities with 0
                    // and reads the DP names sISINNo, sScripName and nLTP.
                    if (row["ScripName"].ToString() != "" || row["ScripName"].ToString() != string.Empty)
                    {
                        dr = dt.NewRow();
                        dr[0] = row["ISIN"].ToString();
                        dr[1] = row["ScripName"].ToString();
                        // TotalFree adds DP available, pool free, receivable free and today free
                        // quantities, e.g. 100 + 20 + 5 + 0 = 125. This branch has no DBNull
                        // guard, so it relies on the merged stock-view values being present.
                        dr[2] = Convert.ToInt32(row["nAvailDPBalanceQty"]) + Convert.ToInt32(row["FreeWithPool"]) + Convert.ToInt32(row["RecvFree"]) + Convert.ToInt32(row["TodayFree"]);
                        dr[3] = row["LTP"].ToString();
                        // A buy price of "NA" falls back to the stored hold price unless the hold
                        // price's string form is "0.00".
                        if (row["BuyAvgPrice"].ToString().Trim() == "NA" && row["nHoldPrice"].ToString() != "0.00")
                        {
                            row["BuyAvgPrice"] = row["nHoldPrice"];
                        }



                        // If the price is still "NA", the five price-based columns are "NA" too,
                        // and the totals row skips them.
                        if (row["BuyAvgPrice"].ToString().Trim() == "NA")
                        {
                            dr[4] = "NA";
                            dr[5] = "NA";
                            dr[6] = "NA";
                            dr[7] = "NA";
                            dr[8] = "NA";
                        }
                        else
                        {
                            // Worked example with TotalFree 125, BuyAvgPrice 10 and LTP 12:
                            // TotalValue 125 × 10 = 1250, GainLoss 125 × 12 − 1250 = 250, P/L 250
                            // / 1250 × 100 = 20 and MarketValue 125 × 12 = 1500. An empty price
                            // counts as 1, and an empty or non-numeric LTP makes Convert.ToDecimal
                            // throw, failing the whole request.
                            dr[4] = Convert.ToDecimal((row["BuyAvgPrice"].ToString().Trim() == "NA" || row["BuyAvgPrice"].ToString().Trim() == "") ? 1 : row["BuyAvgPrice"]);
                            dr[5] = Convert.ToInt32(dr[2]) * Convert.ToDecimal((row["BuyAvgPrice"].ToString().Trim() == "NA" || row["BuyAvgPrice"].ToString().Trim() == "") ? 1 : row["BuyAvgPrice"]);
                            dr[6] = Convert.ToInt32(dr[2]) * Convert.ToDecimal(dr[3]) - Convert.ToDecimal(dr[5]);
                            // P/L is a percentage of TotalValue and is 0 when TotalValue is zero
                            // or negative, which avoids a division by zero.
                            dr[7] = (Convert.ToDecimal(dr[5]) > 0 ? Convert.ToDecimal(dr[6]) / Convert.ToDecimal(dr[5]) * 100 : 0);
                            dr[8] = Convert.ToInt32(dr[2]) * Convert.ToDecimal(dr[3]);
                        }
                        dr[9] = Convert.ToInt32(row["nFreeDPBalanceQty"]);
                        dr[10] = Convert.ToInt32(row["nBlockedQty"]);
                        dr[11] = Convert.ToInt32(row["nAvailDPBalanceQty"]);
                        dr[12] = Convert.ToInt32(row["AvailableWithPool"]);
                        dr[13] = Convert.ToInt32(row["BlockedWithPool"]);
                        dr[14] = Convert.ToInt32(row["FreeWithPool"]);
                        dr[15] = Convert.ToInt32(row["RecvAvail"]);
                        dr[16] = Convert.ToInt32(row["RecvBlock"]);
                        dr[17] = Convert.ToInt32(row["RecvFree"]);
                        dr[18] = Convert.ToInt32(row["TodayAvail"]);
                        dr[19] = Convert.ToInt32(row["TodayBlock"]);
                        dr[20] = Convert.ToInt32(row["TodayFree"]);
                        // The type-name test treats DBNull stock values and close prices as 0.
                        dr[21] = Convert.ToDecimal(row["nStockValue"].GetType().Name == "DBNull" ? 0 : row["nStockValue"]);
                        dr[22] = row["Token"].ToString();
                        dr[23] = Convert.ToDecimal(row["ClosePrice"].GetType().Name == "DBNull" ? 0 : row["ClosePrice"]);
                        dr[24] = row["MktSegId"].ToString();
                        dr[25] = row["ScripDetails"].ToString();
                        dt.Rows.Add(dr);
                    }
                    else
                    {
                        dr = dt.NewRow();
                        // The second branch writes defaults back into the source row: a DBNull buy
                        // price becomes "NA" and DBNull pool, receivable, today and close values
                        // become 0, so the conversions below do not throw InvalidCastException.
                        row["BuyAvgPrice"] = row["BuyAvgPrice"].GetType().Name == "DBNull" ? "NA" : row["BuyAvgPrice"];
                        row["AvailableWithPool"] = row["AvailableWithPool"].GetType().Name == "DBNull" ? 0 : row["AvailableWithPool"];
                        row["BlockedWithPool"] = row["BlockedWithPool"].GetType().Name == "DBNull" ? 0 : row["BlockedWithPool"];
                        row["FreeWithPool"] = row["FreeWithPool"].GetType().Name == "DBNull" ? 0 : row["FreeWithPool"];
                        row["RecvAvail"] = row["RecvAvail"].GetType().Name == "DBNull" ? 0 : row["RecvAvail"];
                        row["RecvAvail"] = row["RecvAvail"].GetType().Name == "DBNull" ? 0 : row["RecvAvail"];
                        row["RecvBlock"] = row["RecvBlock"].GetType().Name == "DBNull" ? 0 : row["RecvBlock"];
                        row["RecvFree"] = row["RecvFree"].GetType().Name == "DBNull" ? 0 : row["RecvFree"];
                        row["TodayAvail"] = row["TodayAvail"].GetType().Name == "DBNull" ? 0 : row["TodayAvail"];
                        row["TodayBlock"] = row["TodayBlock"].GetType().Name == "DBNull" ? 0 : row["TodayBlock"];
                        row["TodayFree"] = row["TodayFree"].GetType().Name == "DBNull" ? 0 : row["TodayFree"];
                        row["ClosePrice"] = row["ClosePrice"].GetType().Name == "DBNull" ? 0 : row["ClosePrice"];
                        dr[0] = row["sISINNo"].ToString();
                        dr[1] = row["sScripName"].ToString();
                        // Same TotalFree sum as the first branch, now over the zeroed values; a DP
                        // row with 100 available and no pool, receivable or today values gives
                        // 100.
                        dr[2] = Convert.ToInt32(row["nAvailDPBalanceQty"]) + Convert.ToInt32(row["FreeWithPool"]) + Convert.ToInt32(row["RecvFree"]) + Convert.ToInt32(row["TodayFree"]);
                        dr[3] = row["nLTP"].ToString();
                        if (row["BuyAvgPrice"].ToString().Trim() == "NA" && row["nHoldPrice"].ToString() != "0.00")
                        {
                            row["BuyAvgPrice"] = row["nHoldPrice"];
                        }

                        if (row["BuyAvgPrice"].ToString().Trim() == "NA")
                        {
                            dr[4] = "NA";
                            dr[5] = "NA";
                            dr[6] = "NA";
                            dr[7] = "NA";
                            dr[8] = "NA";
                        }
                        else
                        {
                            // Same formulas as the first branch, using nLTP: TotalValue =
                            // TotalFree × price, GainLoss = TotalFree × nLTP − TotalValue, P/L =
                            // GainLoss / TotalValue × 100 and MarketValue = TotalFree × nLTP.
                            dr[4] = Convert.ToDecimal((row["BuyAvgPrice"].ToString().Trim() == "NA" || row["BuyAvgPrice"].ToString().Trim() == "") ? 1 : row["BuyAvgPrice"]);
                            dr[5] = Convert.ToInt32(dr[2]) * Convert.ToDecimal((row["BuyAvgPrice"].ToString().Trim() == "NA" || row["BuyAvgPrice"].ToString().Trim() == "") ? 1 : row["BuyAvgPrice"]);
                            dr[6] = Convert.ToInt32(dr[2]) * Convert.ToDecimal(dr[3]) - Convert.ToDecimal(dr[5]);
                            dr[7] = (Convert.ToDecimal(dr[5]) > 0 ? Convert.ToDecimal(dr[6]) / Convert.ToDecimal(dr[5]) * 100 : 0);
                            dr[8] = Convert.ToInt32(dr[2]) * Convert.ToDecimal(dr[3]);
                        }
                        dr[9] = Convert.ToInt32(row["nFreeDPBalanceQty"]);
                        dr[10] = Convert.ToInt32(row["nBlockedQty"]);
                        dr[11] = Convert.ToInt32(row["nAvailDPBalanceQty"]);
                        dr[12] = Convert.ToInt32(row["AvailableWithPool"].GetType().Name == "DBNull" ? 0 : row["AvailableWithPool"]);
                        dr[13] = Convert.ToInt32(row["BlockedWithPool"].GetType().Name == "DBNull" ? 0 : row["BlockedWithPool"]);
                        dr[14] = Convert.ToInt32(row["FreeWithPool"].GetType().Name == "DBNull" ? 0 : row["FreeWithPool"]);
                        dr[15] = Convert.ToInt32(row["RecvAvail"].GetType().Name == "DBNull" ? 0 : row["RecvAvail"]);
                        dr[16] = Convert.ToInt32(row["RecvBlock"].GetType().Name == "DBNull" ? 0 : row["RecvBlock"]);
                        dr[17] = Convert.ToInt32(row["RecvFree"].GetType().Name == "DBNull" ? 0 : row["RecvFree"]);
                        dr[18] = Convert.ToInt32(row["TodayAvail"].GetType().Name == "DBNull" ? 0 : row["TodayAvail"]);
                        dr[19] = Convert.ToInt32(row["TodayBlock"].GetType().Name == "DBNull" ? 0 : row["TodayBlock"]);
                        dr[20] = Convert.ToInt32(row["TodayFree"].GetType().Name == "DBNull" ? 0 : row["TodayFree"]);
                        dr[21] = Convert.ToDecimal(row["nStockValue"]);
                        dr[22] = row["Token"].ToString();
                        dr[23] = Convert.ToDecimal(row["ClosePrice"].GetType().Name == "DBNull" ? 0 : row["ClosePrice"]);
                        dr[24] = row["MktSegId"].ToString();
                        dr[25] = row["ScripDetails"].ToString();
                        dt.Rows.Add(dr);
                    }

                }
                // The totals row covers the first 22 columns; the last four, Token, ClosePrice,
                // MktSegId and ScripDetails, stay DBNull. Column 0 is blank, column 3 gets no
                // value, column 1 becomes "(ALL)", column 7 is recomputed and the rest are sums.
                // Example: TotalValue 1250 and 800 sum to 2050 and GainLoss 250 and −50 to 200, so
                // P/L is 200 / 2050 × 100 ≈ 9.76.
                DataRow drNewTot = dt.NewRow();
                for (int i = 0; i < dt.Columns.Count - 4; i++)
                {
                    decimal TotalNoHeader = 0;
                    if ((i == 0) || (i == 3))
                    {
                        drNewTot[0] = "";
                    }
                    else if (i == 1)
                    {
                        drNewTot[1] = "(ALL)";
                    }
                    else if (i == 7)
                    {
                        // Column 7 is reached after columns 5 and 6 have been summed because i
                        // increases, so the ratio uses the finished totals; it is 0 when the
                        // TotalValue total is not positive.
                        drNewTot[7] = (Convert.ToDecimal(drNewTot[5]) > 0 ? Convert.ToDecimal(drNewTot[6]) / Convert.ToDecimal(drNewTot[5]) * 100 : 0);

                    }
                    else
                    {
                        drNewTot[i] = TotalNoHeader;
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            // Cells holding the "NA" literal are skipped and "" counts as 0; any
                            // other non-numeric text makes Convert.ToDecimal throw and fails the
                            // request.
                            if (dt.Rows[j][i] != "NA")
                            {
                                drNewTot[i] = Convert.ToDecimal(dt.Rows[j][i] == "" ? 0 : dt.Rows[j][i]) + Convert.ToDecimal(drNewTot[i]);
                            }
                        }
                    }
                }
                dt.Rows.Add(drNewTot);

                // The flattened string ends with the totals row as its last '$'-separated entry,
                // in the same column order as the table.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (strResult.Length > 0)
                    {
                        strResult = strResult + "$";
                    }
                    strdpholdReleaseDetail = "";
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        if (j != 0)
                        {
                            strdpholdReleaseDetail = strdpholdReleaseDetail + "|";
                        }
                        strdpholdReleaseDetail = strdpholdReleaseDetail + dt.Rows[i][j].ToString();
                    }

                    strResult = strResult + strdpholdReleaseDetail;
                }

                _response.ResponseString = strResult;
                _response.ResponseObject = dt;
            }
            catch (Exception ex)
            {
                _response.ResponseStatus = false;
                _response.ResponseString = "Error occured while getting DP details";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetUsersDPDetailsFromDB", ex);
            }
            return _response;
        }
        /// <summary>
        /// To get ISIN details for dp
        /// </summary>
        /// <param name="dtDPValues"></param>
        /// <param name="objSITemplate"></param>
        /// <param name="sExchAllowed"></param>
        /// <param name="strDPBankId"></param>
        /// <returns></returns>
        private static DataSet GetISINDetailsForDP(DataSet dtDPValues, SITemplate objSITemplate, string sExchAllowed, string strDPBankId)
        {
            // Adds price data to DP holding rows in place and returns the same DataSet. It sends
            // an XML list of the rows' ISINs and allowed market segments to stp_GetLTPUsingISIN on
            // the template's OF connection and, for each row whose ISIN matches a result row,
            // writes values read by position: column 0 as MktSegId, 2 as the price used for nLTP
            // and nStockValue, 3 as ClosePrice and 4 as Token. Errors are only logged, so a
            // failure returns the rows as far as they were updated.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlnode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(xmlnode);
                XmlNode xmlRootNode = xmlDoc.CreateNode(XmlNodeType.Element, "ScripDetails", String.Empty);
                foreach (DataRow dr in dtDPValues.Tables[0].Rows)
                {
                    // Each holding becomes a Sequence element with an ISINCode attribute under the
                    // ScripDetails root; the attribute is built by
                    // CommonMethods.CreateXmlAttribute.
                    XmlElement xmlelePendingOrderDetails = xmlDoc.CreateElement("Sequence");
                    xmlelePendingOrderDetails.Attributes.Append(CommonMethods.CreateXmlAttribute(xmlDoc, "ISINCode", Convert.ToString(dr["sISINNo"])));
                    xmlRootNode.AppendChild(xmlelePendingOrderDetails);
                }
                // A segment list such as "1,2" adds two ExchAllowed elements with MktSegId 1 and
                // 2; an empty list adds none, and a single space adds one element with a space
                // value.
                if (sExchAllowed.Length > 0)
                {
                    string[] arrsExchAllowed = sExchAllowed.Split(',');
                    for (int i = 0; i < arrsExchAllowed.Length; i++)
                    {
                        XmlElement xmlelePendingOrderDetails = xmlDoc.CreateElement("ExchAllowed");
                        xmlelePendingOrderDetails.Attributes.Append(CommonMethods.CreateXmlAttribute(xmlDoc, "MktSegId", arrsExchAllowed[i]));
                        xmlRootNode.AppendChild(xmlelePendingOrderDetails);
                    }
                }
                xmlDoc.AppendChild(xmlRootNode);
                // For the AXIS ids, defaults are set on the price columns, which must all exist or
                // the indexer returns null and the assignment throws. DefaultValue only applies to
                // rows added afterwards, so rows already in the table keep their DBNull values.
                if (strDPBankId == "AXISNSDL" || strDPBankId.Trim() == "AXISCDSL")
                {
                    dtDPValues.Tables[0].Columns["Token"].DefaultValue = "0";
                    dtDPValues.Tables[0].Columns["ClosePrice"].DefaultValue = "0";
                    dtDPValues.Tables[0].Columns["MktSegId"].DefaultValue = "0";
                    dtDPValues.Tables[0].Columns["nLTP"].DefaultValue = 0;
                    dtDPValues.Tables[0].Columns["nStockValue"].DefaultValue = 0;
                }
                // The XML goes as one string parameter; InnerXml includes the declaration node
                // appended first.
                DataSet dsResp = DatabaseFactory.CreateDatabase(objSITemplate.OFConString, true).ExecuteDataSet("stp_GetLTPUsingISIN", new object[] { xmlDoc.InnerXml });
                // A null result set short-circuits the test; a result without rows leaves every
                // holding unchanged.
                if (dsResp != null && dsResp.Tables[0].Rows.Count > 0)
                {
                    for (int j = 0; j < dtDPValues.Tables[0].Rows.Count; j++)
                    {
                        // The ISIN lookup is an exact, quoted DataTable.Select on sISINCode, and
                        // only the first matching row is used.
                        DataRow[] arrDrDPValues = dsResp.Tables[0].Select("sISINCode='" + dtDPValues.Tables[0].Rows[j]["sISINNo"] + "'");
                        if (arrDrDPValues != null && arrDrDPValues.Length > 0)
                        {
                            if (strDPBankId == "AXISNSDL" || strDPBankId.Trim() == "AXISCDSL")
                            {
                                dtDPValues.Tables[0].Rows[j]["nLTP"] = 0;
                                // AXIS rows get only nLTP, as two-decimal text such as "123.46"
                                // from 123.456; token, close price, segment and stock value are
                                // not set for them.
                                dtDPValues.Tables[0].Rows[j]["nLTP"] = Convert.ToDecimal(arrDrDPValues[0][2]).ToString("0.00");
                            }
                            else
                            {
                                // With the flag "ON", "SIB" rows take nLTP from nLastTradedPrice
                                // and the scrip name from sSymbol before the common fields are
                                // written.
                                if (FT.GenericBL.ConfigManager.PGDP_RALLETIX_SIBHOLD == "ON" && strDPBankId == "SIB")
                                {
                                    dtDPValues.Tables[0].Rows[j]["nLTP"] = 0;
                                    dtDPValues.Tables[0].Rows[j]["nLTP"] = Convert.ToDecimal(arrDrDPValues[0]["nLastTradedPrice"]).ToString("0.00");
                                    dtDPValues.Tables[0].Rows[j]["sScripName"] = arrDrDPValues[0]["sSymbol"];
                                }
                                dtDPValues.Tables[0].Rows[j]["Token"] = arrDrDPValues[0][4];
                                dtDPValues.Tables[0].Rows[j]["ClosePrice"] = arrDrDPValues[0][3];
                                dtDPValues.Tables[0].Rows[j]["MktSegId"] = arrDrDPValues[0][0];
                                // Stock value is the free DP balance times the column-2 price,
                                // written as two-decimal text: 40 shares at 12.5 give "500.00".
                                dtDPValues.Tables[0].Rows[j]["nStockValue"] = (Convert.ToDecimal((Convert.ToDecimal(dtDPValues.Tables[0].Rows[j]["nFreeDPBalanceQty"]) * Convert.ToDecimal(arrDrDPValues[0][2])))).ToString("0.00");
                            }


                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetISINDetailsForDP", ex);
            }
            return dtDPValues;
        }
        /// <summary>
        /// To process dp hold request
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse ProcessDPHoldRequest(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Places a hold on one or more scrips at the user's DP bank. After URL decoding and
            // splitting on '|', fields are 0 user id, 1 group id, 2 user code, 3 group code, 4 and
            // 5 booleans, 6 SI template, 7 manager version, 8 beneficiary name, 9 the key for
            // stp_GetDPDetails, 10 the "DP id#client id" value, 11 a non-empty detail flag, 13 the
            // scrip list, 14 the DP bank id recorded with the request and an optional 15 front-end
            // unique id. The bank branch follows the sDPBankId the database returns, not field 14.
            WebGenericResponse _response = new WebGenericResponse();
            _response.ResponseStatus = true;
            string strBankName = "";
            try
            {
                // Decoding happens before the split, so percent-encoded separators become real
                // ones and a '+' in any field becomes a space.
                strRequest = System.Web.HttpUtility.UrlDecode(strRequest);
                string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                string strUserId = arrRequest[0];
                string strGroupId = arrRequest[1];
                string strUserCode = arrRequest[2];
                string strGroupCode = arrRequest[3];
                bool bIsFODealer = Convert.ToBoolean(arrRequest[4]);
                bool bIsReadOnly = Convert.ToBoolean(arrRequest[5]);
                string strUserManagerSITemplate = arrRequest[6];
                string strManagerCurVer = arrRequest[7];
                string strBeneficiaryName = arrRequest[8];
                string strBeneficiaryId = arrRequest[9];
                string strClientBeneficiaryId = arrRequest[10];
                string strtxnDetailReq = arrRequest[11];
                string strScripDetailReq = arrRequest[13];
                string strDPBankId = arrRequest[14];
                string strFEUniqueId = string.Empty;
                if (arrRequest.Length > 15)
                {
                    strFEUniqueId = arrRequest[15];
                }

                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(strUserManagerSITemplate);
                int nResponseCode;

                if (!NetNetSession.CheckAndUpdatRestSession(strOCToken, SelTemplateObj, EncOCToken, ReqProduct, strOCTransactionId, false, string.Empty, out nResponseCode, strUserId, strGroupId, strFEUniqueId, bIsReadOnly))
                {
                    _response.ResponseStatus = false;
                    _response.ResponseCode = nResponseCode;
                    return _response;
                }

                // Scrip entries are separated by '^' and each has the form
                // ScripName$ISIN$Quantity, optionally with further '$' parts; "S1$I1$10^S2$I2$5"
                // gives two entries.
                string[] arrRequestDPBenficiaries = strScripDetailReq.ToString().Split('^');

                DP.clsDPSendRequest objDPHoldRequest = new DP.clsDPSendRequest();
                // The request origin is recorded under the page label "DPHoldingView.aspx" before
                // the bank lookup.
                objDPHoldRequest.InsertDPRequestInitiatedFrom(strUserId,
                                                            strGroupId,
                                                            strUserCode,
                                                            strGroupCode,
                                                            strBeneficiaryId,
                                                            strDPBankId, "DPHoldingView.aspx", false);

                Database DP_DBObj = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true);
                string[] txnDetail_Req;
                DataTable dtDPDetails = null;

                DataSet dsBankURL = DP_DBObj.ExecuteDataSet("stp_GetDPDetails", strBeneficiaryId.Trim());
                if (dsBankURL != null || dsBankURL.Tables.Count != 0)
                {
                    dtDPDetails = dsBankURL.Tables[0];
                }
                // One batch id is generated per call and shared by every record and sub-request
                // stored below.
                string strBatchId = FT.GenericBL.GenericMethods.GenerateBatchId(strUserId.Trim());

                // Without a bank row only an info line is logged; ResponseStatus keeps its initial
                // true value, so the refresh step at the end still runs.
                if (dtDPDetails != null && dtDPDetails.Rows.Count > 0)
                {
                    string Url = Convert.ToString(dtDPDetails.Rows[0]["sDPHoldURL"]);
                    string BrokerId = Convert.ToString(dtDPDetails.Rows[0]["sBrokerId"]);
                    strBankName = Convert.ToString(dtDPDetails.Rows[0]["sDPBankId"]);
                    string strDPBankName = strBankName;
                    string DPRelationId = Convert.ToString(dtDPDetails.Rows[0]["sRelationId"]);
                    // Disposing does not clear the table, so the multi-DP check below can still
                    // read its columns and first row.
                    dtDPDetails.Dispose();

                    if (Url.Trim() != "")
                    {
                        // An empty field 11 skips every bank branch while ResponseStatus stays
                        // true.
                        if (strtxnDetailReq.Length > 0)
                        {
                            // Field 10 must contain '#': part 0 is the DP beneficiary id and part
                            // 1 the client id, and a value without '#' throws
                            // IndexOutOfRangeException.
                            string[] strDPIDnClientId = strClientBeneficiaryId.Split('#');
                            string ClientId = strDPIDnClientId[1];
                            string DPBenificiaryId = strDPIDnClientId[0];
                            string strDPUserId = strUserId;

                            // A multi-DP hold URL replaces the bank's hold URL under the same
                            // three conditions as in GetDPDetails, using the sMultiDPHoldURL
                            // column.
                            if (FT.GenericBL.PGConfigManager.DP_MULTIDP_URL_OPTION != null && FT.GenericBL.PGConfigManager.DP_MULTIDP_URL_OPTION == "ON" && DPBenificiaryId.StartsWith("IN") && dtDPDetails.Columns.Contains("sMultiDPHoldURL"))
                            {
                                Url = Convert.ToString(dtDPDetails.Rows[0]["sMultiDPHoldURL"]);
                            }

                            ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** DP Bank details ** DP ** Bank: " + strDPBankName + " User Id: " + strDPUserId + " DPId: " + DPBenificiaryId);

                            // For "PNB" the hold is not sent by the server: the scrips go into a
                            // table, the request is stored through InsertDPBankRequest, and the
                            // bank URL with the query string from message value 1 and group code
                            // "1" is returned for the caller to open. The refresh step skips this
                            // bank.
                            if (strDPBankName == "PNB")
                            {
                                DataTable _dtHoldRelease = new DataTable();
                                _dtHoldRelease.Columns.Add("ISIN", typeof(string));
                                _dtHoldRelease.Columns.Add("Quantity", typeof(string));
                                _dtHoldRelease.Columns.Add("ScripName", typeof(string));
                                for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                {
                                    txnDetail_Req = arrRequestDPBenficiaries[i].Split('$');
                                    DataRow _drHoldingDetails = _dtHoldRelease.NewRow();
                                    // Within an entry, part 1 is the ISIN, part 2 the quantity and
                                    // part 0 the scrip name; an entry with fewer than three parts
                                    // throws IndexOutOfRangeException.
                                    _drHoldingDetails[0] = txnDetail_Req[1];
                                    _drHoldingDetails[1] = txnDetail_Req[2];
                                    _drHoldingDetails[2] = txnDetail_Req[0];
                                    _dtHoldRelease.Rows.Add(_drHoldingDetails);
                                    _drHoldingDetails = null;
                                }

                                DP.clsDPSendRequest objDPHoldRequest1 = new DP.clsDPSendRequest();
                                objDPHoldRequest1.MessageValue = 1;
                                objDPHoldRequest1.DPBankId = strDPBankName;
                                objDPHoldRequest1.ClientId = ClientId.Trim();
                                objDPHoldRequest1.BrokerId = BrokerId.Trim();
                                objDPHoldRequest1.DPBenificiaryId = DPBenificiaryId.Trim();
                                objDPHoldRequest1.HoldReleaseValue = _dtHoldRelease;
                                objDPHoldRequest1.Exchange = "NSE";
                                objDPHoldRequest1.TransactionReferenceNo = objDPHoldRequest1.GetDPTransactionRefNo(strUserId);
                                // This bank's date uses day, three-letter month and four-digit
                                // year rather than the compact timestamp used for the other banks.
                                objDPHoldRequest1.DateTime = DateTime.Now.ToString("dd-MMM-yyyy");
                                objDPHoldRequest1.ManagerId = SelTemplateObj.OMIP;
                                objDPHoldRequest1.Description = "HOLD REQUEST";
                                objDPHoldRequest1.BatchId = strBatchId;
                                objDPHoldRequest1.InsertDPBankRequest(string.Empty, strUserId.Trim(), strGroupId.Trim(), strUserCode.Trim(), objDPHoldRequest1, "");
                                string strAdditionParam = objDPHoldRequest1.FormQueryString("1", string.Empty);
                                Url = Url + "?" + strAdditionParam;

                                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** HOLD REQUEST ** DP ** " + Url);
                                _response.ResponseStatus = true;
                                _response.ResponseString = Url;
                            }
                            else if (strDPBankName == "BOM" || strDPBankName == "SIB" || strDPBankName == "CBI"
                            || strDPBankName == "OBC" || strDPBankName == "HDFC" || strDPBankName == "ANDHRA" || strDPBankName == "UBI" || strDPBankName.Trim() == "BOB" || strDPBankName == "AXISNSDL" || strDPBankName.Trim() == "AXISCDSL" || strDPBankName == "SHCIL")
                            {
                                // The listed banks share one hold message; record count and total
                                // quantity are accumulated while the detail rows are built.
                                int nDPHoldRecordCount = 0, totalBlockedQty = 0;
                                DataTable _dtHoldRelease = new DataTable();
                                string[] bankCheck = new string[3];
                                bankCheck[0] = "true";
                                // For these four banks the NetNet service connection is checked
                                // first; the returned array holds "true" in element 0 when the
                                // hold may go on and the message to show in element 1 otherwise.
                                if (strDPBankName.Trim() == "BOB" || strDPBankName == "AXISNSDL" || strDPBankName == "AXISCDSL" || strDPBankName == "SHCIL")
                                {
                                    bankCheck = PGDataFetcher.CheckNetNetServiceConnection(SelTemplateObj.OMIP);
                                }
                                if (bankCheck[0] == "true")
                                {
                                    //Preparing Hold Dataset
                                    _dtHoldRelease.Columns.Add("SRNO", typeof(string));
                                    _dtHoldRelease.Columns.Add("ISIN", typeof(string));
                                    _dtHoldRelease.Columns.Add("Quantity", typeof(string));
                                    _dtHoldRelease.Columns.Add("ScripName", typeof(string));
                                    _dtHoldRelease.Columns.Add("AllowPart", typeof(string));
                                    _dtHoldRelease.Columns.Add("DuplicateFlag", typeof(string));

                                    for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                    {
                                        txnDetail_Req = arrRequestDPBenficiaries[i].Split('$');
                                        DataRow _drHoldingDetails = _dtHoldRelease.NewRow();
                                        // SRNO numbers rows from 1 and the quantities are summed
                                        // for the header: quantities 10 and 5 give SRNO 1 and 2,
                                        // RecordCount 2 and TotalBlockedQty 15. A non-numeric
                                        // quantity makes Convert.ToInt32 throw and fails the whole
                                        // hold.
                                        _drHoldingDetails["SRNO"] = nDPHoldRecordCount + 1;
                                        _drHoldingDetails["ISIN"] = txnDetail_Req[1];
                                        _drHoldingDetails["Quantity"] = txnDetail_Req[2];
                                        _drHoldingDetails["ScripName"] = txnDetail_Req[0];
                                        _drHoldingDetails["AllowPart"] = "N";
                                        _drHoldingDetails["DuplicateFlag"] = "N";
                                        _dtHoldRelease.Rows.Add(_drHoldingDetails);
                                        nDPHoldRecordCount = nDPHoldRecordCount + 1;
                                        totalBlockedQty += Convert.ToInt32(_drHoldingDetails["Quantity"].ToString());
                                        _drHoldingDetails = null;
                                    }
                                    DP.clsDPSendRequest objDPHoldRequest1 = new DP.clsDPSendRequest();
                                    // The hold is an "HARQ" message in version "DPIF0200" on
                                    // exchange "NSE", with trimmed DP and client ids and a
                                    // ClientKey from GetClientKey that is also used as DematAccNo.
                                    objDPHoldRequest1.MessageVersion = "DPIF0200";
                                    objDPHoldRequest1.MessageType = "HARQ";
                                    objDPHoldRequest1.RelationID = DPRelationId;
                                    objDPHoldRequest1.SystemID = BrokerId;
                                    objDPHoldRequest1.Exchange = "NSE";
                                    objDPHoldRequest1.DateTime = DateTime.Now.ToString("yyyyMMddHH:mm:ss");
                                    objDPHoldRequest1.RecordCount = nDPHoldRecordCount;
                                    objDPHoldRequest1.TotalBlockedQty = totalBlockedQty;
                                    objDPHoldRequest1.HoldReleaseDetails = _dtHoldRelease;
                                    objDPHoldRequest1.DPBenificiaryId = DPBenificiaryId;
                                    objDPHoldRequest1.ClientId = ClientId.Trim();
                                    objDPHoldRequest1.ClientKey = GetClientKey(DPBenificiaryId.Trim(), ClientId.Trim());
                                    objDPHoldRequest1.DPBankId = strDPBankName;
                                    objDPHoldRequest1.BrokerId = BrokerId.Trim();
                                    objDPHoldRequest1.DPBenificiaryId = DPBenificiaryId.Trim();
                                    objDPHoldRequest1.ManagerId = SelTemplateObj.OMIP;
                                    objDPHoldRequest1.Description = "HOLD REQUEST";
                                    objDPHoldRequest1.BatchId = strBatchId;
                                    objDPHoldRequest1.UserId = strUserId;
                                    objDPHoldRequest1.GroupId = strGroupId;
                                    objDPHoldRequest1.DematAccNo = objDPHoldRequest1.ClientKey;
                                    objDPHoldRequest1.TransactionReferenceNo = objDPHoldRequest1.GetDPTransactionRefNo(string.Empty);
                                    objDPHoldRequest1.HoldReleaseDetails = _dtHoldRelease;

                                    // The request is stored before any bank call, so a record
                                    // exists even when sending fails.
                                    objDPHoldRequest1.InsertDPBankRequest(string.Empty, strUserId.Trim(), strGroupId.Trim(), strUserCode.Trim(), objDPHoldRequest1, "");
                                    string strResponse = "";
                                    // Each bank id maps to the same group code as in GetDPDetails,
                                    // now with the "/AddHolding" path; "BOM" uses its own sender.
                                    if (strDPBankName == "BOM")
                                    {
                                        strResponse = ProcessBOMRequest(Url + "/AddHolding", objDPHoldRequest1, strUserManagerSITemplate);
                                    }
                                    else if (strDPBankName == "CBI")
                                    {
                                        strResponse = ProcessBankRequest(Url + "/AddHolding", "6", objDPHoldRequest1, strUserManagerSITemplate);
                                    }
                                    else if (strDPBankName == "SIB")
                                    {
                                        strResponse = ProcessBankRequest(Url + "/AddHolding", "5", objDPHoldRequest1, strUserManagerSITemplate);

                                    }
                                    else if (strDPBankName == "OBC")
                                    {
                                        strResponse = ProcessBankRequest(Url + "/AddHolding", "7", objDPHoldRequest1, strUserManagerSITemplate);
                                    }
                                    else if (strDPBankName == "HDFC")
                                    {
                                        strResponse = ProcessBankRequest(Url + "/AddHolding", "8", objDPHoldRequest1, strUserManagerSITemplate);
                                    }
                                    else if (strDPBankName == "ANDHRA")
                                    {
                                        strResponse = ProcessBankRequest(Url + "/AddHolding", "9", objDPHoldRequest1, strUserManagerSITemplate);
                                    }
                                    else if (strDPBankName == "UBI")
                                    {
                                        strResponse = ProcessBankRequest(Url + "/AddHolding", "10", objDPHoldRequest1, strUserManagerSITemplate);
                                    }
                                    else if (strDPBankName == "AXISNSDL" || strDPBankName == "AXISCDSL" || strDPBankName == "SHCIL" || strDPBankName == "BOB")
                                    {
                                        string messageid = string.Empty;
                                        if (strDPBankName == "AXISNSDL")
                                            messageid = "13";
                                        else if (strDPBankName == "AXISCDSL")
                                            messageid = "14";
                                        else if (strDPBankName == "SHCIL")
                                            messageid = "15";
                                        else if (strDPBankName == "BOB")
                                            messageid = "12";

                                        // Only the "SHCIL" result is kept; for "AXISNSDL",
                                        // "AXISCDSL" and "BOB" the returned text is discarded, so
                                        // a rejected reply from them leaves ResponseStatus true.
                                        if (strDPBankName == "SHCIL")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/AddHolding", messageid, objDPHoldRequest1, strUserManagerSITemplate);
                                        }
                                        else
                                        {
                                            ProcessBankRequest(Url + "/AddHolding", messageid, objDPHoldRequest1, strUserManagerSITemplate);
                                        }
                                    }

                                    if (strResponse != "")
                                    {
                                        _response.ResponseStatus = false;
                                        _response.ResponseString = strResponse;
                                    }
                                }
                                else
                                {
                                    // A failed connection check returns its message in
                                    // ResponseString and sends nothing to the bank.
                                    _response.ResponseStatus = false;
                                    _response.ResponseString = bankCheck[1];
                                }
                            }

                            else if (strDPBankName == "FED")
                            {
                                // For "FED" one request object is reused for every scrip, with
                                // only TotalBlockedQty and ISIN changed per call, so the status
                                // comes from the last scrip's call alone.
                                DataTable _dtHoldRelease = new DataTable();
                                _dtHoldRelease.Columns.Add("ISIN", typeof(string));
                                _dtHoldRelease.Columns.Add("Quantity", typeof(string));
                                _dtHoldRelease.Columns.Add("ScripName", typeof(string));
                                for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                {
                                    txnDetail_Req = arrRequestDPBenficiaries[i].Split('$');
                                    DataRow _drHoldingDetails = _dtHoldRelease.NewRow();
                                    _drHoldingDetails["ISIN"] = txnDetail_Req[1];
                                    _drHoldingDetails["Quantity"] = txnDetail_Req[2];
                                    _drHoldingDetails["ScripName"] = txnDetail_Req[0];
                                    _dtHoldRelease.Rows.Add(_drHoldingDetails);
                                    _drHoldingDetails = null;
                                }
                                DP.clsDPSendRequest objDPHoldRequest1 = new DP.clsDPSendRequest();
                                string CLNT_NM = string.Empty;
                                CLNT_NM = strBeneficiaryName;
                                // Names of 40 or more characters after trimming are cut to their
                                // first 40 characters; unlike the view request, the name is
                                // trimmed, not padded, when assigned below.
                                if (CLNT_NM.Trim().Length >= 40)
                                {
                                    CLNT_NM = CLNT_NM.Substring(0, 40);
                                }
                                objDPHoldRequest1.MessageValue = 1;
                                objDPHoldRequest1.DPBankId = strDPBankName;
                                objDPHoldRequest1.Exchange = "NSE";
                                objDPHoldRequest1.HoldReleaseValue = _dtHoldRelease;
                                // The SMID from GetDPSMID doubles as the transaction reference for
                                // this bank.
                                objDPHoldRequest1.SMID = objDPHoldRequest1.GetDPSMID(strUserId, strDPBankName);
                                objDPHoldRequest1.TransactionReferenceNo = objDPHoldRequest1.SMID;
                                objDPHoldRequest1.BrokerId = BrokerId.Trim();
                                objDPHoldRequest1.MessageType = "BITB203A";
                                objDPHoldRequest1.DateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                                objDPHoldRequest1.DPBenificiaryId = DPBenificiaryId.Trim();
                                objDPHoldRequest1.UserId = strDPUserId.Trim();
                                objDPHoldRequest1.ClientId = ClientId.Trim();
                                objDPHoldRequest1.ClientName = CLNT_NM.Trim();
                                objDPHoldRequest1.ISIN = string.Empty;
                                objDPHoldRequest1.strActionId = "BRKTESTBLOCK00001   ";
                                objDPHoldRequest1.strHoldActionType = "P";
                                objDPHoldRequest1.strDate = DateTime.Now.ToString("yyyyMMdd");
                                objDPHoldRequest1.Description = string.Empty;
                                // The process code is nine spaces produced by FormFiller.
                                objDPHoldRequest1.strProcessCode = FormFiller(9);
                                objDPHoldRequest1.ManagerId = SelTemplateObj.OMIP;
                                objDPHoldRequest1.Description = "HOLD REQUEST";
                                objDPHoldRequest1.InsertDPBankRequest(string.Empty, strUserId.Trim(), strGroupId.Trim(), strUserCode.Trim(), objDPHoldRequest1, "");

                                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** HOLDINGS VIEW REQUEST ** DP ** " + Url);
                                string strFedResponse = "";
                                // Each iteration sends a separate request and its return value
                                // overwrites the previous one, so only the last call's text
                                // decides the outcome.
                                foreach (DataRow item in _dtHoldRelease.Rows)
                                {
                                    objDPHoldRequest1.TotalBlockedQty = Convert.ToInt32(item["Quantity"]);
                                    objDPHoldRequest1.ISIN = Convert.ToString(item["ISIN"]);
                                    strFedResponse = ProcessFedBankRequest(Url, objDPHoldRequest1, strUserManagerSITemplate);
                                }
                                if (strFedResponse != "")
                                {
                                    _response.ResponseStatus = false;
                                    _response.ResponseString = strFedResponse;
                                }
                            }
                            else if (strDPBankName.Trim() == "ING")
                            {
                                // For "ING" every scrip gets its own transaction reference from
                                // GetDPTransactionRefNo, stored in TransRefNo and sent with that
                                // scrip's ISIN and quantity; the last call's result decides the
                                // status.
                                DP.clsDPSendRequest objDPeHoldRequest1 = new DP.clsDPSendRequest();
                                int nDPHoldRecordCount = 0;
                                DataTable _dtHoldRelease = new DataTable();
                                _dtHoldRelease.Columns.Add("SRNO", typeof(string));
                                _dtHoldRelease.Columns.Add("TransRefNo", typeof(string));
                                _dtHoldRelease.Columns.Add("ISIN", typeof(string));
                                _dtHoldRelease.Columns.Add("Quantity", typeof(string));
                                _dtHoldRelease.Columns.Add("ScripName", typeof(string));
                                _dtHoldRelease.Columns.Add("AllowPart", typeof(string));
                                _dtHoldRelease.Columns.Add("DuplicateFlag", typeof(string));

                                for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                {
                                    txnDetail_Req = arrRequestDPBenficiaries[i].Split('$');
                                    string strAccRefNo = objDPeHoldRequest1.GetDPTransactionRefNo(strUserId);
                                    DataRow _drHoldingDetails = _dtHoldRelease.NewRow();
                                    _drHoldingDetails["SRNO"] = nDPHoldRecordCount + 1;
                                    _drHoldingDetails["TransRefNo"] = strAccRefNo;
                                    _drHoldingDetails["ISIN"] = txnDetail_Req[1];
                                    _drHoldingDetails["Quantity"] = txnDetail_Req[2];
                                    _drHoldingDetails["ScripName"] = txnDetail_Req[0];
                                    _drHoldingDetails["AllowPart"] = "N";
                                    _drHoldingDetails["DuplicateFlag"] = "N";
                                    _dtHoldRelease.Rows.Add(_drHoldingDetails);

                                    nDPHoldRecordCount = nDPHoldRecordCount + 1;
                                    _drHoldingDetails = null;
                                }
                                objDPeHoldRequest1.MessageVersion = "DPIF0100";
                                objDPeHoldRequest1.MessageType = "HARQ";
                                objDPeHoldRequest1.RelationID = DPRelationId;
                                objDPeHoldRequest1.SystemID = BrokerId;
                                objDPeHoldRequest1.Exchange = "NSE";
                                objDPeHoldRequest1.DateTime = DateTime.Now.ToString("yyyyMMddHH:mm:ss");
                                objDPeHoldRequest1.RecordCount = nDPHoldRecordCount;
                                objDPeHoldRequest1.HoldReleaseDetails = _dtHoldRelease;
                                objDPeHoldRequest1.DPBenificiaryId = DPBenificiaryId;
                                objDPeHoldRequest1.ClientId = ClientId.Trim();
                                // ClientKey here is a plain concatenation of DP id and client id
                                // rather than GetClientKey, so an account id of any length gets
                                // the prefix.
                                objDPeHoldRequest1.ClientKey = DPBenificiaryId + ClientId.Trim();
                                objDPeHoldRequest1.UserId = strUserId;
                                objDPeHoldRequest1.AuthCode = "123";
                                objDPeHoldRequest1.DPBankId = "ING";
                                objDPeHoldRequest1.BrokerId = BrokerId.Trim();
                                objDPeHoldRequest1.DPBenificiaryId = DPBenificiaryId.Trim();
                                objDPeHoldRequest1.ManagerId = SelTemplateObj.OMIP;
                                objDPeHoldRequest1.Description = "HOLD REQUEST";
                                objDPeHoldRequest1.BatchId = strBatchId;
                                objDPeHoldRequest1.InsertDPBankRequest(string.Empty, strUserId.Trim(), strGroupId.Trim(), strUserCode.Trim(), objDPeHoldRequest1, "");
                                string strResponse = "";
                                foreach (DataRow item in _dtHoldRelease.Rows)
                                {
                                    objDPeHoldRequest1.TotalBlockedQty = Convert.ToInt32(item["Quantity"]);
                                    objDPeHoldRequest1.ISIN = Convert.ToString(item["ISIN"]);
                                    objDPeHoldRequest1.TransactionReferenceNo = Convert.ToString(item["TransRefNo"]);
                                    strResponse = ProcessINGRequest(Url, objDPeHoldRequest1, strUserManagerSITemplate);
                                }
                                if (strResponse != "")
                                {
                                    _response.ResponseStatus = false;
                                    _response.ResponseString = strResponse;
                                }
                            }
                        }
                    }
                    else
                    {
                        _response.ResponseStatus = false;
                        _response.ResponseString = "DP Bank URL not set";
                    }
                }
                else
                {
                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** ProcessDPHoldRequest ** DP ** stp_GetDPDetails failed to return table");
                }
            }
            catch (Exception ex)
            {
                _response.ResponseStatus = false;
                _response.ResponseString = "Failed to submit hold request";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "ProcessDPHoldRequest", ex);
            }

            // The refresh replaces ResponseString with stored holdings only when the hold kept
            // status true, the bank is not "PNB", the flag is exactly "OFF" and the bank is not
            // "SIB"; with any other flag value no bank is refreshed. The decoded request is passed
            // on, and GetUsersDPDetailsFromDB reads its field 9 as the bank id and, for three
            // banks, field 12 as the segment list.
            if (_response.ResponseStatus == true && strBankName != "PNB")
            {
                WebGenericResponse _getUsersDPDetails = new WebGenericResponse();

                if (FT.GenericBL.ConfigManager.PGDP_RALLETIX_SIBHOLD == "OFF" && strBankName != "SIB")
                {
                    _getUsersDPDetails = DPDataFetcher.GetUsersDPDetailsFromDB(strRequest, strOCToken, EncOCToken, ReqProduct, strOCTransactionId);
                    _response.ResponseStatus = _getUsersDPDetails.ResponseStatus;
                    _response.ResponseString = _getUsersDPDetails.ResponseString;
                }
            }

            return _response;
        }
        /// <summary>
        /// To process dp release request
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse ProcessDPReleaseRequest(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse _response = new WebGenericResponse();
            _response.ResponseStatus = true;
            try
            {
                bool bIsChunked = false;
                strRequest = System.Web.HttpUtility.UrlDecode(strRequest);
                string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                string strUserId = arrRequest[0];
                string strGroupId = arrRequest[1];
                string strUserCode = arrRequest[2];
                string strGroupCode = arrRequest[3];
                bool bIsFODealer = Convert.ToBoolean(arrRequest[4]);
                bool bIsReadOnly = Convert.ToBoolean(arrRequest[5]);
                string strUserManagerSITemplate = arrRequest[6];
                string strManagerCurVer = arrRequest[7];
                string strBeneficiaryName = arrRequest[8];
                string strBeneficiaryId = arrRequest[9];
                string strClientBeneficiaryId = arrRequest[10];
                string strtxnDetailReq = arrRequest[11];
                string strScripDetailReq = arrRequest[13];
                string strDPBankId = arrRequest[14];
                bIsChunked = Convert.ToBoolean(arrRequest[15]);

                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(strUserManagerSITemplate);
                int nResponseCode;

                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, SelTemplateObj, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    _response.ResponseStatus = false;
                    _response.ResponseCode = nResponseCode;
                    return _response;
                }

                string[] arrRequestDPBenficiaries = strScripDetailReq.ToString().Split('^');

                Database DP_DBObj = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true);
                int nDPReleaseRecordCount = 0, totalBlockedQty = 0;
                string[] txnDetail_Req;
                DataTable dtDPDetails = null;
                DataSet dsBankURL = DP_DBObj.ExecuteDataSet("stp_GetDPDetails", strBeneficiaryId.Trim());
                if (dsBankURL != null || dsBankURL.Tables.Count != 0)
                {
                    dtDPDetails = dsBankURL.Tables[0];
                }
                string strBatchId = FT.GenericBL.GenericMethods.GenerateBatchId(strUserId);
                if (dtDPDetails != null & dtDPDetails.Rows.Count > 0)
                {
                    string Url = Convert.ToString(dtDPDetails.Rows[0]["sDPReleaseURL"]);
                    string BrokerId = Convert.ToString(dtDPDetails.Rows[0]["sBrokerId"]);
                    string DPBankId = Convert.ToString(dtDPDetails.Rows[0]["sDPBankId"]);
                    string DPRelationId = Convert.ToString(dtDPDetails.Rows[0]["sRelationId"]);
                    dtDPDetails.Dispose();

                    if (Url.Trim() != "")
                    {
                        if (strClientBeneficiaryId.Length > 0)
                        {
                            string[] strDPIDnClientId = strClientBeneficiaryId.Split('#');
                            string ClientId = strDPIDnClientId[1];
                            string DPBenificiaryId = strDPIDnClientId[0];
                            string strDPUserId = strUserId;

                            if (FT.GenericBL.PGConfigManager.DP_MULTIDP_URL_OPTION != null && FT.GenericBL.PGConfigManager.DP_MULTIDP_URL_OPTION == "ON" && DPBenificiaryId.StartsWith("IN") && dtDPDetails.Columns.Contains("sMultiDPReleaseURL"))
                            {
                                Url = Convert.ToString(dtDPDetails.Rows[0]["sMultiDPReleaseURL"]);
                            }

                            ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** DP Bank details ** DP ** Bank: " + DPBankId + " User Id: " + strDPUserId + " DPId: " + DPBenificiaryId);

                            if (DPBankId == "PNB")
                            {
                                DataTable dtApprovedStocks = new DataTable();
                                dtApprovedStocks.Columns.Add("ISIN", typeof(string));
                                dtApprovedStocks.Columns.Add("Quantity", typeof(string));
                                dtApprovedStocks.Columns.Add("ScripName", typeof(string));

                                string strFinalMsg = "";
                                for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                {
                                    string[] arrScripOrderDetails = arrRequestDPBenficiaries[i].Split('$');
                                    string strScripName = string.Empty;
                                    string strISIN = string.Empty;
                                    string strMsg = string.Empty;

                                    //Preparing Dataset
                                    DataRow drScripDetails = dtApprovedStocks.NewRow();
                                    drScripDetails[0] = arrScripOrderDetails[1];
                                    drScripDetails[1] = arrScripOrderDetails[2];
                                    drScripDetails[2] = arrScripOrderDetails[0];

                                    strScripName = arrScripOrderDetails[0];
                                    strISIN = arrScripOrderDetails[1];
                                    string strQuantity = arrScripOrderDetails[2];

                                    #region Calling DP allocation and deallocation methods
                                    DP.clsDPSendRequest objWebRequest = new DP.clsDPSendRequest();

                                    int msgCode = Convert.ToInt32(ConfigManager.DP_DEALLOCATION_MSGCODE.ToString().Trim());
                                    string ReferenceNo = objWebRequest.GetDPTransactionRefNo(strUserId);
                                    DP.clsDPOMSRequest objDPOMSRequest = new DP.clsDPOMSRequest();
                                    objDPOMSRequest.DPAllocDeallocRequest(SelTemplateObj.OMIP, SelTemplateObj.OMConString, GenericConfigManager.DPGATEWAY_CONN_STRING, strUserId.Trim(), strGroupId.Trim(), "NSE", "PNB", strISIN, DPBenificiaryId.Trim(), Convert.ToInt32(strQuantity.Trim()) * -1, 0, strUserCode.Trim(), 0, 0, msgCode, "", ReferenceNo, strUserManagerSITemplate);
                                    string ResponseFromManager = objDPOMSRequest.CheckResponse(ReferenceNo, GenericConfigManager.DPGATEWAY_CONN_STRING);
                                    string[] strResDetails = ResponseFromManager.Split('|');
                                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Release Response from Manager - " + strResDetails[0] + "|" + strResDetails[1]);
                                    if (strResDetails[0].Trim() == "N")
                                    {
                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                        strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Confirmation not received from OMS.\n";
                                    }
                                    else if (ResponseFromManager == "E")
                                    {
                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Sql Error occured for ISIN No - " + strISIN);
                                        strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Confirmation not received from OMS.\n";
                                    }
                                    else if (strResDetails[1].Trim() == "")
                                    {
                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                        strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Confirmation not received from OMS.\n";
                                    }
                                    else if (strResDetails[1].Trim() == "-227")
                                    {
                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                        strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Not enough Quantity available for Release.\n";
                                    }
                                    else
                                    {
                                        strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Release Success.\n";
                                        dtApprovedStocks.Rows.Add(drScripDetails);
                                    }
                                    strFinalMsg = strFinalMsg + strMsg;
                                    #endregion Calling DP allocation and deallocation methods
                                    drScripDetails = null;
                                }
                                if (dtApprovedStocks.Rows.Count == 0)
                                {
                                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Display Message - " + strFinalMsg);
                                    _response.ResponseStatus = false;
                                    _response.ResponseString = strFinalMsg;
                                    return _response;
                                }

                                DP.clsDPSendRequest objDPReleaseRequest = new DP.clsDPSendRequest();
                                objDPReleaseRequest.MessageValue = 2;
                                objDPReleaseRequest.DPBankId = "PNB";
                                objDPReleaseRequest.ClientId = ClientId.Trim();
                                objDPReleaseRequest.BrokerId = BrokerId.Trim();
                                objDPReleaseRequest.DPBenificiaryId = DPBenificiaryId.Trim();
                                objDPReleaseRequest.HoldReleaseValue = dtApprovedStocks;
                                objDPReleaseRequest.Exchange = "NSE";
                                objDPReleaseRequest.TransactionReferenceNo = objDPReleaseRequest.GetDPTransactionRefNo(strUserId);
                                objDPReleaseRequest.DateTime = DateTime.Now.ToString("dd-MMM-yyyy");
                                objDPReleaseRequest.ManagerId = SelTemplateObj.OMIP;
                                objDPReleaseRequest.Description = "RELEASE REQUEST";
                                objDPReleaseRequest.BatchId = strBatchId;
                                objDPReleaseRequest.InsertDPBankRequest("", strUserId.Trim(), strGroupId.Trim(), strUserCode.Trim(), objDPReleaseRequest, "");
                                string strAdditionParam = objDPReleaseRequest.FormQueryString("1", string.Empty);
                                Url = Url + "?" + strAdditionParam;

                                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** " + Url);
                                _response.ResponseStatus = true;
                                _response.ResponseString = Url;
                                _response.ResponseObject = strFinalMsg;
                            }
                            else if (DPBankId == "BOM" || DPBankId == "SIB" || DPBankId == "CBI"
                               || DPBankId == "OBC" || DPBankId == "HDFC" || DPBankId == "ANDHRA" || DPBankId == "UBI" || DPBankId == "BOB" || DPBankId == "AXISNSDL" || DPBankId == "AXISCDSL" || DPBankId == "SHCIL")
                            {
                                int nDPReleaseScripCount = 0;
                                string[] bankCheck = new string[3];
                                bankCheck[0] = "true";
                                if (DPBankId.Trim() == "BOB" || DPBankId == "AXISNSDL" || DPBankId == "AXISCDSL" || DPBankId == "SHCIL")
                                {
                                    bankCheck = PGDataFetcher.CheckNetNetServiceConnection(SelTemplateObj.OMIP);
                                }
                                if (bankCheck[0] == "true")
                                {
                                    DataTable _dtHoldRelease = new DataTable();
                                    _dtHoldRelease.Columns.Add("SRNO", typeof(string));
                                    _dtHoldRelease.Columns.Add("ISIN", typeof(string));
                                    _dtHoldRelease.Columns.Add("Quantity", typeof(string));
                                    _dtHoldRelease.Columns.Add("ScripName", typeof(string));
                                    _dtHoldRelease.Columns.Add("DuplicateFlag", typeof(string));
                                    string strFinalMsg = string.Empty;
                                    double balanceAmt = 0;
                                    long Periodicity = 0;
                                    if (!bIsChunked)
                                    {
                                        for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                        {
                                            txnDetail_Req = arrRequestDPBenficiaries[i].Split('$');
                                            nDPReleaseScripCount = nDPReleaseScripCount + 1;
                                        }

                                        #region PG RMS NON SWAP BLOCK
                                        DataSet dsCollateralValue = new DataSet();
                                        DataTable dtODINDetails = new DataTable();
                                        if (strBeneficiaryId == "AXISNSDL" || strBeneficiaryId == "AXISCDSL")
                                        {
                                            dtODINDetails.Columns.Add("sISINNo", typeof(string));
                                            dtODINDetails.Columns.Add("nLTP", typeof(decimal));
                                            dtODINDetails.Columns.Add("Token", typeof(string));
                                            dtODINDetails.Columns.Add("ClosePrice", typeof(string));
                                            dtODINDetails.Columns.Add("MktSegId", typeof(string));
                                            dtODINDetails.Columns.Add("nStockValue", typeof(string));
                                            for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                            {
                                                txnDetail_Req = arrRequestDPBenficiaries[i].Split('$');
                                                DataRow _drODINValues = dtODINDetails.NewRow();
                                                _drODINValues[0] = txnDetail_Req[1];
                                                dtODINDetails.Rows.Add(_drODINValues);
                                                _drODINValues = null;
                                            }
                                            dsCollateralValue.Tables.Add(dtODINDetails);
                                            dsCollateralValue = GetISINDetailsForDP(dsCollateralValue, SelTemplateObj, arrRequest[12], strBeneficiaryId);
                                            DataSet dsperiod = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteDataSet("stp_GetMappedPeriodicity", Convert.ToInt32(GenericConfigManager.DEFAULT_COLLATERAL_PRODUCT), strManagerCurVer);
                                            string strPeridoicity = string.Empty;
                                            if (dsperiod != null)
                                            {
                                                for (int i = 0; i < dsperiod.Tables[0].Rows.Count; i++)
                                                {
                                                    strPeridoicity += dsperiod.Tables[0].Rows[i]["nPGPeriodicityId"] + ",";
                                                }
                                            }
                                            strPeridoicity = !string.IsNullOrEmpty(strPeridoicity) && strPeridoicity.Length > 0 ? strPeridoicity.Remove(strPeridoicity.Length - 1) : "0";

                                            DataSet dsResponse = new DataSet();
                                            dsResponse = DatabaseFactory.CreateDatabase(SelTemplateObj.OMConString, true).ExecuteDataSet("stp_RMSBasedFundsViewForAll", strUserId, strGroupId, 1);
                                            if (dsResponse != null && dsResponse.Tables[0].Rows.Count > 0)
                                            {
                                                DataRow[] arrBankCheck = dsResponse.Tables[0].Select("nPeriodicity in (" + strPeridoicity + ")");
                                                if (arrBankCheck.Length > 0)
                                                {
                                                    balanceAmt = Convert.ToDouble(arrBankCheck[0][2]);
                                                    Periodicity = Convert.ToInt64(arrBankCheck[0][0]);
                                                }
                                                for (int i = 0; i < arrBankCheck.Length; i++)
                                                {
                                                    if (balanceAmt > Convert.ToDouble(arrBankCheck[i][2]))
                                                    {
                                                        balanceAmt = Convert.ToDouble(arrBankCheck[i][2]);
                                                        Periodicity = Convert.ToInt64(arrBankCheck[i][0]);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                balanceAmt = 0;
                                            }
                                        }
                                        #endregion
                                        for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                        {
                                            #region Declare
                                            txnDetail_Req = arrRequestDPBenficiaries[i].Split('$');
                                            string strScripName = string.Empty;
                                            string strISIN = string.Empty;
                                            int itrFlag = 1;
                                            strScripName = txnDetail_Req[0];
                                            strISIN = txnDetail_Req[1];
                                            string strQuantity = txnDetail_Req[2];
                                            string strMktSegId = txnDetail_Req[3];
                                            bool releaseflag = true;
                                            decimal CollateralValue = 0;
                                            int Peridocity = 0;
                                            #endregion
                                            if (itrFlag == 1)
                                            {
                                                string strMsg = string.Empty;
                                                #region Calling DP allocation and deallocation methods
                                                DP.clsDPSendRequest objWebRequest = new DP.clsDPSendRequest();
                                                int msgCode = Convert.ToInt32(ConfigManager.DP_DEALLOCATION_MSGCODE.ToString().Trim());
                                                string ReferenceNo = objWebRequest.GetDPTransactionRefNo(strUserId);
                                                DP.clsDPOMSRequest objDPOMSRequest = new DP.clsDPOMSRequest();
                                                if (DPBankId == "AXISNSDL" || DPBankId == "AXISCDSL")
                                                {
                                                    if (dsCollateralValue.Tables[0].Rows.Count > 0)
                                                    {
                                                        for (int dsrow = 0; dsrow < dsCollateralValue.Tables[0].Rows.Count; dsrow++)
                                                        {
                                                            DataRow[] drLCP = dsCollateralValue.Tables[0].Select("sISINNo='" + strISIN + "'");
                                                            if (drLCP != null && drLCP.Length > 0)
                                                            {
                                                                CollateralValue = Convert.ToDecimal(strQuantity) * Convert.ToDecimal(drLCP[0][1]);
                                                                if (Convert.ToDecimal(balanceAmt) > Convert.ToDecimal(CollateralValue))
                                                                {
                                                                    releaseflag = true;
                                                                    Peridocity = Convert.ToInt32(strQuantity.Trim()) * -1;
                                                                }
                                                                else
                                                                {
                                                                    releaseflag = false;
                                                                }
                                                                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs **Balance amount|CollateralValue|ReleaseFlag|Periodicity  " + balanceAmt + "|" + CollateralValue + "|" + releaseflag.ToString() + "|" + Periodicity);

                                                                if (Convert.ToDecimal(CollateralValue) == 0)
                                                                {
                                                                    strFinalMsg = strFinalMsg + "Scrip Name : " + strScripName + " | Quantity : " + strQuantity.Trim() + " |  Message : LTP Not available for Release.\n";
                                                                    releaseflag = false;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                if (releaseflag)
                                                {
                                                    objDPOMSRequest.DPAllocDeallocRequest(SelTemplateObj.OMIP, SelTemplateObj.OMConString, GenericConfigManager.DPGATEWAY_CONN_STRING, strUserId.Trim(), strGroupId.Trim(), "NSE", DPBankId, strISIN, DPBenificiaryId.Trim(), Convert.ToInt32(strQuantity.Trim()) * -1, Peridocity, strUserCode.Trim(), 0, 0, msgCode, "", ReferenceNo, strUserManagerSITemplate);
                                                    string ResponseFromManager = objDPOMSRequest.CheckResponse(ReferenceNo, GenericConfigManager.DPGATEWAY_CONN_STRING);
                                                    string[] strResDetails = ResponseFromManager.Split('|');
                                                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Release Response from Manager - " + strResDetails[0] + "|" + strResDetails[1] + "|" + releaseflag.ToString());
                                                    if (strResDetails[0].Trim() == "N")
                                                    {
                                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                                        strMsg = "Scrip Name : " + strScripName + " | Quantity : " + strQuantity.Trim() + " | Message : Confirmation not received from OMS.\n";
                                                    }
                                                    else if (ResponseFromManager == "E")
                                                    {
                                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Sql Error occured for ISIN No - " + strISIN);
                                                        strMsg = "Scrip Name : " + strScripName + " | Quantity : " + strQuantity.Trim() + " | Message : Confirmation not received from OMS.\n";
                                                    }
                                                    else if (strResDetails[1].Trim() == string.Empty)
                                                    {
                                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                                        strMsg = "Scrip Name : " + strScripName + " | Quantity : " + strQuantity.Trim() + " | Message : Confirmation not received from OMS.\n";
                                                    }
                                                    else if (strResDetails[1].Trim() == "-227")
                                                    {
                                                        ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                                        strMsg = "Scrip Name : " + strScripName + " | Quantity : " + strQuantity.Trim() + " | Message : Not enough Quantity available for Release.\n";
                                                    }
                                                    else
                                                    {
                                                        strMsg = string.Empty;
                                                        DataRow _drHoldingDetails = _dtHoldRelease.NewRow();
                                                        _drHoldingDetails["SRNO"] = nDPReleaseRecordCount + 1;
                                                        _drHoldingDetails["ISIN"] = strISIN;
                                                        _drHoldingDetails["Quantity"] = strQuantity.Trim();
                                                        _drHoldingDetails["ScripName"] = txnDetail_Req[0];
                                                        _drHoldingDetails["DuplicateFlag"] = "N";
                                                        _dtHoldRelease.Rows.Add(_drHoldingDetails);
                                                        _drHoldingDetails = null;
                                                        nDPReleaseRecordCount++;
                                                        totalBlockedQty += Convert.ToInt32(strQuantity.Trim());
                                                    }
                                                }
                                                else
                                                {
                                                    ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response received from Manager for ISIN No - " + strISIN);
                                                    strMsg = "Scrip Name : " + strScripName + " | Quantity : " + strQuantity.Trim() + " | Message : Not enough Fund available for Release.\n";
                                                }
                                                strFinalMsg = strFinalMsg + strMsg;
                                                #endregion
                                            }
                                        }
                                    }

                                    if (_dtHoldRelease.Rows.Count == 0 && !bIsChunked)
                                    {
                                        _response.ResponseStatus = false;
                                        _response.ResponseString = strFinalMsg;
                                        return _response;
                                    }
                                    else if (strFinalMsg.Trim() != string.Empty && !bIsChunked)
                                    {
                                        _response.ResponseStatus = true;
                                        _response.ResponseObject = strFinalMsg + "Rest of the Scrips will be processed";
                                        string finalMsgList = "";
                                        for (int i = 0; i < _dtHoldRelease.Rows.Count; i++)
                                        {
                                            if (i != 0)
                                            {
                                                finalMsgList = finalMsgList + "#";
                                            }
                                            finalMsgList = finalMsgList + _dtHoldRelease.Rows[i]["SRNO"].ToString() + "^" + _dtHoldRelease.Rows[i]["ISIN"].ToString() + "^" + _dtHoldRelease.Rows[i]["Quantity"].ToString() + "^" + _dtHoldRelease.Rows[i]["ScripName"].ToString() + "^" + _dtHoldRelease.Rows[i]["DuplicateFlag"].ToString();
                                        }
                                        _response.ResponseString = nDPReleaseRecordCount + "%" + totalBlockedQty + "%" + finalMsgList;
                                        return _response;
                                    }
                                    else
                                    {
                                        if (bIsChunked)
                                        {
                                            string[] remDetailsArr = Convert.ToString(arrRequest[16].Replace("*#*", "!")).Split(Convert.ToChar("%"));
                                            nDPReleaseRecordCount = Convert.ToInt32(remDetailsArr[0]);
                                            totalBlockedQty = Convert.ToInt32(remDetailsArr[1]);

                                            string[] strMultiLines = Convert.ToString(remDetailsArr[2]).Split(Convert.ToChar("#"));
                                            for (int i = 0; i < strMultiLines.Length; i++)
                                            {
                                                DataRow _drHoldingDetails = _dtHoldRelease.NewRow();
                                                _drHoldingDetails["SRNO"] = Convert.ToInt32(strMultiLines[i].Split(Convert.ToChar("^"))[0]);
                                                _drHoldingDetails["ISIN"] = strMultiLines[i].Split(Convert.ToChar("^"))[1].ToString();
                                                _drHoldingDetails["Quantity"] = strMultiLines[i].Split(Convert.ToChar("^"))[2].ToString();
                                                _drHoldingDetails["ScripName"] = strMultiLines[i].Split(Convert.ToChar("^"))[3].ToString();
                                                _drHoldingDetails["DuplicateFlag"] = strMultiLines[i].Split(Convert.ToChar("^"))[4].ToString();
                                                _dtHoldRelease.Rows.Add(_drHoldingDetails);
                                                _drHoldingDetails = null;
                                            }
                                        }
                                        DP.clsDPSendRequest objDPReleaseRequest1 = new DP.clsDPSendRequest();

                                        objDPReleaseRequest1.MessageVersion = "DPIF0200";
                                        objDPReleaseRequest1.MessageType = "HRRQ";
                                        objDPReleaseRequest1.RelationID = DPRelationId;
                                        objDPReleaseRequest1.SystemID = BrokerId;
                                        objDPReleaseRequest1.Exchange = "NSE";
                                        objDPReleaseRequest1.DateTime = DateTime.Now.ToString("yyyyMMddHH:mm:ss");
                                        objDPReleaseRequest1.RecordCount = nDPReleaseRecordCount;
                                        objDPReleaseRequest1.TotalBlockedQty = totalBlockedQty;
                                        objDPReleaseRequest1.HoldReleaseDetails = _dtHoldRelease;
                                        objDPReleaseRequest1.DPBenificiaryId = DPBenificiaryId;
                                        objDPReleaseRequest1.ClientId = ClientId.Trim();
                                        objDPReleaseRequest1.DPBankId = DPBankId;
                                        objDPReleaseRequest1.BrokerId = BrokerId.Trim();
                                        objDPReleaseRequest1.DPBenificiaryId = DPBenificiaryId.Trim();
                                        objDPReleaseRequest1.ManagerId = SelTemplateObj.OMIP;
                                        objDPReleaseRequest1.Description = "RELEASE REQUEST";
                                        objDPReleaseRequest1.BatchId = strBatchId;
                                        objDPReleaseRequest1.ClientKey = GetClientKey(DPBenificiaryId.Trim(), ClientId.Trim());
                                        objDPReleaseRequest1.UserId = strUserId;
                                        objDPReleaseRequest1.GroupId = strGroupId;
                                        objDPReleaseRequest1.DematAccNo = objDPReleaseRequest1.ClientKey;
                                        objDPReleaseRequest1.TransactionReferenceNo = objDPReleaseRequest1.GetDPTransactionRefNo(string.Empty);
                                        objDPReleaseRequest1.HoldReleaseDetails = _dtHoldRelease;
                                        objDPReleaseRequest1.InsertDPBankRequest(string.Empty, strUserId.Trim(), strGroupId.Trim(), strUserCode.Trim(), objDPReleaseRequest1, "");
                                        string strResponse = "";
                                        if (DPBankId == "BOM")
                                        {
                                            strResponse = ProcessBOMRequest(Url + "/ReleaseHolding", objDPReleaseRequest1, strUserManagerSITemplate);
                                        }
                                        else if (DPBankId == "CBI")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "6", objDPReleaseRequest1, strUserManagerSITemplate);
                                        }
                                        else if (DPBankId == "SIB")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "5", objDPReleaseRequest1, strUserManagerSITemplate);

                                        }
                                        else if (DPBankId == "OBC")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "7", objDPReleaseRequest1, strUserManagerSITemplate);
                                        }
                                        else if (DPBankId == "HDFC")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "8", objDPReleaseRequest1, strUserManagerSITemplate);
                                        }
                                        else if (DPBankId == "ANDHRA")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "9", objDPReleaseRequest1, strUserManagerSITemplate);
                                        }
                                        else if (DPBankId == "UBI")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "10", objDPReleaseRequest1, strUserManagerSITemplate);
                                        }
                                        else if (DPBankId == "AXISNSDL")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "13", objDPReleaseRequest1, strUserManagerSITemplate);
                                            if (_response.ResponseStatus == true)
                                            {
                                                _response = GetUsersDPDetailsFromDB(strRequest, strOCToken, EncOCToken, ReqProduct, strOCTransactionId);
                                            }
                                        }
                                        else if (DPBankId == "AXISCDSL")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "14", objDPReleaseRequest1, strUserManagerSITemplate);
                                            if (_response.ResponseStatus == true)
                                            {
                                                _response = GetUsersDPDetailsFromDB(strRequest, strOCToken, EncOCToken, ReqProduct, strOCTransactionId);
                                            }
                                        }

                                        else if (DPBankId == "SHCIL")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "15", objDPReleaseRequest1, strUserManagerSITemplate);
                                            if (_response.ResponseStatus == true)
                                            {
                                                _response = GetUsersDPDetailsFromDB(strRequest, strOCToken, EncOCToken, ReqProduct, strOCTransactionId);
                                            }
                                        }
                                        else if (DPBankId == "BOB")
                                        {
                                            strResponse = ProcessBankRequest(Url + "/ReleaseHolding", "12", objDPReleaseRequest1, strUserManagerSITemplate);
                                            if (_response.ResponseStatus == true)
                                            {
                                                _response = GetUsersDPDetailsFromDB(strRequest, strOCToken, EncOCToken, ReqProduct, strOCTransactionId);
                                            }
                                        }
                                        if (strResponse != "")
                                        {
                                            _response.ResponseStatus = false;
                                            _response.ResponseString = strResponse;
                                        }
                                    }
                                }
                                else
                                {
                                    _response.ResponseStatus = false;
                                    _response.ResponseString = bankCheck[1];
                                }
                            }

                            else if (DPBankId.Trim() == "ING")
                            {
                                DP.clsDPSendRequest objDPeHoldRequest2 = new DP.clsDPSendRequest();
                                int nDPHoldRecordCount = 0;
                                DataTable _dtHoldRelease = new DataTable();
                                _dtHoldRelease.Columns.Add("SRNO", typeof(string));
                                _dtHoldRelease.Columns.Add("TransRefNo", typeof(string));
                                _dtHoldRelease.Columns.Add("ISIN", typeof(string));
                                _dtHoldRelease.Columns.Add("Quantity", typeof(string));
                                _dtHoldRelease.Columns.Add("ScripName", typeof(string));
                                _dtHoldRelease.Columns.Add("DuplicateFlag", typeof(string));
                                string strFinalMsg = string.Empty;
                                if (!bIsChunked)
                                {
                                    for (int i = 0; i < arrRequestDPBenficiaries.Length; i++)
                                    {
                                        #region Declare
                                        txnDetail_Req = arrRequestDPBenficiaries[i].Split('$');
                                        string strScripName = string.Empty;
                                        string strISIN = string.Empty;
                                        string strQuantity = string.Empty;
                                        int itrFlag = 1;
                                        strScripName = txnDetail_Req[0];
                                        strISIN = txnDetail_Req[1];
                                        strQuantity = txnDetail_Req[2];
                                        #endregion
                                        if (itrFlag == 1)
                                        {
                                            string strMsg = string.Empty;
                                            #region Calling DP allocation and deallocation methods
                                            DP.clsDPSendRequest objWebRequest = new DP.clsDPSendRequest();

                                            int msgCode = Convert.ToInt32(ConfigManager.DP_DEALLOCATION_MSGCODE.ToString().Trim());
                                            string ReferenceNo = objWebRequest.GetDPTransactionRefNo(strUserId);
                                            DP.clsDPOMSRequest objDPOMSRequest = new DP.clsDPOMSRequest();
                                            objDPOMSRequest.DPAllocDeallocRequest(SelTemplateObj.OMIP, SelTemplateObj.OMConString, GenericConfigManager.DPGATEWAY_CONN_STRING, strUserId.Trim(), strGroupId.Trim(), "NSE", "ING", strISIN, DPBenificiaryId.Trim(), Convert.ToInt32(strQuantity.Trim()) * -1, 0, strUserCode.Trim(), 0, 0, msgCode, "", ReferenceNo, strUserManagerSITemplate);
                                            string ResponseFromManager = objDPOMSRequest.CheckResponse(ReferenceNo, GenericConfigManager.DPGATEWAY_CONN_STRING);
                                            string[] strResDetails = ResponseFromManager.Split('|');
                                            ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Release Response from Manager - " + strResDetails[0] + "|" + strResDetails[1]);
                                            if (strResDetails[0].Trim() == "N")
                                            {
                                                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                                strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Confirmation not received from OMS.\n";
                                            }
                                            else if (ResponseFromManager == "E")
                                            {
                                                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Sql Error occured for ISIN No - " + strISIN);
                                                strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Confirmation not received from OMS.\n";
                                            }
                                            else if (strResDetails[1].Trim() == "")
                                            {
                                                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                                strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Confirmation not received from OMS.\n";
                                            }
                                            else if (strResDetails[1].Trim() == "-227")
                                            {
                                                ErrorLogInfo.WriteInfoLog("DPDataFetcher.cs ** RELEASE REQUEST ** DP ** Error occured/No response recieved from Manager for ISIN No - " + strISIN);
                                                strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Not enough Quantity available for Release.\n";
                                            }
                                            else
                                            {
                                                strMsg = "Scrip Name : " + strScripName + "          -   Quantity : " + strQuantity.Trim() + "       -   Message : Release Request. ";
                                                DataRow _drHoldingDetails = _dtHoldRelease.NewRow();
                                                _drHoldingDetails["SRNO"] = nDPHoldRecordCount + 1;
                                                _drHoldingDetails["TransRefNo"] = ReferenceNo;
                                                _drHoldingDetails["ISIN"] = strISIN;
                                                _drHoldingDetails["Quantity"] = strQuantity.Trim();
                                                _drHoldingDetails["ScripName"] = txnDetail_Req[0];
                                                _drHoldingDetails["DuplicateFlag"] = "N";
                                                _dtHoldRelease.Rows.Add(_drHoldingDetails);
                                                _drHoldingDetails = null;
                                                nDPHoldRecordCount = nDPHoldRecordCount + 1;
                                            }
                                            strFinalMsg = strFinalMsg + strMsg;
                                            #endregion
                                        }
                                    }
                                }

                                if (_dtHoldRelease.Rows.Count == 0 && !bIsChunked)
                                {
                                    _response.ResponseStatus = false;
                                    _response.ResponseString = strFinalMsg;
                                    return _response;
                                }
                                else if (strFinalMsg.Trim() != string.Empty && !bIsChunked)
                                {
                                    _response.ResponseStatus = true;
                                    _response.ResponseObject = strFinalMsg + "Rest of the Scrips will be processed";
                                    string finalMsgList = "";
                                    for (int i = 0; i < _dtHoldRelease.Rows.Count; i++)
                                    {
                                        if (i != 0)
                                        {
                                            finalMsgList = finalMsgList + "#";
                                        }
                                        finalMsgList = finalMsgList + _dtHoldRelease.Rows[i]["SRNO"].ToString() + "^" + _dtHoldRelease.Rows[i]["TransRefNo"].ToString() + "^" + _dtHoldRelease.Rows[i]["ISIN"].ToString() + "^" + _dtHoldRelease.Rows[i]["Quantity"].ToString() + "^" + _dtHoldRelease.Rows[i]["ScripName"].ToString() + "^" + _dtHoldRelease.Rows[i]["DuplicateFlag"].ToString();
                                    }
                                    _response.ResponseString = nDPHoldRecordCount + "%" + finalMsgList;
                                    return _response;
                                }
                                else
                                {
                                    if (bIsChunked)
                                    {
                                        string[] remDetailsArr = Convert.ToString(arrRequest[16].Replace("*#*", "!")).Split(Convert.ToChar("%"));
                                        nDPHoldRecordCount = Convert.ToInt32(remDetailsArr[0]);
                                        string[] strMultiLines = Convert.ToString(remDetailsArr[1]).Split(Convert.ToChar("#"));
                                        for (int i = 0; i < strMultiLines.Length; i++)
                                        {
                                            DataRow _drHoldingDetails = _dtHoldRelease.NewRow();
                                            _drHoldingDetails["SRNO"] = Convert.ToInt32(strMultiLines[i].Split(Convert.ToChar("^"))[0]);
                                            _drHoldingDetails["TransRefNo"] = Convert.ToInt32(strMultiLines[i].Split(Convert.ToChar("^"))[1]);
                                            _drHoldingDetails["ISIN"] = strMultiLines[i].Split(Convert.ToChar("^"))[2].ToString();
                                            _drHoldingDetails["Quantity"] = strMultiLines[i].Split(Convert.ToChar("^"))[3].ToString();
                                            _drHoldingDetails["ScripName"] = strMultiLines[i].Split(Convert.ToChar("^"))[4].ToString();
                                            _drHoldingDetails["DuplicateFlag"] = strMultiLines[i].Split(Convert.ToChar("^"))[5].ToString();
                                            _dtHoldRelease.Rows.Add(_drHoldingDetails);
                                            _drHoldingDetails = null;
                                        }
                                    }
                                    objDPeHoldRequest2.MessageVersion = "DPIF0100";
                                    objDPeHoldRequest2.MessageType = "HRRQ";
                                    objDPeHoldRequest2.RelationID = DPRelationId;
                                    objDPeHoldRequest2.SystemID = BrokerId;
                                    objDPeHoldRequest2.Exchange = "NSE";
                                    objDPeHoldRequest2.DateTime = DateTime.Now.ToString("yyyyMMddHH:mm:ss");
                                    objDPeHoldRequest2.RecordCount = nDPHoldRecordCount;
                                    objDPeHoldRequest2.HoldReleaseDetails = _dtHoldRelease;
                                    objDPeHoldRequest2.DPBenificiaryId = DPBenificiaryId;
                                    objDPeHoldRequest2.ClientId = ClientId.Trim();
                                    objDPeHoldRequest2.DPBankId = "ING";
                                    objDPeHoldRequest2.BrokerId = BrokerId.Trim();
                                    objDPeHoldRequest2.DPBenificiaryId = DPBenificiaryId.Trim();
                                    objDPeHoldRequest2.ManagerId = SelTemplateObj.OMIP;
                                    objDPeHoldRequest2.Description = "RELEASE REQUEST";
                                    objDPeHoldRequest2.ClientKey = DPBenificiaryId.Trim() + ClientId.Trim();
                                    objDPeHoldRequest2.UserId = strUserId;
                                    objDPeHoldRequest2.AuthCode = "123";
                                    objDPeHoldRequest2.ClientKey = GetClientKey(DPBenificiaryId.Trim(), ClientId.Trim());
                                    objDPeHoldRequest2.BatchId = strBatchId;
                                    objDPeHoldRequest2.InsertDPBankRequest(string.Empty, strUserId.Trim(), strGroupId.Trim(), strUserCode.Trim(), objDPeHoldRequest2, "");
                                    string strResponse = "";

                                    int nSuccessCnt = 0;

                                    foreach (DataRow item in _dtHoldRelease.Rows)
                                    {
                                        objDPeHoldRequest2.ISIN = Convert.ToString(item["ISIN"]);
                                        objDPeHoldRequest2.TotalBlockedQty = Convert.ToInt32(item["Quantity"]);
                                        objDPeHoldRequest2.TransactionReferenceNo = Convert.ToString(item["TransRefNo"]);
                                        string strTemp = ProcessINGRequest(Url, objDPeHoldRequest2, strUserManagerSITemplate);
                                        if (strTemp != "")
                                        {
                                            strResponse += strTemp;
                                            nSuccessCnt++;
                                        }
                                    }

                                    if (strResponse != "" && nSuccessCnt == _dtHoldRelease.Rows.Count)
                                    {
                                        _response.ResponseStatus = false;
                                        _response.ResponseString = strResponse;
                                    }
                                    if (strResponse != "" && nSuccessCnt != _dtHoldRelease.Rows.Count)
                                    {
                                        _response.ResponseStatus = true;
                                        _response.ResponseString = "Release request partial success." + @"\n" + strResponse;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        _response.ResponseStatus = false;
                        _response.ResponseString = "DP Bank URL not set";
                        return _response;
                    }
                }
                else
                {
                    _response.ResponseStatus = false;
                    _response.ResponseString = "DP Bank details not found";
                }
            }
            catch (Exception ex)
            {
                _response.ResponseStatus = false;
                _response.ResponseString = "Failed to submit release request";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "ProcessDPreleaseRequest", ex);
            }
            return _response;
        }
        /// <summary>
        /// To do form filler
        /// </summary>
        /// <param name="nSpaceCnt"></param>
        /// <returns></returns>
        public static string FormFiller(int nSpaceCnt)
        {
            StringBuilder osBuilder = new StringBuilder();
            for (int i = 0; i < nSpaceCnt; i++)
            {
                osBuilder.Append(" ");
            }
            return Convert.ToString(osBuilder);
        }
        /// <summary>
        /// To get dp segments for hold release
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse GetDPSegmentsForHoldRelease(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse response = new WebGenericResponse();
            DataTable dtMktSegAvailable = new DataTable();
            try
            {
                string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                string strUserId = arrRequest[0];
                string strGroupId = arrRequest[1];
                string strIsFODealer = arrRequest[2];
                string strGroupCode = arrRequest[3];
                string strUserManagerSITemplate = arrRequest[6];
                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(strUserManagerSITemplate);

                int nResponseCode;

                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, SelTemplateObj, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = nResponseCode;
                    return response;
                }

                DataSet dtbMktSegAvailable = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteDataSet("stp_PGGetProducts", strGroupCode);
                if (dtbMktSegAvailable != null && dtbMktSegAvailable.Tables.Count > 0)
                {
                    DataView dvMktAvailable = dtbMktSegAvailable.Tables[0].DefaultView;
                    //Checking for exchange access
                    Dictionary<string, string> dctMktSegmentAllowedResp = new Dictionary<string, string>();
                    dctMktSegmentAllowedResp = DataFetcher.GetMarketSegmentAllowed(strUserId, strGroupId, strUserManagerSITemplate);
                    string strMktAvailable = string.Empty;
                    if (dctMktSegmentAllowedResp != null && dctMktSegmentAllowedResp.Keys.Count > 0)
                    {
                        foreach (string strKey in dctMktSegmentAllowedResp.Keys)
                        {
                            strMktAvailable += strKey + ",";
                        }
                    }
                    if (strMktAvailable.Trim() != string.Empty && dvMktAvailable.Count > 0)
                    {
                        if (strMktAvailable.EndsWith(","))
                        {
                            strMktAvailable = strMktAvailable.Remove(strMktAvailable.LastIndexOf(","), 1);
                        }
                        dvMktAvailable.RowFilter = "nOMMktSegId IN (" + strMktAvailable + ") " + "AND nOMMktSegId IN (" + 16 + "," + 64 + ") ";
                        dvMktAvailable.Sort = "nOMMktSegId asc";
                    }
                    dtMktSegAvailable = dvMktAvailable.ToTable().Copy();
                }
                response.ResponseString = "success";
                response.ResponseStatus = true;
                DataSet dsMktSegAvailable = new DataSet();
                dsMktSegAvailable.Tables.Add(dtMktSegAvailable);
                response.ResponseObject = dsMktSegAvailable;

            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetDPSegmentsForHoldRelease", ex);
            }
            return response;
        }
        /// <summary>
        ///  LCP,Haircut Logic for AXIS Bank
        /// </summary>
        /// <param name="dtScrips"></param>
        /// <param name="strODINConn"></param>
        /// <returns></returns>
        private static DataTable GetLCPAndHairCutPerFromScripISINForAXIS(DataTable dtScrips, string strODINConn)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                XmlNode xmlnode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(xmlnode);
                XmlNode xmlRootNode = xmlDoc.CreateNode(XmlNodeType.Element, "ScripDetails", String.Empty);
                if (dtScrips != null && dtScrips.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtScrips.Rows)
                    {
                        XmlElement xmlelePendingOrderDetails = xmlDoc.CreateElement("Sequence");
                        xmlelePendingOrderDetails.Attributes.Append(CommonMethods.CreateXmlAttribute(xmlDoc, "ISINCode", Convert.ToString(dr["ISIN"])));
                        xmlelePendingOrderDetails.Attributes.Append(CommonMethods.CreateXmlAttribute(xmlDoc, "Qty", Convert.ToString(dr["Quantity"])));
                        xmlRootNode.AppendChild(xmlelePendingOrderDetails);
                    }
                }
                xmlDoc.AppendChild(xmlRootNode);
                DataSet DTScrip = DatabaseFactory.CreateDatabase(strODINConn, true).ExecuteDataSet("stp_ODINGetLCPHairCutPerUsingISIN", new object[] { xmlDoc.InnerXml });
                if (dtScrips != null && dtScrips.Rows.Count > 0)
                {
                    double nHairCutPerAXS = 0;
                    double nLCPAXS = 0;
                    double nCollateralValueAXS = 0;
                    foreach (DataRow dr in dtScrips.Rows)
                    {
                        nHairCutPerAXS = 0;
                        nLCPAXS = 0;
                        if (DTScrip != null && DTScrip.Tables.Count > 0)
                        {
                            DataRow drHairCut = DTScrip.Tables[0].AsEnumerable().Where(r => r.Field<string>("sISINCode").Trim() == Convert.ToString(dr["ISIN"]).Trim()).FirstOrDefault();
                            if (drHairCut != null)
                            {
                                nLCPAXS = Convert.ToDouble(drHairCut["nLCP"]);
                                nHairCutPerAXS = Convert.ToDouble(drHairCut["nHairCutPer"]);
                                nCollateralValueAXS = Convert.ToDouble(drHairCut["nCollateralValue"]);
                            }
                        }
                        dr["nLCP"] = nLCPAXS;
                        dr["nHairCutPer"] = nHairCutPerAXS;
                        dr["nCollateralValue"] = nCollateralValueAXS;
                    }
                }
            }
            catch (Exception ex)
            {
                xmlDoc.RemoveAll();
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetLCPAndHairCutPerFromScripISINForAXIS", ex);
            }
            return dtScrips;
        }
        /// <summary>
        /// To get hold request
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse GetHoldRequestdata(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse response = new WebGenericResponse();
            DataTable dtResult = new DataTable();
            try
            {
                string ErrorDesc = "returned empty table";
                string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                string strUserCode = arrRequest[0];
                string strMktSegId = arrRequest[1];
                string strScripToken = arrRequest[2];
                string strOrderID = arrRequest[3];
                string strGroupId = arrRequest[4];

                DataSet dsResult = DatabaseFactory.CreateDatabase(GenericConfigManager.ODIN_CONN_STRING, true).ExecuteDataSet("stp_DP_GETOEAutoHoldDetail", new object[] { strUserCode, strMktSegId, strScripToken });

                if (dsResult != null && dsResult.Tables[0].Rows.Count > 0)
                {
                    response.ResponseString = "success";
                    response.ResponseStatus = true;
                    response.ResponseObject = dsResult;
                }
                else
                {
                    response.ResponseStatus = false;
                    response.ResponseString = "Failed to get records";
                    ErrorLogInfo.WriteInfoLog("DPDatafetcher.cs ** GetHoldRequestdata **" + ErrorDesc);
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetDPSegmentsForHoldRelease", ex);
            }
            return response;
        }
        /// <summary>
        /// To get the dp details
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="strOCToken"></param>
        /// <param name="EncOCToken"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse GetDPCollateralDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse response = new WebGenericResponse();
            try
            {
                string ErrorDesc = "returned empty table";
                string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                string strUserId = arrRequest[0];
                string strGroupId = arrRequest[1];
                string ISINCode = arrRequest[2];
                string MktSegId = arrRequest[3];
                string UserTemplate = arrRequest[4];

                string[] ISINCodes = ISINCode.Split('$');
                DataRow dr;
                DataTable dtISIN = new DataTable();
                dtISIN.Columns.Add("sISIN", typeof(string));
                for (int i = 0; i < ISINCodes.Length; i++)
                {
                    dr = dtISIN.NewRow();
                    dr[0] = ISINCodes[i];
                    dtISIN.Rows.Add(dr);
                    dr = null;
                }

                #region To pass insert to Webadmin DB                

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlnode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(xmlnode);
                XmlNode xmlRootNode = xmlDoc.CreateNode(XmlNodeType.Element, "ScripDetails", String.Empty);

                if (dtISIN != null && dtISIN.Rows.Count > 0)
                {
                    foreach (DataRow dtrow in dtISIN.Rows)
                    {
                        XmlElement xmlelePendingOrderDetails = xmlDoc.CreateElement("Sequence");
                        xmlelePendingOrderDetails.Attributes.Append(CommonMethods.CreateXmlAttribute(xmlDoc, "sISIN", Convert.ToString(dtrow["sISIN"])));
                        xmlRootNode.AppendChild(xmlelePendingOrderDetails);
                    }
                }
                xmlDoc.AppendChild(xmlRootNode);

                #endregion

                SITemplate SelTemplateObj = GenericMethods.GetSITemplateObject(UserTemplate);
                DataSet dsResult = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_GetCollateralHoldlimitDetails", xmlDoc.InnerXml);

                if (dsResult != null && dsResult.Tables[0].Rows.Count > 0)
                {
                    DataSet dsAddCollDetails = DatabaseFactory.CreateDatabase(SelTemplateObj.OMConString, true).ExecuteDataSet("stp_GetCollateralquantity", strUserId, strGroupId, xmlDoc.InnerXml);
                    //Adding Collateral Quantity

                    dsResult.Tables[0].Columns.Add("nClientCollateralQty", typeof(Int32));
                    dsResult.Tables[0].Columns.Add("nMemberCollateralQty", typeof(Int32));

                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                    {
                        dsResult.Tables[0].Rows[i]["nClientCollateralQty"] = 0;
                        dsResult.Tables[0].Rows[i]["nMemberCollateralQty"] = 0;

                        for (int j = 0; j < dsAddCollDetails.Tables[0].Rows.Count; j++)
                        {
                            if (Convert.ToString(dsResult.Tables[0].Rows[i]["sISIN"]) == Convert.ToString(dsAddCollDetails.Tables[0].Rows[j]["ISIN"]))
                            {
                                if (dsAddCollDetails != null && dsAddCollDetails.Tables[0].Rows.Count > 0)
                                {
                                    dsResult.Tables[0].Rows[i]["nClientCollateralQty"] = dsAddCollDetails.Tables[0].Rows[j]["CollateralQty"];
                                    break;
                                }
                            }
                        }
                        for (int k = 0; k < dsAddCollDetails.Tables[1].Rows.Count; k++)
                        {
                            if (Convert.ToString(dsResult.Tables[0].Rows[i]["sISIN"]) == Convert.ToString(dsAddCollDetails.Tables[1].Rows[k]["ISIN"]))
                            {
                                if (dsAddCollDetails != null && dsAddCollDetails.Tables[1].Rows.Count > 0)
                                {
                                    dsResult.Tables[0].Rows[i]["nMemberCollateralQty"] = dsAddCollDetails.Tables[1].Rows[k]["CollateralQty"];
                                    break;
                                }
                            }
                        }
                    }

                    response.ResponseString = "success";
                    response.ResponseStatus = true;
                    response.ResponseObject = dsResult;
                }
                else
                {
                    response.ResponseStatus = false;
                    response.ResponseString = "Failed to get records";
                    ErrorLogInfo.WriteInfoLog("DPDatafetcher.cs ** GetDPCollateralDetails **" + ErrorDesc);
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetDPCollateralDetails", ex);
            }
            return response;
        }
        /// <summary>
        /// To get bank and client beneficiary id diet
        /// </summary>
        /// <param name="dctRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse GetDPBankAndClientBeneficiaryIdDiet(Dictionary<string, string> dctRequest)
        {
            User objUser = null;
            string strRequestParam = string.Empty;

            string userUniqueId = string.Empty;
            string strBranchID = string.Empty;
            string strBranchGroupID = string.Empty;
            Constants.RequestProduct productCode = default(Constants.RequestProduct);
            WebGenericResponse response = new WebGenericResponse();
            DataTable dtHoldRelease = new DataTable();
            try
            {
                string strManagerVer = string.Empty;
                string strUserManagerSITemplate = string.Empty;
                objUser = new User(dctRequest["UserId"].ToString(), dctRequest["GroupId"].ToString(), true, false);

                strRequestParam = dctRequest["UserId"].ToString() + "|" + dctRequest["GroupId"].ToString();
                strManagerVer = objUser.ManagerVersion;
                strUserManagerSITemplate = objUser.UserInfo.TemplateId;

                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    productCode = CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));

                    if (dctRequest.ContainsKey("DealerID"))
                        strBranchID = Convert.ToString(dctRequest["DealerID"]);

                    if (dctRequest.ContainsKey("DealerGroupID"))
                        strBranchGroupID = Convert.ToString(dctRequest["DealerGroupID"]);

                    if (productCode == Constants.RequestProduct.Diet && !string.IsNullOrEmpty(strBranchID) && !string.IsNullOrEmpty(strBranchGroupID))
                    {
                        User objBranchUser = new User(strBranchID, strBranchGroupID, false, true);
                        userUniqueId = objBranchUser.UserUniqueId;
                    }
                    else
                    {
                        userUniqueId = objUser.UserUniqueId;
                    }
                }


                Database DBObj = DatabaseFactory.CreateDatabase(GenericMethods.GetSITemplateObject(strUserManagerSITemplate).OMConString, true);
                ErrorLogInfo.WriteInfoLog("DPdataFetcher.cs ** GetDPBankAndClientBeneficiaryIdDiet ** AutoHold Request: " + dctRequest["UserCode"].ToString() + " | " + dctRequest["MarketSegmentId"].ToString() + " | " + dctRequest["ScripToken"].ToString());
                var objAutoDIETodindata = DBObj.ExecuteDataSet("stp_DP_GETOEAutoHoldDetail", dctRequest["UserCode"].ToString(), dctRequest["MarketSegmentId"].ToString(), dctRequest["ScripToken"].ToString()).Tables[0].Copy();
                objAutoDIETodindata.TableName = "HoldRequestData";

                DataTable dtDPBeneficiaryDetails1 = new DataTable();
                string strURL = "";
                bool strEDISMode = false;
                string strSecurityId = dctRequest["SesionID"].ToString();

                response = getDPBankAndClientBeneficiaryId(strRequestParam + "|" + "true" + "|" + "true" + "|" + strUserManagerSITemplate + "|" + strManagerVer + "|" + userUniqueId, strSecurityId, strEDISMode, productCode, strURL);

                DataSet dsResDetails = (DataSet)response.ResponseObject;
                dtDPBeneficiaryDetails1 = dsResDetails.Tables[2];
                dsResDetails.Tables.Remove(dtDPBeneficiaryDetails1);


                dsResDetails.Tables.Add(objAutoDIETodindata);
                response.ResponseObject = dsResDetails;


            }

            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetDPBankAndClientBeneficiaryIdDiet", ex);

            }
            return response;
        }
        /// <summary>
        /// To get the diet auto hold status
        /// </summary>
        /// <param name="dctRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse GetDPAutoHoldStatus(Dictionary<string, string> dctRequest)
        {
            string strRequest = string.Empty;
            string strGroupCode = string.Empty;
            string strUserManagerSITemplate = string.Empty;
            string strManagerVer = string.Empty;
            string strUserName = string.Empty;
            string strUserCode = string.Empty;
            string strMode = string.Empty;
            string userUniqueId = string.Empty;
            string strBranchID = string.Empty;
            string strBranchGroupID = string.Empty;
            Constants.RequestProduct productCode = default(Constants.RequestProduct);
            WebGenericResponse response = new WebGenericResponse();
            User objUser = null;
            try
            {
                objUser = new User(dctRequest["UserId"].ToString(), dctRequest["GroupId"].ToString(), true, true);

                strMode = "DIET";

                strManagerVer = objUser.ManagerVersion;

                strUserManagerSITemplate = objUser.UserInfo.TemplateId;
                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    productCode = CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));

                    if (dctRequest.ContainsKey("DealerID"))
                        strBranchID = Convert.ToString(dctRequest["DealerID"]);

                    if (dctRequest.ContainsKey("DealerGroupID"))
                        strBranchGroupID = Convert.ToString(dctRequest["DealerGroupID"]);

                    if (productCode == Constants.RequestProduct.Diet && !string.IsNullOrEmpty(strBranchID) && !string.IsNullOrEmpty(strBranchGroupID))
                    {
                        User objBranchUser = new User(strBranchID, strBranchGroupID, false, true);
                        userUniqueId = objBranchUser.UserUniqueId;
                    }
                    else
                    {
                        userUniqueId = objUser.UserUniqueId;
                    }
                }
                strUserName = objUser.UserName;
                strUserCode = objUser.UserCode;
                strGroupCode = objUser.GroupCode;

                strRequest = dctRequest["UserId"].ToString() + "|" + dctRequest["GroupId"].ToString() + "|" + strUserCode + "|" + strGroupCode + "|true|" + "true" + "|" + strUserManagerSITemplate + "|" + strManagerVer + "|" + strUserName +
                "|" + dctRequest["sDPBankId"].ToString() + "|" + dctRequest["ClientBeneficiaryIdVal"].ToString() + "|" + dctRequest["ClientBeneficiaryIdSel"].ToString() + "|" + " " + "|" + dctRequest["ScripName"].ToString() + "$" +
                dctRequest["ISIN"].ToString() + "$" + dctRequest["Quantity"].ToString() + "$" + dctRequest["MarketSegmentId"].ToString() + "|" + strMode + "|" + userUniqueId;

                ErrorLogInfo.WriteInfoLog("DPdataFetcher.cs ** GetDPAutoHoldStatus ** DPAutoHoldStatus Request: " + strRequest);

                string strURL = "";
                bool strEDISMode = false;
                string strSecurityId = Convert.ToString(dctRequest["SesionID"]);
                response = ProcessDPHoldRequest(strRequest, strSecurityId, strEDISMode, productCode, strURL);
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetDPAutoHoldStatus Error Message: ", ex);
            }
            if (response.ResponseStatus)
            {
                response.ResponseString = string.Empty;
            }
            return response;
        }
        /// <summary>
        /// To get user dp details
        /// </summary>
        /// <param name="dctRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse UserDPDetails(Dictionary<string, string> dctRequest)
        {
            User objUser = null;
            string strRequestParam = string.Empty;
            string strUserManagerSITemplate = string.Empty;
            string strManagerVer = string.Empty;
            string userUniqueId = string.Empty;
            string strBranchID = string.Empty;
            string strBranchGroupID = string.Empty;
            Constants.RequestProduct productCode = default(Constants.RequestProduct);
            WebGenericResponse response = new WebGenericResponse();
            try
            {

                objUser = new User(dctRequest["UserId"].ToString(), dctRequest["GroupId"].ToString(), true, false);

                strRequestParam = dctRequest["UserId"].ToString() + "|" + dctRequest["GroupId"].ToString();

                strManagerVer = objUser.ManagerVersion;

                strUserManagerSITemplate = objUser.UserInfo.TemplateId;

                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    productCode = CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));

                    if (dctRequest.ContainsKey("DealerID"))
                        strBranchID = Convert.ToString(dctRequest["DealerID"]);

                    if (dctRequest.ContainsKey("DealerGroupID"))
                        strBranchGroupID = Convert.ToString(dctRequest["DealerGroupID"]);

                    if (productCode == Constants.RequestProduct.Diet && !string.IsNullOrEmpty(strBranchID) && !string.IsNullOrEmpty(strBranchGroupID))
                    {
                        User objBranchUser = new User(strBranchID, strBranchGroupID, false, true);
                        userUniqueId = objBranchUser.UserUniqueId;
                    }
                    else
                    {
                        userUniqueId = objUser.UserUniqueId;
                    }
                }

                Dictionary<string, string> dctEDISStatus = new Dictionary<string, string>();



                string strURL = "";
                bool strEDISMode = false;
                string strSecurityId = dctRequest["SessionId"].ToString();

                response = getDPBankAndClientBeneficiaryId(strRequestParam + "|" + "true" + "|" + "true" + "|" + strUserManagerSITemplate + "|" + strManagerVer + "|" + userUniqueId, strSecurityId, strEDISMode, productCode, strURL);

                DataRow drDPDetails = ((DataSet)response.ResponseObject).Tables[1].AsEnumerable().OrderBy(a => a.Field<int>("nPriority")).FirstOrDefault();
                if (drDPDetails != null)
                {
                    dctEDISStatus.Add("URL", ConfigManager.EDIS_NEWNETNET_EDIS_URL);
                    dctEDISStatus.Add("BeneficiaryId", Convert.ToString(drDPDetails["BeneficiaryId"]));
                    dctEDISStatus.Add("Depository", Convert.ToString(drDPDetails["sDepository"]));
                    response.ResponseObject = dctEDISStatus;
                    response.ResponseStatus = true;
                }
                else
                {
                    response.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {

                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "UserDPDetails", ex);
            }
            return response;
        }
        /// <summary>
        /// To fetch edis details
        /// </summary>
        /// <param name="dctRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse FetchEDISDetails(Dictionary<string, string> dctRequest)
        {
            User objUser = null;
            string strUserManagerSITemplate = string.Empty;
            string strManagerVer = string.Empty;
            string userUniqueId = string.Empty;
            string strBranchID = string.Empty;
            string strBranchGroupID = string.Empty;

            int sellQty = Convert.ToInt32(dctRequest["SellQuantity"].ToString());
            int marketSegmentID = Convert.ToInt32(dctRequest["MarketSegmentId"].ToString());
            string scripCode = dctRequest["ScripToken"].ToString();
            Constants.RequestProduct productCode = default(Constants.RequestProduct);
            WebGenericResponse response = new WebGenericResponse();
            try
            {
                List<string> errStr = new List<string>();

                objUser = new User(dctRequest["UserId"].ToString(), dctRequest["GroupId"].ToString(), true, false);

                strManagerVer = objUser.ManagerVersion;

                strUserManagerSITemplate = objUser.UserInfo.TemplateId;

                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    productCode = CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));

                    if (dctRequest.ContainsKey("DealerID"))
                        strBranchID = Convert.ToString(dctRequest["DealerID"]);

                    if (dctRequest.ContainsKey("DealerGroupID"))
                        strBranchGroupID = Convert.ToString(dctRequest["DealerGroupID"]);

                    if (productCode == Constants.RequestProduct.Diet && !string.IsNullOrEmpty(strBranchID) && !string.IsNullOrEmpty(strBranchGroupID))
                    {
                        User objBranchUser = new User(strBranchID, strBranchGroupID, false, true);
                        userUniqueId = objBranchUser.UserUniqueId;
                    }
                    else
                    {
                        userUniqueId = objUser.UserUniqueId;
                    }
                }

                Dictionary<string, string> dctEDISStatus = new Dictionary<string, string>();


                string strURL = "";
                bool strEDISMode = false;
                string strSecurityId = dctRequest["SessionId"].ToString();

                int nResponseCode;

                if (!NetNetSession.CheckAndUpdatRestSession(strSecurityId, GenericMethods.GetSITemplateObject(strUserManagerSITemplate), strEDISMode, productCode, strURL, false, string.Empty, out nResponseCode, objUser.UserId, objUser.GroupId, userUniqueId, true))
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = nResponseCode;
                    return response;
                }

                Database db = DatabaseFactory.CreateDatabase(objUser.UserInfo.OMConString, true);

                if (errStr.Count == 0) // if table no error found then proceed 
                {

                    DataSet objAutoDIETodindata = db.ExecuteDataSet("stp_GetEDISDPApprovedFreeQty", dctRequest["UserCode"].ToString(), marketSegmentID, scripCode);

                    if (objAutoDIETodindata != null)
                    {
                        response.ResponseObject = objAutoDIETodindata;
                        response.ResponseStatus = true;
                    }

                    else if (objAutoDIETodindata != null && objAutoDIETodindata.Tables.Count != 0 && objAutoDIETodindata.Tables[0].Rows.Count != 0) // editvalidation added and flag checking added 
                    {
                        int _dpFreeQty = Convert.ToInt32(objAutoDIETodindata.Tables[0].Rows[0]["DPFreeQty"]);
                        int _todayFreeQty = Convert.ToInt32(objAutoDIETodindata.Tables[0].Rows[0]["TodayFreeQty"]);
                        int _approvedQuantity = objAutoDIETodindata.Tables[0].Rows[0]["ApprovedQuantity"].ToString() == "" ? 0 : Convert.ToInt32(objAutoDIETodindata.Tables[0].Rows[0]["ApprovedQuantity"]);
                        bool _enableQtyCheck = Convert.ToInt32(objAutoDIETodindata.Tables[1].Rows[0]["DPCheck"]) == 1 ? true : false;

                        int _holdQty = sellQty - (_todayFreeQty + _approvedQuantity);

                        if (sellQty <= _todayFreeQty + _approvedQuantity)
                        {
                            dctEDISStatus.Add("Mode", "OFFLINE");
                        }
                        else if (_enableQtyCheck == true && sellQty > _dpFreeQty)
                        {
                            string exchangeString = CommonMethods.GetExchangeName(marketSegmentID);
                            dctEDISStatus.Add("ErrStr", MsgManager.GetMsgCodeValue(Constants.C_S_MSGCODE_INVALID_QTY_FOR_EDIS).Replace("{1}", exchangeString));
                        }
                        else if (ConfigManager.EDIS_NEWNETNET_EDIS_URL != "")
                        {
                            dctEDISStatus.Add("Mode", "ONLINE");
                            dctEDISStatus.Add("HoldQty", _enableQtyCheck == true ? (_dpFreeQty - _approvedQuantity).ToString() : _holdQty.ToString());
                            dctEDISStatus.Add("ISIN", objAutoDIETodindata.Tables[0].Rows[0]["sISINCode"].ToString().Trim());
                            dctEDISStatus.Add("SecurityDesc", objAutoDIETodindata.Tables[0].Rows[0]["sSecurityDesc"].ToString().Trim());
                        }
                        else
                        {
                            dctEDISStatus.Add("Mode", "OFFLINE");
                        }
                        response.ResponseStatus = true;
                        response.ResponseObject = dctEDISStatus;
                    }
                    else if (objAutoDIETodindata != null && objAutoDIETodindata.Tables.Count > 1 && objAutoDIETodindata.Tables[1].Rows.Count != 0 && Convert.ToInt32(objAutoDIETodindata.Tables[1].Rows[0]["DPCheck"]) != 1 && ConfigManager.EDIS_NEWNETNET_EDIS_URL != "")
                    {
                        dctEDISStatus.Add("Mode", "ONLINE");
                        dctEDISStatus.Add("HoldQty", "-1");
                        dctEDISStatus.Add("ISIN", "");
                        dctEDISStatus.Add("SecurityDesc", "");
                        response.ResponseStatus = true;
                        response.ResponseObject = dctEDISStatus;
                    }

                    else // this else if wont be fired
                    {


                        string exchangeString = CommonMethods.GetExchangeName(marketSegmentID);
                        dctEDISStatus.Add("ErrStr", MsgManager.GetMsgCodeValue(Constants.C_S_MSGCODE_INVALID_QTY_FOR_EDIS).Replace("{1}", exchangeString));
                        response.ResponseStatus = true;
                        response.ResponseObject = dctEDISStatus;
                    }
                }
                else
                {
                    response.ResponseStatus = false;
                    response.Messages = errStr;
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "FetchEDISDetails", ex);
            }
            return response;
        }
        /// <summary>
        /// To insert EDIS req response
        /// </summary>
        /// <param name="dctRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse InsertEDISReqResponse(Dictionary<string, string> dctRequest)
        {
            User objUser = null;
            string strUserManagerSITemplate = string.Empty;
            string strManagerVer = string.Empty;
            string userUniqueId = string.Empty;
            string strBranchID = string.Empty;
            string strBranchGroupID = string.Empty;

            string requestType = dctRequest["requestType"].ToString();
            string edisReqId = dctRequest["edisReqId"].ToString();
            string ISIN = dctRequest["ISIN"].ToString();
            string depository = dctRequest["depository"].ToString();
            string dpId = dctRequest["dpId"].ToString();
            int marketSegmentID = Convert.ToInt32(dctRequest["MarketSegmentId"].ToString());
            string scripToken = dctRequest["ScripToken"].ToString();
            string totalAvailableQty = dctRequest["totalAvailableQty"].ToString();
            string approvedFree = dctRequest["approvedFree"].ToString();
            string orderQty = dctRequest["orderQty"].ToString();
            string cliOrderNo = dctRequest["cliOrderNo"].ToString();
            string productCode = dctRequest["FEProductCode"].ToString();
            string userCode = dctRequest["UserCode"].ToString();
            Constants.RequestProduct productCode1 = default(Constants.RequestProduct);

            WebGenericResponse response = new WebGenericResponse();
            try
            {
                objUser = new User(dctRequest["UserId"].ToString(), dctRequest["GroupId"].ToString(), true, false);

                strManagerVer = objUser.ManagerVersion;

                strUserManagerSITemplate = objUser.UserInfo.TemplateId;

                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    productCode1 = CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));

                    if (dctRequest.ContainsKey("DealerID"))
                        strBranchID = Convert.ToString(dctRequest["DealerID"]);

                    if (dctRequest.ContainsKey("DealerGroupID"))
                        strBranchGroupID = Convert.ToString(dctRequest["DealerGroupID"]);

                    if (productCode1 == Constants.RequestProduct.Diet && !string.IsNullOrEmpty(strBranchID) && !string.IsNullOrEmpty(strBranchGroupID))
                    {
                        User objBranchUser = new User(strBranchID, strBranchGroupID, false, true);
                        userUniqueId = objBranchUser.UserUniqueId;
                    }
                    else
                    {
                        userUniqueId = objUser.UserUniqueId;
                    }
                }

                string strURL = "";
                bool strEDISMode = false;
                string strSecurityId = dctRequest["SessionId"].ToString();
                int nResponseCode;

                if (!NetNetSession.CheckAndUpdatRestSession(strSecurityId, GenericMethods.GetSITemplateObject(strUserManagerSITemplate), strEDISMode, productCode1, strURL, false, string.Empty, out nResponseCode, objUser.UserId, objUser.GroupId, userUniqueId, true))
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = nResponseCode;
                    return response;
                }

                DataSet dsEDISReq = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_InsetEDISNonPOARequestResponse", new object[] { userCode, requestType, edisReqId, ISIN, depository, dpId, marketSegmentID, scripToken, totalAvailableQty, approvedFree, orderQty, cliOrderNo, productCode });
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "InsertEDISReqResponse", ex);
            }
            return response;
        }
        /// <summary>
        /// To update edis dp holding
        /// </summary>
        /// <param name="dctRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse UpdateEDISDPHolding(Dictionary<object, object> dctRequest)
        {
            string strUserCode = dctRequest["UserCode"].ToString();
            WebGenericResponse response = new WebGenericResponse();
            response.ResponseStatus = true;

            return response;
        }
        /// <summary>
        /// To fetch edis quantity details
        /// </summary>
        /// <param name="dctRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse FetchEDISQuantityDetails(Dictionary<string, string> dctRequest)
        {
            User objUser = null;
            string strUserManagerSITemplate = string.Empty;
            string strManagerVer = string.Empty;
            string userUniqueId = string.Empty;
            string strBranchID = string.Empty;
            string strBranchGroupID = string.Empty;

            int sellQty = Convert.ToInt32(dctRequest["SellQuantity"].ToString());
            int marketSegmentID = Convert.ToInt32(dctRequest["MarketSegmentId"].ToString());
            string scripCode = dctRequest["ScripToken"].ToString();
            Constants.RequestProduct productCode = default(Constants.RequestProduct);
            WebGenericResponse response = new WebGenericResponse();
            try
            {
                List<string> errStr = new List<string>();

                objUser = new User(dctRequest["UserId"].ToString(), dctRequest["GroupId"].ToString(), true, false);

                strManagerVer = objUser.ManagerVersion;

                strUserManagerSITemplate = objUser.UserInfo.TemplateId;

                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    productCode = CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));

                    if (dctRequest.ContainsKey("DealerID"))
                        strBranchID = Convert.ToString(dctRequest["DealerID"]);

                    if (dctRequest.ContainsKey("DealerGroupID"))
                        strBranchGroupID = Convert.ToString(dctRequest["DealerGroupID"]);

                    if (productCode == Constants.RequestProduct.Diet && !string.IsNullOrEmpty(strBranchID) && !string.IsNullOrEmpty(strBranchGroupID))
                    {
                        User objBranchUser = new User(strBranchID, strBranchGroupID, false, true);
                        userUniqueId = objBranchUser.UserUniqueId;
                    }
                    else
                    {
                        userUniqueId = objUser.UserUniqueId;
                    }
                }

                Dictionary<string, string> dctEDISStatus = new Dictionary<string, string>();


                string strURL = "";
                bool strEDISMode = false;
                string strSecurityId = dctRequest["SessionId"].ToString();

                int nResponseCode;

                if (!NetNetSession.CheckAndUpdatRestSession(strSecurityId, GenericMethods.GetSITemplateObject(strUserManagerSITemplate), strEDISMode, productCode, strURL, false, string.Empty, out nResponseCode, objUser.UserId, objUser.GroupId, userUniqueId, true))
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = nResponseCode;
                    return response;
                }

                Database db = DatabaseFactory.CreateDatabase(objUser.UserInfo.OMConString, true);

                if (errStr.Count == 0) // if table no error found then proceed 
                {
                    DataSet objAutoDIETodindata = db.ExecuteDataSet("stp_GetEDISDPApprovedFreeQty", dctRequest["UserCode"].ToString(), marketSegmentID, scripCode);
                    if (objAutoDIETodindata != null)
                    {
                        response.ResponseObject = objAutoDIETodindata;
                        response.ResponseStatus = true;
                    }

                    else if (objAutoDIETodindata != null && objAutoDIETodindata.Tables.Count != 0 && objAutoDIETodindata.Tables[0].Rows.Count != 0) // editvalidation added and flag checking added 
                    {
                        response.ResponseStatus = true;
                        response.ResponseObject = dctEDISStatus;
                    }
                    else if (objAutoDIETodindata != null && objAutoDIETodindata.Tables.Count > 1 && objAutoDIETodindata.Tables[1].Rows.Count != 0 && Convert.ToInt32(objAutoDIETodindata.Tables[1].Rows[0]["DPCheck"]) != 1 && ConfigManager.EDIS_NEWNETNET_EDIS_URL != "")
                    {
                        response.ResponseStatus = true;
                        response.ResponseObject = dctEDISStatus;
                    }
                    else
                    {
                        response.ResponseStatus = true;
                        response.ResponseObject = dctEDISStatus;
                    }
                }
                else
                {
                    response.ResponseStatus = false;
                    response.Messages = errStr;
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "FetchEDISQuantityDetails", ex);
            }
            return response;
        }
        /// <summary>
        /// To get odin dp details
        /// </summary>
        /// <param name="strUserId"></param>
        /// <param name="strGroupId"></param>
        /// <returns></returns>
        public static DataTable GetODINDPDetails(string strUserId, string strGroupId)
        {
            DataTable dtODINDP = new DataTable();
            try
            {
                dtODINDP = DatabaseFactory.CreateDatabase(GenericConfigManager.ODIN_CONN_STRING, true).ExecuteDataSet("stp_GetODINDPGatewayDetails", "", strUserId, strGroupId).Tables[0];
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("DPDataFetcher.cs", "GetODINDPDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return dtODINDP;
        }
    }
}
