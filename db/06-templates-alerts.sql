-- Column templates, the scrip and index masters, memberships, market timings, bhav copies,
-- alerts (predefined conditions, add/modify/delete, logs) and filter-watch conditions.
DELIMITER //

-- The columns a template kind offers: id and name as the reports name them, cIsDefault '1'
-- for the columns a new template starts with.
CREATE TABLE tbl_TemplateColumns (
  nTemplateType INT NOT NULL,
  sColumnId VARCHAR(50) NOT NULL,
  sColumnName VARCHAR(100) NOT NULL,
  cIsDefault CHAR(1) NOT NULL DEFAULT '0',
  nSequence INT NOT NULL DEFAULT 0,
  PRIMARY KEY (nTemplateType, sColumnId)
)//

CREATE PROCEDURE stp_GetUserTemplateList(IN p_sUserCode VARCHAR(50))
BEGIN
  SELECT sTemplateName AS nTemplateName FROM tbl_UserTemplates WHERE sUserCode = p_sUserCode
  ORDER BY nTemplateType, sTemplateName;
END//

-- The user's template of a kind by name; with no name, the one marked default, else the first.
CREATE PROCEDURE stp_GetUserTemplateDetails(IN p_sUserCode VARCHAR(50), IN p_nTemplateType INT, IN p_sTemplateName VARCHAR(100))
BEGIN
  SELECT sTemplateName, cIsDefault, sMarket, sAssignedColumns, sSortColumnId, sColumnFreezeId FROM tbl_UserTemplates
  WHERE sUserCode = p_sUserCode AND nTemplateType = p_nTemplateType AND (IFNULL(p_sTemplateName, '') = '' OR sTemplateName = p_sTemplateName)
  ORDER BY cIsDefault = 'Y' DESC, sTemplateName LIMIT 1;
END//

CREATE PROCEDURE stp_GetTemplateColumns(IN p_nTemplateType INT)
BEGIN
  SELECT sColumnId, sColumnName, cIsDefault FROM tbl_TemplateColumns WHERE nTemplateType = p_nTemplateType ORDER BY nSequence, sColumnId;
END//

-- Saves (adds or replaces) a template; a default one takes the mark from the user's others of its kind.
CREATE PROCEDURE stp_SaveUserTemplate(IN p_sUserCode VARCHAR(50), IN p_nTemplateType INT, IN p_sTemplateName VARCHAR(100),
  IN p_sAssignedColumns VARCHAR(1000), IN p_sSortColumnId VARCHAR(50), IN p_sColumnFreezeId VARCHAR(50), IN p_sMarket VARCHAR(20), IN p_bIsDefault TINYINT)
BEGIN
  IF p_bIsDefault = 1 THEN
    UPDATE tbl_UserTemplates SET cIsDefault = 'N' WHERE sUserCode = p_sUserCode AND nTemplateType = p_nTemplateType;
  END IF;
  REPLACE INTO tbl_UserTemplates (sUserCode, nTemplateType, sTemplateName, cIsDefault, sMarket, sAssignedColumns, sSortColumnId, sColumnFreezeId)
  VALUES (p_sUserCode, p_nTemplateType, p_sTemplateName, IF(p_bIsDefault = 1, 'Y', 'N'), IFNULL(p_sMarket, ''), IFNULL(p_sAssignedColumns, ''),
    IFNULL(p_sSortColumnId, ''), IFNULL(p_sColumnFreezeId, ''));
  SELECT ROW_COUNT() AS nSaved;
END//

CREATE PROCEDURE stp_DeleteUserTemplate(IN p_sUserCode VARCHAR(50), IN p_sTemplateName VARCHAR(100))
BEGIN
  DELETE FROM tbl_UserTemplates WHERE sUserCode = p_sUserCode AND sTemplateName = p_sTemplateName;
  SELECT ROW_COUNT() AS nDeleted;
END//

