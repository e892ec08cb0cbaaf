-- Fund-transfer reports (payment gateway), the risk server's margin, collateral and credit-for-sale
-- reports, consolidated positions, combined depth, SOR logs, addendum notices and the client's
-- general and market-watch preferences.
DELIMITER //

-- Payment-gateway transfers between the client's bank and a product: nResponseCode 0 is a success;
-- a hold that never expires has dHoldExpiry 2099-12-31.
CREATE TABLE tbl_PGFundsTransfers (
  nTxnRefNo BIGINT NOT NULL PRIMARY KEY,
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sCompanyId VARCHAR(20) NOT NULL DEFAULT '',
  sProductName VARCHAR(50) NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  sTransType VARCHAR(20) NOT NULL,
  sDescription VARCHAR(100) NOT NULL DEFAULT '',
  nAmount DECIMAL(18,2) NOT NULL,
  nResponseCode INT NOT NULL DEFAULT 0,
  dTxnDate DATETIME NOT NULL,
  dHoldExpiry DATE NOT NULL DEFAULT '2099-12-31'
)//

-- A page of the client's transfers between two yyyyMMdd dates ('0' or empty: no bound), of a type and
-- company (empty: all). The page is p_sPageNo when given, else p_nPageIndex counted from 0.
-- The payment gateway's own form (PGDataFetcher.cs) passes seven values: client, from, to, transaction
-- id (0: all), mobile, status (the transfer type; empty or 0: all) and mail (empty: any), and no rows
-- count; it also reads the bank's reference (tbl_PGBankRefs).
CREATE TABLE tbl_PGBankRefs (
  nTxnRefNo BIGINT NOT NULL PRIMARY KEY,
  sBankRefNo VARCHAR(50) NOT NULL
)//

CREATE PROCEDURE stp_GetFundsTransferReport(IN p_sDealerId VARCHAR(50), IN p_sFrom VARCHAR(8), IN p_sTo VARCHAR(8), IN p_nPageIndex BIGINT,
  IN p_sGroupId VARCHAR(20), IN p_sReportType VARCHAR(20), IN p_sCompanyId VARCHAR(50), IN p_sPageNo VARCHAR(10), IN p_nRows INT)
BEGIN
  DECLARE v_nPage INT DEFAULT IFNULL(p_nPageIndex, 0) + 1;
  DECLARE v_nRows INT DEFAULT IF(IFNULL(p_nRows, 0) > 0, p_nRows, 1000000);
  DECLARE v_nOffset INT;
  IF p_nRows IS NULL THEN
    SELECT t.sProductName, t.nAmount, t.nTxnRefNo, t.sBankId, t.sDescription, t.nResponseCode,
           DATE_FORMAT(t.dTxnDate, '%Y-%m-%d %H:%i:%s') AS sDateTime, DATE_FORMAT(t.dHoldExpiry, '%d/%m/%Y') AS sHoldExpiryDate,
           IFNULL(r.sBankRefNo, '') AS sBankRefNo
    FROM tbl_PGFundsTransfers t
    LEFT JOIN tbl_PGBankRefs r ON r.nTxnRefNo = t.nTxnRefNo
    LEFT JOIN tbl_Users u ON u.sUserId = t.sDealerId AND u.sGroupId = t.sGroupId
    WHERE t.sDealerId = p_sDealerId
      AND (IFNULL(p_sFrom, '') IN ('', '0') OR DATE_FORMAT(t.dTxnDate, '%Y%m%d') >= p_sFrom)
      AND (IFNULL(p_sTo, '') IN ('', '0') OR DATE_FORMAT(t.dTxnDate, '%Y%m%d') <= p_sTo)
      AND (IFNULL(p_nPageIndex, 0) = 0 OR t.nTxnRefNo = p_nPageIndex)
      AND (IFNULL(p_sGroupId, '') = '' OR u.sMobileNo = p_sGroupId)
      AND (IFNULL(p_sReportType, '') IN ('', '0') OR t.sTransType = p_sReportType)
      AND (IFNULL(p_sCompanyId, '') = '' OR u.sEMailId = p_sCompanyId)
    ORDER BY t.dTxnDate DESC, t.nTxnRefNo DESC;
  END IF;
  IF p_nRows IS NOT NULL THEN
  IF IFNULL(p_sPageNo, '') REGEXP '^[0-9]+$' THEN
    SET v_nPage = CAST(p_sPageNo AS UNSIGNED);
  END IF;
  SET v_nOffset = GREATEST(v_nPage - 1, 0) * v_nRows;
  SELECT sProductName, sBankId, sDescription, nAmount, nTxnRefNo, nResponseCode,
         DATE_FORMAT(dTxnDate, '%d/%m/%Y %H:%i:%s') AS sDateTime, DATE_FORMAT(dHoldExpiry, '%d/%m/%Y') AS sHoldExpiryDate
  FROM tbl_PGFundsTransfers
  WHERE sDealerId = p_sDealerId AND sGroupId = p_sGroupId
    AND (IFNULL(p_sFrom, '') IN ('', '0') OR DATE_FORMAT(dTxnDate, '%Y%m%d') >= p_sFrom)
    AND (IFNULL(p_sTo, '') IN ('', '0') OR DATE_FORMAT(dTxnDate, '%Y%m%d') <= p_sTo)
    AND (IFNULL(p_sReportType, '') = '' OR sTransType = p_sReportType)
    AND (IFNULL(p_sCompanyId, '') = '' OR sCompanyId = p_sCompanyId)
  ORDER BY dTxnDate DESC, nTxnRefNo DESC
  LIMIT v_nOffset, v_nRows;
  END IF;
