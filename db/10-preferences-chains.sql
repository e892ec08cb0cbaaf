-- Order, pivot-point and options-chain preferences, the client mailbox, currencies, facility
-- templates, pivot points and price ranges, derivative and options chains, hotkey templates and the
-- risk server's margins and limits of every periodicity (DataFetcher.PreferencesMailsAndPivotPoints.cs, DataFetcher.OptionsChainAndHotkeys.cs).
DELIMITER //

-- Reference rows: the cash segment under each derivative segment (NSE 2 -> 1, BSE 4 -> 3).
INSERT IGNORE INTO tbl_Lookups (sKind, sCode, sText) VALUES ('UNDERLYINGSEGMENT', '2', '1'), ('UNDERLYINGSEGMENT', '4', '3')//

-- Market-watch preferences of a client (tbl_NetNetSLUserMWPreferences, saved by SaveUserMWPreferences, DataFetcher.MarginDepthAndPreferences.cs).
CREATE PROCEDURE stp_NetNetSLRestoreUserMWPreferences(IN p_sClientId VARCHAR(50))
BEGIN
  SELECT sClientId, nMarketDepth, sMarketWatchGroup, bAverageTraded, nClosePriceCalc, sPageId, sExchange
  FROM tbl_NetNetSLUserMWPreferences WHERE sClientId = p_sClientId;
END//

-- Order-entry preferences of a client for a segment.
CREATE TABLE tbl_NetNetSLUserSegmentPreferences (
  sClientId VARCHAR(50) NOT NULL,
  nSegmentId INT NOT NULL,
  sOrderType VARCHAR(20) NOT NULL DEFAULT '',
  sProductType VARCHAR(20) NOT NULL DEFAULT '',
  sValidity VARCHAR(20) NOT NULL DEFAULT '',
  bShowDialog TINYINT NOT NULL DEFAULT 0,
  nQuantityMultiplier INT NOT NULL DEFAULT 0,
  nPriceMultiplier INT NOT NULL DEFAULT 0,
  nQuantityCleanMode INT NOT NULL DEFAULT 0,
  nPriceCleanMode INT NOT NULL DEFAULT 0,
  fStopLossThreshold DOUBLE NOT NULL DEFAULT 0,
  fTakeProfitThreshold DOUBLE NOT NULL DEFAULT 0,
  nDisplayQuantity INT NOT NULL DEFAULT 0,
  nDisclosedQuantity INT NOT NULL DEFAULT 0,
  sReserved VARCHAR(50) NOT NULL DEFAULT '',
  fThreshold DOUBLE NULL,
  PRIMARY KEY (sClientId, nSegmentId)
)//

CREATE PROCEDURE stp_NetNetSLSaveUserSegmentPreferences(IN p_sClientId VARCHAR(50), IN p_nSegmentId INT, IN p_sOrderType VARCHAR(20),
  IN p_sProductType VARCHAR(20), IN p_sValidity VARCHAR(20), IN p_bShowDialog TINYINT, IN p_nQuantityMultiplier INT, IN p_nPriceMultiplier INT,
  IN p_nQuantityCleanMode INT, IN p_nPriceCleanMode INT, IN p_fStopLossThreshold DOUBLE, IN p_fTakeProfitThreshold DOUBLE,
  IN p_nDisplayQuantity INT, IN p_nDisclosedQuantity INT, IN p_sReserved VARCHAR(50), IN p_fThreshold DOUBLE)
BEGIN
  REPLACE INTO tbl_NetNetSLUserSegmentPreferences VALUES (p_sClientId, p_nSegmentId, IFNULL(p_sOrderType, ''), IFNULL(p_sProductType, ''),
    IFNULL(p_sValidity, ''), p_bShowDialog, p_nQuantityMultiplier, p_nPriceMultiplier, p_nQuantityCleanMode, p_nPriceCleanMode,
    p_fStopLossThreshold, p_fTakeProfitThreshold, p_nDisplayQuantity, p_nDisclosedQuantity, IFNULL(p_sReserved, ''), p_fThreshold);
END//

CREATE PROCEDURE stp_NetNetSLRestoreUserSegmentPreferences(IN p_sClientId VARCHAR(50), IN p_nSegmentId INT)
BEGIN
  SELECT * FROM tbl_NetNetSLUserSegmentPreferences WHERE sClientId = p_sClientId AND nSegmentId = p_nSegmentId;
