-- The trading manager's books as its stand-in reads them: event scanners, indices, orders and
-- trades, positions and holdings in the columns of the report templates, sell-off stocks, broker
-- and exchange messages, security and contract info from the scrip master.
-- Report columns are named by their catalogue ids (tbl_NetNetColumns): 1 exchange (segment in the
-- books), 7 token, 11 buy (1) or sell, 12 quantity, 14 price in paise, 25 order or trade number,
-- 31 symbol, 32 series, 43 instrument, 67 account, 396 account number, 5002 ISIN, 5306 segment,
-- 5308 quantity held; numbered here: 8 last price, 991 buy average, 998 mark to market, 999 net
-- quantity, 5001 average price, 5010 depository, 5011 receivable, 5012 pool quantity, 5013 value,
-- 5501 scrip name, 5502-5504 pool, 5505-5507 receivable, 5508-5510 today's quantity: available,
-- blocked, free.
DELIMITER //

-- Event scanners a user started; bActive 0 once stopped.
CREATE TABLE tbl_EventScanners (
  nQueryStampId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nQueryId INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sInitiatorType VARCHAR(20) NOT NULL DEFAULT '',
  sInitiatorId VARCHAR(50) NOT NULL DEFAULT '',
  sMiscDispName VARCHAR(100) NOT NULL DEFAULT '',
  nModes INT NOT NULL DEFAULT 0,
  sQueryStamp VARCHAR(100) NOT NULL DEFAULT '',
  sCondition VARCHAR(2000) NOT NULL DEFAULT '',
  bActive TINYINT NOT NULL DEFAULT 1
)//

-- The queries handed to the alert engine, under the remarks they were saved with.
CREATE TABLE tbl_EventScannerQueries (
  nQueryStampId INT NOT NULL PRIMARY KEY,
  nQueryId INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sRemarks VARCHAR(100) NOT NULL DEFAULT '',
  sCondition VARCHAR(2000) NOT NULL DEFAULT '',
  nModes INT NOT NULL DEFAULT 0
)//

CREATE PROCEDURE stp_SetEventScannerConditions(IN p_nQueryId INT, IN p_sUserId VARCHAR(50), IN p_sInitiatorType VARCHAR(20), IN p_sInitiatorId VARCHAR(50),
  IN p_sMiscDispName VARCHAR(100), IN p_nModes INT, IN p_sQueryStamp VARCHAR(100), IN p_sCondition VARCHAR(2000))
BEGIN
  INSERT INTO tbl_EventScanners (nQueryId, sUserId, sInitiatorType, sInitiatorId, sMiscDispName, nModes, sQueryStamp, sCondition)
  VALUES (p_nQueryId, p_sUserId, IFNULL(p_sInitiatorType, ''), IFNULL(p_sInitiatorId, ''), IFNULL(p_sMiscDispName, ''), p_nModes, p_sQueryStamp, IFNULL(p_sCondition, ''));
  SELECT LAST_INSERT_ID() AS nQueryStampId;
END//

CREATE PROCEDURE stp_SaveEventScannerAlertQueries(IN p_nQueryStampId INT, IN p_nQueryId INT, IN p_sUserId VARCHAR(50), IN p_sRemarks VARCHAR(100),
  IN p_sCondition VARCHAR(2000), IN p_nModes INT)
BEGIN
  REPLACE INTO tbl_EventScannerQueries VALUES (p_nQueryStampId, p_nQueryId, p_sUserId, IFNULL(p_sRemarks, ''), IFNULL(p_sCondition, ''), p_nModes);
END//