END//

-- Funds the client moved from one product to another; nAmount in paise; sInitiatedBy W when from the web.
CREATE TABLE tbl_PGFundAllocations (
  sTxnRefNo VARCHAR(30) NOT NULL PRIMARY KEY,
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sProductCode VARCHAR(20) NOT NULL DEFAULT '',
  sTransactionType VARCHAR(30) NOT NULL,
  sFromProduct VARCHAR(50) NOT NULL,
  sToProduct VARCHAR(50) NOT NULL,
  nAmount BIGINT NOT NULL,
  sInitiatedBy VARCHAR(5) NOT NULL DEFAULT 'W',
  dtModifiedDate DATETIME NOT NULL
)//

-- A page (from 1; 0 is the first too) of the client's allocations between two yyyyMMdd dates, filtered
-- by product, initiator and type (empty: all). p_nPageSize and p_nListSize are the client's pager
-- sizes; the page is cut by p_nPageNo and p_nRows.
CREATE PROCEDURE stp_PGGetFundTransferReport(IN p_sDealerId VARCHAR(50), IN p_sProductCode VARCHAR(20), IN p_sFrom VARCHAR(8), IN p_sTo VARCHAR(8),
  IN p_sGroupId VARCHAR(20), IN p_sInitiatedBy VARCHAR(5), IN p_sTransactionType VARCHAR(30), IN p_nPageSize INT, IN p_nListSize INT,
  IN p_nPageNo INT, IN p_nRows INT)
BEGIN
  DECLARE v_nRows INT DEFAULT IF(IFNULL(p_nRows, 0) > 0, p_nRows, 1000000);
  DECLARE v_nOffset INT DEFAULT GREATEST(IFNULL(p_nPageNo, 0) - 1, 0) * IF(IFNULL(p_nRows, 0) > 0, p_nRows, 1000000);
  SELECT sTxnRefNo, sTransactionType, sFromProduct, sToProduct, nAmount, dtModifiedDate
  FROM tbl_PGFundAllocations
  WHERE sDealerId = p_sDealerId AND sGroupId = p_sGroupId
    AND (IFNULL(p_sProductCode, '') = '' OR sProductCode = p_sProductCode)
    AND (IFNULL(p_sFrom, '') IN ('', '0') OR DATE_FORMAT(dtModifiedDate, '%Y%m%d') >= p_sFrom)
    AND (IFNULL(p_sTo, '') IN ('', '0') OR DATE_FORMAT(dtModifiedDate, '%Y%m%d') <= p_sTo)
    AND (IFNULL(p_sInitiatedBy, '') = '' OR sInitiatedBy = p_sInitiatedBy)
    AND (IFNULL(p_sTransactionType, '') = '' OR sTransactionType = p_sTransactionType)
  ORDER BY dtModifiedDate DESC, sTxnRefNo DESC
  LIMIT v_nOffset, v_nRows;
