-- The depository gateway, part 1: the banks' holding views stored per user, the DP users and where
-- their requests came from, request numbers and FED trace numbers, the banks' credentials, the
-- hold and release log that the report reads, collateral limits, auto-hold data, and the
-- depository banks' own holdings (read by the bank stand-in, stubs/DPBankService.cs).
DELIMITER //

-- Which product and page a user's last DP request came from (the notices go back there).
CREATE TABLE tbl_DPRequestInitiatedFrom (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sDealerCode VARCHAR(50) NOT NULL DEFAULT '',
  sGroupCode VARCHAR(20) NOT NULL DEFAULT '',
  sDPBankId VARCHAR(20) NOT NULL DEFAULT '',
  sCallingProduct VARCHAR(50) NOT NULL DEFAULT '',
  sCallingPage VARCHAR(100) NOT NULL DEFAULT '',
  bMobileDevice TINYINT NOT NULL DEFAULT 0,
  dtCreated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sUserId, sGroupId)
)//

CREATE PROCEDURE stp_DPInsertRequestInitiatedFrom(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sDealerCode VARCHAR(50),
  IN p_sGroupCode VARCHAR(20), IN p_sDPBankId VARCHAR(20), IN p_sCallingProduct VARCHAR(50), IN p_sCallingPage VARCHAR(100), IN p_bMobileDevice TINYINT)
BEGIN
  REPLACE INTO tbl_DPRequestInitiatedFrom (sUserId, sGroupId, sDealerCode, sGroupCode, sDPBankId, sCallingProduct, sCallingPage, bMobileDevice, dtCreated)
  VALUES (p_sUserId, p_sGroupId, IFNULL(p_sDealerCode, ''), IFNULL(p_sGroupCode, ''), IFNULL(p_sDPBankId, ''), IFNULL(p_sCallingProduct, ''),
          IFNULL(p_sCallingPage, ''), IFNULL(p_bMobileDevice, 0), NOW());
END//

CREATE PROCEDURE stp_DPGetRequestInitiatedFrom(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT sCallingProduct, sCallingPage FROM tbl_DPRequestInitiatedFrom WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END//

-- The DP client id a user asked a holding view for, so that the bank's answer finds its user.
CREATE TABLE tbl_DPUserDetails (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sDPClientId VARCHAR(50) NOT NULL,
  dtUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sUserId, sGroupId, sDPClientId)
)//

CREATE PROCEDURE stp_InsertDPUserDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sDPClientId VARCHAR(50))
BEGIN
  REPLACE INTO tbl_DPUserDetails (sUserId, sGroupId, sDPClientId, dtUpdated) VALUES (p_sUserId, p_sGroupId, p_sDPClientId, NOW());
END//

-- The user of a DP client id (the latest one that asked); an empty client id with a user id finds that user's.
-- A FED view stores the client id with its 8-character DP id behind it; the bank's hold and release
-- replies carry the client id alone, which finds that row too.
CREATE PROCEDURE stp_GetDPUserDetails(IN p_sDPClientId VARCHAR(50), IN p_sDPBankId VARCHAR(20), IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sUserId, sGroupId, sDPClientId FROM tbl_DPUserDetails
  WHERE (IFNULL(p_sDPClientId, '') <> '' AND (sDPClientId = p_sDPClientId
      OR (CHAR_LENGTH(sDPClientId) = CHAR_LENGTH(p_sDPClientId) + 8 AND LEFT(sDPClientId, CHAR_LENGTH(p_sDPClientId)) = p_sDPClientId)))
    OR (IFNULL(p_sDPClientId, '') = '' AND sUserId = p_sUserId)
  ORDER BY dtUpdated DESC LIMIT 1;
END//

-- A bank's gateway row.
CREATE PROCEDURE stp_GetDPDetails(IN p_sDPBankId VARCHAR(20))
BEGIN
  SELECT sDPBankId, sDPBankURL, sDPHoldURL, sDPReleaseURL, sBrokerId, sRelationId, sDPReturnURL, sBankName
  FROM tbl_DPBanks WHERE sDPBankId = p_sDPBankId;
END//

-- The bank's user name and encrypted password for its web service.
CREATE TABLE tbl_DPBankAuth (
  sDPBankId VARCHAR(20) NOT NULL PRIMARY KEY,
  sUserName VARCHAR(50) NOT NULL,
  sPassword VARCHAR(200) NOT NULL
)//

CREATE PROCEDURE stp_DPGetBankAuthDetails(IN p_sDPBankId VARCHAR(20))
BEGIN
  SELECT sUserName, sPassword FROM tbl_DPBankAuth WHERE sDPBankId = p_sDPBankId;
END//

-- The holding view a bank answered, per user and bank.
CREATE TABLE tbl_DPHoldingView (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sDPBankId VARCHAR(20) NOT NULL,
  sDPClientId VARCHAR(50) NOT NULL DEFAULT '',
  sDPId VARCHAR(20) NOT NULL DEFAULT '',
  sScripName VARCHAR(100) NOT NULL DEFAULT '',
  sISINNo VARCHAR(20) NOT NULL,
  nFreeDPBalanceQty INT NOT NULL DEFAULT 0,
  nBlockedQty INT NOT NULL DEFAULT 0,
  nAvailDPBalanceQty INT NOT NULL DEFAULT 0,
  nUPQty INT NOT NULL DEFAULT 0,
  nHoldPrice DECIMAL(18,2) NOT NULL DEFAULT 0,
  dtUpdated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sUserId, sGroupId, sDPBankId, sISINNo)
)//

