/*
 * Moves a dealer's funds between two periodicities or between two products. Each public entry
 * point splits a pipe-delimited request and checks the session. It takes a reference from
 * stp_GetUniqueID and records the request through stored procedures on the PG database, with a
 * copy on the OM database when the CTCL flag is set. It then sends signed withdrawal and
 * allocation messages through clsPGFundAllocation.SendDataToOMS. The periodicity path polls
 * CheckPeriodicityTransactionReqID between the two legs and, on success, calls
 * CreateFundAllocationRequest to queue RMS requests. Errors in the entry points end up as a
 * WebGenericResponse with ResponseStatus false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT.GenericBL;
using FT.PGBL.PGRMS;
using FT.DataContracts.SL.RMS;
using FT.TradingBL;

namespace WEBBL
{
    public partial class PGDataFetcher
    {
        /*Funds Allocation*/
        public static NetNetSL.WebGenericResponse SubmitFundAllocationPeriodicityRequest(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // The same response object is returned on every path. A session failure fills
            // ResponseCode, and every other failure fills ResponseString.
            NetNetSL.WebGenericResponse objResp = new NetNetSL.WebGenericResponse();
            try
            {
                // The request holds at least 13 positional fields: dealer id, group id, two
                // boolean flags, template key, manager version, group code, dealer code, source
                // periodicity and user, target periodicity and user, and the amount at index 12. A
                // shorter request throws an IndexOutOfRangeException, which the outer catch
                // reports as Level3.
                string[] arrFields = strRequest.Split(Convert.ToChar("|"));
                string sDealerId = arrFields[0];
                string sGroupId = arrFields[1];
                // Convert.ToBoolean accepts "true" or "false" in any case. Any other text throws a
                // FormatException and ends in the Level3 catch before the session is checked.
                bool bIsDealerCtccl = Convert.ToBoolean(arrFields[2]);
                bool bIsDealerIntPro = Convert.ToBoolean(arrFields[3]);
                string sTemplateKey = arrFields[4];
                string sManagerVersion = arrFields[5];
                string sGroupCode = arrFields[6];
                string sDealerCode = arrFields[7];

                string sWDFromPeriodId = arrFields[8];
                string sWDFromUserId = arrFields[9];
                string sWTAPeriodId = arrFields[10];
                string sWTAUserId = arrFields[11];
                // This parsed value becomes dAmount, the amount that both legs move. It is parsed
                // with the current culture.
                double dLoggedInUserBrokerage = Convert.ToDouble(arrFields[12]);
                // Runs before the session check, so it runs even for requests that the session
                // check then rejects.
                DataFetcher.GetAllowedProducts(sDealerId, sGroupId, bIsDealerCtccl, bIsDealerIntPro);

                //**WCF session authantication

                SITemplate objSIT = GenericMethods.GetSITemplateObject(sTemplateKey);

                int iResult;

                // A rejected session returns at once with the check's code, before any connection
                // is opened or any record is written.
                if (!FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSIT, EncOCToken, ReqProduct, strOCTransactionId, out iResult))
                {
                    objResp.ResponseStatus = false;
                    objResp.ResponseCode = iResult;
                    return objResp;
                }
                //**WCF session authantication ends here
                double dAmount = dLoggedInUserBrokerage;
                // The user built here is passed to every SendDataToOMS call.
                // CreateFundAllocationRequest also uses it to read the RMS queue path.
                FT.TradingBL.User objUser = new FT.TradingBL.User(sDealerId, sGroupId, false, true, "", "");

                string strQuery = "";
                int nInboxModuleId = 12;

                string sOMConString = GenericConfigManager.WEBADMIN_CONN_STRING;

                string sUMConString = objSIT.PGConnString;

                // The OM connection from the template receives copies of the records, and only
                // when bIsDealerCtccl is true.
                Database objDBManager = DatabaseFactory.CreateDatabase(objSIT.OMConString, true);
                // The web-admin connection serves only the manager dealer id lookup.
                Database objWADatabase = DatabaseFactory.CreateDatabase(sOMConString, true);
                // The PG connection issues the unique ids, stores the request records and answers
                // the status polling.
                Database objUMDatabase = DatabaseFactory.CreateDatabase(sUMConString, true);

                // The inner try separates failures after the connections exist, logged as Level2,
                // from parsing and session failures, logged as Level3.
                try
                {

                    strQuery = "Exec stp_GetUniqueID " + nInboxModuleId + " ";
                    // sRmsNo ties the withdrawal record, the ClientRmsNo of both messages and the
                    // polling query together. A null scalar throws at ToString and is reported as
                    // Level2.
                    string sRmsNo = (objUMDatabase.ExecuteScalar("stp_GetUniqueID", nInboxModuleId)).ToString();
                    strQuery = "Exec stp_GetManagerDealerID '" + objSIT.OMIP + "' ";
                    object dlrObj = objWADatabase.ExecuteScalar("stp_GetManagerDealerID", objSIT.OMIP);
                    string sManagerDealerCode = String.Empty;
                    // When no manager dealer id is found, the code stays empty and GWRmsNo starts
                    // with a bare underscore, for example "_12345".
                    if (dlrObj != null)
                        sManagerDealerCode = dlrObj.ToString();
                    long nFromPeriodicity = Convert.ToInt64(sWDFromPeriodId);
                    string sFromUserId = sWDFromUserId;
                    long nWTAPeriodicity = Convert.ToInt64(sWTAPeriodId);
                    string sWTAId = sWTAUserId;
                    // The amount is scaled by 100 before it is stored or sent. For example, 250.75
                    // becomes 25075.
                    dAmount = dAmount * 100;

                    clsPGFundAllocation objAllocFunds = new clsPGFundAllocation();

                    string sStatus = objAllocFunds.GetManagerStatus(sOMConString, objSIT.OMIP.Trim());
                    // Any status other than "0" stops the request before any record is written or
                    // any message is sent.
                    if (sStatus != "0")
                    {
                        objResp.ResponseStatus = false;
                        objResp.ResponseString = "NetNet Service is not running. Please contact administrator";
                        return objResp;
                    }

                    objAllocFunds.DealerId = sDealerId.Trim();
                    objAllocFunds.GroupId = sGroupId.Trim();
                    objAllocFunds.ClientRmsNo = sRmsNo.Trim();
                    // The gateway number is the manager dealer code, an underscore and the
                    // reference, for example "M01_12345".
                    objAllocFunds.GWRmsNo = sManagerDealerCode.Trim() + "_" + sRmsNo.Trim();
                    objAllocFunds.UtilizedAmount = 0;
                    objAllocFunds.ManagerId = objSIT.OMIP.Trim();
                    objAllocFunds.DealerCode = "";
                    objAllocFunds.ErrMessage = "";
                    string strMsgLog = string.Empty;
                    // The withdrawal message carries the negated scaled amount with the source
                    // periodicity. For example, 25075 is sent as -25075, while the database record
                    // receives +25075.
                    objAllocFunds.Amount = -1 * dAmount;
                    objAllocFunds.Periodicity = nFromPeriodicity;
                    strMsgLog = "DealerId-" + sDealerId.Trim() + " :: GroupId-" + sGroupId.Trim() + " :: ";
                    strMsgLog += "ClientRmsNo-" + sRmsNo.Trim() + " :: GWRmsNo-" + sManagerDealerCode.Trim() + "_" + sRmsNo.Trim() + " :: ";
                    strMsgLog += "UtilizedAmount-0 :: ManagerId-" + objSIT.OMIP.Trim() + " :: ";
                    strMsgLog += "Periodicity-" + nFromPeriodicity.ToString() + " :: Amount-[" + -1 * dAmount + "]";
                    FT.GenericBL.ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** Fund Allocation Message for Periodicity ** " + strMsgLog);

                    strQuery = "Exec stp_PGInsertFromPeriodicityWDRequest " + nFromPeriodicity + ", '" + sFromUserId + "', ";
                    strQuery += "'" + sDealerId.Trim() + "', " + dAmount + ", '" + sRmsNo + "', ";
                    strQuery += "'" + sDealerId.Trim() + "', '" + sGroupId.Trim() + "' ";

                    // The request is recorded on the PG database and, for CTCL dealers, on the OM
                    // database before the first message is sent. A failed send therefore follows
                    // these writes.
                    objUMDatabase.ExecuteNonQuery("stp_PGInsertFromPeriodicityWDRequest", nFromPeriodicity, sFromUserId, sDealerId.Trim(), dAmount, sRmsNo, sDealerId.Trim(), sGroupId.Trim());

                    if (bIsDealerCtccl)
                    {
                        objDBManager.ExecuteNonQuery("stp_PGInsertFromPeriodicityWDRequest", nFromPeriodicity, sFromUserId, sDealerId.Trim(), dAmount, sRmsNo, sDealerId.Trim(), sGroupId.Trim());
                    }


                    // The first send is the withdrawal leg. Only a true result starts the polling.
                    // A false result ends with "Error occurred, while Allocating Funds".
                    if (objAllocFunds.SendDataToOMS(objUser))
                    {
                        // PG_FVLOOPS_COUNTER caps the number of polls, and each poll sleeps 500 ms
                        // first. A value of 10 therefore waits at least 5 seconds before giving
                        // up. A value of zero or less skips the loop and ends in the "N" failure
                        // below.
                        int vLoopCounter = Convert.ToInt32(FT.GenericBL.PGConfigManager.PG_FVLOOPS_COUNTER.Trim());
                        string sSuccessFlag = "N";
                        try
                        {
                            for (int vCounter = 0; vCounter < vLoopCounter; vCounter++)
                            {
                                // "E" stops with an error, "Y" runs the allocation leg once and
                                // leaves the loop, and "N" polls again.
                                sSuccessFlag = CheckPeriodicityTransactionReqID(sRmsNo, sUMConString);
                                if (sSuccessFlag == "E")
                                {
                                    objResp.ResponseStatus = false;
                                    objResp.ResponseString = "Error occurred while processing the request";
                                    FT.GenericBL.ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** CreateFundAllocationRequest ** Periodicity Success Flag is E");

                                    break;
                                }
                                else if (sSuccessFlag == "Y")
                                {
                                    sSuccessFlag = "Y";
                                    strQuery = "Exec stp_GetUniqueID " + nInboxModuleId + " ";
                                    // The allocation leg takes a fresh unique id for its gateway
                                    // number only. Its database record and ClientRmsNo still use
                                    // the original sRmsNo.
                                    string sRmsId = (objUMDatabase.ExecuteScalar("stp_GetUniqueID", nInboxModuleId)).ToString();
                                    objAllocFunds.GWRmsNo = sManagerDealerCode.Trim() + "_" + sRmsId.Trim();
                                    // The same message object is reused, so DealerId, GroupId,
                                    // ClientRmsNo and ManagerId carry over from the withdrawal.
                                    // Only the gateway number, the now positive amount and the
                                    // target periodicity change.
                                    objAllocFunds.Amount = dAmount;
                                    objAllocFunds.Periodicity = nWTAPeriodicity;
                                    strMsgLog = "DealerId-" + sDealerId.Trim() + " :: GroupId-" + sGroupId.Trim() + " :: ";
                                    strMsgLog += "ClientRmsNo-" + sRmsId.Trim() + " :: GWRmsNo-" + sManagerDealerCode.Trim() + "_" + sRmsId.Trim() + " :: ";
                                    strMsgLog += "UtilizedAmount-0 :: ManagerId-" + objSIT.OMIP.Trim() + " :: ";
                                    strMsgLog += "Periodicity-" + nWTAPeriodicity.ToString() + " :: Amount-[" + dAmount + "]";
                                    FT.GenericBL.ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** Fund Allocation Message for Periodicity ** " + strMsgLog);

                                    strQuery = "Exec stp_PGInsertToPeriodicityWDRequest " + nWTAPeriodicity + ", '" + sWTAId + "', ";
                                    strQuery += "'" + sDealerId.Trim() + "', '" + sRmsNo + "', '" + sDealerId.Trim() + "', '" + sGroupId + "' ";

                                    // Unlike the source procedure, the target procedure takes no
                                    // amount. It receives the target periodicity, the target user
                                    // and the original reference.
                                    objUMDatabase.ExecuteNonQuery("stp_PGInsertToPeriodicityWDRequest", nWTAPeriodicity, sWTAId, sDealerId.Trim(), sRmsNo, sDealerId.Trim(), sGroupId);

                                    if (bIsDealerCtccl)
                                    {
                                        objDBManager.ExecuteNonQuery("stp_PGInsertToPeriodicityWDRequest", nWTAPeriodicity, sWTAId, sDealerId.Trim(), sRmsNo, sDealerId.Trim(), sGroupId);
                                    }


                                    if (objAllocFunds.SendDataToOMS(objUser))
                                    {
                                        objResp.ResponseStatus = true;
                                        objResp.ResponseString = "Request for Allocating Funds has been updated successfully";
                                        // Runs with bCreateFundAllocTable false, so it only queues
                                        // RMS requests and its returned string is ignored. It
                                        // catches its own errors, so the success response already
                                        // set here stays in place.
                                        CreateFundAllocationRequest(false, sDealerId, sGroupId, sManagerVersion, sGroupCode, sDealerCode, sUMConString, objSIT.OMConString, objUser);

                                        break;
                                    }
                                    else
                                    {
                                        // The flag stays "Y" on this branch, so the check after
                                        // the loop does not replace this error message.
                                        objResp.ResponseStatus = false;
                                        objResp.ResponseString = "Error occurred while processing the request";
                                        break;
                                    }
                                }
                                else
                                {
                                    // Keeps the loop going. If every attempt ends with "N", the
                                    // check after the loop reports the failure.
                                    sSuccessFlag = "N";
                                }
                            }
                            // Only the case where the attempts run out lands here. The "E" and "Y"
                            // outcomes have already set the response inside the loop.
                            if (sSuccessFlag == "N")
                            {
                                objResp.ResponseStatus = false;
                                objResp.ResponseString = "Error occurred while processing the request";
                                FT.GenericBL.ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** CreateFundAllocationRequest ** Periodicity Success Flag is N");

                            }

                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the polling or from the allocation leg are logged as
                            // Level1, after the withdrawal message has already gone out.
                            objResp.ResponseStatus = false;
                            objResp.ResponseString = "Error occurred while processing the request";
                            FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitFundAllocationPeriodicityRequest Level1", ex);

                        }
                    }
                    else
                    {
                        objResp.ResponseStatus = false;
                        objResp.ResponseString = "Error occurred, while Allocating Funds";
                    }
                }
                catch (Exception ex)
                {
                    objResp.ResponseStatus = false;
                    objResp.ResponseString = "Error occurred while processing the request";
                    FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitFundAllocationPeriodicityRequest Level2", ex);
                }

            }
            catch (Exception ex)
            {
                objResp.ResponseStatus = false;
                objResp.ResponseString = "Error occurred while processing the request";
                FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitFundAllocationPeriodicityRequest Level3", ex);
            }
            return objResp;
        }

        /// <summary>
        /// For integrated manager versions, first queues a margin-report RMS request for the
        /// segment that matches the combined all-exchange periodicity. It then queues the generic
        /// fund-allocation request for every version, and that second result replaces the first.
        /// When bCreateFundAllocTable is false, or the result is not "N", "E" or "Y", it returns an
        /// empty string. Exceptions are logged and whatever strResult holds at that point is
        /// returned.
        /// </summary>
        public static string CreateFundAllocationRequest(bool bCreateFundAllocTable, string sUserId, string sGroupId, string sManagerVersion, string sGroupCode, string sDealerCode, string sPGConString, string sOMConnString, FT.TradingBL.User objUser)
        {
            string strResult = "";
            try
            {
                string sResult = "N";

                if (CheckForIntegratedManager(sManagerVersion))
                {
                    //--Turnover Based Exposure for ALL Exchanges--//
                    int nListenerId = 2;
                    int nMrginReqType = 0;
                    long lAllcombinedPeriodicity = FT.TradingBL.CommonMethods.GetAllExchangeCombinedPeriodicity(sPGConString, sUserId.Trim(), sManagerVersion);
                    //----Adding Segment Id also With ExchCombinedPeriodicity
                    System.Data.DataView dv = FT.TradingBL.Reports.GetSegmentForMarginReport(sOMConnString, sUserId.Trim(), sGroupId.Trim()).DefaultView;
                    // Keeps only the segment rows whose nPeriodicity equals the combined value.
                    // For example, a combined value of 15 builds the filter "nPeriodicity = 15".
                    dv.RowFilter = "nPeriodicity = " + lAllcombinedPeriodicity;
                    DataTable dtExchCombList = dv.ToTable();
                    int nExchCombSegmentId = 0;
                    // Takes nMarketSegmentId from the first matching row. When no row matches, the
                    // segment id stays 0.
                    if (dtExchCombList != null && dtExchCombList.Rows.Count > 0)
                    {
                        nExchCombSegmentId = Convert.ToInt32(dtExchCombList.Rows[0]["nMarketSegmentId"]);
                    }


                    // Listener id 2 and margin request type 0 are passed unchanged. This call's
                    // result is replaced by the generic request below, so it never decides the
                    // returned string.
                    sResult = FT.TradingBL.Reports.GenerateRMSQSReqForMarginReport(sOMConnString, sUserId.Trim(), sGroupId.Trim(), sDealerCode.Trim(), sGroupCode.Trim(), objUser.UserInfo.RMSMsmqpath, sManagerVersion, nListenerId, (int)FT.Constant.Constants.MessageType.MSG_TYPE_FUND_ALLOCATIONS, Convert.ToInt64(nExchCombSegmentId), nMrginReqType);
                }

                int nMsgType = (int)FT.Constant.Constants.MessageType.MSG_TYPE_FUND_ALLOCATIONS;//FUND ALLOCATION = 7
                // Runs for every manager version, whatever the integrated check returned.
                sResult = FT.TradingBL.Reports.GenerateRMSQSRequest(sOMConnString, sUserId.Trim(), sGroupId.Trim(), sDealerCode.Trim(), sGroupCode.Trim(), nMsgType, objUser.UserInfo.RMSMsmqpath, sManagerVersion, "");

                if (bCreateFundAllocTable)
                {
                    if (sResult == "N")
                    {
                        strResult = "No data found";
                    }
                    else if (sResult == "E")
                    {
                        strResult = "Error occurred while processing the request";
                    }
                    else if (sResult == "Y")
                    {
                        // "Y" hands over to CreateFundAllocationTable, so the caller receives
                        // "success" or "failed".
                        strResult = CreateFundAllocationTable(sUserId, sGroupId, sOMConnString);
                    }
                }
            }
            catch (Exception ex)
            {
                FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "CreateFundAllocationRequest", ex);
            }
            return strResult;
        }

        /// <summary>
        /// Runs stp_GenerateClientFundsView on the OM connection for the trimmed user and group.
        /// The caller receives only a status string: "success" when a data set came back, otherwise
        /// "failed", and "failed" after logging any exception.
        /// </summary>
        public static string CreateFundAllocationTable(string sUserId, string sGroupId, string sOMConnString)
        {
            string strResult = "";
            try
            {
                DataTable dtFunds = new DataTable();
                int nRetVal = 0;

                DataSet ds = DatabaseFactory.CreateDatabase(sOMConnString, true).ExecuteDataSet("stp_GenerateClientFundsView", sUserId.Trim(), sGroupId.Trim());

                // A null data set ends the call with "failed".
                if (ds == null)
                {
                    nRetVal = 1;
                }

                // With one table the first is taken, and with two the second. Any other count
                // keeps the empty table created above.
                if (ds.Tables.Count == 1)
                {
                    dtFunds = ds.Tables[0];
                }
                else if (ds.Tables.Count == 2)
                {
                    dtFunds = ds.Tables[1];
                }

                if (nRetVal == 0)
                {
                    dtFunds.Dispose();
                    strResult = "success";
                }
                else
                {
                    strResult = "failed";
                    FT.GenericBL.ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** CreateFundAllocationTable ** stp_GenerateClientFundsView failed returned");
                }

            }
            catch (Exception ex)
            {
                strResult = "failed";
                FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "CreateFundAllocationTable", ex);
            }
            return strResult;
        }

        /// <summary>
        /// Returns true only when the version is a key in the integrated 10X list and
        /// INTEGRATED_MANAGER_B2 is exactly "ON"; the string comparison is case-sensitive.
        /// Exceptions are passed on to the caller, which for CreateFundAllocationRequest means its
        /// own catch.
        /// </summary>
        public static bool CheckForIntegratedManager(string sManagerVersion)
        {
            bool bIsIntegratedManager = false;
            try
            {
                if (GenericConfigManager.MANAGER_VERSION_INTEGRATED_10X_LIST.ContainsKey(sManagerVersion) && FT.GenericBL.ConfigManager.INTEGRATED_MANAGER_B2 == "ON")
                {
                    bIsIntegratedManager = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bIsIntegratedManager;
        }

        /// <summary>
        /// Sleeps 500 ms and then reads the status for the trimmed reference. A value of "1" gives
        /// "Y", any other non-null value gives "N", and null gives "E". An exception is logged and
        /// also gives "E". A DBNull result converts to an empty string and so gives "N".
        /// </summary>
        public static string CheckPeriodicityTransactionReqID(string sTranReqID, string sPGConString)
        {
            string strResult = "";
            try
            {
                int nRetVal = 0;
                // The sleep comes before every query, including the first. The first check
                // therefore comes at least 500 ms after the withdrawal send, and the calling
                // thread is blocked throughout.
                System.Threading.Thread.Sleep(500);
                string strQuery = "Exec stp_PGGetPeriodicityTxnId '" + sTranReqID.Trim() + "' ";
                object objTranStatus = DatabaseFactory.CreateDatabase(sPGConString, true).ExecuteScalar("stp_PGGetPeriodicityTxnId", sTranReqID.Trim());
                if (objTranStatus == null)
                {
                    nRetVal = 1;
                }

                if (nRetVal == 0)
                {
                    if (objTranStatus.ToString().Trim() == "1")
                        strResult = "Y";
                    else
                        strResult = "N";
                }
                else
                {
                    strResult = "E";
                }
            }
            catch (Exception ex)
            {
                FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "CheckPeriodicityTransactionReqID", ex);
                strResult = "E";
            }
            return strResult;
        }

        /// <summary>
        /// Moves funds between two products. Fields 6, 7, 9 and 11 are not read but must exist,
        /// because index 12 is read. If either product id is outside "7" and "8", funds are
        /// withdrawn through messages for each periodicity mapped to the source product and then
        /// allocated for each periodicity of the target product. If both products are "7" or "8",
        /// stored procedures record and move the funds without any message.
        /// </summary>
        public static NetNetSL.WebGenericResponse SubmitFundAllocationProductRequest(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResp = new NetNetSL.WebGenericResponse();
            try
            {
                string[] arrFields = strRequest.Split(Convert.ToChar("|"));
                string sDealerId = arrFields[0];
                string sGroupId = arrFields[1];
                bool bIsDealerCtccl = Convert.ToBoolean(arrFields[2]);
                bool bIsDealerIntPro = Convert.ToBoolean(arrFields[3]);
                string sTemplateKey = arrFields[4];
                // Index 5 here is the market segment id, whereas the periodicity request carries
                // the manager version in this position.
                string sMarketSegmentId = arrFields[5];

                string sWDFromProductId = arrFields[8];
                string sWTAProductId = arrFields[10];

                double dLoggedInUserBrokerage = Convert.ToDouble(arrFields[12]);

                DataFetcher.GetAllowedProducts(sDealerId, sGroupId, bIsDealerCtccl, bIsDealerIntPro);

                SITemplate objSIT = GenericMethods.GetSITemplateObject(sTemplateKey);

                int nResult;
                if (!FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSIT, EncOCToken, ReqProduct, strOCTransactionId, out nResult))
                {
                    objResp.ResponseStatus = false;
                    objResp.ResponseCode = nResult;
                    return objResp;
                }
                FT.TradingBL.User objUser = new FT.TradingBL.User(sDealerId, sGroupId, false, true, "", "");

                double dAmount = dLoggedInUserBrokerage;

                string strQuery = "";
                int nInboxModuleId = 12;
                Database objDBManager = DatabaseFactory.CreateDatabase(objSIT.OMConString, true);
                Database objWADBManager = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
                Database objUMDBManager = DatabaseFactory.CreateDatabase(objSIT.PGConnString, true);

                try
                {
                    strQuery = " Exec stp_GetUniqueID " + nInboxModuleId + " ";
                    string sRmsNo = (objUMDBManager.ExecuteScalar("stp_GetUniqueID", nInboxModuleId)).ToString();
                    strQuery = " Exec stp_GetManagerDealerID '" + objSIT.OMIP + "' ";
                    object dlrObj = objWADBManager.ExecuteScalar("stp_GetManagerDealerID", objSIT.OMIP);
                    string sManagerDealerCode = String.Empty;
                    if (dlrObj != null)
                        sManagerDealerCode = dlrObj.ToString();
                    // Both product ids are converted before any branch. A non-numeric id therefore
                    // fails as Level1 after a unique id is taken but before any record is written.
                    int nFromProduct = Convert.ToInt32(sWDFromProductId);
                    int nWTAProduct = Convert.ToInt32(sWTAProductId);
                    dAmount = dAmount * 100;
                    bool bSendDataToOMSSucess = false;
                    // Compares the ids as text. It is true when at least one product is neither
                    // "7" nor "8". For example, from "7" to "3" takes this branch, while from "8"
                    // to "7" takes the plain database path.
                    if ((sWDFromProductId != "7" && sWDFromProductId != "8") || (sWTAProductId != "7" && sWTAProductId != "8"))
                    {
                        clsPGFundAllocation objAllocFunds = new clsPGFundAllocation();

                        string sStatus = objAllocFunds.GetManagerStatus(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, objSIT.OMIP.Trim());
                        if (sStatus != "0")
                        {
                            objResp.ResponseStatus = false;
                            objResp.ResponseString = "NetNet Service is not running. Please contact administrator";
                            return objResp;
                        }
                        double dWithDrawalAmount = 0;

                        // The withdrawal amount is the negated scaled amount. For example, 100.5
                        // becomes 10050, which is sent as -10050.
                        dWithDrawalAmount = -1 * dAmount;
                        string strLogMsg = string.Empty;

                        // Each row of the source product's mapping for the segment yields one
                        // withdrawal message for its nPGPeriodicityId. With no rows, the loop
                        // below does not run, the success flag stays false and no record is
                        // written.
                        DataSet dsGetMappedPeriodicity = objUMDBManager.ExecuteDataSet("stp_GetMappedPeriodicity", sWDFromProductId, sMarketSegmentId);

                        if (dsGetMappedPeriodicity != null)
                        {
                            // The balance is the first pipe field from GetBalanceAmount, scaled by
                            // 100 to match dAmount. For example, a request of 250 (25000) against
                            // a balance of 200 (20000) is rejected with message PG10 before
                            // anything is written.
                            double dBalAmount = Convert.ToDouble(GetBalanceAmount(Convert.ToInt32(sWDFromProductId), sDealerId, sGroupId, sMarketSegmentId, objSIT).Split('|')[0]);
                            dBalAmount = dBalAmount * 100;
                            if (dAmount > dBalAmount)
                            {
                                objResp.ResponseStatus = false;
                                objResp.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("PG10");
                                return objResp;
                            }

                            for (int nPCounter = 0; nPCounter < dsGetMappedPeriodicity.Tables[0].Rows.Count; nPCounter++)
                            {
                                objAllocFunds.DealerId = sDealerId.Trim();
                                objAllocFunds.GroupId = sGroupId.Trim();
                                objAllocFunds.ClientRmsNo = sRmsNo.Trim();
                                // Appends the row index so that every periodicity message has its
                                // own gateway number, for example "M01_12345_0" and then
                                // "M01_12345_1".
                                objAllocFunds.GWRmsNo = sManagerDealerCode.Trim() + "_" + sRmsNo.Trim() + "_" + nPCounter.ToString();

                                objAllocFunds.Amount = dWithDrawalAmount;
                                objAllocFunds.UtilizedAmount = 0;
                                objAllocFunds.Periodicity = Convert.ToInt64(dsGetMappedPeriodicity.Tables[0].Rows[nPCounter]["nPGPeriodicityId"].ToString());
                                objAllocFunds.ManagerId = objSIT.OMIP.Trim();
                                objAllocFunds.DealerCode = "";
                                objAllocFunds.ErrMessage = "";

                                strLogMsg = "DealerId-" + sDealerId.Trim() + " :: GroupId-" + sGroupId.Trim() + " :: ";
                                strLogMsg += "ClientRmsNo-" + sRmsNo.Trim() + " :: GWRmsNo-" + sManagerDealerCode.Trim() + "_" + sRmsNo.Trim() + "_" + nPCounter.ToString() + " :: ";
                                strLogMsg += "Amount-" + dWithDrawalAmount.ToString() + " :: UtilizedAmount-0 :: Periodicity-" + dsGetMappedPeriodicity.Tables[0].Rows[nPCounter]["nPGPeriodicityId"].ToString() + " :: ";
                                strLogMsg += "ManagerId-" + objSIT.OMIP.Trim() + " :: DealerCode- :: ErrMessage- ";
                                FT.GenericBL.ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** Fund Allocation Message for Product ** " + strLogMsg);
                                // The request record is written once, on the first row, with the
                                // positive scaled amount. Several mapped periodicities therefore
                                // still produce a single record.
                                if (nPCounter == 0)
                                {
                                    strQuery = "Exec stp_PGInsertFundWithdrawalRequest " + nFromProduct + ", " + nWTAProduct + ", ";
                                    strQuery += "'" + sDealerId.Trim() + "', " + dAmount + ", '" + sRmsNo + "', ";
                                    strQuery += "'" + sDealerId.Trim() + "', '" + sGroupId.Trim() + "'";

                                    objUMDBManager.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest", nFromProduct, nWTAProduct, sDealerId.Trim(), dAmount, sRmsNo, sDealerId.Trim(), sGroupId.Trim());

                                    if (bIsDealerCtccl)
                                    {
                                        objDBManager.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest", nFromProduct, nWTAProduct, sDealerId.Trim(), dAmount, sRmsNo, sDealerId.Trim(), sGroupId.Trim());
                                    }

                                }

                                // A source product of "7" or "8" sends no withdrawal message and
                                // counts each row as a success. The first failed send stops the
                                // loop and skips the allocation leg.
                                if (sWDFromProductId != "7" && sWDFromProductId != "8")
                                {
                                    bSendDataToOMSSucess = objAllocFunds.SendDataToOMS(objUser);
                                    if (!bSendDataToOMSSucess)
                                        break;
                                }
                                else
                                {
                                    bSendDataToOMSSucess = true;
                                }
                            }

                        }

                        if (bSendDataToOMSSucess)
                        {
                            // The target leg runs only after every withdrawal row was sent or
                            // skipped. It reuses the data set variable for the target product's
                            // mapping.
                            dsGetMappedPeriodicity = objUMDBManager.ExecuteDataSet("stp_GetMappedPeriodicity", sWTAProductId, sMarketSegmentId);
                            if (dsGetMappedPeriodicity != null)
                            {
                                for (int nPCounter = 0; nPCounter < dsGetMappedPeriodicity.Tables[0].Rows.Count; nPCounter++)
                                {
                                    strQuery = "Exec stp_GetUniqueID " + nInboxModuleId + " ";
                                    // Each target periodicity takes a fresh unique id. At least
                                    // one withdrawal row ran to reach this point, so DealerId,
                                    // GroupId, ClientRmsNo and ManagerId keep the values set in
                                    // that leg.
                                    string sRmsID = (objUMDBManager.ExecuteScalar("stp_GetUniqueID", nInboxModuleId)).ToString();

                                    objAllocFunds.GWRmsNo = sManagerDealerCode.Trim() + "_" + sRmsID.Trim() + "_" + nPCounter.ToString(); 
                                    objAllocFunds.Amount = dAmount;
                                    objAllocFunds.Periodicity = Convert.ToInt64(dsGetMappedPeriodicity.Tables[0].Rows[nPCounter]["nPGPeriodicityId"].ToString());

                                    strLogMsg = "DealerId-" + sDealerId + " :: GroupId-" + sGroupId + " :: ";
                                    strLogMsg += "ClientRmsNo-" + sRmsNo.Trim() + " :: GWRmsNo-" + sManagerDealerCode.Trim() + "_" + sRmsID.Trim() + "_" + nPCounter.ToString() + " :: ";
                                    strLogMsg += "Amount-" + dAmount.ToString() + " :: UtilizedAmount-0 :: Periodicity-" + dsGetMappedPeriodicity.Tables[0].Rows[nPCounter]["nPGPeriodicityId"].ToString() + " :: ";
                                    strLogMsg += "ManagerId-" + objSIT.OMIP + " :: DealerCode- :: ErrMessage- ";
                                    FT.GenericBL.ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** Fund Allocation Message for Product ** " + strLogMsg);

                                    // A target product of "7" or "8" sends no allocation message
                                    // and counts the row as a success. A failed send leaves the
                                    // flag false and ends the loop.
                                    if (sWTAProductId != "7" && sWTAProductId != "8")
                                    {
                                        bSendDataToOMSSucess = objAllocFunds.SendDataToOMS(objUser);
                                        if (!bSendDataToOMSSucess)
                                            break;
                                    }
                                    else
                                    {
                                        bSendDataToOMSSucess = true; 
                                    }
                                    Convert.ToInt32(FT.GenericBL.PGConfigManager.PG_FVLOOPS_COUNTER.Trim());
                                }
                            }
                        }

                        // When this branch succeeds, the shared check after both branches replaces
                        // this message with one that adds the reference number.
                        if (bSendDataToOMSSucess)
                        {
                            objResp.ResponseStatus = true;
                            objResp.ResponseString = "Request for Allocating Funds has been updated successfully";
                        }
                        else
                        {
                            objResp.ResponseStatus = false;
                            objResp.ResponseString = "Error occurred, while Allocating Funds";
                        }
                    }
                    else
                    {
                        // Both products are "7" or "8". The request is recorded and the move is
                        // applied purely through stored procedures, with no manager status check,
                        // no balance check and no message.
                        clsPGFundAllocation objAllocFunds = new clsPGFundAllocation();

                        strQuery = "Exec stp_PGInsertFundWithdrawalRequest " + nFromProduct + ", " + nWTAProduct + ", ";
                        strQuery += "'" + sDealerId.Trim() + "', " + dAmount + ", '" + sRmsNo + "', ";
                        strQuery += "'" + sDealerId.Trim() + "', '" + sGroupId.Trim() + "'";

                        objUMDBManager.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest", nFromProduct, nWTAProduct, sDealerId.Trim(), dAmount, sRmsNo, sDealerId.Trim(), sGroupId.Trim());

                        if (bIsDealerCtccl)
                        {
                            objDBManager.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest", nFromProduct, nWTAProduct, sDealerId.Trim(), dAmount, sRmsNo, sDealerId.Trim(), sGroupId.Trim());
                        }



                        strQuery = "Exec stp_PGMoveFunds " + nFromProduct + ", " + nWTAProduct + ", ";
                        strQuery += "'" + sDealerId.Trim() + "', " + dAmount + ", '" + sRmsNo + "', ";
                        strQuery += "'FA', '" + sDealerId.Trim() + "', '" + sGroupId.Trim() + "'";

                        // Receives the same arguments as the insert, plus the literal "FA" between
                        // the reference and the dealer id. It also writes to the OM database for
                        // CTCL dealers.
                        objUMDBManager.ExecuteNonQuery("stp_PGMoveFunds", nFromProduct, nWTAProduct, sDealerId.Trim(), dAmount, sRmsNo, "FA", sDealerId.Trim(), sGroupId.Trim());

                        if (bIsDealerCtccl)
                        {
                            objDBManager.ExecuteNonQuery("stp_PGMoveFunds", nFromProduct, nWTAProduct, sDealerId.Trim(), dAmount, sRmsNo, "FA", sDealerId.Trim(), sGroupId.Trim());
                        }
                        // Success is set whenever both procedures return without throwing.
                        bSendDataToOMSSucess = true;

                    }




                    // Both branches reach this check. On success, the response always ends with
                    // sRmsNo, the reference from the first stp_GetUniqueID call.
                    if (bSendDataToOMSSucess)
                    {
                        objResp.ResponseStatus = true;
                        objResp.ResponseString = "Request for Allocating Funds has been updated successfully. Transaction Reference No: " + sRmsNo;
                    }
                    else
                    {
                        objResp.ResponseStatus = false;
                        objResp.ResponseString = "Error occurred, while Allocating Funds";
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions after the connections are opened are logged as Level1. Any
                    // records or messages already issued stay as they are.
                    objResp.ResponseStatus = false;
                    objResp.ResponseString = "Error occurred, while allocating funds";
                    FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitFundAllocationProductRequest Level1", ex);
                }
            }
            catch (Exception ex)
            {
                // Parsing, template and session errors are logged as Level2. They happen before
                // any database work.
                objResp.ResponseStatus = false;
                objResp.ResponseString = "Error occurred, while allocating funds";
                FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitFundAllocationProductRequest Level2", ex);
            }
            return objResp;
        }


    }
}