END//

-- The client's requests to withdraw funds from a product to the bank.
CREATE TABLE tbl_PGFundWithdrawals (
  sTxnRefNo VARCHAR(30) NOT NULL PRIMARY KEY,
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sProductCode VARCHAR(20) NOT NULL,
  sProduct VARCHAR(50) NOT NULL,
  nAmount DECIMAL(18,2) NOT NULL,
  sStatus VARCHAR(20) NOT NULL,
  dTransactionDate DATETIME NOT NULL
)//

-- The bank, account and cancellation of a withdrawal request (the payment gateway's side).
CREATE TABLE tbl_PGWithdrawalDetails (
  sTxnRefNo VARCHAR(30) NOT NULL PRIMARY KEY,
  sBankId VARCHAR(20) NOT NULL DEFAULT '',
  sBankAccountNo VARCHAR(30) NOT NULL DEFAULT '',
  sCancelledBy VARCHAR(50) NULL,
  dtCancelled DATETIME NULL
)//

-- A page (from 1; 0 is the first too) of the client's withdrawal requests between two yyyyMMdd dates
-- (0: no bound), of a status (empty: all); 0 rows a page means all. Expired is 1 while a request may
-- still be cancelled: pending (P) and of today, its cancellation window.
CREATE PROCEDURE stp_PGGetFundWithdrawalRequests(IN p_sDealerId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nFrom BIGINT, IN p_nTo BIGINT,
  IN p_sStatus VARCHAR(20), IN p_nPageNo INT, IN p_nRows INT)
BEGIN
  DECLARE v_nRows INT DEFAULT IF(IFNULL(p_nRows, 0) > 0, p_nRows, 1000000);
  DECLARE v_nOffset INT DEFAULT GREATEST(IFNULL(p_nPageNo, 0) - 1, 0) * IF(IFNULL(p_nRows, 0) > 0, p_nRows, 1000000);
  SELECT w.sTxnRefNo, w.sProductCode AS ProductCode, w.sProduct AS Product, w.nAmount, w.sStatus AS Status,
         DATE_FORMAT(w.dTransactionDate, '%Y-%m-%d %H:%i:%s') AS TransactionDate,
         IFNULL(d.sCancelledBy, '') AS sCancelledBy, IFNULL(DATE_FORMAT(d.dtCancelled, '%Y-%m-%d %H:%i:%s'), '') AS `Cancelled Date Time`,
         IF(w.sStatus = 'P' AND DATE(w.dTransactionDate) = CURDATE(), 1, 0) AS Expired, IFNULL(d.sBankId, '') AS sBankId, IFNULL(d.sBankAccountNo, '') AS sBankAccountNo
  FROM tbl_PGFundWithdrawals w
  LEFT JOIN tbl_PGWithdrawalDetails d ON d.sTxnRefNo = w.sTxnRefNo
  WHERE w.sDealerId = p_sDealerId AND w.sGroupId = p_sGroupId
    AND (IFNULL(p_nFrom, 0) = 0 OR DATE_FORMAT(w.dTransactionDate, '%Y%m%d') + 0 >= p_nFrom)
    AND (IFNULL(p_nTo, 0) = 0 OR DATE_FORMAT(w.dTransactionDate, '%Y%m%d') + 0 <= p_nTo)
    AND (IFNULL(p_sStatus, '') = '' OR w.sStatus = p_sStatus)
  ORDER BY w.dTransactionDate DESC, w.sTxnRefNo DESC
  LIMIT v_nOffset, v_nRows;
END//

-- The market segment the risk server reports each periodicity of an account under.
CREATE TABLE tbl_RMSMarginSegments (
  sAccount VARCHAR(50) NOT NULL,
  sAccountNumber VARCHAR(20) NOT NULL,
  nPeriodicity INT NOT NULL,
  nMarketSegmentId INT NOT NULL,
  PRIMARY KEY (sAccount, sAccountNumber, nPeriodicity)
)//

CREATE PROCEDURE stp_GetSegmentForMarginReport(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20))
BEGIN
  SELECT nPeriodicity, nMarketSegmentId FROM tbl_RMSMarginSegments
  WHERE sAccount = p_sAccount AND sAccountNumber = p_sAccountNumber ORDER BY nPeriodicity;
