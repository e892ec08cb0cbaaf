-- Equity SIP (EQSIPDataFetcher.cs): transaction types and frequencies offered, SIP orders and their
-- instalments, statuses, non-business days, the notice log, the eBuzz queues; the feed's market watch;
-- the session check of the other products; the scrip checks and look-ups of the order entry.
DELIMITER //

-- Transaction types of a SIP (1 investment, 2 withdrawal, in this order) and whether each is offered by default.
CREATE TABLE tbl_EQSIPTransactionTypes (
  nTransactionTypeId INT NOT NULL PRIMARY KEY,
  sTransactionType VARCHAR(30) NOT NULL,
  nDefault INT NOT NULL DEFAULT 1
)//

INSERT IGNORE INTO tbl_EQSIPTransactionTypes (nTransactionTypeId, sTransactionType, nDefault) VALUES (1, 'Investment', 1), (2, 'Withdrawal', 1)//

-- Frequencies of a SIP: 1 daily, 2 weekly, 3 fortnightly, 4 monthly.
CREATE TABLE tbl_EQSIPFrequencies (
  nFrequencyId INT NOT NULL PRIMARY KEY,
  sFrequencyName VARCHAR(30) NOT NULL
)//

INSERT IGNORE INTO tbl_EQSIPFrequencies (nFrequencyId, sFrequencyName) VALUES (1, 'Daily'), (2, 'Weekly'), (3, 'Fortnightly'), (4, 'Monthly')//

-- The choices of a frequency: days of the week (DAY), dates of the month (DATE), weeks of the month (WEEK).
CREATE TABLE tbl_EQSIPFrequencyDetails (
  nFrequencyId INT NOT NULL,
  sDetailType VARCHAR(10) NOT NULL,
  nDetailId INT NOT NULL,
  sDetailName VARCHAR(30) NOT NULL,
  PRIMARY KEY (nFrequencyId, sDetailType, nDetailId)
)//

INSERT IGNORE INTO tbl_EQSIPFrequencyDetails (nFrequencyId, sDetailType, nDetailId, sDetailName) VALUES
  (2, 'DAY', 1, 'Monday'), (2, 'DAY', 2, 'Tuesday'), (2, 'DAY', 3, 'Wednesday'), (2, 'DAY', 4, 'Thursday'), (2, 'DAY', 5, 'Friday'),
  (4, 'DAY', 1, 'Monday'), (4, 'DAY', 2, 'Tuesday'), (4, 'DAY', 3, 'Wednesday'), (4, 'DAY', 4, 'Thursday'), (4, 'DAY', 5, 'Friday'),
  (4, 'WEEK', 1, 'First'), (4, 'WEEK', 2, 'Second'), (4, 'WEEK', 3, 'Third'), (4, 'WEEK', 4, 'Fourth')//

INSERT IGNORE INTO tbl_EQSIPFrequencyDetails (nFrequencyId, sDetailType, nDetailId, sDetailName)
  WITH RECURSIVE d (n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM d WHERE n < 28)
  SELECT f.nFrequencyId, 'DATE', d.n, CAST(d.n AS CHAR) FROM d JOIN (SELECT 3 AS nFrequencyId UNION ALL SELECT 4) f
  WHERE f.nFrequencyId = 4 OR d.n <= 14//

-- Statuses of a SIP: 2 cancel and 3 pause (stop) are the changes that send a notice; 4 running is a resumed SIP.
CREATE TABLE tbl_EQSIPStatus (
  nStatusId INT NOT NULL PRIMARY KEY,
  sStatusName VARCHAR(30) NOT NULL
)//

INSERT IGNORE INTO tbl_EQSIPStatus (nStatusId, sStatusName) VALUES
  (1, 'Pending'), (2, 'Cancelled'), (3, 'Stopped'), (4, 'Running'), (5, 'CAA_Stopped'), (6, 'Initial')//

-- Asset types and the dates an order book can be filtered on (1 request date, 2 start date).
INSERT IGNORE INTO tbl_Lookups (sKind, sCode, sText) VALUES
  ('EQSIPASSET', '1', 'Equity'), ('EQSIPDATETYPE', '1', 'Request Date'), ('EQSIPDATETYPE', '2', 'Start Date')//