CREATE PROCEDURE stp_GetEventScannerConditions(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT nQueryStampId, nQueryId, sMiscDispName, nModes, sCondition FROM tbl_EventScanners
  WHERE sUserId = p_sUserId AND bActive = 1 ORDER BY nQueryStampId;
END//

-- Answers how many scanners were stopped.
CREATE PROCEDURE stp_StopEventScanner(IN p_sUserId VARCHAR(50), IN p_sInitiatorType VARCHAR(20), IN p_sInitiatorId VARCHAR(50), IN p_sMiscDispName VARCHAR(100))
BEGIN
  UPDATE tbl_EventScanners SET bActive = 0
  WHERE sUserId = p_sUserId AND sInitiatorType = IFNULL(p_sInitiatorType, '') AND sInitiatorId = IFNULL(p_sInitiatorId, '')
    AND sMiscDispName = IFNULL(p_sMiscDispName, '') AND bActive = 1;
  SELECT ROW_COUNT() AS nStopped;
END//

-- The query stamps of the user's running scanners saved under the remarks.
CREATE PROCEDURE stp_GetQueryStampIds(IN p_sRemarks VARCHAR(100), IN p_sUserId VARCHAR(50))
BEGIN
  SELECT q.nQueryStampId AS QueryStampId, q.nQueryId AS QueryId
  FROM tbl_EventScannerQueries q JOIN tbl_EventScanners e ON e.nQueryStampId = q.nQueryStampId
  WHERE q.sRemarks = p_sRemarks AND q.sUserId = p_sUserId AND e.bActive = 1 ORDER BY q.nQueryStampId;
END//

-- Indices of a type (MAIN, MORE, GLOBAL ...) with their last value and change.
CREATE TABLE tbl_Indices (
  nIndexId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sIndexType VARCHAR(20) NOT NULL,
  sIndexName VARCHAR(100) NOT NULL,
  nMarketSegmentId INT NOT NULL DEFAULT 0,
  nToken INT NOT NULL DEFAULT 0,
  fValue DECIMAL(18,4) NOT NULL DEFAULT 0,
  fChange DECIMAL(18,4) NOT NULL DEFAULT 0,
  sUpdatedBy VARCHAR(50) NOT NULL DEFAULT '',
  UNIQUE KEY (sIndexType, sIndexName)
)//

CREATE PROCEDURE stp_GetIndexInfoMaster()
BEGIN
  SELECT nIndexId, sIndexName, sIndexType, nMarketSegmentId, nToken FROM tbl_Indices ORDER BY nIndexId;
END//

CREATE PROCEDURE stp_GetIndexDetails()
BEGIN
  SELECT nIndexId, sIndexName, sIndexType, nMarketSegmentId, nToken, fValue, fChange FROM tbl_Indices ORDER BY nIndexId;
END//

CREATE PROCEDURE stp_GetIndicesData(IN p_sIndexType VARCHAR(20))
BEGIN
  SELECT sIndexName, fValue, fChange FROM tbl_Indices WHERE sIndexType = p_sIndexType ORDER BY nIndexId;
END//

CREATE PROCEDURE stp_SaveIndicesData(IN p_sIndexType VARCHAR(20), IN p_sIndexName VARCHAR(100), IN p_fValue DECIMAL(18,4), IN p_fChange DECIMAL(18,4), IN p_sUpdatedBy VARCHAR(50))
BEGIN
  INSERT INTO tbl_Indices (sIndexType, sIndexName, fValue, fChange, sUpdatedBy) VALUES (p_sIndexType, p_sIndexName, p_fValue, p_fChange, IFNULL(p_sUpdatedBy, ''))
  ON DUPLICATE KEY UPDATE fValue = p_fValue, fChange = p_fChange, sUpdatedBy = IFNULL(p_sUpdatedBy, '');
END//

-- Orders and trades of a user (nUserId, the manager's user number); nBuySell 1 buy, 2 sell.
CREATE TABLE tbl_Orders (
  nOrderNo INT NOT NULL PRIMARY KEY,
  nUserId INT NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nBuySell INT NOT NULL,
  nQuantity INT NOT NULL,
  nPrice INT NOT NULL
)//

CREATE TABLE tbl_Trades (
  nTradeNo INT NOT NULL PRIMARY KEY,
  nOrderNo INT NOT NULL,
  nUserId INT NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nBuySell INT NOT NULL,
  nQuantity INT NOT NULL,
  nPrice INT NOT NULL
)//

-- The orders of the user (all with p_bAllClient), their count, the assigned columns of the
-- user's order-book template (kind 1).
CREATE PROCEDURE stp_GetOrderBook(IN p_nUserId INT, IN p_bAllClient TINYINT)
BEGIN
  SELECT nOrderNo AS `25`, nMarketSegmentId AS `1`, nToken AS `7`, sSymbol AS `31`, nBuySell AS `11`, nQuantity AS `12`, nPrice AS `14`
  FROM tbl_Orders WHERE p_bAllClient = 1 OR nUserId = p_nUserId ORDER BY nOrderNo;
  SELECT COUNT(*) AS nRecords FROM tbl_Orders WHERE p_bAllClient = 1 OR nUserId = p_nUserId;
  SELECT sAssignedColumns AS AssignedColumns FROM tbl_UserTemplates WHERE sUserCode = p_nUserId AND nTemplateType = 1
  ORDER BY cIsDefault = 'Y' DESC, sTemplateName LIMIT 1;
END//

-- The same for trades (template kind 2). The places are Reports.GetTradeBook's: the job passes
-- user type, user number, advisor, dealer, participant, manager version, bracket, all clients, FRM.
CREATE PROCEDURE stp_GetTradeBook(IN p_sUserType VARCHAR(20), IN p_nUserId INT, IN p_nAdvisorId INT, IN p_sDealerId VARCHAR(50), IN p_sParticipantCode VARCHAR(50),
  IN p_sManagerVersion VARCHAR(20), IN p_nBracketCode INT, IN p_bAllClient TINYINT, IN p_bFrm TINYINT)
BEGIN
  SELECT nTradeNo AS `25`, nMarketSegmentId AS `1`, nToken AS `7`, sSymbol AS `31`, nBuySell AS `11`, nQuantity AS `12`, nPrice AS `14`
  FROM tbl_Trades WHERE p_bAllClient = 1 OR nUserId = p_nUserId ORDER BY nTradeNo;
  SELECT COUNT(*) AS nRecords FROM tbl_Trades WHERE p_bAllClient = 1 OR nUserId = p_nUserId;
  SELECT sAssignedColumns AS AssignedColumns FROM tbl_UserTemplates WHERE sUserCode = p_nUserId AND nTemplateType = 2
  ORDER BY cIsDefault = 'Y' DESC, sTemplateName LIMIT 1;
END//

-- Positions of an account (tbl_NetPositions) of a type (0 all), segment and token ('' all).
CREATE PROCEDURE stp_GetNetPositionDetails(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20), IN p_sSegment VARCHAR(20), IN p_sToken VARCHAR(20), IN p_nPositionType INT)
BEGIN
  SELECT p.sExchange AS `1`, p.sSymbol AS `31`, IFNULL(s.sSeries, '') AS `32`, IFNULL(s.sInstrumentName, '') AS `43`, p.sAccount AS `67`, p.sAccountNumber AS `396`,
         p.nMarketSegmentId AS `5306`, p.nMarketSegmentId AS SegmentId, p.nToken AS Token, p.nBuyQty - p.nSellQty AS `999`, p.fLTP AS `8`, p.fBuyAvg AS `991`,
         p.nSellQty * p.fSellAvg - p.nBuyQty * p.fBuyAvg + (p.nBuyQty - p.nSellQty) * p.fLTP AS `998`
  FROM tbl_NetPositions p LEFT JOIN tbl_Scrips s ON s.nMarketSegmentId = p.nMarketSegmentId AND s.nToken = p.nToken
  WHERE p.sAccount = p_sAccount AND p.sAccountNumber = p_sAccountNumber AND (p_nPositionType = 0 OR p.nPositionType = p_nPositionType)
    AND (IFNULL(p_sSegment, '') = '' OR p.nMarketSegmentId = p_sSegment) AND (IFNULL(p_sToken, '') = '' OR p.nToken = p_sToken)
  ORDER BY p.sSymbol, p.nMarketSegmentId;
END//

-- Holdings of an account (tbl_Holdings) of a symbol and ISIN ('' all) on the allowed exchanges ('' all).
CREATE PROCEDURE stp_GetStockViewDetails(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20), IN p_sSymbol VARCHAR(50), IN p_sISIN VARCHAR(20), IN p_sExchangeAllowed VARCHAR(200))
BEGIN
  SELECT h.sExchange AS `1`, h.sSymbol AS `31`, IFNULL(s.sSeries, '') AS `32`, IFNULL(s.sISIN, '') AS `5002`, h.sAccount AS `67`, h.nMarketSegmentId AS `5306`,
         h.nQuantity AS `5308`, h.fLTP AS `8`, h.fAvgPrice AS `5001`, h.nDPQty AS `5010`, h.nRecvQty AS `5011`, h.nPoolQty AS `5012`, h.nQuantity * h.fLTP AS `5013`,
         h.sSymbol AS `5501`, h.nPoolQty AS `5502`, h.nPoolBlockQty AS `5503`, h.nPoolQty - h.nPoolBlockQty AS `5504`, h.nRecvQty AS `5505`,
         h.nRecvBlockQty AS `5506`, h.nRecvQty - h.nRecvBlockQty AS `5507`, h.nQuantity - h.nDPQty - h.nRecvQty - h.nPoolQty AS `5508`,
         h.nTodayBlockQty AS `5509`, h.nQuantity - h.nDPQty - h.nRecvQty - h.nPoolQty - h.nTodayBlockQty AS `5510`
  FROM tbl_Holdings h LEFT JOIN tbl_Scrips s ON s.nMarketSegmentId = h.nMarketSegmentId AND s.nToken = h.nToken
  WHERE h.sAccount = p_sAccount AND h.sAccountNumber = p_sAccountNumber AND (IFNULL(p_sSymbol, '') = '' OR h.sSymbol = p_sSymbol)
    AND (IFNULL(p_sISIN, '') = '' OR s.sISIN = p_sISIN) AND (IFNULL(p_sExchangeAllowed, '') = '' OR FIND_IN_SET(h.sExchange, p_sExchangeAllowed) > 0)
  ORDER BY h.sSymbol, h.sExchange;