CREATE PROCEDURE stp_DeleteHoldingView(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sDPBankId VARCHAR(20))
BEGIN
  DELETE FROM tbl_DPHoldingView WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sDPBankId = p_sDPBankId;
END//

-- One row of a holding view; flag D first clears the user's rows of that bank. The unprocessed
-- quantity and the hold price are given by some banks only.
CREATE PROCEDURE stp_InsertHoldingView(IN p_sFlag VARCHAR(1), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sDPBankId VARCHAR(20),
  IN p_sDPClientId VARCHAR(50), IN p_sDPId VARCHAR(20), IN p_sScripName VARCHAR(100), IN p_sISINNo VARCHAR(20), IN p_nFreeQty INT,
  IN p_nBlockedQty INT, IN p_nAvailQty INT, IN p_nUPQty INT, IN p_nHoldPrice DECIMAL(18,2))
BEGIN
  IF p_sFlag = 'D' THEN
    DELETE FROM tbl_DPHoldingView WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sDPBankId = p_sDPBankId;
  END IF;
  REPLACE INTO tbl_DPHoldingView (sUserId, sGroupId, sDPBankId, sDPClientId, sDPId, sScripName, sISINNo, nFreeDPBalanceQty, nBlockedQty,
    nAvailDPBalanceQty, nUPQty, nHoldPrice, dtUpdated)
  VALUES (p_sUserId, p_sGroupId, p_sDPBankId, p_sDPClientId, p_sDPId, p_sScripName, p_sISINNo, p_nFreeQty, p_nBlockedQty, p_nAvailQty,
    IFNULL(p_nUPQty, 0), IFNULL(p_nHoldPrice, 0), NOW());
END//

-- The stored holding view; the quantities as decimals (the SIB view adds rows with "0.00"), the
-- last-price, stock-value and blocked-for-sale columns left for the caller to fill.
CREATE PROCEDURE stp_GetHoldingView(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sDPBankId VARCHAR(20))
BEGIN
  SELECT h.sUserId, h.sGroupId, h.sDPBankId, h.sDPClientId, h.sDPId, IFNULL(b.sBankName, '') AS sDPBankName, h.sScripName, h.sISINNo,
         CAST(h.nFreeDPBalanceQty AS DECIMAL(18,2)) AS nFreeDPBalanceQty, CAST(h.nBlockedQty AS DECIMAL(18,2)) AS nBlockedQty,
         CAST(h.nAvailDPBalanceQty AS DECIMAL(18,2)) AS nAvailDPBalanceQty, h.dtUpdated, h.nUPQty, h.nHoldPrice,
         CAST(0 AS DECIMAL(18,2)) AS nBlockedSellQty, CAST(0 AS DECIMAL(18,2)) AS nLTP, CAST(0 AS DECIMAL(18,2)) AS nStockValue
  FROM tbl_DPHoldingView h LEFT JOIN tbl_DPBanks b ON b.sDPBankId = h.sDPBankId
  WHERE h.sUserId = p_sUserId AND h.sGroupId = p_sGroupId AND h.sDPBankId = p_sDPBankId ORDER BY h.sISINNo;