-- SIP orders. Prices (LTP, cap price) and values are kept *100; nMarketId is the mapped segment (1 NSE, 8 BSE, 512 MSE).
CREATE TABLE tbl_EQSIPOrders (
  nId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sSIPId VARCHAR(20) NOT NULL DEFAULT '',
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sBasketName VARCHAR(50) NOT NULL DEFAULT '',
  nAssetType INT NOT NULL DEFAULT 1,
  nTransactionType INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sSeries VARCHAR(10) NOT NULL DEFAULT '',
  nMarketId INT NOT NULL,
  nLTP DECIMAL(18,2) NOT NULL DEFAULT 0,
  nInvestedBy INT NOT NULL,
  nInvestedVal DECIMAL(18,2) NOT NULL,
  nCapPrice DECIMAL(18,2) NOT NULL DEFAULT 0,
  nWeightage DECIMAL(18,2) NOT NULL DEFAULT 0,
  nFrequencyId INT NOT NULL,
  nFrequencyDays INT NOT NULL DEFAULT 0,
  nFrequencyWeek INT NOT NULL DEFAULT 0,
  dtFrequencyStartDate DATE NULL,
  nNoOfInstallments INT NOT NULL,
  nStatus INT NOT NULL,
  dtInstallmentDate DATE NULL,
  nSpecificDate INT NOT NULL DEFAULT 0,
  nMonthlyOption INT NOT NULL DEFAULT 0,
  sLoginUserId VARCHAR(50) NOT NULL DEFAULT '',
  sModifiedBy VARCHAR(50) NOT NULL DEFAULT '',
  sIPAddress VARCHAR(50) NOT NULL DEFAULT '',
  sCreatedByProduct VARCHAR(30) NOT NULL DEFAULT '',
  sModifiedByProduct VARCHAR(30) NOT NULL DEFAULT '',
  sCAARemarks VARCHAR(200) NOT NULL DEFAULT '',
  sManagerIP VARCHAR(50) NOT NULL DEFAULT '',
  dtCreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  dtModifiedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (sSIPId),
  KEY (sUserId, sGroupId)
)//

-- Instalments of a SIP as the scheduler placed them; prices and amounts *100.
CREATE TABLE tbl_EQSIPOrderDetails (
  nOrderDetailsId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sSIPId VARCHAR(20) NOT NULL,
  nInstallmentNo INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sExchangeName VARCHAR(10) NOT NULL DEFAULT '',
  nOrderQty INT NOT NULL DEFAULT 0,
  nTradedQty INT NOT NULL DEFAULT 0,
  nOrderPrice DECIMAL(18,2) NOT NULL DEFAULT 0,
  nTradedPrice DECIMAL(18,2) NOT NULL DEFAULT 0,
  nAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
  dtTransactionDate DATETIME NULL,
  sRemarks VARCHAR(200) NOT NULL DEFAULT '',
  KEY (sSIPId)
)//

-- Days on which no instalment runs.
CREATE TABLE tbl_EQSIPNonBusinessDays (
  dtNonBusinessDate DATE NOT NULL PRIMARY KEY,
  sDescription VARCHAR(100) NOT NULL DEFAULT ''
)//

-- Notices sent for SIPs.
CREATE TABLE tbl_EQSIPMessageLog (
  nId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sSIPId VARCHAR(20) NOT NULL,
  dtMessageDateTime DATETIME NULL,
  sEbuzzMsg VARCHAR(1000) NOT NULL,
  sMsgType VARCHAR(100) NOT NULL DEFAULT ''
)//

-- The queue eBuzz sends each kind of notice to.
CREATE TABLE tbl_EbuzzQueues (
  sKind VARCHAR(30) NOT NULL PRIMARY KEY,
  sQueuePath VARCHAR(200) NOT NULL
)//

INSERT IGNORE INTO tbl_EbuzzQueues (sKind, sQueuePath) VALUES ('EQUITYSIP', '.\\private$\\ebuzzeqsip')//