END//

-- The catalogue's names of the stock view's columns that the SIB holding view reads.
INSERT IGNORE INTO tbl_NetNetColumns (sColumnId, sColumnName) VALUES ('5002', 'ISIN'), ('8', 'LTP'), ('5001', 'Buy Avg Price'), ('5501', 'Scrip Name'),
  ('5502', 'Available With Pool'), ('5503', 'Blocked With Pool'), ('5504', 'Free With Pool'), ('5505', 'Recv Avail'), ('5506', 'Recv Block'),
  ('5507', 'Recv Free'), ('5508', 'Today Avail'), ('5509', 'Today Block'), ('5510', 'Today Free')//

CREATE PROCEDURE stp_GetMyHolding(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20), IN p_sSymbol VARCHAR(50), IN p_sISIN VARCHAR(20))
BEGIN
  SELECT h.sExchange, h.sSymbol, IFNULL(s.sSeries, '') AS sSeries, IFNULL(s.sISIN, '') AS sISINCode, h.nQuantity, h.nDPQty AS sDPAvailable,
         h.nRecvQty AS sRecvAvailable, h.nPoolQty AS sPOOLAvailable, h.fAvgPrice AS nBuyAvgPrice
  FROM tbl_Holdings h LEFT JOIN tbl_Scrips s ON s.nMarketSegmentId = h.nMarketSegmentId AND s.nToken = h.nToken
  WHERE h.sAccount = p_sAccount AND h.sAccountNumber = p_sAccountNumber AND (IFNULL(p_sSymbol, '') = '' OR h.sSymbol = p_sSymbol)
    AND (IFNULL(p_sISIN, '') = '' OR s.sISIN = p_sISIN)
  ORDER BY h.sSymbol, h.sExchange;