END//

-- Pivot-point calculation preferences of a client.
CREATE TABLE tbl_NetNetSLUserPivotPointPreferences (
  sClientId VARCHAR(50) NOT NULL PRIMARY KEY,
  sCalcMethod VARCHAR(50) NOT NULL DEFAULT '',
  sFormulaType VARCHAR(50) NOT NULL DEFAULT '',
  sFormula VARCHAR(200) NOT NULL DEFAULT '',
  sFibRatio1 VARCHAR(20) NOT NULL DEFAULT '',
  sFibRatio2 VARCHAR(20) NOT NULL DEFAULT '',
  sFibRatio3 VARCHAR(20) NOT NULL DEFAULT '',
  sFibRatio4 VARCHAR(20) NOT NULL DEFAULT ''
)//

CREATE PROCEDURE stp_NetNetSLSaveUserPivotPointPreferences(IN p_sClientId VARCHAR(50), IN p_sCalcMethod VARCHAR(50), IN p_sFormulaType VARCHAR(50),
  IN p_sFormula VARCHAR(200), IN p_sFibRatio1 VARCHAR(20), IN p_sFibRatio2 VARCHAR(20), IN p_sFibRatio3 VARCHAR(20), IN p_sFibRatio4 VARCHAR(20))
BEGIN
  REPLACE INTO tbl_NetNetSLUserPivotPointPreferences VALUES (p_sClientId, IFNULL(p_sCalcMethod, ''), IFNULL(p_sFormulaType, ''), IFNULL(p_sFormula, ''),
    IFNULL(p_sFibRatio1, ''), IFNULL(p_sFibRatio2, ''), IFNULL(p_sFibRatio3, ''), IFNULL(p_sFibRatio4, ''));
END//

CREATE PROCEDURE stp_NetNetSLRestoreUserPivotPointPreferences(IN p_sClientId VARCHAR(50))
BEGIN
  SELECT * FROM tbl_NetNetSLUserPivotPointPreferences WHERE sClientId = p_sClientId;
END//

-- Options-chain (greeks) preferences of a client.
CREATE TABLE tbl_NetNetSLUserODChainPreferences (
  sClientId VARCHAR(50) NOT NULL PRIMARY KEY,
  fAsPrice DOUBLE NOT NULL DEFAULT 0,
  fVolatility DOUBLE NOT NULL DEFAULT 0,
  nHistoricalDays INT NOT NULL DEFAULT 0,
  fInterestRate DOUBLE NOT NULL DEFAULT 0,
  fDividendYield DOUBLE NOT NULL DEFAULT 0,
  nValuationModelId INT NOT NULL DEFAULT 0,
  nGreeksCalAccordingly INT NOT NULL DEFAULT 0,
  bTranspose TINYINT NOT NULL DEFAULT 0
)//

CREATE PROCEDURE stp_NetNetSLSaveUserODChainPreferences(IN p_sClientId VARCHAR(50), IN p_fAsPrice DOUBLE, IN p_fVolatility DOUBLE,
  IN p_nHistoricalDays INT, IN p_fInterestRate DOUBLE, IN p_fDividendYield DOUBLE, IN p_nValuationModelId INT, IN p_nGreeksCalAccordingly INT,
  IN p_bTranspose TINYINT)
BEGIN
  REPLACE INTO tbl_NetNetSLUserODChainPreferences VALUES (p_sClientId, p_fAsPrice, p_fVolatility, p_nHistoricalDays, p_fInterestRate,
    p_fDividendYield, p_nValuationModelId, p_nGreeksCalAccordingly, p_bTranspose);
END//

CREATE PROCEDURE stp_NetNetSLRestoreUserODChainPreferences(IN p_sClientId VARCHAR(50))
BEGIN
  SELECT * FROM tbl_NetNetSLUserODChainPreferences WHERE sClientId = p_sClientId;
END//

-- The client mailbox: mails between a client and the administration; a mail is unread (bRead 0)
-- until it is opened. nParentMailId is the mail a reply answers (0 for a new mail).
CREATE TABLE tbl_MailSubjectCategories (
  nCategoryId INT NOT NULL PRIMARY KEY,
  sCategory VARCHAR(100) NOT NULL
)//