END//

-- The risk server's margin figures of an account by batch: 32767 the whole day, else a periodicity.
CREATE TABLE tbl_RMSMarginReport (
  sAccount VARCHAR(50) NOT NULL,
  sAccountNumber VARCHAR(20) NOT NULL,
  nBatchNo BIGINT NOT NULL,
  sSegment VARCHAR(30) NOT NULL,
  fCashAvailable DECIMAL(18,2) NOT NULL DEFAULT 0,
  fMarginUtilized DECIMAL(18,2) NOT NULL DEFAULT 0,
  fUtilizedMargin DECIMAL(18,2) NOT NULL DEFAULT 0,
  fExposureMargin DECIMAL(18,2) NOT NULL DEFAULT 0,
  fBookedPL DECIMAL(18,2) NOT NULL DEFAULT 0,
  fMTMPL DECIMAL(18,2) NOT NULL DEFAULT 0,
  fNetAvailable DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sAccount, sAccountNumber, nBatchNo, sSegment)
)//

-- The batch picks the rows; p_nFlag tells how the caller chose it (1 the day, 2 a periodicity).
CREATE PROCEDURE stp_GetMarginReport(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20), IN p_nBatchNo BIGINT, IN p_nFlag INT)
BEGIN
  SELECT sSegment AS `Segment`, fCashAvailable AS `Cash Available`, fMarginUtilized AS `Margin Utilized`,
         fUtilizedMargin AS `Utilized Margin`, fExposureMargin AS `Exposure Margin`, fBookedPL AS `Booked P & L`,
         fMTMPL AS `MTM P & L`, fNetAvailable AS `Net Available`
  FROM tbl_RMSMarginReport
  WHERE sAccount = p_sAccount AND sAccountNumber = p_sAccountNumber AND nBatchNo = p_nBatchNo ORDER BY sSegment;
END//

-- Securities a client pledged as collateral, by periodicity; fHaircut in percent.
CREATE TABLE tbl_RMSCollateral (
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nPeriodicity INT NOT NULL,
  sISIN VARCHAR(20) NOT NULL,
  sScripName VARCHAR(50) NOT NULL,
  nQuantity INT NOT NULL,
  fPrice DECIMAL(18,2) NOT NULL,
  fHaircut DECIMAL(8,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sDealerId, sGroupId, nPeriodicity, sISIN)
)//

CREATE PROCEDURE stp_GetCollateralBenefitReport(IN p_sDealerId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nPeriodicity BIGINT)
BEGIN
  SELECT sISIN AS `ISIN`, sScripName AS `Scrip Name`, nQuantity AS `Quantity`, fHaircut AS `Haircut %`,
         ROUND(nQuantity * fPrice * (100 - fHaircut) / 100, 2) AS `Collateral Value`
  FROM tbl_RMSCollateral
  WHERE sDealerId = p_sDealerId AND sGroupId = p_sGroupId AND nPeriodicity = p_nPeriodicity ORDER BY sScripName;
END//