END//

-- Stocks the broker sells off, by company user number.
CREATE TABLE tbl_SellOffStocks (
  sCompanyUserNo VARCHAR(50) NOT NULL,
  sExchange VARCHAR(10) NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sISIN VARCHAR(20) NOT NULL DEFAULT '',
  nQuantity INT NOT NULL,
  PRIMARY KEY (sCompanyUserNo, sExchange, sSymbol)
)//

CREATE PROCEDURE stp_GetSellOffStock(IN p_sCompanyUserNo VARCHAR(50))
BEGIN
  SELECT sExchange AS `1`, sSymbol AS `31`, sISIN AS `5002`, nQuantity AS `5308` FROM tbl_SellOffStocks
  WHERE sCompanyUserNo = p_sCompanyUserNo ORDER BY sSymbol, sExchange;
END//

-- The catalogue rows of the columns stp_GetSellOffStock answers.
CREATE PROCEDURE stp_GetStockListColumns()
BEGIN
  SELECT sColumnId, sColumnName FROM tbl_NetNetColumns WHERE sColumnId IN ('1', '31', '5002', '5308') ORDER BY sColumnId;
END//

-- Broker messages to an account ('' accounts: to everyone) and exchange messages of a segment.
CREATE TABLE tbl_BrokerMessages (
  nMessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sAccount VARCHAR(50) NOT NULL DEFAULT '',
  sAccountNumber VARCHAR(20) NOT NULL DEFAULT '',
  sMessage VARCHAR(1000) NOT NULL,
  dCreated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

CREATE TABLE tbl_ExchangeMessages (
  nMessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nMarketSegmentId INT NOT NULL,
  sMessage VARCHAR(1000) NOT NULL,
  dCreated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

CREATE PROCEDURE stp_GetBrokerMessages(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20))
BEGIN
  SELECT nMessageId, sMessage, dCreated FROM tbl_BrokerMessages
  WHERE (sAccount = p_sAccount AND sAccountNumber = p_sAccountNumber) OR (sAccount = '' AND sAccountNumber = '') ORDER BY nMessageId;
END//

CREATE PROCEDURE stp_GetExchangeMessages(IN p_nSegmentId INT, IN p_nFromId INT)
BEGIN
  SELECT nMessageId, nMarketSegmentId, sMessage, dCreated FROM tbl_ExchangeMessages
  WHERE nMarketSegmentId = p_nSegmentId AND nMessageId > p_nFromId ORDER BY nMessageId;
END//

-- Scrips of the scrip master (tbl_Scrips) by segment and symbol, and by segment and token.
CREATE PROCEDURE stp_GetScripForStock(IN p_sSegmentId VARCHAR(20), IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(10))
BEGIN
  SELECT nMarketSegmentId, nToken FROM tbl_Scrips
  WHERE nMarketSegmentId = p_sSegmentId AND sSymbol = p_sSymbol AND sSeries = IFNULL(p_sSeries, '') ORDER BY nToken LIMIT 1;
END//

CREATE PROCEDURE stp_GetSecurityInfo(IN p_nSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, sISIN, sSector, sAssetClass FROM tbl_Scrips
  WHERE nMarketSegmentId = p_nSegmentId AND nToken = p_nToken;
END//

CREATE PROCEDURE stp_GetContractInfo(IN p_nSegmentId INT, IN p_nToken INT, IN p_sSymbol VARCHAR(50))
BEGIN
  SELECT nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, sISIN FROM tbl_Scrips
  WHERE nMarketSegmentId = p_nSegmentId AND nToken = p_nToken AND sSymbol = p_sSymbol;
END//

DELIMITER ;