-- The feed's market watch: prices in 1/nDecimalLocator rupees, by the segment id the feed keys (1 NSE, 8 BSE, 512 MSE).
CREATE TABLE tbl_MarketWatch (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL DEFAULT '',
  sSeries VARCHAR(10) NOT NULL DEFAULT '',
  nDecimalLocator INT NOT NULL DEFAULT 100,
  nLastTradedPrice BIGINT NOT NULL DEFAULT 0,
  nClosePrice BIGINT NOT NULL DEFAULT 0,
  nVolume BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

-- The market watch of the scrips of a market-watch XML (<ScripDetails><Sequence SegmentId= Token=/>...).
CREATE PROCEDURE stp_GetMWData(IN p_sScripXml TEXT)
BEGIN
  CALL stp_ParseScripXml(p_sScripXml, '/ScripDetails/Sequence', 'SegmentId', 'Token');
  SELECT m.nMarketSegmentId, m.nToken, m.sSymbol, m.sSeries, m.nDecimalLocator, m.nLastTradedPrice, m.nClosePrice, m.nVolume
  FROM tbl_MarketWatch m JOIN tmp_Scrips t ON t.nMarketSegmentId = m.nMarketSegmentId AND t.nToken = m.nToken
  ORDER BY m.nMarketSegmentId, m.nToken;
  DROP TEMPORARY TABLE tmp_Scrips;
END//

-- The session check of the other products: the number of live sessions of the user with this transaction id (touched).
CREATE PROCEDURE stp_CheckDietUserSession(IN p_sOCTransactionId VARCHAR(64), IN p_sProduct VARCHAR(30), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  UPDATE tbl_Sessions SET dLastAccess = NOW(), sProduct = p_sProduct
  WHERE sOCTransactionId = p_sOCTransactionId AND p_sOCTransactionId <> '' AND sUserId = p_sUserId AND sGroupId = p_sGroupId AND bLive = 1;
  SELECT COUNT(*) AS nSessions FROM tbl_Sessions
  WHERE sOCTransactionId = p_sOCTransactionId AND p_sOCTransactionId <> '' AND sUserId = p_sUserId AND sGroupId = p_sGroupId AND bLive = 1;
END//

-- The template of a user of another product.
CREATE PROCEDURE stp_WAEQSIPGetTemplateIdForOtherProducts(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sTemplateId FROM tbl_Users WHERE sUserId = p_sUserId ORDER BY sGroupId LIMIT 1;
END//

-- The transaction types (investment first, withdrawal second) and the frequencies.
CREATE PROCEDURE stp_WAEQSIPGetSettingDetails()
BEGIN
  SELECT nTransactionTypeId, sTransactionType, nDefault FROM tbl_EQSIPTransactionTypes ORDER BY nTransactionTypeId;
  SELECT nFrequencyId, sFrequencyName FROM tbl_EQSIPFrequencies ORDER BY nFrequencyId;
END//

-- The choices of a frequency.
CREATE PROCEDURE stp_WAEQSIPGetFrequencyDetails(IN p_nFrequencyId INT)
BEGIN
  SELECT nFrequencyId, sDetailType, nDetailId, sDetailName FROM tbl_EQSIPFrequencyDetails
  WHERE nFrequencyId = p_nFrequencyId ORDER BY sDetailType, nDetailId;
END//

-- A date as the client sends it (dd-MM-yyyy, dd/MM/yyyy or yyyy-MM-dd); NULL when it is none of these.
CREATE FUNCTION fn_EQSIPDate(p_sDate VARCHAR(30)) RETURNS DATE DETERMINISTIC
BEGIN
  RETURN CASE WHEN p_sDate REGEXP '^[0-9]{1,2}-[0-9]{1,2}-[0-9]{4}$' THEN STR_TO_DATE(p_sDate, '%d-%m-%Y')
              WHEN p_sDate REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}$' THEN STR_TO_DATE(p_sDate, '%d/%m/%Y')
              WHEN p_sDate REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}$' THEN STR_TO_DATE(p_sDate, '%Y-%m-%d') END;
END//

-- The non-business days.
CREATE PROCEDURE stp_WAEQSIPGetNonBusinessDays()
BEGIN
  SELECT dtNonBusinessDate, sDescription FROM tbl_EQSIPNonBusinessDays ORDER BY dtNonBusinessDate;
END//

-- The checks of an order entry that need data: a message, or '' when the order may be placed.
CREATE PROCEDURE stp_WAEQSIPValidateOrderEntry(IN p_nToken INT, IN p_nMarketSegmentId INT, IN p_sSeries VARCHAR(10), IN p_sSymbol VARCHAR(50),
  IN p_nTransactionType INT, IN p_sStartDate VARCHAR(30))
BEGIN
  SELECT CASE
    WHEN NOT EXISTS (SELECT 1 FROM tbl_EQSIPTransactionTypes WHERE nTransactionTypeId = p_nTransactionType) THEN 'Invalid transaction type'
    WHEN IFNULL(p_sStartDate, '') <> '' AND fn_EQSIPDate(p_sStartDate) IS NULL THEN 'Invalid start date'
    WHEN EXISTS (SELECT 1 FROM tbl_EQSIPNonBusinessDays WHERE dtNonBusinessDate = fn_EQSIPDate(p_sStartDate)) THEN 'Start date should not be a holiday'
    ELSE '' END AS sMessage;
END//

-- The first instalment date (yyyy-MM-dd) of a SIP: weekly on its day (1 Monday), fortnightly or monthly
-- (option 2) on its date, monthly option 1 on its day, else the start date; moved past non-business days.
-- '' when the start date is no date.
CREATE PROCEDURE stp_WAEQSIPInstallmentDate(IN p_sStartDate VARCHAR(30), IN p_sFrequencyType VARCHAR(5), IN p_nFrequencyDays INT,
  IN p_nSpecificDate INT, IN p_nMonthlyOption INT)
BEGIN
  DECLARE v_dDate DATE DEFAULT fn_EQSIPDate(p_sStartDate);
  IF v_dDate IS NOT NULL THEN
    IF (p_sFrequencyType = '2' OR (p_sFrequencyType = '4' AND p_nMonthlyOption = 1)) AND p_nFrequencyDays BETWEEN 1 AND 7 THEN
      SET v_dDate = DATE_ADD(v_dDate, INTERVAL MOD(p_nFrequencyDays - 1 - WEEKDAY(v_dDate) + 7, 7) DAY);
    ELSEIF p_sFrequencyType IN ('3', '4') AND p_nSpecificDate BETWEEN 1 AND 28 THEN
      SET v_dDate = IF(DAY(v_dDate) <= p_nSpecificDate, DATE_ADD(v_dDate, INTERVAL p_nSpecificDate - DAY(v_dDate) DAY),
                       DATE_ADD(DATE_ADD(v_dDate, INTERVAL p_nSpecificDate - DAY(v_dDate) DAY), INTERVAL 1 MONTH));
    END IF;
    WHILE EXISTS (SELECT 1 FROM tbl_EQSIPNonBusinessDays WHERE dtNonBusinessDate = v_dDate) DO
      SET v_dDate = DATE_ADD(v_dDate, INTERVAL 1 DAY);
    END WHILE;
  END IF;
  SELECT IFNULL(DATE_FORMAT(v_dDate, '%Y-%m-%d'), '') AS sInstallmentDate;
END//

-- Saves a SIP: a new one (empty SIP id, given an id EQ + number) or the changes of an existing one.
CREATE PROCEDURE stp_WAEQSIPInsertAndUpdateOrderDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sBasketName VARCHAR(50),
  IN p_nTransactionType INT, IN p_nToken INT, IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(10), IN p_nMarketId INT, IN p_nLTP DECIMAL(18,2),
  IN p_nInvestedBy INT, IN p_nInvestedVal DECIMAL(18,2), IN p_nCapPrice DECIMAL(18,2), IN p_nWeightage DECIMAL(18,2),
  IN p_nFrequencyId INT, IN p_nFrequencyDays INT, IN p_nFrequencyWeek INT, IN p_sStartDate VARCHAR(30),
  IN p_nNoOfInstallments INT, IN p_nStatus INT, IN p_sInstallmentDate VARCHAR(30), IN p_nSpecificDate INT,
  IN p_nMonthlyOption INT, IN p_sLoginUserId VARCHAR(50), IN p_sSIPId VARCHAR(20), IN p_sIPAddress VARCHAR(50),
  IN p_sCreatedByProduct VARCHAR(30), IN p_sModifiedByProduct VARCHAR(30))