-- Holdings a client sold today, by periodicity; fCreditPercent of the sale value is credited at once.
CREATE TABLE tbl_RMSCreditForSale (
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nPeriodicity INT NOT NULL,
  sISIN VARCHAR(20) NOT NULL,
  sScripName VARCHAR(50) NOT NULL,
  nSoldQty INT NOT NULL,
  fSellPrice DECIMAL(18,2) NOT NULL,
  fCreditPercent DECIMAL(8,2) NOT NULL DEFAULT 100,
  PRIMARY KEY (sDealerId, sGroupId, nPeriodicity, sISIN)
)//

CREATE PROCEDURE stp_GetCreditForSaleBenefitReport(IN p_sDealerId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nPeriodicity BIGINT)
BEGIN
  SELECT sISIN AS `ISIN`, sScripName AS `Scrip Name`, nSoldQty AS `Sold Qty`, ROUND(nSoldQty * fSellPrice, 2) AS `Sell Value`,
         fCreditPercent AS `Credit %`, ROUND(nSoldQty * fSellPrice * fCreditPercent / 100, 2) AS `Credit Benefit`
  FROM tbl_RMSCreditForSale
  WHERE sDealerId = p_sDealerId AND sGroupId = p_sGroupId AND nPeriodicity = p_nPeriodicity ORDER BY sScripName;
END//

-- The day's positions (tbl_NetPositions) summed by symbol over the segments it trades in.
CREATE PROCEDURE stp_GetConslidatedNetPos(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20))
BEGIN
  SELECT sSymbol AS Symbol, SUM(nBuyQty) AS BuyQty, SUM(nSellQty) AS SellQty, SUM(nBuyQty - nSellQty) AS NetQty,
         SUM(nSellQty * fSellAvg - nBuyQty * fBuyAvg + (nBuyQty - nSellQty) * fLTP) AS MTM
  FROM tbl_NetPositions WHERE sAccount = p_sAccount AND sAccountNumber = p_sAccountNumber
  GROUP BY sSymbol ORDER BY sSymbol;
END//

-- How the order management server blocks collateral (one row).
CREATE TABLE tbl_CollateralBlockLogic (
  nBlockLogic INT NOT NULL
)//

CREATE PROCEDURE stp_GetCollateralBlockLogic()
BEGIN
  SELECT nBlockLogic FROM tbl_CollateralBlockLogic LIMIT 1;
END//

-- The payment-gateway dealer id of each manager terminal.
CREATE TABLE tbl_PGDealers (
  sManagerId VARCHAR(20) NOT NULL PRIMARY KEY,
  sPGDealerId VARCHAR(20) NOT NULL
)//

CREATE PROCEDURE stp_GetPGDealerID(IN p_sManagerId VARCHAR(20))
BEGIN
  SELECT sPGDealerId FROM tbl_PGDealers WHERE sManagerId = p_sManagerId;
END//

-- The scrip (token, segment) and its counterpart with the same ISIN on another segment, of the
-- series or group p_sGroup when one is given.
CREATE PROCEDURE stp_GetCombinedDepth(IN p_sScripId VARCHAR(20), IN p_sMarketSegment VARCHAR(10), IN p_sGroup VARCHAR(10))
BEGIN
  SELECT CONCAT_WS('|', nMarketSegmentId, nToken, sSymbol, sSeries, sISIN) AS sScripDetails, CONCAT_WS(' ', sSymbol, sSeries) AS sScripDescription
  FROM tbl_Scrips WHERE nToken = p_sScripId AND nMarketSegmentId = p_sMarketSegment;
  SELECT CONCAT_WS('|', o.nMarketSegmentId, o.nToken, o.sSymbol, o.sSeries, o.sISIN) AS sScripDetails1, CONCAT_WS(' ', o.sSymbol, o.sSeries) AS sScripDescription1
  FROM tbl_Scrips s JOIN tbl_Scrips o ON o.sISIN = s.sISIN AND o.sISIN <> '' AND o.nMarketSegmentId <> s.nMarketSegmentId
  WHERE s.nToken = p_sScripId AND s.nMarketSegmentId = p_sMarketSegment AND (IFNULL(p_sGroup, '') = '' OR o.sSeries = p_sGroup)
  ORDER BY o.nMarketSegmentId, o.nToken LIMIT 1;