END//

-- Transaction reference numbers of DP requests.
CREATE TABLE tbl_DPRefNos (
  nRefNo BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  dtCreated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
) AUTO_INCREMENT = 100001//

CREATE PROCEDURE stp_GetUniqueDPID()
BEGIN
  INSERT INTO tbl_DPRefNos (dtCreated) VALUES (NOW());
  SELECT CAST(LAST_INSERT_ID() AS CHAR) AS sRefNo;
END//

-- The last trace number (SMID, AAAA0000 ... ZZZZ9999) sent to each bank.
CREATE TABLE tbl_DPTraceNos (
  sDPBankId VARCHAR(20) NOT NULL PRIMARY KEY,
  sTraceNo VARCHAR(8) NOT NULL,
  sTxnRefNo VARCHAR(30) NOT NULL DEFAULT ''
)//

CREATE PROCEDURE stp_GetDPTraceNo(IN p_sDPBankId VARCHAR(20))
BEGIN
  SELECT IFNULL((SELECT sTraceNo FROM tbl_DPTraceNos WHERE sDPBankId = p_sDPBankId), 'AAAA0000') AS sTraceNo;
END//

CREATE PROCEDURE stp_SetDPTraceNo(IN p_sDPBankId VARCHAR(20), IN p_sTxnRefNo VARCHAR(30), IN p_sTraceNo VARCHAR(8))
BEGIN
  REPLACE INTO tbl_DPTraceNos (sDPBankId, sTraceNo, sTxnRefNo) VALUES (p_sDPBankId, p_sTraceNo, p_sTxnRefNo);
END//