BEGIN
  IF IFNULL(p_sSIPId, '') = '' THEN
    INSERT INTO tbl_EQSIPOrders (sUserId, sGroupId, sBasketName, nTransactionType, nToken, sSymbol, sSeries, nMarketId, nLTP,
      nInvestedBy, nInvestedVal, nCapPrice, nWeightage, nFrequencyId, nFrequencyDays, nFrequencyWeek, dtFrequencyStartDate,
      nNoOfInstallments, nStatus, dtInstallmentDate, nSpecificDate, nMonthlyOption, sLoginUserId, sModifiedBy, sIPAddress,
      sCreatedByProduct, sModifiedByProduct)
    VALUES (p_sUserId, p_sGroupId, p_sBasketName, p_nTransactionType, p_nToken, p_sSymbol, p_sSeries, p_nMarketId, p_nLTP,
      p_nInvestedBy, p_nInvestedVal, p_nCapPrice, p_nWeightage, p_nFrequencyId, p_nFrequencyDays, p_nFrequencyWeek, fn_EQSIPDate(p_sStartDate),
      p_nNoOfInstallments, p_nStatus, IFNULL(fn_EQSIPDate(p_sInstallmentDate), fn_EQSIPDate(p_sStartDate)), p_nSpecificDate, p_nMonthlyOption,
      p_sLoginUserId, p_sLoginUserId, p_sIPAddress, p_sCreatedByProduct, p_sModifiedByProduct);
    UPDATE tbl_EQSIPOrders SET sSIPId = CONCAT('EQ', LPAD(nId, 8, '0')) WHERE nId = LAST_INSERT_ID();
  ELSE
    UPDATE tbl_EQSIPOrders SET sBasketName = p_sBasketName, nTransactionType = p_nTransactionType, nToken = p_nToken, sSymbol = p_sSymbol,
      sSeries = p_sSeries, nMarketId = p_nMarketId, nLTP = p_nLTP, nInvestedBy = p_nInvestedBy, nInvestedVal = p_nInvestedVal,
      nCapPrice = p_nCapPrice, nWeightage = p_nWeightage, nFrequencyId = p_nFrequencyId, nFrequencyDays = p_nFrequencyDays,
      nFrequencyWeek = p_nFrequencyWeek, dtFrequencyStartDate = fn_EQSIPDate(p_sStartDate), nNoOfInstallments = p_nNoOfInstallments,
      nStatus = p_nStatus, dtInstallmentDate = IFNULL(fn_EQSIPDate(p_sInstallmentDate), fn_EQSIPDate(p_sStartDate)),
      nSpecificDate = p_nSpecificDate, nMonthlyOption = p_nMonthlyOption, sModifiedBy = p_sLoginUserId, sIPAddress = p_sIPAddress,
      sModifiedByProduct = p_sModifiedByProduct, dtModifiedDate = NOW()
    WHERE sSIPId = p_sSIPId AND sUserId = p_sUserId AND sGroupId = p_sGroupId;
  END IF;
