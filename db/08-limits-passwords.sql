-- Limits, reports, funds, passwords, links, cipher rules and charts (DataFetcher.LimitsMarketMovementAndHistory.cs, DataFetcher.PasswordsLinksAndCharts.cs):
-- the trading manager's report tables, the users' password settings and token ids, the SSO server's
-- own credentials table, and the procedures the jobs and their stand-ins call.
DELIMITER //

-- A user's status (1 active), secret question and answer (encrypted) and whether the password
-- settings are still to be made after the first login (cFirstLogin Y).
ALTER TABLE tbl_Users
  ADD COLUMN nStatus INT NOT NULL DEFAULT 1,
  ADD COLUMN nSecretQuestionId INT NOT NULL DEFAULT 0,
  ADD COLUMN sSecretAnswer VARCHAR(500) NOT NULL DEFAULT '',
  ADD COLUMN cFirstLogin CHAR(1) NOT NULL DEFAULT 'Y'//

-- The vendor's id of a user's token.
ALTER TABLE tbl_SLATokens ADD COLUMN sTokenId VARCHAR(50) NOT NULL DEFAULT ''//

-- The passwords a user had (hex, as tbl_Users holds them).
CREATE TABLE tbl_PasswordHistory (
  nHistoryId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sPassword VARCHAR(200) NOT NULL,
  sClientIP VARCHAR(50) NOT NULL DEFAULT '',
  dChanged DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

-- Sessions: 0 live, 1 no such session, 2 ended; the session is not touched.
CREATE PROCEDURE stp_CheckSession(IN p_sSessionId VARCHAR(64))
BEGIN
  DECLARE v_bLive TINYINT DEFAULT NULL;
  SELECT bLive INTO v_bLive FROM tbl_Sessions WHERE sSessionId = p_sSessionId;
  SELECT CASE WHEN v_bLive IS NULL THEN 1 WHEN v_bLive = 1 THEN 0 ELSE 2 END AS nResponseCode;
END//

CREATE PROCEDURE stp_GetGroupId(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sGroupId FROM tbl_Users WHERE sUserId = p_sUserId ORDER BY sGroupId LIMIT 1;
END//

CREATE PROCEDURE stp_GetUserPassword(IN p_sUserCode VARCHAR(50))
BEGIN
  SELECT sPassword FROM tbl_Users WHERE sUserCode = p_sUserCode LIMIT 1;
END//

CREATE PROCEDURE stp_GetUserToken(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT sTokenId, nVendorId, nTokenStatus, nAuthStatus FROM tbl_SLATokens WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END//

CREATE PROCEDURE stp_UpdateUserTokenDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sTokenId VARCHAR(50), IN p_nVendorId INT,
  IN p_nAuthStatus INT, IN p_nTokenStatus INT)
BEGIN
  UPDATE tbl_SLATokens SET nVendorId = p_nVendorId, nAuthStatus = p_nAuthStatus, nTokenStatus = p_nTokenStatus
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sTokenId = IFNULL(p_sTokenId, '');
  SELECT ROW_COUNT() AS nUpdated;
END//

CREATE PROCEDURE stp_UpdateTokenState(IN p_sTokenId VARCHAR(50), IN p_nTokenStatus INT)
BEGIN
  UPDATE tbl_SLATokens SET nTokenStatus = p_nTokenStatus WHERE sTokenId = p_sTokenId AND p_sTokenId <> '';
  SELECT ROW_COUNT() AS nUpdated;
END//

CREATE PROCEDURE stp_GetPasswordSettings(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT nSecretQuestionId, sSecretAnswer, cFirstLogin FROM tbl_Users WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END//

-- The first login's settings: the password (plain here, stored as hex), the secret question and answer, the flag.
CREATE PROCEDURE stp_UpdatePasswordSettings(IN p_sUserId VARCHAR(50), IN p_sPassword VARCHAR(100), IN p_nSecretQuestionId INT,
  IN p_sSecretAnswer VARCHAR(500), IN p_cFirstLogin CHAR(1), IN p_sGroupId VARCHAR(20))
BEGIN
  UPDATE tbl_Users SET sPassword = HEX(p_sPassword), nSecretQuestionId = p_nSecretQuestionId, sSecretAnswer = p_sSecretAnswer, cFirstLogin = p_cFirstLogin
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
  INSERT INTO tbl_PasswordHistory (sUserId, sGroupId, sPassword) VALUES (p_sUserId, p_sGroupId, HEX(p_sPassword));
END//

-- A forgotten password's reset: the secret must have matched, the new password (hex) must not be the
-- current one nor one of the last three.
CREATE PROCEDURE stp_ResetPassword(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sPassword VARCHAR(200), IN p_bSecretValid TINYINT,
  IN p_sClientIP VARCHAR(50))
BEGIN
  DECLARE v_nUsed INT DEFAULT 0;
  SELECT COUNT(*) INTO v_nUsed FROM tbl_Users WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sPassword = p_sPassword;
  SELECT v_nUsed + COUNT(*) INTO v_nUsed FROM (SELECT sPassword FROM tbl_PasswordHistory WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId
    ORDER BY nHistoryId DESC LIMIT 3) h WHERE h.sPassword = p_sPassword;
  IF p_bSecretValid <> 1 THEN
    SELECT 'Invalid secret question or answer' AS sMessage;
  ELSEIF v_nUsed > 0 THEN
    SELECT 'The new password must differ from the recent passwords' AS sMessage;
  ELSE
    UPDATE tbl_Users SET sPassword = p_sPassword WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
    INSERT INTO tbl_PasswordHistory (sUserId, sGroupId, sPassword, sClientIP) VALUES (p_sUserId, p_sGroupId, p_sPassword, IFNULL(p_sClientIP, ''));
    SELECT 'Password reset successfully' AS sMessage;
  END IF;
END//

-- The web administration's ECipher rules, one XML document (CTYPE the cipher type).
CREATE TABLE tbl_ECipherRules (
  nRuleId INT NOT NULL PRIMARY KEY,
  sRules TEXT NOT NULL
)//

INSERT IGNORE INTO tbl_ECipherRules (nRuleId, sRules) VALUES (1, '<ECIPHER><CTYPE>NUMERIC</CTYPE><ROWS>10</ROWS><COLS>10</COLS></ECIPHER>')//

CREATE PROCEDURE stp_WAGetECipher()
BEGIN
  SELECT sRules FROM tbl_ECipherRules ORDER BY nRuleId LIMIT 1;
END//

-- Links of the clients: D desktop, M mobile. The links menu is the menus table's LINKS platform.
CREATE TABLE tbl_WALinks (
  nLinkId INT NOT NULL PRIMARY KEY,
  sLinkType CHAR(1) NOT NULL DEFAULT 'D',
  sLinkName VARCHAR(100) NOT NULL,
  sUrl VARCHAR(300) NOT NULL,
  nSequence INT NOT NULL DEFAULT 0
)//

-- Without a type (NULL) the desktop links.
CREATE PROCEDURE stp_WAGetLinksForSL(IN p_sLinkType CHAR(1))
BEGIN
  SELECT nLinkId, sLinkName, sUrl, nSequence FROM tbl_WALinks WHERE sLinkType = IFNULL(p_sLinkType, 'D') ORDER BY nSequence, nLinkId;
END//

CREATE PROCEDURE stp_WAGetLinkMenusForSL()
BEGIN
  SELECT nMenuId, nParentId, sMenuName, sUrl, nSequence FROM tbl_WAMenus WHERE sPlatform = 'LINKS' ORDER BY nSequence, nMenuId;
END//

-- The chart feed's intraday ticks (times in seconds since 1 January 1980). Historic charts read tbl_BhavCopy.
CREATE TABLE tbl_ChartTicks (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nLastUpdateTime INT NOT NULL,
  nLastTradedPrice DECIMAL(18,4) NOT NULL,
  nLastTradedQuantity INT NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken, nLastUpdateTime)
)//

-- Ticks after the last updated time ('' all) within the last p_sDays days of the scrip's ticks ('' or 0 all).
CREATE PROCEDURE stp_GetMarketTickInfoForChart(IN p_sSegmentId VARCHAR(20), IN p_sToken VARCHAR(20), IN p_sLastUpdated VARCHAR(20), IN p_sDays VARCHAR(10))
BEGIN
  DECLARE v_nLatest INT DEFAULT 0;
  SELECT IFNULL(MAX(nLastUpdateTime), 0) INTO v_nLatest FROM tbl_ChartTicks WHERE nMarketSegmentId = p_sSegmentId AND nToken = p_sToken;
  SELECT nLastUpdateTime, nLastTradedPrice, nLastTradedQuantity FROM tbl_ChartTicks
  WHERE nMarketSegmentId = p_sSegmentId AND nToken = p_sToken AND nLastUpdateTime > CAST(IFNULL(NULLIF(p_sLastUpdated, ''), '0') AS INT)
    AND (CAST(IFNULL(NULLIF(p_sDays, ''), '0') AS INT) = 0 OR nLastUpdateTime > v_nLatest - CAST(p_sDays AS INT) * 86400)
  ORDER BY nLastUpdateTime;
END//

-- A day's chart data by chart type: 1 open|high|low|close, 2 volume, 3 close|volume (the price and its weight).
CREATE FUNCTION fn_ChartData(p_sChartType VARCHAR(5), p_fOpen DECIMAL(18,4), p_fHigh DECIMAL(18,4), p_fLow DECIMAL(18,4), p_fClose DECIMAL(18,4), p_nVolume BIGINT)
  RETURNS VARCHAR(200) DETERMINISTIC
BEGIN
  RETURN CASE p_sChartType WHEN '2' THEN CAST(p_nVolume AS CHAR) WHEN '3' THEN CONCAT_WS('|', p_fClose, p_nVolume)
    ELSE CONCAT_WS('|', p_fOpen, p_fHigh, p_fLow, p_fClose) END;
END//

-- The scrip's last p_sRecords days ('' all) after the last updated date ('' all), oldest first; dates in seconds since 1980.
CREATE PROCEDURE stp_GetHistoricTickInfoForChart(IN p_sSegmentId VARCHAR(20), IN p_sToken VARCHAR(20), IN p_sLastUpdated VARCHAR(20), IN p_sChartType VARCHAR(5),
  IN p_sRecords VARCHAR(10))
BEGIN
  DECLARE v_nRecords INT DEFAULT CAST(IFNULL(NULLIF(p_sRecords, ''), '100000') AS INT);
  SELECT nLastUpdatedDate, sData FROM (
    SELECT TIMESTAMPDIFF(SECOND, '1980-01-01', dTradeDate) AS nLastUpdatedDate, fn_ChartData(p_sChartType, fOpen, fHigh, fLow, fClose, nVolume) AS sData
    FROM tbl_BhavCopy WHERE nMarketSegmentId = p_sSegmentId AND nToken = p_sToken
      AND TIMESTAMPDIFF(SECOND, '1980-01-01', dTradeDate) > CAST(IFNULL(NULLIF(p_sLastUpdated, ''), '0') AS INT)
    ORDER BY dTradeDate DESC LIMIT v_nRecords) d ORDER BY nLastUpdatedDate;
END//

-- The continuous chart: with the continuous flag 1 the days of every contract of the symbol in the segment
-- (the nearest contract's on a day), otherwise the scrip's own days; as stp_GetHistoricTickInfoForChart.
CREATE PROCEDURE stp_GetHistoricDataCD(IN p_sSegmentId VARCHAR(20), IN p_sToken VARCHAR(20), IN p_sLastUpdated VARCHAR(20), IN p_sSymbol VARCHAR(50),
  IN p_sContinuous VARCHAR(10), IN p_sChartType VARCHAR(5), IN p_sRecords VARCHAR(10))
BEGIN
  DECLARE v_nRecords INT DEFAULT CAST(IFNULL(NULLIF(p_sRecords, ''), '100000') AS INT);
  SELECT nLastUpdatedDate, sData FROM (
    SELECT TIMESTAMPDIFF(SECOND, '1980-01-01', b.dTradeDate) AS nLastUpdatedDate,
           fn_ChartData(p_sChartType, b.fOpen, b.fHigh, b.fLow, b.fClose, b.nVolume) AS sData
    FROM tbl_BhavCopy b JOIN tbl_Scrips s ON s.nMarketSegmentId = b.nMarketSegmentId AND s.nToken = b.nToken
    WHERE b.nMarketSegmentId = p_sSegmentId AND IF(p_sContinuous = '1', s.sSymbol = p_sSymbol, b.nToken = p_sToken)
      AND TIMESTAMPDIFF(SECOND, '1980-01-01', b.dTradeDate) > CAST(IFNULL(NULLIF(p_sLastUpdated, ''), '0') AS INT)
      AND NOT EXISTS (SELECT 1 FROM tbl_BhavCopy n JOIN tbl_Scrips t ON t.nMarketSegmentId = n.nMarketSegmentId AND t.nToken = n.nToken
        WHERE p_sContinuous = '1' AND n.nMarketSegmentId = b.nMarketSegmentId AND n.dTradeDate = b.dTradeDate AND t.sSymbol = p_sSymbol
          AND IFNULL(t.dExpiryDate, '9999-12-31') < IFNULL(s.dExpiryDate, '9999-12-31'))
    ORDER BY b.dTradeDate DESC LIMIT v_nRecords) d ORDER BY nLastUpdatedDate;
END//

-- The SSO server's own users: password (hex) of an application, secret question and answer.
CREATE TABLE tbl_SSOCredentials (
  sUserId VARCHAR(50) NOT NULL,
  sAppId VARCHAR(50) NOT NULL,
  sPassword VARCHAR(200) NOT NULL,
  nSecretQuestionId INT NOT NULL DEFAULT 0,
  sSecretAnswer VARCHAR(500) NOT NULL DEFAULT '',
  PRIMARY KEY (sUserId, sAppId)
)//

CREATE PROCEDURE stp_SSOValidatePassword(IN p_sUserId VARCHAR(50), IN p_sAppId VARCHAR(50), IN p_sPassword VARCHAR(200))
BEGIN
  SELECT COUNT(*) AS nValid FROM tbl_SSOCredentials WHERE sUserId = p_sUserId AND sAppId = p_sAppId AND sPassword = p_sPassword;
END//

CREATE PROCEDURE stp_SSOSetSecretQuestion(IN p_sUserId VARCHAR(50), IN p_sAppId VARCHAR(50), IN p_nQuestionId INT, IN p_sAnswer VARCHAR(500))
BEGIN
  UPDATE tbl_SSOCredentials SET nSecretQuestionId = p_nQuestionId, sSecretAnswer = p_sAnswer WHERE sUserId = p_sUserId AND sAppId = p_sAppId;
  SELECT COUNT(*) AS nSaved FROM tbl_SSOCredentials WHERE sUserId = p_sUserId AND sAppId = p_sAppId;
END//

-- The trading manager's order messages to the clients (nBuySell 1 buy, 2 sell).
CREATE TABLE tbl_OrderMessages (
  nMessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nBuySell INT NOT NULL,
  sMessage VARCHAR(1000) NOT NULL,
  bInteractive TINYINT NOT NULL DEFAULT 0,
  dCreated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

-- The latest buy and sell messages after p_sLastUpdated ('' all), at most the limits ('' no limit), oldest first;
-- nTransactionTime (the message id) is what the client sends back as the last seen.
CREATE PROCEDURE stp_GetOrderMessages(IN p_sBuyLimit VARCHAR(10), IN p_sSellLimit VARCHAR(10), IN p_sLastUpdated VARCHAR(20), IN p_bInteractive TINYINT)
BEGIN
  DECLARE v_nBuy INT DEFAULT CAST(IFNULL(NULLIF(p_sBuyLimit, ''), '100000') AS INT);
  DECLARE v_nSell INT DEFAULT CAST(IFNULL(NULLIF(p_sSellLimit, ''), '100000') AS INT);
  DECLARE v_nAfter INT DEFAULT CAST(IFNULL(NULLIF(p_sLastUpdated, ''), '0') AS INT);
  SELECT nMessageId, nBuySell, sMessage AS `Message Details`, DATE_FORMAT(dCreated, '%d/%m/%Y %H:%i:%s') AS `Transaction Date Time`,
         nMessageId AS nTransactionTime FROM (
    (SELECT nMessageId, nBuySell, sMessage, dCreated FROM tbl_OrderMessages
     WHERE nBuySell = 1 AND nMessageId > v_nAfter AND bInteractive = p_bInteractive ORDER BY nMessageId DESC LIMIT v_nBuy)
    UNION ALL
    (SELECT nMessageId, nBuySell, sMessage, dCreated FROM tbl_OrderMessages
     WHERE nBuySell = 2 AND nMessageId > v_nAfter AND bInteractive = p_bInteractive ORDER BY nMessageId DESC LIMIT v_nSell)) m
  ORDER BY nMessageId;
END//

-- The broker's details on each exchange.
CREATE TABLE tbl_BrokerInfo (
  sExchange VARCHAR(20) NOT NULL PRIMARY KEY,
  sBrokerName VARCHAR(100) NOT NULL,
  sMemberCode VARCHAR(20) NOT NULL DEFAULT '',
  sSEBIRegNo VARCHAR(30) NOT NULL DEFAULT '',
  sAddress VARCHAR(300) NOT NULL DEFAULT '',
  sPhone VARCHAR(30) NOT NULL DEFAULT '',
  sEmail VARCHAR(100) NOT NULL DEFAULT ''
)//

CREATE PROCEDURE stp_GetBrokerInfo()
BEGIN
  SELECT sExchange, sBrokerName, sMemberCode, sSEBIRegNo, sAddress, sPhone, sEmail FROM tbl_BrokerInfo ORDER BY sExchange;
END//

-- The limits the risk server has set on an account (terminal id and TM code), by exchange, segment and limit.
CREATE TABLE tbl_RMSLimitsSet (
  sAccount VARCHAR(50) NOT NULL,
  sTMCode VARCHAR(20) NOT NULL,
  sExchange VARCHAR(20) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  sLimitName VARCHAR(50) NOT NULL,
  fLimit DECIMAL(18,2) NOT NULL DEFAULT 0,
  fUtilized DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sAccount, sTMCode, nMarketSegmentId, sLimitName)
)//

-- On the exchanges of the comma list ('' all): the totals of each exchange, then each segment's limits.
CREATE PROCEDURE stp_GetLimitsSet(IN p_sAccount VARCHAR(50), IN p_sTMCode VARCHAR(20), IN p_sExchanges VARCHAR(200))
BEGIN
  SELECT sExchange, SUM(fLimit) AS fLimit, SUM(fUtilized) AS fUtilized, SUM(fLimit - fUtilized) AS fAvailable FROM tbl_RMSLimitsSet
  WHERE sAccount = p_sAccount AND sTMCode = p_sTMCode AND (IFNULL(p_sExchanges, '') = '' OR FIND_IN_SET(sExchange, p_sExchanges) > 0)
  GROUP BY sExchange ORDER BY sExchange;
  SELECT sExchange, nMarketSegmentId, sLimitName, fLimit, fUtilized, fLimit - fUtilized AS fAvailable FROM tbl_RMSLimitsSet
  WHERE sAccount = p_sAccount AND sTMCode = p_sTMCode AND (IFNULL(p_sExchanges, '') = '' OR FIND_IN_SET(sExchange, p_sExchanges) > 0)
  ORDER BY sExchange, nMarketSegmentId, sLimitName;
END//

-- The market feed's day figures of each scrip of the scrip master (tbl_Scrips: symbol, previous close).
CREATE TABLE tbl_MarketQuotes (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nExchange INT NOT NULL DEFAULT 0,
  fLTP DECIMAL(18,4) NOT NULL,
  nVolume BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

CREATE VIEW vw_MarketQuotes AS
  SELECT q.nMarketSegmentId, q.nToken, q.nExchange, s.sSymbol, s.sSeries, q.fLTP, s.nPrevClose, q.fLTP - s.nPrevClose AS fChange,
         IF(s.nPrevClose = 0, 0, (q.fLTP - s.nPrevClose) * 100 / s.nPrevClose) AS fPercentChange, q.nVolume
  FROM tbl_MarketQuotes q JOIN tbl_Scrips s ON s.nMarketSegmentId = q.nMarketSegmentId AND s.nToken = q.nToken//

CREATE PROCEDURE stp_GetMarketMovement(IN p_nExchange INT, IN p_nSegmentId INT, IN p_nDisclosedVolume INT)
BEGIN
  SELECT * FROM vw_MarketQuotes WHERE nMarketSegmentId = p_nSegmentId AND (p_nExchange = 0 OR nExchange = p_nExchange) AND nVolume >= p_nDisclosedVolume
  ORDER BY fPercentChange DESC, sSymbol;
END//

CREATE PROCEDURE stp_GetMostActiveSecurities()
BEGIN
  SELECT * FROM vw_MarketQuotes ORDER BY nVolume DESC, sSymbol LIMIT 10;
END//

-- The five biggest gainers (G) and losers (L) by percent change.
CREATE PROCEDURE stp_GetTopGainersLosers()
BEGIN
  SELECT * FROM (
    (SELECT 'G' AS sType, v.* FROM vw_MarketQuotes v WHERE fPercentChange > 0 ORDER BY fPercentChange DESC LIMIT 5)
    UNION ALL
    (SELECT 'L' AS sType, v.* FROM vw_MarketQuotes v WHERE fPercentChange < 0 ORDER BY fPercentChange LIMIT 5)) g
  ORDER BY sType, IF(sType = 'G', -fPercentChange, fPercentChange);
END//

CREATE PROCEDURE stp_GetMyConnectionInfo(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT s.sUserId, s.sGroupId, s.sProduct, s.dCreated AS dLoginTime, s.dLastAccess, u.sLastLoginIP
  FROM tbl_Sessions s JOIN tbl_Users u ON u.sUserId = s.sUserId AND u.sGroupId = s.sGroupId
  WHERE s.sUserId = p_sUserId AND s.sGroupId = p_sGroupId AND s.bLive = 1 ORDER BY s.dCreated;
END//

-- The trading manager's orders and trades of earlier days, by account (terminal id) and TM code.
CREATE TABLE tbl_OrderHistory (
  nOrderNo BIGINT NOT NULL PRIMARY KEY,
  sAccount VARCHAR(50) NOT NULL,
  sTMCode VARCHAR(20) NOT NULL,
  sExchange VARCHAR(20) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nBuySell INT NOT NULL,
  nQuantity INT NOT NULL,
  fPrice DECIMAL(18,4) NOT NULL,
  sStatus VARCHAR(20) NOT NULL,
  dOrderTime DATETIME NOT NULL
)//

CREATE TABLE tbl_TradeHistory (
  nTradeNo BIGINT NOT NULL PRIMARY KEY,
  nOrderNo BIGINT NOT NULL,
  sAccount VARCHAR(50) NOT NULL,
  sTMCode VARCHAR(20) NOT NULL,
  sExchange VARCHAR(20) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nBuySell INT NOT NULL,
  nQuantity INT NOT NULL,
  fPrice DECIMAL(18,4) NOT NULL,
  dTradeTime DATETIME NOT NULL
)//

-- Trades of days p_dFrom to p_dTo of a segment (0 all) and exchange ('' all).
CREATE PROCEDURE stp_GetTradeHistory(IN p_sAccount VARCHAR(50), IN p_sTMCode VARCHAR(20), IN p_nSegmentId INT, IN p_dFrom DATE, IN p_dTo DATE, IN p_sExchange VARCHAR(20))
BEGIN
  SELECT nTradeNo, nOrderNo, sExchange, nMarketSegmentId, nToken, sSymbol, nBuySell, nQuantity, fPrice, dTradeTime FROM tbl_TradeHistory
  WHERE sAccount = p_sAccount AND sTMCode = p_sTMCode AND (p_nSegmentId = 0 OR nMarketSegmentId = p_nSegmentId)
    AND (IFNULL(p_sExchange, '') = '' OR sExchange = p_sExchange) AND dTradeTime >= p_dFrom AND dTradeTime < p_dTo + INTERVAL 1 DAY
  ORDER BY dTradeTime, nTradeNo;
END//

-- Orders of days p_nFrom to p_nTo (yyyyMMdd) of an exchange, status, order number and scrip token ('' all).
CREATE PROCEDURE stp_GetOrderBookHistory(IN p_sAccount VARCHAR(50), IN p_sTMCode VARCHAR(20), IN p_nFrom INT, IN p_nTo INT, IN p_sExchange VARCHAR(20),
  IN p_sStatus VARCHAR(20), IN p_sOrderNo VARCHAR(20), IN p_sToken VARCHAR(20))
BEGIN
  SELECT nOrderNo, sExchange, nMarketSegmentId, nToken, sSymbol, nBuySell, nQuantity, fPrice, sStatus, dOrderTime FROM tbl_OrderHistory
  WHERE sAccount = p_sAccount AND sTMCode = p_sTMCode AND CAST(DATE_FORMAT(dOrderTime, '%Y%m%d') AS INT) BETWEEN p_nFrom AND p_nTo
    AND (IFNULL(p_sExchange, '') = '' OR sExchange = p_sExchange) AND (IFNULL(p_sStatus, '') = '' OR sStatus = p_sStatus)
    AND (IFNULL(p_sOrderNo, '') = '' OR nOrderNo = p_sOrderNo) AND (IFNULL(p_sToken, '') = '' OR nToken = p_sToken)
  ORDER BY dOrderTime, nOrderNo;
END//

-- The risk server's funds of an account (terminal id, TM code) by periodicity: description and total, in order.
CREATE TABLE tbl_RMSFunds (
  sAccount VARCHAR(50) NOT NULL,
  sTMCode VARCHAR(20) NOT NULL,
  nPeriodicity INT NOT NULL,
  nSequence INT NOT NULL,
  sDescription VARCHAR(100) NOT NULL,
  fTotal DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sAccount, sTMCode, nPeriodicity, sDescription)
)//

-- The advanced view: the account's lines of tbl_RMSFunds, then the payment gateway's lines of the
-- periodicity: cash deposit (opening balance, tbl_RMSMargins), funds transferred today (deposits by the
-- payment gateway) and withdrawals/allocations (negative, tbl_PGManagerTxns).
CREATE PROCEDURE stp_GetAdvancedFundsView(IN p_sAccount VARCHAR(50), IN p_sTMCode VARCHAR(20), IN p_nPeriodicity BIGINT)
BEGIN
  SELECT nSequence AS nLine, sDescription, fTotal AS nTotal FROM tbl_RMSFunds
  WHERE sAccount = p_sAccount AND sTMCode = p_sTMCode AND nPeriodicity = p_nPeriodicity
  UNION ALL
  SELECT 1001, 'Cash Deposit', fOpeningBalance FROM tbl_RMSMargins WHERE sUserId = p_sAccount AND nPeriodicity = p_nPeriodicity
  UNION ALL
  SELECT 1002, 'Funds Transferred Today', IFNULL(SUM(IF(nAmount > 0, nAmount, 0)), 0) FROM tbl_PGManagerTxns
  WHERE sDealerId = p_sAccount AND nPeriodicity = p_nPeriodicity AND nStatus = 1
  UNION ALL
  SELECT 1003, 'Funds Withdrawal/Allocation', IFNULL(SUM(IF(nAmount < 0, nAmount, 0)), 0) FROM tbl_PGManagerTxns
  WHERE sDealerId = p_sAccount AND nPeriodicity = p_nPeriodicity AND nStatus = 1
  ORDER BY nLine;
END//

CREATE PROCEDURE stp_GetFundsView(IN p_sAccount VARCHAR(50), IN p_sTMCode VARCHAR(20), IN p_nPeriodicity BIGINT)
BEGIN
  SELECT sDescription AS Description, fTotal AS Total FROM tbl_RMSFunds
  WHERE sAccount = p_sAccount AND sTMCode = p_sTMCode AND nPeriodicity = p_nPeriodicity ORDER BY nSequence;
END//

DELIMITER ;