-- Hold and release requests sent to the banks (sTranId 1 hold, 2 release) and the banks' answers.
CREATE TABLE tbl_DPBankRequests (
  nId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sAppId VARCHAR(50) NOT NULL DEFAULT '',
  sTranId VARCHAR(5) NOT NULL,
  sDPTxnRefNo VARCHAR(30) NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sInitiatedBy VARCHAR(50) NOT NULL DEFAULT '',
  sManagerId VARCHAR(50) NOT NULL DEFAULT '',
  sExchange VARCHAR(10) NOT NULL DEFAULT '',
  sDPBankId VARCHAR(20) NOT NULL,
  sDPClientId VARCHAR(50) NOT NULL DEFAULT '',
  sDPBeneficiaryId VARCHAR(50) NOT NULL DEFAULT '',
  sScripName VARCHAR(100) NOT NULL DEFAULT '',
  sISINNo VARCHAR(20) NOT NULL,
  nQuantity INT NOT NULL,
  sDescription VARCHAR(200) NOT NULL DEFAULT '',
  sBatchId VARCHAR(80) NOT NULL DEFAULT '',
  sCNTDealerId VARCHAR(50) NOT NULL DEFAULT '',
  sResponseStatus VARCHAR(1) NOT NULL DEFAULT 'N',
  dtDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

CREATE TABLE tbl_DPBankResponses (
  nId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sAppId VARCHAR(50) NOT NULL DEFAULT '',
  sTranId VARCHAR(5) NOT NULL DEFAULT '',
  sDPTxnRefNo VARCHAR(30) NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sExchange VARCHAR(10) NOT NULL DEFAULT '',
  sDPBankId VARCHAR(20) NOT NULL,
  sDPClientId VARCHAR(50) NOT NULL DEFAULT '',
  sDPBeneficiaryId VARCHAR(50) NOT NULL DEFAULT '',
  sISINNo VARCHAR(20) NOT NULL,
  nQuantity INT NOT NULL,
  sBankRefNo VARCHAR(50) NOT NULL DEFAULT '',
  nResponseCode INT NOT NULL,
  sResponseMsg VARCHAR(300) NOT NULL DEFAULT '',
  sBankRespCode VARCHAR(20) NOT NULL DEFAULT '',
  dtDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

-- The hold and release log of a user, each request with the bank's last answer to it (-1 while
-- none came); from and to ('yyyy/MM/dd', both empty for all) bound the request date.
CREATE PROCEDURE stp_GetDPHoldReleaseDetails(IN p_sTemplateId VARCHAR(20), IN p_sManagerVersion VARCHAR(20), IN p_sFromDate VARCHAR(20),
  IN p_sToDate VARCHAR(20), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sAll VARCHAR(1), IN p_sReportView VARCHAR(10))
BEGIN
  SELECT IFNULL(b.sBankName, r.sDPBankId) AS sDPBankName, r.nQuantity, r.sScripName, r.dtDateTime, r.sDPTxnRefNo, r.sDPClientId, r.sISINNo,
         r.sTranId, IFNULL((SELECT p.nResponseCode FROM tbl_DPBankResponses p WHERE p.sDPTxnRefNo = r.sDPTxnRefNo AND p.sISINNo = r.sISINNo
                            ORDER BY p.nId DESC LIMIT 1), -1) AS nResponseCode, r.sInitiatedBy
  FROM tbl_DPBankRequests r LEFT JOIN tbl_DPBanks b ON b.sDPBankId = r.sDPBankId
  WHERE r.sUserId = p_sUserId AND r.sGroupId = p_sGroupId
    AND (IFNULL(p_sFromDate, '') = '' OR r.dtDateTime >= STR_TO_DATE(p_sFromDate, '%Y/%m/%d'))
    AND (IFNULL(p_sToDate, '') = '' OR r.dtDateTime < DATE_ADD(STR_TO_DATE(p_sToDate, '%Y/%m/%d'), INTERVAL 1 DAY))
  ORDER BY r.dtDateTime DESC, r.nId DESC;
END//

-- The market segments whose payment-gateway products a group may use (stp_PGGetProducts of db/14 reads them).
CREATE TABLE tbl_PGGroupSegments (
  sGroupCode VARCHAR(20) NOT NULL,
  nOMMktSegId INT NOT NULL,
  PRIMARY KEY (sGroupCode, nOMMktSegId)
)//

-- Auto-hold data of an order entry: the scrip's ISIN and the user's DP account and quantity to hold.
CREATE TABLE tbl_DPAutoHoldDetails (
  sUserCode VARCHAR(50) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sISIN VARCHAR(20) NOT NULL,
  sScripName VARCHAR(50) NOT NULL DEFAULT '',
  sDPBankId VARCHAR(20) NOT NULL DEFAULT '',
  sDPId VARCHAR(20) NOT NULL DEFAULT '',
  sDPClientId VARCHAR(50) NOT NULL DEFAULT '',
  nFreeQty INT NOT NULL DEFAULT 0,
  PRIMARY KEY (sUserCode, nMarketSegmentId, nToken)
)//

CREATE PROCEDURE stp_DP_GETOEAutoHoldDetail(IN p_sUserCode VARCHAR(50), IN p_nMarketSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT sUserCode, nMarketSegmentId, nToken, sISIN, sScripName, sDPBankId, sDPId, sDPClientId, nFreeQty FROM tbl_DPAutoHoldDetails
  WHERE sUserCode = p_sUserCode AND nMarketSegmentId = p_nMarketSegmentId AND nToken = p_nToken;
END//

-- How much of a security may be held as collateral, per ISIN (web administration).
CREATE TABLE tbl_DPCollateralLimits (
  sISIN VARCHAR(20) NOT NULL PRIMARY KEY,
  nHoldLimit INT NOT NULL,
  fHaircut DECIMAL(8,2) NOT NULL DEFAULT 0
)//

-- The limits of the ISINs of p_sXml (<ScripDetails><Sequence sISIN="..."/>...).
CREATE PROCEDURE stp_GetCollateralHoldlimitDetails(IN p_sXml TEXT)
BEGIN
  SELECT sISIN, nHoldLimit, fHaircut FROM tbl_DPCollateralLimits WHERE LOCATE(CONCAT('sISIN="', sISIN, '"'), p_sXml) > 0 ORDER BY sISIN;
END//

-- The collateral quantities pledged (tbl_RMSCollateral) of the ISINs of p_sXml: the client's, then
-- the member's (all clients of the group).
CREATE PROCEDURE stp_GetCollateralquantity(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sXml TEXT)
BEGIN
  SELECT sISIN AS ISIN, SUM(nQuantity) AS CollateralQty FROM tbl_RMSCollateral
  WHERE sDealerId = p_sUserId AND sGroupId = p_sGroupId AND LOCATE(CONCAT('sISIN="', sISIN, '"'), p_sXml) > 0 GROUP BY sISIN;
  SELECT sISIN AS ISIN, SUM(nQuantity) AS CollateralQty FROM tbl_RMSCollateral
  WHERE sGroupId = p_sGroupId AND LOCATE(CONCAT('sISIN="', sISIN, '"'), p_sXml) > 0 GROUP BY sISIN;
END//

-- Scrip names of the ISINs of p_sXml (<ISINs><ISIN><Value>...</Value></ISIN>...); market code 1 is
-- NSE (segment 1), any other BSE (segment 3). The XPath argument is the path the caller names.
CREATE PROCEDURE stp_GetScripNameFromISIN(IN p_sMktCode VARCHAR(5), IN p_sPath VARCHAR(50), IN p_sXml TEXT)
BEGIN
  SELECT sISIN AS ISIN, MIN(sSymbol) AS ScripName FROM tbl_Scrips
  WHERE nMarketSegmentId = IF(p_sMktCode = '1', 1, 3) AND sISIN <> '' AND LOCATE(CONCAT('<Value>', sISIN, '</Value>'), p_sXml) > 0
  GROUP BY sISIN;
END//

-- Segment, LTP, close and token of the ISINs of p_sXml (<Sequence ISINCode="..."/>) in the allowed
-- segments (<ExchAllowed MktSegId="..."/>, all when none): the latest bhav copy close is the last
-- price, the one before it the close.
CREATE PROCEDURE stp_GetLTPUsingISIN(IN p_sXml TEXT)
BEGIN
  SELECT s.nMarketSegmentId AS nMktSegId, s.sISIN AS sISINCode,
         IFNULL((SELECT b.fClose FROM tbl_BhavCopy b WHERE b.nMarketSegmentId = s.nMarketSegmentId AND b.nToken = s.nToken
                 ORDER BY b.dTradeDate DESC LIMIT 1), 0) AS nLastTradedPrice,
         IFNULL((SELECT b.fClose FROM tbl_BhavCopy b WHERE b.nMarketSegmentId = s.nMarketSegmentId AND b.nToken = s.nToken
                 ORDER BY b.dTradeDate DESC LIMIT 1, 1), 0) AS nClosePrice,
         s.nToken, s.sSymbol
  FROM tbl_Scrips s
  WHERE s.sISIN <> '' AND LOCATE(CONCAT('ISINCode="', s.sISIN, '"'), p_sXml) > 0
    AND (LOCATE('<ExchAllowed', p_sXml) = 0 OR LOCATE(CONCAT('MktSegId="', s.nMarketSegmentId, '"'), p_sXml) > 0)
  ORDER BY s.nMarketSegmentId;
END//

-- The segment a user views holdings in: the first segment allowed to the user.
CREATE PROCEDURE stp_GetUserExchangeAllowed(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT nSegmentId AS nViewingSegmentId FROM tbl_UserSegments
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sExchangeAllowed = 'ON' ORDER BY nSegmentId LIMIT 1;
END//

-- The stock view of the order manager: per ISIN of the user's holdings in the segment, the DP
-- quantity blocked for sale (tbl_Holdings.nDPQty).
CREATE PROCEDURE stp_ODINAPP_GetStockView(IN p_sUserCode VARCHAR(50), IN p_nSegmentId INT)
BEGIN
  SELECT s.sISIN AS ISIN, SUM(h.nDPQty) AS sDPBlock FROM tbl_Holdings h
  JOIN tbl_Scrips s ON s.nMarketSegmentId = h.nMarketSegmentId AND s.nToken = h.nToken
  WHERE h.sAccount = p_sUserCode AND (p_nSegmentId = 0 OR h.nMarketSegmentId = p_nSegmentId) AND s.sISIN <> '' GROUP BY s.sISIN;
END//

-- The depository banks' own books (read by the bank stand-in): per bank and client key (DP id and
-- client id), each ISIN's free and blocked quantity.
CREATE TABLE tbl_DPBankHoldings (
  sDPBankId VARCHAR(20) NOT NULL,
  sClientKey VARCHAR(50) NOT NULL,
  sISIN VARCHAR(20) NOT NULL,
  sISINName VARCHAR(100) NOT NULL DEFAULT '',
  nFreeQty INT NOT NULL DEFAULT 0,
  nBlockedQty INT NOT NULL DEFAULT 0,
  PRIMARY KEY (sDPBankId, sClientKey, sISIN)
)//

CREATE PROCEDURE stp_DPBankGetHoldings(IN p_sDPBankId VARCHAR(20), IN p_sClientKey VARCHAR(50))
BEGIN
  SELECT sISIN, sISINName, nFreeQty, nBlockedQty FROM tbl_DPBankHoldings
  WHERE sDPBankId = p_sDPBankId AND sClientKey = p_sClientKey ORDER BY sISIN;
END//

DELIMITER ;

-- The depository banks on this machine: each answers at the bank stand-in, in its own format.
INSERT IGNORE INTO tbl_DPBanks (sDPBankId, sDPId, sBankName, bActive, sDPBankURL, sDPHoldURL, sDPReleaseURL, sDPReturnURL, sBrokerId, sRelationId) VALUES
  ('BOM', 'IN301001', 'Bank of Maharashtra', 1, 'http://127.0.0.1:8080/stubs/DPBank.ashx/BOM', 'http://127.0.0.1:8080/stubs/DPBank.ashx/BOM', 'http://127.0.0.1:8080/stubs/DPBank.ashx/BOM', 'http://127.0.0.1:8080/DPReturn.aspx', 'BRK01', 'REL01'),
  ('CBI', 'IN301002', 'Central Bank of India', 1, 'http://127.0.0.1:8080/stubs/DPBank.ashx/CBI', 'http://127.0.0.1:8080/stubs/DPBank.ashx/CBI', 'http://127.0.0.1:8080/stubs/DPBank.ashx/CBI', 'http://127.0.0.1:8080/DPReturn.aspx', 'BRK01', 'REL01'),
  ('BOB', 'IN301003', 'Bank of Baroda', 1, 'http://127.0.0.1:8080/stubs/DPBank.ashx/BOB', 'http://127.0.0.1:8080/stubs/DPBank.ashx/BOB', 'http://127.0.0.1:8080/stubs/DPBank.ashx/BOB', 'http://127.0.0.1:8080/DPReturn.aspx', 'BRK01', 'REL01'),
  ('FED', 'IN301004', 'Federal Bank', 1, 'http://127.0.0.1:8080/stubs/DPBank.ashx/FED', 'http://127.0.0.1:8080/stubs/DPBank.ashx/FED', 'http://127.0.0.1:8080/stubs/DPBank.ashx/FED', 'http://127.0.0.1:8080/DPReturn.aspx', 'BRK01', 'REL01'),
  ('PNB', 'IN301005', 'Punjab National Bank', 1, 'http://127.0.0.1:8080/stubs/DPBank.ashx/PNB', 'http://127.0.0.1:8080/stubs/DPBank.ashx/PNB', 'http://127.0.0.1:8080/stubs/DPBank.ashx/PNB', 'http://127.0.0.1:8080/DPReturn.aspx', 'BRK01', 'REL01'),
  ('UCOHOLDSYNC', 'IN301006', 'UCO Bank', 1, 'http://127.0.0.1:8080/stubs/DPBank.ashx/UCOHOLDSYNC?Bank=UCO', 'http://127.0.0.1:8080/stubs/DPBank.ashx/UCOHOLDSYNC', 'http://127.0.0.1:8080/stubs/DPBank.ashx/UCOHOLDSYNC', 'http://127.0.0.1:8080/DPReturn.aspx', 'BRK01', 'REL01'),
  ('ING', 'IN301007', 'ING Vysya Bank', 1, 'http://127.0.0.1:8080/stubs/ING.asmx', 'http://127.0.0.1:8080/stubs/ING.asmx', 'http://127.0.0.1:8080/stubs/ING.asmx', 'http://127.0.0.1:8080/DPReturn.aspx', 'BRK01', 'REL01');