END//

-- The filters of the order book: asset types, statuses, transaction types, date types.
CREATE PROCEDURE stp_WAEQSIPGetSystematicOrderBookFilters()
BEGIN
  SELECT CAST(sCode AS SIGNED) AS nAssetTypeId, sText AS sAssetType FROM tbl_Lookups WHERE sKind = 'EQSIPASSET' ORDER BY 1;
  SELECT nStatusId, sStatusName FROM tbl_EQSIPStatus ORDER BY nStatusId;
  SELECT nTransactionTypeId, sTransactionType FROM tbl_EQSIPTransactionTypes ORDER BY nTransactionTypeId;
  SELECT CAST(sCode AS SIGNED) AS nDateTypeId, sText AS sDateType FROM tbl_Lookups WHERE sKind = 'EQSIPDATETYPE' ORDER BY 1;
END//

-- The SIPs of a user, with what their instalments have invested and bought. 0 (or '') in a filter takes all;
-- the dates (from, to) filter the request date, or the start date for date type 2.
CREATE PROCEDURE stp_WAEQSIPGetSystematicOrderBook(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nAssetType INT, IN p_sStatus VARCHAR(10),
  IN p_nTransactionType INT, IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_sDateType VARCHAR(5))
BEGIN
  SELECT o.sSIPId, o.sBasketName, o.sSymbol, st.sStatusName, tt.sTransactionType, IFNULL(a.sText, '') AS sAssetType,
         CASE o.nInvestedBy WHEN 1 THEN 'Quantity' WHEN 2 THEN 'Value' ELSE 'Weightage' END AS sInvestmentType,
         f.sFrequencyName,
         CASE o.nFrequencyId WHEN 1 THEN 'Every business day'
           WHEN 2 THEN CONCAT('Every ', ELT(o.nFrequencyDays, 'Monday', 'Tuesday', 'Wednesday', 'Thursday', 'Friday', 'Saturday', 'Sunday'))
           ELSE IF(o.nMonthlyOption = 1, CONCAT('Week ', o.nFrequencyWeek, ' ', ELT(o.nFrequencyDays, 'Monday', 'Tuesday', 'Wednesday', 'Thursday', 'Friday', 'Saturday', 'Sunday')),
                   CONCAT('Date ', o.nSpecificDate)) END AS sFrequencyDetails,
         o.nNoOfInstallments, DATE_FORMAT(o.dtCreatedDate, '%d-%m-%Y %H:%i:%s') AS dtCreatedDate,
         DATE_FORMAT(o.dtFrequencyStartDate, '%d-%m-%Y') AS dtFrequencyStartDate, DATE_FORMAT(o.dtInstallmentDate, '%d-%m-%Y') AS dtInstallmentDate,
         o.sModifiedBy, IFNULL(SUM(d.nAmount), 0) AS nInvestmentValue, IFNULL(SUM(d.nTradedQty), 0) AS nQuantityTraded,
         o.sCreatedByProduct, o.sModifiedByProduct, o.nInvestedVal, o.sCAARemarks, o.nLTP, o.nCapPrice,
         o.nToken, o.nMarketId, o.sManagerIP, o.sLoginUserId, o.sGroupId AS sLoginGroupId
  FROM tbl_EQSIPOrders o
  JOIN tbl_EQSIPStatus st ON st.nStatusId = o.nStatus
  JOIN tbl_EQSIPTransactionTypes tt ON tt.nTransactionTypeId = o.nTransactionType
  JOIN tbl_EQSIPFrequencies f ON f.nFrequencyId = o.nFrequencyId
  LEFT JOIN tbl_Lookups a ON a.sKind = 'EQSIPASSET' AND a.sCode = CAST(o.nAssetType AS CHAR)
  LEFT JOIN tbl_EQSIPOrderDetails d ON d.sSIPId = o.sSIPId
  WHERE o.sUserId = p_sUserId AND o.sGroupId = p_sGroupId
    AND (IFNULL(p_nAssetType, 0) = 0 OR o.nAssetType = p_nAssetType)
    AND (IFNULL(p_sStatus, '') IN ('', '0') OR o.nStatus = p_sStatus + 0)
    AND (IFNULL(p_nTransactionType, 0) = 0 OR o.nTransactionType = p_nTransactionType)
    AND (fn_EQSIPDate(p_sFromDate) IS NULL OR IF(p_sDateType = '2', o.dtFrequencyStartDate, DATE(o.dtCreatedDate)) >= fn_EQSIPDate(p_sFromDate))
    AND (fn_EQSIPDate(p_sToDate) IS NULL OR IF(p_sDateType = '2', o.dtFrequencyStartDate, DATE(o.dtCreatedDate)) <= fn_EQSIPDate(p_sToDate))
  GROUP BY o.nId
  ORDER BY o.nId DESC;