END//

-- The log of a smart order (SOR): each event with its time.
CREATE TABLE tbl_SORLogBook (
  nLogId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nSORId BIGINT NOT NULL,
  dLogTime DATETIME NOT NULL,
  sEvent VARCHAR(50) NOT NULL,
  sDetails VARCHAR(500) NOT NULL DEFAULT ''
)//

CREATE PROCEDURE stp_GetSORLogBook(IN p_sSORId VARCHAR(20))
BEGIN
  SELECT nSORId, DATE_FORMAT(dLogTime, '%d/%m/%Y %H:%i:%s') AS sLogTime, sEvent, sDetails
  FROM tbl_SORLogBook WHERE nSORId = p_sSORId ORDER BY dLogTime, nLogId;
END//

-- Addendum notices and each client's answer (nAcceptReject 1 accepted, 0 rejected).
CREATE TABLE tbl_AddendumNotices (
  nNoticeId INT NOT NULL PRIMARY KEY,
  sNotice VARCHAR(500) NOT NULL
)//

CREATE TABLE tbl_AddendumNoticeStatus (
  nNoticeId INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sMode VARCHAR(20) NOT NULL DEFAULT '',
  nAcceptReject INT NOT NULL,
  sFromProduct VARCHAR(30) NOT NULL DEFAULT '',
  sClientIP VARCHAR(50) NOT NULL DEFAULT '',
  dUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nNoticeId, sUserId, sGroupId)
)//

-- The ids of the notices the client accepted, one (p_nNoticeId) or all (-1), as one comma list.
CREATE PROCEDURE stp_GetAccepetdNoticeStatus(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nNoticeId INT)
BEGIN
  SELECT IFNULL(GROUP_CONCAT(nNoticeId ORDER BY nNoticeId SEPARATOR ','), '') AS `Notice ID List`
  FROM tbl_AddendumNoticeStatus
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND nAcceptReject = 1 AND (p_nNoticeId = -1 OR nNoticeId = p_nNoticeId);
END//

-- Stores the client's answer to a notice; answers 1, or 0 when there is no such notice.
CREATE PROCEDURE stp_SaveNoticeStatusDetails(IN p_sMode VARCHAR(20), IN p_nNoticeId INT, IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20),
  IN p_sFromProduct VARCHAR(30), IN p_nAcceptReject INT, IN p_sClientIP VARCHAR(50))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_AddendumNotices WHERE nNoticeId = p_nNoticeId) THEN
    REPLACE INTO tbl_AddendumNoticeStatus (nNoticeId, sUserId, sGroupId, sMode, nAcceptReject, sFromProduct, sClientIP, dUpdated)
    VALUES (p_nNoticeId, p_sUserId, p_sGroupId, IFNULL(p_sMode, ''), p_nAcceptReject, IFNULL(p_sFromProduct, ''), IFNULL(p_sClientIP, ''), NOW());
    SELECT 1 AS nSaved;
  ELSE
    SELECT 0 AS nSaved;
  END IF;
END//