CREATE TABLE tbl_ClientMails (
  nMailId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nParentMailId INT NOT NULL DEFAULT 0,
  sClientId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sClientName VARCHAR(100) NOT NULL DEFAULT '',
  sAdminName VARCHAR(100) NOT NULL DEFAULT '',
  sSubCategory VARCHAR(50) NOT NULL DEFAULT '',
  sContent TEXT NOT NULL,
  bRead TINYINT NOT NULL DEFAULT 0,
  dSent DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

CREATE PROCEDURE stp_GetSubjectCategory()
BEGIN
  SELECT nCategoryId, sCategory FROM tbl_MailSubjectCategories ORDER BY nCategoryId;
END//

CREATE PROCEDURE stp_InsertClientMails(IN p_nParentMailId INT, IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sClientName VARCHAR(100),
  IN p_sAdminName VARCHAR(100), IN p_sSubCategory VARCHAR(50), IN p_sContent TEXT)
BEGIN
  INSERT INTO tbl_ClientMails (nParentMailId, sClientId, sGroupId, sClientName, sAdminName, sSubCategory, sContent)
  VALUES (IFNULL(p_nParentMailId, 0), p_sClientId, p_sGroupId, IFNULL(p_sClientName, ''), IFNULL(p_sAdminName, ''), IFNULL(p_sSubCategory, ''), IFNULL(p_sContent, ''));
END//

-- The client's mails (newest first) sent between the dates (yyyy-mm-dd, empty for no bound), of a
-- subject category (empty for all), only the unread ones when p_sFlag is 'U'; with a mail id, that
-- mail and its replies, which are then read. Then the client's unread count.
CREATE PROCEDURE stp_GetClientInboxDetails(IN p_nMailId INT, IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sFlag VARCHAR(10),
  IN p_sFromDate VARCHAR(20), IN p_sToDate VARCHAR(20), IN p_sCategory VARCHAR(50))
BEGIN
  IF p_nMailId > 0 THEN
    UPDATE tbl_ClientMails SET bRead = 1
    WHERE sClientId = p_sClientId AND sGroupId = p_sGroupId AND (nMailId = p_nMailId OR nParentMailId = p_nMailId);
  END IF;
  SELECT m.nMailId, m.nParentMailId, m.sClientName, m.sAdminName, m.sSubCategory, IFNULL(c.sCategory, '') AS sCategory, m.sContent, m.bRead,
         DATE_FORMAT(m.dSent, '%Y-%m-%d %H:%i:%s') AS dSent
  FROM tbl_ClientMails m LEFT JOIN tbl_MailSubjectCategories c ON CAST(c.nCategoryId AS CHAR) = m.sSubCategory
  WHERE m.sClientId = p_sClientId AND m.sGroupId = p_sGroupId
    AND (IFNULL(p_nMailId, 0) <= 0 OR m.nMailId = p_nMailId OR m.nParentMailId = p_nMailId)
    AND (IFNULL(p_sFlag, '') <> 'U' OR m.bRead = 0)
    AND (IFNULL(p_sFromDate, '') = '' OR m.dSent >= p_sFromDate)
    AND (IFNULL(p_sToDate, '') = '' OR m.dSent < p_sToDate + INTERVAL 1 DAY)
    AND (IFNULL(p_sCategory, '') = '' OR m.sSubCategory = p_sCategory)
  ORDER BY m.nMailId DESC;
  SELECT COUNT(*) AS nUnReadCount FROM tbl_ClientMails WHERE sClientId = p_sClientId AND sGroupId = p_sGroupId AND bRead = 0;
END//

-- Scrips for a bulk order: segment and symbol, and instrument, series, expiry (ddMONyyyy) and option
-- type where given.
CREATE PROCEDURE stp_GetLookupFromDbForBulkOrder(IN p_nMarketSegmentId INT, IN p_sInstrument VARCHAR(20), IN p_sSymbol VARCHAR(50),
  IN p_sSeries VARCHAR(10), IN p_sExpiryDate VARCHAR(20), IN p_sOptionType VARCHAR(2))
BEGIN
  SELECT nMarketSegmentId, nToken, sSymbol, nRegularLot, nPriceTick FROM tbl_Scrips
  WHERE nMarketSegmentId = p_nMarketSegmentId AND sSymbol = p_sSymbol
    AND (IFNULL(p_sInstrument, '') = '' OR sInstrumentName = p_sInstrument)
    AND (IFNULL(p_sSeries, '') = '' OR sSeries = p_sSeries)
    AND (IFNULL(p_sExpiryDate, '') = '' OR UPPER(DATE_FORMAT(dExpiryDate, '%d%b%Y')) = UPPER(p_sExpiryDate))
    AND (IFNULL(p_sOptionType, '') = '' OR sOptionType = p_sOptionType)
  ORDER BY nToken;
END//

-- Currencies; nStatus 1 is active.
CREATE TABLE tbl_Currencies (
  sCurrencyCode VARCHAR(10) NOT NULL PRIMARY KEY,
  sCurrencyName VARCHAR(100) NOT NULL,
  fRate DECIMAL(18,4) NOT NULL DEFAULT 1,
  nStatus INT NOT NULL DEFAULT 1
)//

CREATE PROCEDURE stp_GetCurrencyList(IN p_sCurrencyCode VARCHAR(10), IN p_sCurrencyName VARCHAR(100), IN p_sStatus VARCHAR(10))
BEGIN
  SELECT sCurrencyCode, sCurrencyName, fRate FROM tbl_Currencies
  WHERE (IFNULL(p_sCurrencyCode, '') = '' OR sCurrencyCode = p_sCurrencyCode)
    AND (IFNULL(p_sCurrencyName, '') = '' OR sCurrencyName = p_sCurrencyName)
    AND (IFNULL(p_sStatus, '') = '' OR nStatus = p_sStatus)
  ORDER BY sCurrencyCode;
END//

-- Facility templates (what a client may use) and the template of each client.
CREATE TABLE tbl_FacilityTemplates (
  sTemplateName VARCHAR(50) NOT NULL,
  sFacility VARCHAR(50) NOT NULL,
  sAllowed VARCHAR(10) NOT NULL DEFAULT 'ON',
  PRIMARY KEY (sTemplateName, sFacility)
)//

CREATE TABLE tbl_ClientFacilityTemplates (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sTemplateName VARCHAR(50) NOT NULL
)//

CREATE PROCEDURE stp_GetClientFacilityTemplateForSL(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT f.sTemplateName, f.sFacility, f.sAllowed FROM tbl_ClientFacilityTemplates c
  JOIN tbl_FacilityTemplates f ON f.sTemplateName = c.sTemplateName
  WHERE c.sUserId = p_sUserId ORDER BY f.sFacility;
END//

-- The scrips of an XML list (elements p_sPath, segment and token in the named attributes) as the
-- temporary table tmp_Scrips.
CREATE PROCEDURE stp_ParseScripXml(IN p_sXml TEXT, IN p_sPath VARCHAR(100), IN p_sSegmentAttribute VARCHAR(20), IN p_sTokenAttribute VARCHAR(20))
BEGIN
  DECLARE v_i INT DEFAULT 1;
  DECLARE v_nCount INT;
  DROP TEMPORARY TABLE IF EXISTS tmp_Scrips;
  CREATE TEMPORARY TABLE tmp_Scrips (nMarketSegmentId INT NOT NULL, nToken INT NOT NULL);
  SET v_nCount = IF(IFNULL(p_sXml, '') = '', 0, ExtractValue(p_sXml, CONCAT('count(', p_sPath, ')')));
  WHILE v_i <= v_nCount DO
    INSERT INTO tmp_Scrips VALUES (ExtractValue(p_sXml, CONCAT(p_sPath, '[', v_i, ']/@', p_sSegmentAttribute)),
                                   ExtractValue(p_sXml, CONCAT(p_sPath, '[', v_i, ']/@', p_sTokenAttribute)));
    SET v_i = v_i + 1;
  END WHILE;
END//

-- Daily price range (circuit limits) and lifetime high and low of a scrip, as the feed keeps them.
CREATE TABLE tbl_ScripPriceRanges (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  fDPRLow DECIMAL(18,2) NOT NULL,
  fDPRHigh DECIMAL(18,2) NOT NULL,
  fLifeTimeHigh DECIMAL(18,2) NOT NULL,
  fLifeTimeLow DECIMAL(18,2) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

-- The ranges of the scrips of a market-watch XML (<ScripDetails><Sequence SegmentId= Token=/>...).
CREATE PROCEDURE stp_GetDPRLifeTimeHighLow(IN p_sScripXml TEXT)
BEGIN
  CALL stp_ParseScripXml(p_sScripXml, '/ScripDetails/Sequence', 'SegmentId', 'Token');
  SELECT r.* FROM tbl_ScripPriceRanges r JOIN tmp_Scrips t ON t.nMarketSegmentId = r.nMarketSegmentId AND t.nToken = r.nToken
  ORDER BY r.nMarketSegmentId, r.nToken;
  DROP TEMPORARY TABLE tmp_Scrips;
END//

-- The previous session's high, low and close of each scrip, and the classic pivot levels from them.
CREATE TABLE tbl_PivotPoints (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  fHigh DECIMAL(18,2) NOT NULL,
  fLow DECIMAL(18,2) NOT NULL,
  fClose DECIMAL(18,2) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

CREATE VIEW vw_PivotPoints AS
  SELECT nMarketSegmentId, nToken, fHigh, fLow, fClose, ROUND(p, 2) AS fPivot,
         ROUND(2 * p - fLow, 2) AS fR1, ROUND(p + fHigh - fLow, 2) AS fR2, ROUND(fHigh + 2 * (p - fLow), 2) AS fR3,
         ROUND(2 * p - fHigh, 2) AS fS1, ROUND(p - fHigh + fLow, 2) AS fS2, ROUND(fLow - 2 * (fHigh - p), 2) AS fS3
  FROM (SELECT nMarketSegmentId, nToken, fHigh, fLow, fClose, (fHigh + fLow + fClose) / 3 AS p FROM tbl_PivotPoints) t//

CREATE PROCEDURE stp_GetPivotPointDataForSL()
BEGIN
  SELECT * FROM vw_PivotPoints ORDER BY nMarketSegmentId, nToken;
END//

-- The scrips of the XML (<Scrips><PivotPoint SegId= Token=/>...), the whole market when it lists none.
CREATE PROCEDURE stp_GetPivotPointDataForNetNet(IN p_sScripXml TEXT)
BEGIN
  DECLARE v_nCount INT;
  CALL stp_ParseScripXml(p_sScripXml, '/Scrips/PivotPoint', 'SegId', 'Token');
  SELECT COUNT(*) INTO v_nCount FROM tmp_Scrips;
  SELECT v.* FROM vw_PivotPoints v
  WHERE v_nCount = 0
     OR EXISTS (SELECT 1 FROM tmp_Scrips t WHERE t.nMarketSegmentId = v.nMarketSegmentId AND t.nToken = v.nToken)
  ORDER BY v.nMarketSegmentId, v.nToken;
  DROP TEMPORARY TABLE tmp_Scrips;
END//

CREATE PROCEDURE stp_GetPivotPointDataForScripForSL(IN p_nMarketSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT * FROM vw_PivotPoints WHERE nMarketSegmentId = p_nMarketSegmentId AND nToken = p_nToken;
END//

-- The contract columns of the chains.
CREATE VIEW vw_ChainScrips AS
  SELECT nToken, nMarketSegmentId, sSymbol, sSeries, sInstrumentName, UPPER(DATE_FORMAT(dExpiryDate, '%d%b%Y')) AS ExpiryDate, nStrikePrice,
         sOptionType, nRegularLot, nPriceTick, nPriceBdAttribute, sISIN AS sISINCode, nSPOS, sGlobalNormalFlag, nAssetToken, nPriceNum, nPriceDen,
         nAVMBuyMargin, nAVMSellMargin, nPrevClose, dExpiryDate
  FROM tbl_Scrips WHERE dExpiryDate IS NOT NULL//

-- The derivatives (segment p_nSegmentId) of the underlying scrip named p_sName (series p_sSeries
-- where given) of segment p_nUnderlyingSegmentId, of the p_nFromExpiry-th to p_nToExpiry-th nearest
-- expiries.
CREATE PROCEDURE stp_GetDerivativeChain(IN p_nSegmentId INT, IN p_nUnderlyingSegmentId INT, IN p_sName VARCHAR(50), IN p_sSeries VARCHAR(10),
  IN p_nFromExpiry SMALLINT, IN p_nToExpiry SMALLINT)
BEGIN
  SELECT c.* FROM (
    SELECT d.*, DENSE_RANK() OVER (ORDER BY d.dExpiryDate) AS nExpiryNo
    FROM vw_ChainScrips d JOIN tbl_Scrips u ON u.nToken = d.nAssetToken
    WHERE d.nMarketSegmentId = p_nSegmentId AND u.nMarketSegmentId = p_nUnderlyingSegmentId AND u.sSymbol = p_sName
      AND (IFNULL(p_sSeries, '') = '' OR u.sSeries = p_sSeries)) c
  WHERE c.nExpiryNo BETWEEN p_nFromExpiry AND p_nToExpiry
  ORDER BY c.dExpiryDate, c.sInstrumentName, c.nStrikePrice, c.sOptionType;
END//

-- The options on an underlying token of an expiry (and option type where given), of the
-- p_nNoOfStrikes lowest strikes from p_nLowStrike on; then the future of the same underlying and expiry.
CREATE PROCEDURE stp_GetOptionsChain(IN p_nSegmentId INT, IN p_sExpiry VARCHAR(20), IN p_sOptionType VARCHAR(2), IN p_nUnderlyingToken INT,
  IN p_nNoOfStrikes DOUBLE, IN p_nLowStrike DOUBLE)
BEGIN
  SELECT c.* FROM (
    SELECT o.*, DENSE_RANK() OVER (ORDER BY o.nStrikePrice) AS nStrikeNo FROM vw_ChainScrips o
    WHERE o.nMarketSegmentId = p_nSegmentId AND o.nAssetToken = p_nUnderlyingToken AND o.ExpiryDate = UPPER(p_sExpiry)
      AND o.sOptionType IN ('CE', 'PE') AND (IFNULL(p_sOptionType, '') = '' OR o.sOptionType = p_sOptionType)
      AND o.nStrikePrice >= p_nLowStrike) c
  WHERE c.nStrikeNo <= p_nNoOfStrikes
  ORDER BY c.nStrikePrice, c.sOptionType;
  SELECT nToken AS FutureToken FROM vw_ChainScrips
  WHERE nMarketSegmentId = p_nSegmentId AND nAssetToken = p_nUnderlyingToken AND ExpiryDate = UPPER(p_sExpiry) AND sOptionType = ''
  ORDER BY nToken LIMIT 1;
END//

-- The options (CE/PE) of a symbol in a segment, of a series where given.
CREATE PROCEDURE stp_GetOptionsScrip(IN p_sSymbol VARCHAR(50), IN p_nSegmentId INT, IN p_sSeries VARCHAR(10))
BEGIN
  SELECT nToken, nMarketSegmentId, sSymbol, sSeries, sInstrumentName, ExpiryDate, nStrikePrice, sOptionType, nAssetToken FROM vw_ChainScrips
  WHERE sSymbol = p_sSymbol AND nMarketSegmentId = p_nSegmentId AND sOptionType IN ('CE', 'PE')
    AND (IFNULL(p_sSeries, '') = '' OR sSeries = p_sSeries)
  ORDER BY dExpiryDate, nStrikePrice, sOptionType;
END//

-- Hotkey templates: named sets of menu keys of a user.
CREATE TABLE tbl_HotkeyTemplates (
  sUserId VARCHAR(50) NOT NULL,
  sTemplateName VARCHAR(100) NOT NULL,
  sMenuKeys VARCHAR(1000) NOT NULL DEFAULT '',
  PRIMARY KEY (sUserId, sTemplateName)
)//

CREATE PROCEDURE stp_GetHotkeyTemplate(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sTemplateName, sMenuKeys FROM tbl_HotkeyTemplates WHERE sUserId = p_sUserId ORDER BY sTemplateName;
END//

-- Mode A adds a template (refused when the user has one of that name), U updates one (refused when
-- there is none), D deletes one; every mode then answers the user's templates.
CREATE PROCEDURE stp_AddUpdateGetHotkeyTemplate(IN p_cMode CHAR(1), IN p_sUserId VARCHAR(50), IN p_sTemplateName VARCHAR(100), IN p_sMenuKeys VARCHAR(1000))
BEGIN
  DECLARE v_bExists TINYINT;
  SET v_bExists = EXISTS (SELECT 1 FROM tbl_HotkeyTemplates WHERE sUserId = p_sUserId AND sTemplateName = p_sTemplateName);
  IF p_cMode = 'A' THEN
    IF v_bExists THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A hotkey template of that name exists';
    END IF;
    INSERT INTO tbl_HotkeyTemplates VALUES (p_sUserId, p_sTemplateName, IFNULL(p_sMenuKeys, ''));
  ELSEIF p_cMode = 'U' THEN
    IF NOT v_bExists THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such hotkey template';
    END IF;
    UPDATE tbl_HotkeyTemplates SET sMenuKeys = IFNULL(p_sMenuKeys, '') WHERE sUserId = p_sUserId AND sTemplateName = p_sTemplateName;
  ELSEIF p_cMode = 'D' THEN
    DELETE FROM tbl_HotkeyTemplates WHERE sUserId = p_sUserId AND sTemplateName = p_sTemplateName;
  END IF;
  CALL stp_GetHotkeyTemplate(p_sUserId);
END//

CREATE PROCEDURE stp_HotkeyTemplate(IN p_cMode CHAR(1), IN p_sUserId VARCHAR(50), IN p_sTemplateName VARCHAR(100), IN p_sMenuKeys VARCHAR(1000))
BEGIN
  CALL stp_AddUpdateGetHotkeyTemplate(p_cMode, p_sUserId, p_sTemplateName, p_sMenuKeys);
END//

-- The risk server's figures (trading-manager stand-in): a user's margin of each periodicity, a client
-- account's limits of each segment and periodicity, and the segments of each periodicity.
CREATE TABLE tbl_RMSMargins (
  sUserId VARCHAR(50) NOT NULL,
  sUserCategory VARCHAR(20) NOT NULL DEFAULT '',
  nPeriodicity INT NOT NULL,
  sPeriodicity VARCHAR(20) NOT NULL,
  fOpeningBalance DECIMAL(18,2) NOT NULL DEFAULT 0,
  fMarginUtilized DECIMAL(18,2) NOT NULL DEFAULT 0,
  fAvailableMargin DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sUserId, nPeriodicity)
)//

CREATE TABLE tbl_RMSClientLimits (
  sAccountCode VARCHAR(50) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  Periodicity VARCHAR(20) NOT NULL,
  fLimit DECIMAL(18,2) NOT NULL DEFAULT 0,
  fUtilized DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sAccountCode, nMarketSegmentId, Periodicity)
)//

CREATE TABLE tbl_PeriodicityMarketMappings (
  nPeriodicity INT NOT NULL,
  sPeriodicity VARCHAR(20) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  PRIMARY KEY (nPeriodicity, nMarketSegmentId)
)//

CREATE PROCEDURE stp_RMS_MarginQueryAllPeriodicities(IN p_sUserId VARCHAR(50), IN p_sUserCategory VARCHAR(20))
BEGIN
  SELECT nPeriodicity, sPeriodicity, fOpeningBalance, fMarginUtilized, fAvailableMargin FROM tbl_RMSMargins
  WHERE sUserId = p_sUserId AND (IFNULL(p_sUserCategory, '') = '' OR sUserCategory = p_sUserCategory)
  ORDER BY nPeriodicity;
END//

-- A segment of 0 gives the limits of every segment.
CREATE PROCEDURE stp_GetRMSQSClientLimits(IN p_sAccountCode VARCHAR(50), IN p_nMarketSegmentId INT)
BEGIN
  SELECT nMarketSegmentId, Periodicity, fLimit, fUtilized FROM tbl_RMSClientLimits
  WHERE sAccountCode = p_sAccountCode AND (p_nMarketSegmentId = 0 OR nMarketSegmentId = p_nMarketSegmentId)
  ORDER BY nMarketSegmentId, Periodicity;
END//

CREATE PROCEDURE stp_GetPeriodicityMarketMappings()
BEGIN
  SELECT nPeriodicity, sPeriodicity, nMarketSegmentId FROM tbl_PeriodicityMarketMappings ORDER BY nPeriodicity, nMarketSegmentId;
END//

DELIMITER ;