END//

-- Refuses (SIGNAL) a SIP that is not the user's: the user must be its owner, or the login that placed it for
-- another product's client.
CREATE PROCEDURE stp_WAEQSIPCheckOwner(IN p_sSIPId VARCHAR(20), IN p_sUserId VARCHAR(50))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tbl_EQSIPOrders WHERE sSIPId = p_sSIPId AND (sUserId = p_sUserId OR sLoginUserId = p_sUserId)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such SIP of this user';
  END IF;
END//

-- Changes the status of a SIP (2 cancel, 3 pause, 4 resume) of the user given: its owner, or the login that
-- placed it for another product's client; another user's SIP is refused and stays as it is.
CREATE PROCEDURE stp_WAEQSIPInsertAndUpdateOrderStatus(IN p_sSIPId VARCHAR(20), IN p_nStatus INT, IN p_sUserId VARCHAR(50))
BEGIN
  CALL stp_WAEQSIPCheckOwner(p_sSIPId, p_sUserId);
  UPDATE tbl_EQSIPOrders SET nStatus = p_nStatus, sModifiedBy = p_sUserId, dtModifiedDate = NOW() WHERE sSIPId = p_sSIPId;
END//

-- A SIP of the user given (its owner, or the login that placed it) and its instalments (all, or the one of
-- p_nOrderDetailsId unless 0); another user's SIP is refused.
CREATE PROCEDURE stp_WAEQSIPGetSystematicDetailedOrderBook(IN p_sSIPId VARCHAR(20), IN p_nOrderDetailsId INT, IN p_sUserId VARCHAR(50))
BEGIN
  CALL stp_WAEQSIPCheckOwner(p_sSIPId, p_sUserId);
  SELECT o.sSIPId, o.sBasketName, tt.sTransactionType, f.sFrequencyName, o.nNoOfInstallments
  FROM tbl_EQSIPOrders o
  JOIN tbl_EQSIPTransactionTypes tt ON tt.nTransactionTypeId = o.nTransactionType
  JOIN tbl_EQSIPFrequencies f ON f.nFrequencyId = o.nFrequencyId
  WHERE o.sSIPId = p_sSIPId;
  SELECT nOrderDetailsId, nInstallmentNo, sSymbol, sExchangeName, nOrderQty, nTradedQty, nOrderPrice, nTradedPrice, nAmount,
         DATE_FORMAT(dtTransactionDate, '%d-%m-%Y %H:%i:%s') AS dtTransactionDate, sRemarks
  FROM tbl_EQSIPOrderDetails
  WHERE sSIPId = p_sSIPId AND (IFNULL(p_nOrderDetailsId, 0) = 0 OR nOrderDetailsId = p_nOrderDetailsId)
  ORDER BY nInstallmentNo;