-- The client's general preferences (one row a client).
CREATE TABLE tbl_NetNetSLUserGenPreferences (
  sClientId VARCHAR(50) NOT NULL PRIMARY KEY,
  sThemeId VARCHAR(20) NOT NULL DEFAULT '',
  sExchangeId VARCHAR(20) NOT NULL DEFAULT '',
  bIsMDController TINYINT NOT NULL DEFAULT 0,
  bIsMDRecorder TINYINT NOT NULL DEFAULT 0,
  bIsEngIncsBooked TINYINT NOT NULL DEFAULT 0,
  nRecordCount INT NOT NULL DEFAULT 0,
  sOrderLottery VARCHAR(20) NOT NULL DEFAULT '',
  sEntryMode VARCHAR(20) NOT NULL DEFAULT '',
  nTimerInterval INT NOT NULL DEFAULT 0,
  bIsUpdatesAllowed TINYINT NOT NULL DEFAULT 0,
  sPageZoomIn VARCHAR(20) NOT NULL DEFAULT '',
  sPageZoomOut VARCHAR(20) NOT NULL DEFAULT '',
  nGridViewPage INT NOT NULL DEFAULT 0,
  sStartupView VARCHAR(50) NOT NULL DEFAULT '',
  bIsMarketWatch TINYINT NOT NULL DEFAULT 0,
  fMaxLimit DOUBLE NOT NULL DEFAULT 0,
  fMaximizeThreshold DOUBLE NOT NULL DEFAULT 0,
  sGridFontSize VARCHAR(10) NOT NULL DEFAULT '11px',
  sSearchCriteriaIndex VARCHAR(20) NOT NULL DEFAULT ''
)//

CREATE PROCEDURE stp_NetNetSLSaveUserGenPreferences(IN p_sClientId VARCHAR(50), IN p_sThemeId VARCHAR(20), IN p_sExchangeId VARCHAR(20),
  IN p_bIsMDController TINYINT, IN p_bIsMDRecorder TINYINT, IN p_bIsEngIncsBooked TINYINT, IN p_nRecordCount INT, IN p_sOrderLottery VARCHAR(20),
  IN p_sEntryMode VARCHAR(20), IN p_nTimerInterval INT, IN p_bIsUpdatesAllowed TINYINT, IN p_sPageZoomIn VARCHAR(20), IN p_sPageZoomOut VARCHAR(20),
  IN p_nGridViewPage INT, IN p_sStartupView VARCHAR(50), IN p_bIsMarketWatch TINYINT, IN p_fMaxLimit DOUBLE, IN p_fMaximizeThreshold DOUBLE,
  IN p_sGridFontSize VARCHAR(10), IN p_sSearchCriteriaIndex VARCHAR(20))
BEGIN
  REPLACE INTO tbl_NetNetSLUserGenPreferences VALUES (p_sClientId, IFNULL(p_sThemeId, ''), IFNULL(p_sExchangeId, ''), p_bIsMDController,
    p_bIsMDRecorder, p_bIsEngIncsBooked, p_nRecordCount, IFNULL(p_sOrderLottery, ''), IFNULL(p_sEntryMode, ''), p_nTimerInterval,
    p_bIsUpdatesAllowed, IFNULL(p_sPageZoomIn, ''), IFNULL(p_sPageZoomOut, ''), p_nGridViewPage, IFNULL(p_sStartupView, ''), p_bIsMarketWatch,
    p_fMaxLimit, p_fMaximizeThreshold, IFNULL(p_sGridFontSize, '11px'), IFNULL(p_sSearchCriteriaIndex, ''));
END//

-- The client's saved general preferences.
CREATE PROCEDURE stp_NetNetSLRestoreUserGenPreferences(IN p_sClientId VARCHAR(50))
BEGIN
  SELECT * FROM tbl_NetNetSLUserGenPreferences WHERE sClientId = p_sClientId;
END//

-- The client's market-watch preferences, one row (nGridRowId) a market-watch page.
CREATE TABLE tbl_NetNetSLUserMWPreferences (
  nGridRowId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sClientId VARCHAR(50) NOT NULL,
  sPageId VARCHAR(20) NOT NULL,
  nMarketDepth INT NOT NULL DEFAULT 0,
  sMarketWatchGroup VARCHAR(100) NOT NULL DEFAULT '',
  bAverageTraded TINYINT NOT NULL DEFAULT 0,
  nClosePriceCalc INT NOT NULL DEFAULT 0,
  sExchange VARCHAR(20) NOT NULL DEFAULT '',
  UNIQUE KEY (sClientId, sPageId)
)//