-- Scrips of a segment whose symbol starts with p_sSymbol; an empty instrument or series matches all.
CREATE PROCEDURE stp_GetScripMaster(IN p_nSegmentId INT, IN p_sSymbol VARCHAR(50), IN p_sInstrumentName VARCHAR(20), IN p_sSeries VARCHAR(10))
BEGIN
  SELECT nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, sISIN FROM tbl_Scrips
  WHERE nMarketSegmentId = p_nSegmentId AND sSymbol LIKE CONCAT(IFNULL(p_sSymbol, ''), '%')
    AND (IFNULL(p_sInstrumentName, '') = '' OR sInstrumentName = p_sInstrumentName) AND (IFNULL(p_sSeries, '') = '' OR sSeries = p_sSeries)
  ORDER BY sSymbol, nToken;
END//

-- The indices each exchange broadcasts.
CREATE TABLE tbl_IndexScrips (
  sExchange VARCHAR(20) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

-- An empty filter matches all.
CREATE PROCEDURE stp_GetIndexScrips(IN p_sExchange VARCHAR(20), IN p_sSegmentId VARCHAR(10), IN p_sSymbol VARCHAR(50))
BEGIN
  SELECT sExchange, nMarketSegmentId, nToken, sSymbol FROM tbl_IndexScrips
  WHERE (IFNULL(p_sExchange, '') = '' OR sExchange = p_sExchange) AND (IFNULL(p_sSegmentId, '') = '' OR nMarketSegmentId = p_sSegmentId)
    AND (IFNULL(p_sSymbol, '') = '' OR sSymbol = p_sSymbol)
  ORDER BY sExchange, sSymbol;
END//

-- The broker's membership on each exchange segment.
CREATE TABLE tbl_Memberships (
  nMarketSegmentId INT NOT NULL PRIMARY KEY,
  sExchange VARCHAR(20) NOT NULL,
  sMemberCode VARCHAR(20) NOT NULL,
  sMemberType VARCHAR(20) NOT NULL DEFAULT ''
)//

CREATE PROCEDURE stp_GetMemberDetails()
BEGIN
  SELECT nMarketSegmentId, sExchange, sMemberCode, sMemberType FROM tbl_Memberships ORDER BY nMarketSegmentId;
END//

CREATE TABLE tbl_MarketTimings (
  nMarketSegmentId INT NOT NULL PRIMARY KEY,
  sExchange VARCHAR(20) NOT NULL,
  sOpenTime VARCHAR(8) NOT NULL,
  sCloseTime VARCHAR(8) NOT NULL
)//

CREATE PROCEDURE stp_GetMarketTimings()
BEGIN
  SELECT nMarketSegmentId, sExchange, sOpenTime, sCloseTime FROM tbl_MarketTimings ORDER BY nMarketSegmentId;
END//

-- A scrip's day figures as the exchange's bhav copy gives them.
CREATE TABLE tbl_BhavCopy (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  dTradeDate DATE NOT NULL,
  fOpen DECIMAL(18,4) NOT NULL,
  fHigh DECIMAL(18,4) NOT NULL,
  fLow DECIMAL(18,4) NOT NULL,
  fClose DECIMAL(18,4) NOT NULL,
  nVolume BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (nMarketSegmentId, nToken, dTradeDate)
)//

-- p_bToday 1: today's bhav copy of the scrip; 0: its latest earlier one.
CREATE PROCEDURE stp_GetBhavCopyData(IN p_nSegmentId INT, IN p_nToken INT, IN p_bToday TINYINT)
BEGIN
  SELECT nMarketSegmentId, nToken, dTradeDate, fOpen, fHigh, fLow, fClose, nVolume FROM tbl_BhavCopy
  WHERE nMarketSegmentId = p_nSegmentId AND nToken = p_nToken AND IF(p_bToday = 1, dTradeDate = CURDATE(), dTradeDate < CURDATE())
  ORDER BY dTradeDate DESC LIMIT 1;
END//

-- The conditions the alert engine knows: parameter, operator, parameter (24 is a value); the
-- texts of the parameters and operators (kept if another topic already gave them).
CREATE TABLE tbl_AlertPredefined (
  nPredefinedId INT NOT NULL PRIMARY KEY,
  bParam1 INT NOT NULL,
  bOperator INT NOT NULL,
  bParam2 INT NOT NULL,
  sCondition VARCHAR(200) NOT NULL
)//

INSERT INTO tbl_AlertPredefined VALUES
  (1001, 1, 1, 24, 'LTP greater than value'),
  (1002, 1, 2, 24, 'LTP less than value'),
  (1003, 1, 1, 2, 'LTP greater than open'),
  (3061, 0, 0, 0, 'Price up by {0} percent')//

INSERT IGNORE INTO tbl_Lookups (sKind, sCode, sText) VALUES
  ('ALERTPARAM', '1', 'LTP'), ('ALERTPARAM', '2', 'Open'), ('ALERTPARAM', '3', 'Volume'), ('ALERTPARAM', '24', 'Value'),
  ('OPERATOR', '1', '>'), ('OPERATOR', '2', '<'), ('OPERATOR', '3', '=')//

CREATE PROCEDURE stp_GetPreDefinedIds(IN p_bParam1 INT, IN p_bParam2 INT, IN p_bOperator INT)
BEGIN
  SELECT nPredefinedId FROM tbl_AlertPredefined WHERE bParam1 = p_bParam1 AND bParam2 = p_bParam2 AND bOperator = p_bOperator;
END//

CREATE PROCEDURE stp_GetAlertConditions()
BEGIN
  SELECT nPredefinedId, bParam1, bOperator, bParam2, sCondition FROM tbl_AlertPredefined ORDER BY nPredefinedId;
END//

CREATE PROCEDURE stp_GetAlertSign()
BEGIN
  SELECT sCode AS nOperator, sText AS sSign FROM tbl_Lookups WHERE sKind = 'OPERATOR' ORDER BY sCode;
END//

-- Adds an alert (p_nAlertNumber NULL: the next number); its query stamp is its number. Answers the number.
CREATE PROCEDURE stp_AddAlert(IN p_nAlertNumber INT, IN p_sUserCode VARCHAR(50), IN p_sUserId VARCHAR(50), IN p_nSegmentId INT, IN p_nToken INT,
  IN p_sInstrumentName VARCHAR(20), IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(10), IN p_nExpiryDate INT, IN p_nStrikePrice INT,
  IN p_sOptionType VARCHAR(5), IN p_nDecimals INT, IN p_bParam1 INT, IN p_bOperator INT, IN p_bParam2 INT, IN p_fVal1 DECIMAL(18,4),
  IN p_nGTC INT, IN p_nMessageBox INT, IN p_sRemarks VARCHAR(200), IN p_nPredefinedId INT)
BEGIN
  INSERT INTO tbl_Alerts (nAlertNumber, sUserCode, sUserId, nMarketSegmentId, nToken, pInstrumentName, pSymbol, pSeries, nExpiryDate, nStrikePrice,
    pOptionType, fDecimals, bParam1, bOperator, bParam2, fVal1, nGTC, nMessageBox, pRemarks, PredefinedId)
  VALUES (p_nAlertNumber, p_sUserCode, p_sUserId, p_nSegmentId, p_nToken, p_sInstrumentName, p_sSymbol, p_sSeries, p_nExpiryDate, p_nStrikePrice,
    p_sOptionType, p_nDecimals, p_bParam1, p_bOperator, p_bParam2, p_fVal1, p_nGTC, p_nMessageBox, p_sRemarks, p_nPredefinedId);
  SET p_nAlertNumber = IFNULL(p_nAlertNumber, LAST_INSERT_ID());
  UPDATE tbl_Alerts SET QueryStampId = p_nAlertNumber WHERE nAlertNumber = p_nAlertNumber;
  SELECT p_nAlertNumber AS nAlertNumber;
END//

-- Changes the condition of one of the user's alerts; an unknown alert number is an error.
CREATE PROCEDURE stp_UpdateAlert(IN p_sUserCode VARCHAR(50), IN p_nAlertNumber INT, IN p_bParam1 INT, IN p_bOperator INT, IN p_bParam2 INT,
  IN p_fVal1 DECIMAL(18,4), IN p_nGTC INT, IN p_nMessageBox INT, IN p_sRemarks VARCHAR(200), IN p_nPredefinedId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tbl_Alerts WHERE nAlertNumber = p_nAlertNumber AND sUserCode = p_sUserCode) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such alert';
  END IF;
  UPDATE tbl_Alerts SET bParam1 = p_bParam1, bOperator = p_bOperator, bParam2 = p_bParam2, fVal1 = p_fVal1, nGTC = p_nGTC,
    nMessageBox = p_nMessageBox, pRemarks = p_sRemarks, PredefinedId = p_nPredefinedId, nTriggered = 0, TriggeredTime = NULL
  WHERE nAlertNumber = p_nAlertNumber;
END//

-- Deletes one of the user's alerts; an unknown alert number is an error.
CREATE PROCEDURE stp_DeleteAlert(IN p_sUserCode VARCHAR(50), IN p_nAlertNumber INT)
BEGIN
  DELETE FROM tbl_Alerts WHERE nAlertNumber = p_nAlertNumber AND sUserCode = p_sUserCode;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such alert';
  END IF;
END//

-- Removes the user's alert of a query stamp and condition on a scrip; answers how many went.
CREATE PROCEDURE stp_RemoveNesperAlert(IN p_sUserCode VARCHAR(50), IN p_nQueryStampId INT, IN p_nPredefinedId INT, IN p_nSegmentId INT, IN p_nToken INT)
BEGIN
  DELETE FROM tbl_Alerts WHERE sUserCode = p_sUserCode AND QueryStampId = p_nQueryStampId AND PredefinedId = p_nPredefinedId
    AND nMarketSegmentId = p_nSegmentId AND nToken = p_nToken;
  SELECT ROW_COUNT() AS nRemoved;
END//

CREATE PROCEDURE stp_GetMaxAlertNo()
BEGIN
  SELECT IFNULL(MAX(nAlertNumber), 0) + 1 AS nAlertNumber FROM tbl_Alerts;
END//

-- The user's alerts (by user code, or by user id when the code is empty), on one scrip when p_nToken is not NULL.
CREATE PROCEDURE stp_GetAlertsData(IN p_sUserCode VARCHAR(50), IN p_sUserId VARCHAR(50), IN p_nSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT * FROM tbl_Alerts
  WHERE IF(IFNULL(p_sUserCode, '') = '', sUserId = p_sUserId, sUserCode = p_sUserCode)
    AND (p_nToken IS NULL OR (nMarketSegmentId = p_nSegmentId AND nToken = p_nToken))
  ORDER BY nAlertNumber;
END//

-- The alert engine's log of the user's alerts, as the new engine names its columns.
CREATE PROCEDURE stp_GetNesperAlertsLog(IN p_sUserCode VARCHAR(50))
BEGIN
  SELECT a.nAlertNumber, a.nMarketSegmentId AS MarketSegmentID, a.nToken AS Token, a.pInstrumentName AS InstrumentName, a.pSymbol AS Symbol,
    a.pSeries AS Series, a.nExpiryDate AS ExpDate, a.nStrikePrice AS StrikePrice, a.pOptionType AS OptionType, a.fDecimals AS Decimals,
    IFNULL(p.sCondition, '') AS `Condition`, IFNULL(CAST(a.TriggeredTime AS CHAR), '') AS `Triggered Time`, CAST(a.SetTime AS CHAR) AS `Set Time`,
    CAST(a.nGTC AS CHAR(10)) AS GTC, CAST('' AS CHAR(300)) AS `Scrip Description`, a.pRemarks AS Remarks, CAST('' AS CHAR(300)) AS `Alert Condition`,
    a.bParam1 AS Param1, a.bOperator AS Operator, a.bParam2 AS Param2, a.fVal1 AS Val1, a.PredefinedId
  FROM tbl_Alerts a LEFT JOIN tbl_AlertPredefined p ON p.nPredefinedId = a.PredefinedId
  WHERE a.sUserCode = p_sUserCode ORDER BY a.nAlertNumber;
END//

-- Filter watch: the properties a condition compares (a property is compared with those of its group) and the operators.
CREATE TABLE tbl_FWProperties (
  nPropertyId INT NOT NULL PRIMARY KEY,
  sPropertyName VARCHAR(100) NOT NULL,
  sGroup VARCHAR(20) NOT NULL
)//

CREATE TABLE tbl_FWOperators (
  nOperatorValue INT NOT NULL PRIMARY KEY,
  sOperatorName VARCHAR(20) NOT NULL
)//

INSERT INTO tbl_FWProperties VALUES (1, 'LTP', 'PRICE'), (2, 'Open', 'PRICE'), (3, 'High', 'PRICE'), (4, 'Low', 'PRICE'), (5, 'Volume', 'QTY'), (6, 'Avg Volume', 'QTY')//
INSERT INTO tbl_FWOperators VALUES (1, '>'), (2, '<'), (3, '=')//

-- A user's saved filter-watch conditions.
CREATE TABLE tbl_FWConditions (
  sUserId VARCHAR(50) NOT NULL,
  sConditionName VARCHAR(100) NOT NULL,
  sConditionInfo VARCHAR(2000) NOT NULL DEFAULT '',
  sConditionMode VARCHAR(20) NOT NULL DEFAULT '',
  PRIMARY KEY (sUserId, sConditionName)
)//

CREATE PROCEDURE stp_FWGetTargetProperties(IN p_nSourceCol INT)
BEGIN
  SELECT t.nPropertyId, t.sPropertyName FROM tbl_FWProperties t JOIN tbl_FWProperties s ON s.sGroup = t.sGroup
  WHERE s.nPropertyId = p_nSourceCol AND t.nPropertyId <> p_nSourceCol ORDER BY t.nPropertyId;
END//

CREATE PROCEDURE stp_FWGetAllProperties()
BEGIN
  SELECT nPropertyId, sPropertyName FROM tbl_FWProperties ORDER BY nPropertyId;
  SELECT nOperatorValue, sOperatorName FROM tbl_FWOperators ORDER BY nOperatorValue;
END//

CREATE PROCEDURE stp_FWGetConditions(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sConditionName, sConditionInfo, sConditionMode FROM tbl_FWConditions WHERE sUserId = p_sUserId ORDER BY sConditionName;
END//

-- Saves (adds or replaces) a condition; answers it.
CREATE PROCEDURE stp_FWSaveCondition(IN p_sUserId VARCHAR(50), IN p_sConditionName VARCHAR(100), IN p_sConditionInfo VARCHAR(2000), IN p_sConditionMode VARCHAR(20))
BEGIN
  REPLACE INTO tbl_FWConditions VALUES (p_sUserId, p_sConditionName, IFNULL(p_sConditionInfo, ''), IFNULL(p_sConditionMode, ''));
  SELECT sConditionName, sConditionInfo, sConditionMode FROM tbl_FWConditions WHERE sUserId = p_sUserId AND sConditionName = p_sConditionName;
END//

-- Deletes a condition; answers the user's remaining ones.
CREATE PROCEDURE stp_FWDeleteCondition(IN p_sUserId VARCHAR(50), IN p_sConditionName VARCHAR(100))
BEGIN
  DELETE FROM tbl_FWConditions WHERE sUserId = p_sUserId AND sConditionName = p_sConditionName;
  CALL stp_FWGetConditions(p_sUserId);
END//

DELIMITER ;