END//

-- What a SIP asked for (and, for an instalment id, what that instalment ordered): nInvestedBy is the quantity
-- or value (*100), nInvestedBy1 whether it is a quantity (1) or a value (2). Only for the SIP's owner or the login
-- that placed it.
CREATE PROCEDURE stp_WAEQSIPGetSIPRequestDetails(IN p_sSIPId VARCHAR(20), IN p_sOrderDetailsId VARCHAR(20), IN p_sUserId VARCHAR(50))
BEGIN
  CALL stp_WAEQSIPCheckOwner(p_sSIPId, p_sUserId);
  SELECT o.sSIPId, o.sBasketName, o.sSymbol, o.sSeries, o.nToken, o.nMarketId, tt.sTransactionType, o.nLTP, o.nCapPrice,
         o.nInvestedVal AS nInvestedBy, o.nInvestedBy AS nInvestedBy1, f.sFrequencyName, o.nNoOfInstallments,
         DATE_FORMAT(o.dtFrequencyStartDate, '%d-%m-%Y') AS dtFrequencyStartDate, st.sStatusName,
         d.nInstallmentNo, d.nOrderQty, d.nTradedQty
  FROM tbl_EQSIPOrders o
  JOIN tbl_EQSIPStatus st ON st.nStatusId = o.nStatus
  JOIN tbl_EQSIPTransactionTypes tt ON tt.nTransactionTypeId = o.nTransactionType
  JOIN tbl_EQSIPFrequencies f ON f.nFrequencyId = o.nFrequencyId
  LEFT JOIN tbl_EQSIPOrderDetails d ON d.sSIPId = o.sSIPId AND d.nOrderDetailsId = p_sOrderDetailsId
  WHERE o.sSIPId = p_sSIPId;
