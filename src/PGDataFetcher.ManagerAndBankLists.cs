/*
 * Handles payment-gateway work for the partial PGDataFetcher class: recording a negative
 * cash-collateral deposit per mapped periodicity, checking a configured time window, and building
 * bank and product lists for client requests. SendToManager reads the transaction details and the
 * periodicity mapping from the payment-gateway database. For each mapping row it writes mapping
 * and allocation rows to that database, and to the manager database when configured, and may queue
 * a deposit message. The request handlers split a pipe-delimited request, validate the session,
 * then filter tables from UpdateBankAndProductMapping and stored procedures into DataSets returned
 * in a WebGenericResponse. Exceptions become failure responses and are logged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using NetNetSL;
using FT.Constant;
using FT.UserBL;
using FT.GenericBL;
using FT.PGBL;
namespace WEBBL
{
    public partial class PGDataFetcher
    {

        /// <summary>
        /// Returns true once at least one periodicity mapping row has been processed, even if some
        /// of the database writes in that row reported zero affected rows. Returns false when there
        /// is no details table or row, when no mapping rows exist, or when any exception escapes
        /// the loop. In the exception case the response is also marked failed.
        /// </summary>
        public static bool SendToManager(string sUserId, string sGroupId, string sManagerVersion, SITemplate objTemplate, string strTransRefNo, bool bOdinUser, bool bLoggedInViaOdin, NetNetSL.WebGenericResponse objResult)
        {
            int iDBErrorCode = 0;
            string strDBErrorMessage = string.Empty;
            bool blnResult = false;

            System.Data.DataSet dtDetails = new System.Data.DataSet();

            try
            {

                String strManagerId;
                String strAmount = string.Empty;
                // Status passed to UpdateWithdrawalRequestStatusInManager when the
                // withdrawal-blocking setting is "ON".
                String strDepositStatus = "C";
                strManagerId = sManagerVersion;
                String strOMIP = objTemplate.OMIP;

                // Two databases are involved: the manager-side one from OMConString, written only
                // for Odin users, and the payment-gateway master from PGConnString, which holds
                // the details and mapping procedures.
                Database DBosmosVersionDB = DatabaseFactory.CreateDatabase(objTemplate.OMConString);
                Database DBPGMaster = DatabaseFactory.CreateDatabase(objTemplate.PGConnString);

                //Cash collateral to be blocked in Manger DB
                dtDetails = DBPGMaster.ExecuteDataSet("stp_PGGetDetailsForAllocation", new object[] { sUserId, strTransRefNo });
                // Only the first details row is used. Client id, amount and group id all come from
                // row 0, whatever the number of rows returned.
                if (dtDetails.Tables.Count > 0)
                {
                    if (dtDetails.Tables[0].Rows.Count > 0)
                    {
                        string strFundProductCode = Convert.ToString(dtDetails.Tables[0].Rows[0]["nFromProductCode"]);
                        // Each mapping row for this fund product code and manager version produces
                        // one deposit and one set of database writes in the loop below.
                        DataSet dsdsMappedPeriodicity = DBPGMaster.ExecuteDataSet("stp_GetMappedPeriodicity", new object[] { strFundProductCode, sManagerVersion });

                        if (dsdsMappedPeriodicity != null)
                        {
                            for (int i = 0; i < dsdsMappedPeriodicity.Tables[0].Rows.Count; i++)
                            {
                                // A fresh PGDeposit is created on every iteration, so each
                                // SendDataToOMS call carries only the deposit for the current
                                // periodicity.
                                OMSDepositStruct.PGDeposit objPGDeposit = new OMSDepositStruct.PGDeposit(objTemplate.PGMsmqpath, short.Parse(FT.GenericBL.PGConfigManager.PG_MSG_CODE));

                                OMSDepositStruct.tagDepositStruct tDeposit = default;
                                tDeposit.DealerId = dtDetails.Tables[0].Rows[0]["sClientId"].ToString();
                                tDeposit.Periodicity = Convert.ToInt64(dsdsMappedPeriodicity.Tables[0].Rows[i]["nPGPeriodicityId"].ToString());
                                strAmount = dtDetails.Tables[0].Rows[0]["nAmount"].ToString().Trim();
                                // The amount is negated and then cast to long, which truncates
                                // toward zero. For example, "250.75" becomes -250.75 and then
                                // -250.
                                tDeposit.CashCollateral = (long)(Decimal.Parse(strAmount) * (Decimal)(-1));
                                tDeposit.GroupId = dtDetails.Tables[0].Rows[0]["sGroupId"].ToString().Trim();
                                tDeposit.ManagerId = strOMIP;
                                tDeposit.TransactionId = strTransRefNo;
                                tDeposit.RequestStatusFlag = "C";

                                objPGDeposit.Add(tDeposit);

                                // The error state is reset before each database call, so a failure
                                // in an earlier call is not logged again for a later one.
                                iDBErrorCode = 0;
                                strDBErrorMessage = "";

                                //Insert Fund periodicity allocation data to PG BL
                                if (DBPGMaster.ExecuteNonQuery("stp_PGInsertFundPeriodicityMapping", new object[] { strFundProductCode, tDeposit.Periodicity, tDeposit.DealerId, tDeposit.GroupId, tDeposit.CashCollateral, strTransRefNo, "Y", tDeposit.DealerId, strManagerId }) == 0)
                                {
                                    iDBErrorCode = 1;
                                    strDBErrorMessage = "stp_PGInsertFundPeriodicityMapping failed to execute";
                                }
                                if (iDBErrorCode != 0)
                                {
                                    ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** SendToManager **" + strDBErrorMessage);
                                }
                                // For Odin users the same mapping row is written to the manager
                                // database. Any exception from this write is caught here, so the
                                // loop and the allocation writes still go ahead.
                                if (bOdinUser)
                                {
                                    iDBErrorCode = 0;
                                    strDBErrorMessage = "";
                                    try
                                    {
                                        DBosmosVersionDB.ExecuteNonQuery("stp_PGInsertFundPeriodicityMapping", new object[] { strFundProductCode, tDeposit.Periodicity, tDeposit.DealerId, tDeposit.GroupId, tDeposit.CashCollateral, strTransRefNo, "Y", tDeposit.DealerId, strManagerId });
                                    }
                                    catch (Exception Ex)
                                    {
                                        if (iDBErrorCode != 0)
                                        {
                                            ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** SendToManager **stp_PGInsertFundPeriodicityMapping failed to execute. " + Ex.Message);
                                        }
                                    }
                                }
                                // The deposit is queued only when DISALLOW_WITHDRAWAL_FROM_ODIN is
                                // unset or exactly "OFF".
                                if (FT.GenericBL.ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || FT.GenericBL.ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF")
                                {
                                    objPGDeposit.SendDataToOMS();
                                }
                                //Insert Fund allocation data to PG BL
                                string strClientId = dtDetails.Tables[0].Rows[0]["sClientId"].ToString();
                                int iPGFundCode = Convert.ToInt32(strFundProductCode);
                                // The blocking amount is sent in hundredths as a double. For
                                // example, an nAmount of 250.75 becomes 25075.
                                double strBlockingAmt = (Convert.ToDouble(dtDetails.Tables[0].Rows[0]["nAmount"].ToString()) * 100);
                                // This flag comes from the configuration setting, not from the
                                // bOdinUser parameter. It is 1 when the setting is unset or "OFF",
                                // and 0 for any other value.
                                int iIsOdinUser;
                                if (FT.GenericBL.ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || FT.GenericBL.ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF")
                                {
                                    iIsOdinUser = 1;
                                }
                                else
                                {
                                    iIsOdinUser = 0;
                                }
                                iDBErrorCode = 0;
                                strDBErrorMessage = "";
                                if (DBPGMaster.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", new object[] { iPGFundCode, strClientId, strBlockingAmt, strTransRefNo, "PG", strClientId, sGroupId, tDeposit.Periodicity, iIsOdinUser }) == 0)
                                {
                                    iDBErrorCode = 1;
                                    strDBErrorMessage = "stp_PGInsertFundAllocationRequest failed to execute";
                                }
                                if (iDBErrorCode != 0)
                                {
                                    ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** SendToManager **" + strDBErrorMessage);
                                }
                                // When the setting is exactly "ON", the allocation request is
                                // mirrored to the manager database for Odin users, and the
                                // withdrawal status update runs for every user. A value other than
                                // unset, "OFF" or "ON" skips both this block and the queueing
                                // above.
                                if (FT.GenericBL.ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN != null && FT.GenericBL.ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "ON")
                                {
                                    if (bOdinUser)
                                    {
                                        iDBErrorCode = 0;
                                        strDBErrorMessage = "";
                                        if (DBosmosVersionDB.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", new object[] { iPGFundCode, strClientId, strBlockingAmt, strTransRefNo, "PG", strClientId, sGroupId, tDeposit.Periodicity, iIsOdinUser }) == 0)
                                        {
                                            iDBErrorCode = 1;
                                            strDBErrorMessage = "stp_PGInsertFundAllocationRequest failed to execute";
                                        }
                                        if (iDBErrorCode != 0)
                                        {
                                            ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** SendToManager **" + strDBErrorMessage);
                                        }
                                    }
                                    UpdateWithdrawalRequestStatusInManager(strTransRefNo, strDepositStatus, sUserId, objTemplate, objResult);
                                }
                                // Set inside the loop, so a single processed mapping row is enough
                                // for the method to report success.
                                blnResult = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occured while fund withdrawal cancellation request";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SendToManager", ex);
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// Returns true only when the current hour and minute fall strictly between the start and
        /// end of the configured "start-end" window. Seconds are ignored. For "09:00-15:30", the
        /// result is false at 09:00, true at 09:01 and 15:29, and false at 15:30. An empty setting,
        /// or one without '-', gives false. A window that crosses midnight, such as "22:00-02:00",
        /// can never be true. A part that cannot be parsed throws to the caller, because there is
        /// no catch here.
        /// </summary>
        public static bool ValidateTime()
        {
            string strTrnLogInOutTime = FT.GenericBL.PGConfigManager.FUNDS_WITHDRAWAL_CANCELLATION_EXPIRYTIME;
            bool bRetVal = false;
            // The current time is cut to whole minutes so that it compares on the same
            // hour-and-minute basis as the parsed window bounds.
            TimeSpan tmslogTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);

            if (!String.IsNullOrEmpty(strTrnLogInOutTime))
            {
                // Only the first two parts of the split are read. Any text after a second '-' is
                // ignored.
                string[] strLoginTime = strTrnLogInOutTime.Split(new char[] { '-' });
                if (strLoginTime.Length > 1)
                {
                    DateTime dtLoginTime = Convert.ToDateTime(strLoginTime[0]);
                    DateTime dtLogoutTime = Convert.ToDateTime(strLoginTime[1]);
                    TimeSpan tmsLoginTime = new TimeSpan(dtLoginTime.Hour, dtLoginTime.Minute, 0);
                    TimeSpan tmsLogoutTime = new TimeSpan(dtLogoutTime.Hour, dtLogoutTime.Minute, 0);
                    // TimeSpan.Compare returns 1, 0 or -1. Checking for exactly 1 and then exactly
                    // -1 makes both ends of the window exclusive.
                    if (TimeSpan.Compare(tmslogTime, tmsLoginTime).Equals(1))
                    {
                        if (TimeSpan.Compare(tmslogTime, tmsLogoutTime).Equals(-1))
                        {
                            bRetVal = true;
                        }
                        else
                        {
                            bRetVal = false;
                        }
                    }
                    else
                    {
                        bRetVal = false;
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns the active banks and the "PG-BA" disclaimer as one string in ResponseString,
        /// shaped "id|name$id|name#disclaimer". For example, banks A "Bank A" and B "Bank B" with
        /// disclaimer D give "A|Bank A$B|Bank B#D". With no banks and no disclaimer, the string is
        /// just "#".
        /// </summary>
        public static WebGenericResponse GetActiveBanks(string strRequest, string strOCToken, Boolean EncOCToken, string strOCTransactionId)
        {
            WebGenericResponse wgrPGActiveBanks = new WebGenericResponse();
            wgrPGActiveBanks.ResponseStatus = true;
            string strError = "";
            wgrPGActiveBanks.ResponseString = strError;
            string strBankString = "", strDisclaimerString = "";
            try
            {
                Database DBPaygate = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                DataSet dsMaster = new DataSet();
                // The bank list is read from the result table named "Table2" in the mapping
                // DataSet.
                dsMaster = UpdateBankAndProductMapping("");
                DataTable dtDisclaimer = new DataTable();
                dtDisclaimer = GenericMethods.GetDisclaimerDetails("PG-BA");
                DataSet dsBankList = new DataSet();
                dsBankList.Tables.Add(dsMaster.Tables["Table2"].Copy());
                for (int i = 0; i < dsMaster.Tables["Table2"].Rows.Count; i++)
                {
                    // A '$' separator is written before every entry except the first, so the
                    // string has no leading or trailing separator.
                    if (strBankString.Length != 0)
                        strBankString += "$";
                    strBankString += dsMaster.Tables["Table2"].Rows[i]["sMasterBankId"].ToString() + "|" + dsMaster.Tables["Table2"].Rows[i]["sBankName"].ToString();

                }
                // Only the first disclaimer row is used.
                if (dtDisclaimer.Rows.Count > 0)
                {
                    strDisclaimerString = dtDisclaimer.Rows[0]["sDisclaimerContent"].ToString();
                }

                strError = strBankString + "#" + strDisclaimerString;
                wgrPGActiveBanks.ResponseString = strError;

                wgrPGActiveBanks.ResponseStatus = true;

            }
            catch (Exception ex)
            {
                wgrPGActiveBanks.ResponseStatus = false;
                wgrPGActiveBanks.ResponseString = "Error occured while getting active bank list";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "getActiveBankList", ex);
            }

            return wgrPGActiveBanks;

        }

        /// <summary>
        /// The request is pipe-delimited. Field 0 is the member id, 1 the client id, 2 the
        /// deposit-history data, 3 the broker code, 4 and 5 booleans, and 6 the manager IP. Field
        /// 7, the request source, is optional. On success the response holds the product-list
        /// DataSet with a key/value settings table and a UPI bank table appended after it.
        /// </summary>
        public static WebGenericResponse GetToBrokerAccountProductList(string strRequest, string strOCToken, Boolean EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse result = new WebGenericResponse();
            string strMemberId, strClientId, strDepositHistoryCommonData, strBrokerCode;
            bool bLoggedInViaOdin;
            string strManagerIP, ReqSource = string.Empty;
            // Splitting and parsing happen before the try block. A request with fewer than seven
            // fields, or a non-boolean in fields 4 or 5, throws to the caller instead of producing
            // a failure response.
            string[] strSplitString = strRequest.Split(Convert.ToChar("|"));

            strMemberId = strSplitString[0];
            strClientId = strSplitString[1];
            strDepositHistoryCommonData = strSplitString[2];
            strBrokerCode = strSplitString[3];
            bool bOdinUser = Convert.ToBoolean(strSplitString[4]);
            bLoggedInViaOdin = Convert.ToBoolean(strSplitString[5]);
            strManagerIP = strSplitString[6];
            ReqSource = string.Empty;
            if (strSplitString.Length > 7)
                ReqSource = strSplitString[7];

            try
            {
                int iErrorCode;

                SITemplate objSITemplateVal = FT.GenericBL.GenericMethods.GetSITemplateObject(strManagerIP);
                // If the session check fails, the method returns at once with the error code from
                // the check and leaves ResponseString unset.
                if (FT.TradingBL.NetNetSession.CheckAndUpdatRestSession(strOCToken, objSITemplateVal, EncOCToken, ReqProduct, strOCTransactionId, false, "", out iErrorCode, strMemberId, strClientId, ReqSource, bLoggedInViaOdin) == false)
                {
                    result.ResponseStatus = false;
                    result.ResponseCode = iErrorCode;
                    return result;
                }

                Database DBPaygate = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);

                DataSet dtPaygateProductListDetailsDataTable = new DataSet();
                dtPaygateProductListDetailsDataTable = FillPGProductList(strMemberId, strClientId, strDepositHistoryCommonData, strBrokerCode, bOdinUser, bLoggedInViaOdin, strManagerIP);

                DataTable dtNetNetLink = new DataTable();
                // The key/value rows added below pass configuration values and computed flags to
                // the client as strings.
                dtNetNetLink.Columns.Add("Key");
                dtNetNetLink.Columns.Add("Value");
                dtNetNetLink.Rows.Add(new string[] { "PG_TransactionCharge_Display", PGConfigManager.PG_TransactionCharge_Display });

                dtNetNetLink.Rows.Add(new string[] { "PG_HOLD_EXPIRY_DAYS", PGConfigManager.PG_HOLD_EXPIRY_DAYS });



                dtNetNetLink.Rows.Add(new string[] { "ATOM_MINIMUM_AMOUNT", PGConfigManager.ATOM_MINIMUM_AMOUNT });
                dtNetNetLink.Rows.Add(new string[] { "ATOM_ERROR", MsgManager.GetMsgCodeValue("PG1") });
                dtNetNetLink.Rows.Add(new string[] { "PG_TRANSACTION_CHARGE", PGConfigManager.PG_TransactionCharge });
                dtNetNetLink.Rows.Add(new string[] { "PG_TRANSACTION_CHARGE_INCLUDED", PGConfigManager.PG_TransactionCharge_Included });
                dtNetNetLink.Rows.Add(new string[] { "NewNetNetLink", GenericConfigManager.NewNetNetLink });
                dtNetNetLink.Rows.Add(new string[] { "S2SValue", FillS2SBankDetails()});
                dtNetNetLink.Rows.Add(new string[] { "BOB_DISPLAY_RELEASABLE_AMOUNT", PGConfigManager.PG_BOB_DISPLAY_RELEASABLE_AMOUNT });
                bool showNBDCSection = false, isATOMEnabled = false, isMasterDataExists = false, IsUPIMappingExists = false, showNBDisclaimerInWeb = false;
                DataSet dsMaster = new DataSet();
                DataSet dsUPIPG = new DataSet();

                DataTable dtUPIDetails = new DataTable();
                // A formatted value of exactly '' (two quotes) is treated as meaning no allowed
                // banks. In that case the net-banking flags stay false.
                string strAllowedBanksStr = GenericMethods.FormatStringinInQueryFormat(FT.GenericBL.PGConfigManager.PG_ALLOWEDBANKS);
                string[] strNetBankingAllowedBanks = null;
                if (strAllowedBanksStr.ToString().Trim() != "''")
                {
                    strNetBankingAllowedBanks = strAllowedBanksStr.Split(',');
                }
                if (strNetBankingAllowedBanks != null)
                {
                    // ATOM is detected by a substring match on any allowed-bank entry.
                    isATOMEnabled = strNetBankingAllowedBanks.Any(s => s.Contains("ATOMPGDC"));
                    // Each listed code is removed only where an entry equals the quoted code
                    // exactly. An entry that merely contains the code is detected by Any but kept.
                    // For example, ['HDFC','UPIATOM'] becomes ['HDFC'] and the net-banking section
                    // is shown. ['ATOMPGDC'] becomes empty and the section is hidden.
                    string[] arrLicListToRemove = new string[] { "ATOMPGDC", "UPIATOM", "UPIHDFC", "UPIRAZORPAY" };
                    for (int ind = 0; ind < arrLicListToRemove.Length; ind++)
                    {
                        if (strNetBankingAllowedBanks.Any(s => s.Contains(arrLicListToRemove[ind])))
                        {
                            string strLicToRemove = "'" + arrLicListToRemove[ind] + "'";
                            strNetBankingAllowedBanks = strNetBankingAllowedBanks.Where((val, idx) => val != strLicToRemove.Trim()).ToArray();
                        }
                    }
                    if (strNetBankingAllowedBanks.Length != 0)
                    {
                        showNBDCSection = true;
                    }
                    else
                    {
                        showNBDCSection = false;
                    }
                }


                // Master table 1 is checked for ATOMPGDC rows. The first row of table 3 holds the
                // UPI mapping flag, which counts as set only when its Value is the exact string
                // "True".
                dsMaster = UpdateBankAndProductMapping("");
                if (dsMaster != null)
                {
                    DataView dv = dsMaster.Tables[1].DefaultView;
                    string strFilterCondition = "sMasterBankId in ('ATOMPGDC')";

                    if (strFilterCondition.Length > 0)
                    {

                        dv.RowFilter = strFilterCondition;
                    }
                    DataTable dtExpr = dv.ToTable();
                    if (dtExpr.Rows.Count>0)
                    {
                        isMasterDataExists = true;
                    }
                    if (dsMaster.Tables[3].Rows.Count > 0)
                    {
                        if (dsMaster.Tables[3].Rows[0]["Value"].ToString()== "True")
                        {
                            IsUPIMappingExists = true;
                        }
                        else
                        {
                            IsUPIMappingExists = false;
                        }
                    }

                    // UPI gateway rows are limited to the configured allowed banks. Each kept row
                    // becomes a row with a composite id.
                    dsUPIPG = DBPaygate.ExecuteDataSet("stp_PGGetUPIGateway");
                    if (dsUPIPG != null && dsUPIPG.Tables[0].Rows.Count > 0)
                    {

                        DataView upidv = dsUPIPG.Tables[0].DefaultView;
                        upidv.RowFilter = "sBankId in (" + GenericMethods.FormatStringinInQueryFormat(FT.GenericBL.PGConfigManager.PG_ALLOWEDBANKS) + ")";
                        DataTable dtUPIPGDetails = upidv.ToTable();
                        // Columns and the "UPIDetails" name are set only when gateway rows exist.
                        // Otherwise an empty table with no columns is still appended to the
                        // response.
                        dtUPIDetails.Columns.Add(new DataColumn("sBankId", typeof(string)));
                        dtUPIDetails.Columns.Add(new DataColumn("sBankName", typeof(string)));
                        dtUPIDetails.Columns.Add(new DataColumn("sProductId", typeof(string)));
                        dtUPIDetails.Columns.Add(new DataColumn("sUPIBankId", typeof(string)));
                        dtUPIDetails.TableName = "UPIDetails";

                        DataRow upirow = null;
                        foreach (DataRow Banks in dtUPIPGDetails.Rows)
                        {
                            upirow = dtUPIDetails.NewRow();
                            // The composite id joins master bank id, bank id, aggregator bank id,
                            // merchant id, block-third-party flag and group id with "#^#". For
                            // example: "M#^#B#^#A#^#X#^#0#^#1".
                            upirow["sBankId"] = Convert.ToString(Banks["sMasterBankId"]) + "#^#" + Convert.ToString(Banks["sBankId"]) + "#^#" + Convert.ToString(Banks["sAggregatorBankId"]) + "#^#" + Convert.ToString(Banks["sMerchantId"]) + "#^#" + Convert.ToString(Banks["nBlockThirdParty"]) + "#^#" + Convert.ToString(Banks["nGroupId"]);
                            upirow["sBankName"] = Convert.ToString(Banks["sMappedBankName"]);
                            upirow["sProductId"] = Convert.ToString(Banks["sProductId"]);
                            upirow["sUPIBankId"] = Convert.ToString(Banks["sBankId"]);
                            dtUPIDetails.Rows.Add(upirow);
                        }
                    }
                }
                
                // The disclaimer is shown only when ATOM is both allowed in configuration and
                // present in master data.
                if (isATOMEnabled && isMasterDataExists)
                {
                    showNBDisclaimerInWeb = true;
                }

                // The "ShowNBDCSection" key carries the disclaimer flag. The net-banking
                // visibility flag goes out under "SHOW_NETBANKING_SECTION".
                dtNetNetLink.Rows.Add(new string[] { "ShowNBDCSection", showNBDisclaimerInWeb.ToString() });
                dtNetNetLink.Rows.Add(new string[] { "PG_SIB_CHECKBALANCE", PGConfigManager.PG_SIB_CHECKBALANCE });
                dtNetNetLink.Rows.Add(new string[] { "PG_CHECK_BALANCE_LINK_TEXT", PGConfigManager.PG_CHECK_BALANCE_LINK_TEXT });
                dtNetNetLink.Rows.Add(new string[] { "PG_LEDGER_BALANCE_TEXT", PGConfigManager.PG_LEDGER_BALANCE_TEXT });
                dtNetNetLink.Rows.Add(new string[] { "PG_AVAILABLE_BALANCE_TEXT", PGConfigManager.PG_AVAILABLE_BALANCE_TEXT });
                dtNetNetLink.Rows.Add(new string[] { "PG_RELEASABLE_AMOUNT_TEXT", PGConfigManager.PG_RELEASABLE_AMOUNT_TEXT });
                dtNetNetLink.Rows.Add(new string[] { "PG_BLOCKED_AMOUNT_TEXT", PGConfigManager.PG_BLOCKED_AMOUNT_TEXT });
                dtNetNetLink.Rows.Add(new string[] { "UPI_PRODUCTMAPPING_EXIST", IsUPIMappingExists .ToString()});
                dtNetNetLink.Rows.Add(new string[] { "SHOW_NETBANKING_SECTION", showNBDCSection.ToString() });
                dtPaygateProductListDetailsDataTable.Tables.Add(dtNetNetLink);

                dtPaygateProductListDetailsDataTable.Tables.Add(dtUPIDetails);

                result.ResponseString = "success";
                result.ResponseObject = dtPaygateProductListDetailsDataTable;
                result.ResponseStatus = true;

            }
            catch (Exception ex)
            {
                result.ResponseStatus = false;
                result.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetToBrokerAccountProductList", ex);
            }
            return result;
        }

        /// <summary>
        /// The request is pipe-delimited. Field 0 is the member id, 1 the client id, 3 the group
        /// id, 4 and 5 booleans, 6 the manager IP and 7 the product id. Field 8 (gateway type) and
        /// field 9 (exchange id) are optional, and field 2 is not read. On success the response
        /// holds the filtered bank table, led by a "Select Bank" row, plus a one-cell default-bank
        /// table.
        /// </summary>
        public static WebGenericResponse GetBankListForSelectedProduct(string strRequest, string strOCToken, Boolean EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse result = new WebGenericResponse();
            string strMemberId, strClientId, strGroupId, strProductId, gptype = "";
            bool bLoggedInViaOdin;
            string strManagerIP;
            string[] strSplitString = strRequest.Split(Convert.ToChar("|"));
            DataSet dsMaster;

            strMemberId = strSplitString[0];
            strClientId = strSplitString[1];
            strGroupId = strSplitString[3];
            bool bOdinUser = Convert.ToBoolean(strSplitString[4]);
            bLoggedInViaOdin = Convert.ToBoolean(strSplitString[5]);
            strManagerIP = strSplitString[6];
            strProductId = strSplitString[7];
            if (strSplitString.Length > 8)
                gptype = strSplitString[8];
            string strExchangeId = string.Empty;
            if (strSplitString.Length > 9)
            {
                strExchangeId = strSplitString[9];
            }
            DataTable dataTable = null;

            try
            {
                int iErrorCode;


                SITemplate objSITemplateVal = FT.GenericBL.GenericMethods.GetSITemplateObject(strManagerIP);
                // The exchange id is passed in the argument position where the product-list method
                // passes its request source.
                if (FT.TradingBL.NetNetSession.CheckAndUpdatRestSession(strOCToken, objSITemplateVal, EncOCToken, ReqProduct, strOCTransactionId, false, "", out iErrorCode, strMemberId, strClientId, strExchangeId, bLoggedInViaOdin) == false)
                {
                    result.ResponseStatus = false;
                    result.ResponseCode = iErrorCode;

                    return result;
                }
                Database DBPaygate = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);

                dsMaster = UpdateBankAndProductMapping(gptype);
                // The group's products are filtered to the requested product. An nBankMapping of
                // "0" on the first match means the product is not restricted to the user's own
                // banks.
                DataSet dsBankList = DBPaygate.ExecuteDataSet("stp_PGGetProducts", new object[] { strGroupId });
                bool ShowAllBanks = false;
                DataView dtBankdv = dsBankList.Tables[0].DefaultView;
                dtBankdv.RowFilter = "sProductId = '" + EscapeFilterValue(strProductId) + "'";
                DataTable dtBanks = dtBankdv.ToTable();
                if (dtBanks != null && dtBanks.Rows.Count > 0 && System.Convert.ToString(dtBanks.Rows[0]["nBankMapping"]) == "0")
                {
                    ShowAllBanks = true;
                }
                DataView dv = dsMaster.Tables[1].DefaultView;
                string strDataViewFilter = string.Empty;
                // The user's registered banks from the web-admin database restrict the list unless
                // the product shows all banks. Gateway type "3" always takes this path.
                if (!ShowAllBanks || gptype == "3")
                {
                    DataSet dtNetNetBanks = new DataSet();

                    Database DBWebAdmin = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                    dtNetNetBanks = DBWebAdmin.ExecuteDataSet("stp_WAGetUserBankDetails", new object[] { strMemberId, strClientId, "", "", strProductId });
                    string bankfilter = string.Empty;
                    if (dtNetNetBanks.Tables.Count > 0 && dtNetNetBanks.Tables[0].Rows.Count > 0)
                    {
                        //Add netnet banks which are not available in paygate banks
                        if (gptype == "3")
                        {
                            DataTable dtWebAdminBanks = dtNetNetBanks.Tables[0];
                            DataTable dtPGBanks = dv.ToTable();
                            foreach (DataRow dr in dtWebAdminBanks.Rows)
                            { 
                                DataRow[] rows  = dtPGBanks.Select("sMasterBankId = '" + EscapeFilterValue(Convert.ToString(dr["sBankId"])) + "' and sProductId = '" + EscapeFilterValue(strProductId) + "'");
                                if (rows == null || rows.Length == 0)
                                {
                                    dtPGBanks.Rows.Add(new object[] { strProductId, dr["sBankId"].ToString(), dr["sBankName"].ToString()});
                                }
                            }
                            dv = dtPGBanks.DefaultView;
                        }

                        // Builds a quoted, comma-separated list. For example, banks A and B give
                        // the filter "sProductId = 'P' and sMasterBankId in ('A','B')".
                        foreach (DataRow dr in dtNetNetBanks.Tables[0].Rows)
                        {
                            bankfilter = bankfilter + "'" + EscapeFilterValue(Convert.ToString(dr["sBankId"])) + "',";
                        }
                        if(bankfilter.EndsWith(","))
                        {
                            bankfilter = bankfilter.Remove(bankfilter.LastIndexOf(","), 1);
                        }
                        strDataViewFilter = "sProductId = '" + EscapeFilterValue(strProductId) + "' and sMasterBankId in (" + bankfilter + ")";
                    }
                    else
                    {
                        // With no registered banks, this filter matches only rows whose product id
                        // and master bank id are both empty. This normally leaves just the
                        // placeholder row added below.
                        strDataViewFilter = "sProductId = '' and sMasterBankId in ('')";
                    }

                }
                else
                {
                    // When all banks are allowed, every bank for the product is listed except
                    // ATOMPGDC.
                    strDataViewFilter = "sProductId = '" + EscapeFilterValue(strProductId) + "' and sMasterBankId not in ('ATOMPGDC')";
                }

                if (strDataViewFilter.Length > 0)
                {
                    dv.RowFilter = strDataViewFilter;
                }
                dataTable = dv.ToTable();

                // The placeholder is inserted at index 0 and fills the first three columns by
                // position. Clients therefore always receive at least one row.
                DataRow dataRowPayGateProducts = dataTable.NewRow();
                dataRowPayGateProducts.ItemArray = new string[] { "0", "Select Bank", "Select Bank" };
                dataTable.Rows.InsertAt(dataRowPayGateProducts, 0);

                DataSet productDataSet = new DataSet();
                productDataSet.Tables.Add(dataTable);

                //Default Allowed Bank
                var defaultbank = GetDefaultBank(strMemberId, strClientId, Convert.ToInt32(strProductId), gptype);
                DataTable dtdefaultbank = new DataTable();
                dtdefaultbank.Columns.Add("PGDefaultBank");
                dtdefaultbank.Rows.Add(new string[] { defaultbank });
                productDataSet.Tables.Add(dtdefaultbank);

                result.ResponseString = "success";
                result.ResponseObject = productDataSet;
                result.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                result.ResponseStatus = false;
                result.ResponseString = "Failed to get bank list for selected product";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetBankListForSelectedProduct", ex);
            }

            return result;
        }

        /// <summary>
        /// Narrows dtBankList to the banks in the stored template for the two keys. The template's
        /// sBankList text is inserted directly into an "in (...)" filter, so it must already be a
        /// quoted, comma-separated list such as 'A','B'. With no template row, or an empty list,
        /// the same input table is returned. On any exception the result is the empty table created
        /// at the start, with no columns or rows.
        /// </summary>
        public static DataTable CheckUserBankTemplate(DataTable dtBankList, string strColumnName, string ClientID, string GroupId)
        {
            DataTable dtFilteredBank = new DataTable();

            try
            {
                Database DBWebAdmin = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                string strDataViewFilter = string.Empty;
                DataTable dtUserDefinedBankTemplate = new DataTable();
                DataSet dsPgDefinedBankTemplate = DBWebAdmin.ExecuteDataSet("stp_WAGetUserBankTemplate", new object[] { ClientID, GroupId });
                if (dsPgDefinedBankTemplate != null)
                {
                    dtUserDefinedBankTemplate = dsPgDefinedBankTemplate.Tables[0];
                }
                if (dtUserDefinedBankTemplate != null && dtUserDefinedBankTemplate.Rows.Count > 0 && !String.IsNullOrEmpty(Convert.ToString(dtUserDefinedBankTemplate.Rows[0]["sBankList"])))
                {
                    // The filter is set on the input table's own default view, so it stays on that
                    // table after this method returns.
                    DataView dv = dtBankList.DefaultView;
                    strDataViewFilter = strColumnName + " in (" + Convert.ToString(dtUserDefinedBankTemplate.Rows[0]["sBankList"]) + ")";
                    if (strDataViewFilter.Length > 0)
                    {

                        dv.RowFilter = strDataViewFilter;
                    }
                    dtFilteredBank = dv.ToTable();
                }
                else
                {
                    dtFilteredBank = dtBankList;
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "CheckUserBankTemplate", ex);
            }

            return dtFilteredBank;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted literal in a DataView filter.
        /// For example, O'Neil becomes O''Neil. A null value becomes an empty string, and no other
        /// characters are changed.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// The request is pipe-delimited. Field 0 is the member id, 1 the client id, 4 and 5
        /// booleans, 6 the manager IP, 7 the product id, 8 the master bank id, and field 9 (gateway
        /// type) is optional. On success the response holds a two-column table of composite bank
        /// ids and mapped bank names.
        /// </summary>
        public static WebGenericResponse GetMappedBankListForSelectedBank(string strRequest, string strOCToken, Boolean EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse result = new WebGenericResponse();
            string strMemberId, strClientId, strProductId, strMasterBankId, gptype;
            bool bLoggedInViaOdin;
            string strManagerIP;
            string[] strSplitString = strRequest.Split(Convert.ToChar("|"));
            DataSet dsMaster;

            strMemberId = strSplitString[0];
            strClientId = strSplitString[1];
            bool bOdinUser = Convert.ToBoolean(strSplitString[4]);
            bLoggedInViaOdin = Convert.ToBoolean(strSplitString[5]);
            strManagerIP = strSplitString[6];
            strProductId = strSplitString[7];
            strMasterBankId = strSplitString[8];
            gptype = string.Empty;
            if (strSplitString.Length > 9)
            {
                gptype = strSplitString[9];
            }

            try
            {
                int iErrorCode;


                SITemplate objSITemplateVal = FT.GenericBL.GenericMethods.GetSITemplateObject(strManagerIP);
                // The gateway type is passed in the argument position that other handlers use for
                // request source or exchange id. The mapping load below always uses an empty type,
                // whatever this value is.
                if (FT.TradingBL.NetNetSession.CheckAndUpdatRestSession(strOCToken, objSITemplateVal, EncOCToken, ReqProduct, strOCTransactionId, false, "", out iErrorCode, strMemberId, strClientId, gptype, bLoggedInViaOdin) == false)
                {
                    result.ResponseStatus = false;
                    result.ResponseCode = iErrorCode;

                    return result;
                }
                dsMaster = UpdateBankAndProductMapping("");
                // If the mapping DataSet is null, no status or message is set on the result before
                // it is returned.
                if (dsMaster != null)
                {
                    string strProduct = strProductId;
                    string strMasterBank = strMasterBankId;

                    DataView dv = dsMaster.Tables[0].DefaultView;
                    // When XPLAZA_ACTIVE_STATUS is "ON", matching additionally requires sMemberId
                    // to equal the client id.
                    if (FT.GenericBL.ConfigManager.XPLAZA_ACTIVE_STATUS.Trim().ToUpper().Equals("ON"))
                    {
                        dv.RowFilter = "sProductId = '" + EscapeFilterValue(strProduct) + "' and sMasterBankId = '" + EscapeFilterValue(strMasterBank) + "' and sMemberId = '" + EscapeFilterValue(strClientId) + "'";
                    }
                    else
                    {
                        dv.RowFilter = "sProductId = '" + EscapeFilterValue(strProduct) + "' and sMasterBankId = '" + EscapeFilterValue(strMasterBank) + "'";
                    }

                    DataTable dtMappedBank = dv.ToTable();

                    if (dtMappedBank != null && dtMappedBank.Rows.Count > 0)
                    {
                        // The member id and client id are passed as the template's two keys. If
                        // the template removes every row, the response is still a success with an
                        // empty table.
                        dtMappedBank = CheckUserBankTemplate(dtMappedBank, "sBankId", strMemberId, strClientId);

                        DataTable dtMappingobjectForSelectedBank = new DataTable();


                        dtMappingobjectForSelectedBank.Columns.Add(new DataColumn("sBankId", typeof(string)));
                        dtMappingobjectForSelectedBank.Columns.Add(new DataColumn("sBankName", typeof(string)));

                        DataRow row = null;
                        foreach (DataRow Banks in dtMappedBank.Rows)
                        {
                            row = dtMappingobjectForSelectedBank.NewRow();
                            // Uses the same composite-id layout as the UPI rows, so clients can
                            // split it on "#^#".
                            row["sBankId"] = Convert.ToString(Banks["sMasterBankId"]) + "#^#" + Convert.ToString(Banks["sBankId"]) + "#^#" + Convert.ToString(Banks["sAggregatorBankId"]) + "#^#" + Convert.ToString(Banks["sMerchantId"]) + "#^#" + Convert.ToString(Banks["nBlockThirdParty"]) + "#^#" + Convert.ToString(Banks["nGroupId"]);
                            row["sBankName"] = Convert.ToString(Banks["sMappedBankName"]);
                            dtMappingobjectForSelectedBank.Rows.Add(row);
                        }

                        DataSet DS = new DataSet();
                        DS.Tables.Add(dtMappingobjectForSelectedBank);

                        result.ResponseString = "success";
                        result.ResponseObject = DS;
                        result.ResponseStatus = true;

                    }
                    else
                    {
                        // This path returns a failure without writing to the error log.
                        result.ResponseStatus = false;
                        result.ResponseString = "Banks not available";                        
                    }

                }
            }
            catch (Exception ex)
            {
                result.ResponseStatus = false;
                result.ResponseString = "Failed to get mapped bank list for selected product";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetMappedBankListForSelectedBank", ex);
            }

            return result;
        }


    }

}