CREATE PROCEDURE stp_NetNetSLSaveUserMWPreferences(IN p_sClientId VARCHAR(50), IN p_nMarketDepth INT, IN p_sMarketWatchGroup VARCHAR(100),
  IN p_bAverageTraded TINYINT, IN p_nClosePriceCalc INT, IN p_sPageId VARCHAR(20), IN p_sExchange VARCHAR(20))
BEGIN
  INSERT INTO tbl_NetNetSLUserMWPreferences (sClientId, sPageId, nMarketDepth, sMarketWatchGroup, bAverageTraded, nClosePriceCalc, sExchange)
  VALUES (p_sClientId, IFNULL(p_sPageId, ''), p_nMarketDepth, IFNULL(p_sMarketWatchGroup, ''), p_bAverageTraded, p_nClosePriceCalc, IFNULL(p_sExchange, ''))
  ON DUPLICATE KEY UPDATE nMarketDepth = VALUES(nMarketDepth), sMarketWatchGroup = VALUES(sMarketWatchGroup),
    bAverageTraded = VALUES(bAverageTraded), nClosePriceCalc = VALUES(nClosePriceCalc), sExchange = VALUES(sExchange);
END//

-- The client's preferences: the general ones, then the market-watch pages (one when p_nGridRowId is given).
CREATE PROCEDURE stp_NetNetSLGetUserPreference(IN p_sClientId VARCHAR(50), IN p_nGridRowId INT)
BEGIN
  SELECT * FROM tbl_NetNetSLUserGenPreferences WHERE sClientId = p_sClientId;
  SELECT * FROM tbl_NetNetSLUserMWPreferences
  WHERE sClientId = p_sClientId AND (p_nGridRowId IS NULL OR nGridRowId = p_nGridRowId) ORDER BY nGridRowId;
END//

-- The order in which the payment gateway offers the client's banks, or takes a withdrawal from the
-- client's products (sBankId then holds the product code); sActive Y or N (an empty filter: both). A
-- client's product order set through the payment gateway (tbl_PGPriorityOrders) takes their place.
CREATE TABLE tbl_PGPrioritySettings (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  nPriority INT NOT NULL,
  sActive CHAR(1) NOT NULL DEFAULT 'Y',
  PRIMARY KEY (sUserId, sGroupId, sBankId)
)//

CREATE PROCEDURE stp_GetPGPrioritySettings(IN p_sUserId VARCHAR(50), IN p_sActive CHAR(1), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT x.sBankId, x.nPriority, x.sBankId AS nProductCode, IFNULL(p.sProductName, x.sBankId) AS sProductName
  FROM (SELECT s.sBankId, s.nPriority FROM tbl_PGPrioritySettings s
        WHERE s.sUserId = p_sUserId AND s.sGroupId = p_sGroupId AND (IFNULL(p_sActive, '') = '' OR s.sActive = p_sActive)
          AND NOT EXISTS (SELECT 1 FROM tbl_PGPriorityOrders o WHERE o.sUserId = p_sUserId AND o.sGroupId = p_sGroupId)
        UNION ALL
        SELECT SUBSTRING_INDEX(SUBSTRING_INDEX(o.sProductCodes, ',', n.nPos), ',', -1), n.nPos
        FROM tbl_PGPriorityOrders o
        JOIN (WITH RECURSIVE seq (nPos) AS (SELECT 1 UNION ALL SELECT nPos + 1 FROM seq WHERE nPos < 50) SELECT nPos FROM seq) n
          ON n.nPos <= 1 + LENGTH(o.sProductCodes) - LENGTH(REPLACE(o.sProductCodes, ',', ''))
        WHERE o.sUserId = p_sUserId AND o.sGroupId = p_sGroupId) x
  LEFT JOIN tbl_PGProducts p ON CAST(p.nProductId AS CHAR) = x.sBankId
  ORDER BY x.nPriority;
END//

DELIMITER ;