END//

-- Logs the notices of an XML list (<EQSIPList><SIP sSIPId= dtMessageDateTime= sEbuzzMsg= sMsgType=/>...).
CREATE PROCEDURE stp_WAEQSIPMessageLog(IN p_sXml TEXT)
BEGIN
  DECLARE v_i INT DEFAULT 1;
  DECLARE v_nCount INT DEFAULT IF(IFNULL(p_sXml, '') = '', 0, ExtractValue(p_sXml, 'count(/EQSIPList/SIP)'));
  WHILE v_i <= v_nCount DO
    INSERT INTO tbl_EQSIPMessageLog (sSIPId, dtMessageDateTime, sEbuzzMsg, sMsgType)
    VALUES (ExtractValue(p_sXml, CONCAT('/EQSIPList/SIP[', v_i, ']/@sSIPId')),
            STR_TO_DATE(ExtractValue(p_sXml, CONCAT('/EQSIPList/SIP[', v_i, ']/@dtMessageDateTime')), '%Y-%m-%d %H:%i:%s'),
            ExtractValue(p_sXml, CONCAT('/EQSIPList/SIP[', v_i, ']/@sEbuzzMsg')),
            ExtractValue(p_sXml, CONCAT('/EQSIPList/SIP[', v_i, ']/@sMsgType')));
    SET v_i = v_i + 1;
  END WHILE;
END//

-- The queue of a kind of eBuzz notice.
CREATE PROCEDURE stp_GetEbuzzQueuePath(IN p_sKind VARCHAR(30))
BEGIN
  SELECT sQueuePath FROM tbl_EbuzzQueues WHERE sKind = p_sKind;
END//

-- 1 when the scrip (segment as the SIP keeps it: 1 NSE, 8 BSE, 512 MSE; token; symbol) is in the scrip master, else 0.
CREATE PROCEDURE stp_IsValidScrip(IN p_sSegmentId VARCHAR(20), IN p_sToken VARCHAR(20), IN p_sSymbol VARCHAR(50))
BEGIN
  SELECT COUNT(*) > 0 AS bValid FROM tbl_Scrips
  WHERE nMarketSegmentId = CASE p_sSegmentId WHEN '8' THEN 3 WHEN '512' THEN 15 ELSE p_sSegmentId + 0 END
    AND nToken = p_sToken + 0 AND UPPER(sSymbol) = p_sSymbol;
END//

-- The scrips of an exchange segment (NSEEQ, BSEEQ, MSEEQ or a segment id) whose symbol starts with p_sSymbol,
-- of the instrument (scrip type) and series unless empty.
CREATE PROCEDURE stp_GetScripSymbolsForEQSIP(IN p_sMktSegId VARCHAR(20), IN p_sScripType VARCHAR(20), IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(10))
BEGIN
  SELECT nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName FROM tbl_Scrips
  WHERE nMarketSegmentId = CASE p_sMktSegId WHEN 'NSEEQ' THEN 1 WHEN 'BSEEQ' THEN 3 WHEN 'MSEEQ' THEN 15 ELSE p_sMktSegId + 0 END
    AND sSymbol LIKE CONCAT(IFNULL(p_sSymbol, ''), '%')
    AND (IFNULL(p_sScripType, '') = '' OR sInstrumentName = p_sScripType)
    AND (IFNULL(p_sSeries, '') = '' OR sSeries = p_sSeries)
  ORDER BY sSymbol, nToken;
END//

DELIMITER ;
