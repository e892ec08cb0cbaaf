-- WEBBL schema on MariaDB: the tables and stored procedures that WEBBL and its stand-ins call.
DELIMITER //

CREATE TABLE tbl_WAMenus (
  nMenuId INT NOT NULL PRIMARY KEY,
  sPlatform VARCHAR(10) NOT NULL,          -- WINRT or SL
  sTemplateId VARCHAR(20) NOT NULL DEFAULT '',
  nParentId INT NOT NULL DEFAULT 0,
  sMenuName VARCHAR(100) NOT NULL,
  sUrl VARCHAR(200) NOT NULL DEFAULT '',
  nSequence INT NOT NULL DEFAULT 0
)//

CREATE PROCEDURE stp_WAGetMenusForWinRT()
BEGIN
  SELECT nMenuId, nParentId, sMenuName, sUrl, nSequence FROM tbl_WAMenus
  WHERE sPlatform = 'WINRT' ORDER BY nSequence, nMenuId;
END//

CREATE PROCEDURE stp_WAGetMenusForSL(IN p_sTemplateId VARCHAR(20))
BEGIN
  SELECT nMenuId, nParentId, sMenuName, sUrl, nSequence FROM tbl_WAMenus
  WHERE sPlatform = 'SL' AND sTemplateId = IFNULL(p_sTemplateId, '') ORDER BY nSequence, nMenuId;
END//

-- Service-instruction templates: where a template's users trade.
CREATE TABLE tbl_SITemplates (
  sTemplateId VARCHAR(20) NOT NULL PRIMARY KEY,
  sOMIP VARCHAR(50) NOT NULL DEFAULT '',
  sOCInteractiveIP VARCHAR(50) NOT NULL DEFAULT '',
  nOCInteractivePort INT NOT NULL DEFAULT 0,
  nOCInteractivePort2 INT NOT NULL DEFAULT 0,
  sOCBroadcastIP VARCHAR(50) NOT NULL DEFAULT '',
  nOCBroadcastPort INT NOT NULL DEFAULT 0,
  nOCPolicyPort INT NOT NULL DEFAULT 0,
  nOCBcastPolicyPort INT NOT NULL DEFAULT 0,
  nOCInteractiveWSSPort INT NOT NULL DEFAULT 0,
  nOCBroadcastWSSPort INT NOT NULL DEFAULT 0,
  sSBSBinaryIP VARCHAR(50) NOT NULL DEFAULT '',
  nSBSBinaryPort INT NOT NULL DEFAULT 0,
  sMultiOC VARCHAR(10) NOT NULL DEFAULT 'OFF',
  sMDaaSURL VARCHAR(200) NOT NULL DEFAULT '',
  bMDaaSStatus TINYINT NOT NULL DEFAULT 0,
  sDPAutoHold VARCHAR(10) NOT NULL DEFAULT 'OFF',
  sOCMsmqPath VARCHAR(100) NOT NULL DEFAULT '',
  sRMSMsmqPath VARCHAR(100) NOT NULL DEFAULT 'rmsqueue',
  sPGMsmqPath VARCHAR(100) NOT NULL DEFAULT 'pgqueue',
  nOCType INT NOT NULL DEFAULT 0,
  sManagerVersion VARCHAR(20) NOT NULL DEFAULT ''
)//

CREATE PROCEDURE stp_GetSITemplates()
BEGIN
  SELECT sTemplateId, sOMIP, sOCMsmqPath, sRMSMsmqPath, sPGMsmqPath, nOCType, sDPAutoHold, sManagerVersion FROM tbl_SITemplates;
END//

-- Sessions opened by a login; bLive is 0 once logged out.
CREATE TABLE tbl_Sessions (
  sSessionId VARCHAR(64) NOT NULL PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sOCTransactionId VARCHAR(64) NOT NULL DEFAULT '',
  sProduct VARCHAR(30) NOT NULL DEFAULT '',
  bLive TINYINT NOT NULL DEFAULT 1,
  dCreated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  dLastAccess DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

-- nResponseCode: 0 live (and touched), 1 no such session, 2 session ended.
CREATE PROCEDURE stp_CheckAndUpdateSession(IN p_sSessionId VARCHAR(64), IN p_sProduct VARCHAR(30))
BEGIN
  DECLARE v_bLive TINYINT DEFAULT NULL;
  DECLARE v_sProduct VARCHAR(30) DEFAULT '';
  SELECT bLive, sProduct INTO v_bLive, v_sProduct FROM tbl_Sessions WHERE sSessionId = p_sSessionId;
  IF v_bLive = 1 THEN
    UPDATE tbl_Sessions SET dLastAccess = NOW(), sProduct = p_sProduct WHERE sSessionId = p_sSessionId;
  END IF;
  SELECT CASE WHEN v_bLive IS NULL THEN 1 WHEN v_bLive = 1 THEN 0 ELSE 2 END AS nResponseCode, v_sProduct AS sProduct;
END//

-- Code-to-text lookups of the trading helpers (SEGMENT, EXCHANGE, ORDERTYPE ...).
CREATE TABLE tbl_Lookups (
  sKind VARCHAR(20) NOT NULL,
  sCode VARCHAR(20) NOT NULL,
  sText VARCHAR(100) NOT NULL,
  PRIMARY KEY (sKind, sCode)
)//

CREATE PROCEDURE stp_GetLookups()
BEGIN
  SELECT sKind, sCode, sText FROM tbl_Lookups;
END//

-- The exchanges of the segments GetExchangeData lists, their validities, order types (2 and 4 the
-- market ones CommDataFetcher prices) and product types (the numbers of DataFetcher.PayoutAndPaymentGateway.cs's margin request).
INSERT INTO tbl_Lookups (sKind, sCode, sText) VALUES
  ('EXCHANGE', '1', 'NSE'), ('EXCHANGE', '2', 'NSE'), ('EXCHANGE', '3', 'BSE'), ('EXCHANGE', '4', 'BSE'), ('EXCHANGE', '5', 'MCX'), ('EXCHANGE', '7', 'NCDEX'),
  ('VALIDITY', '1', 'DAY'), ('VALIDITY', '2', 'IOC'), ('VALIDITY', '3', 'GTD'), ('VALIDITY', '4', 'GTC'), ('VALIDITY', '5', 'EOS'),
  ('VALIDITY', '6', 'EOSSES'), ('VALIDITY', '7', 'EOTODY'), ('VALIDITY', '8', 'EOSTLM'),
  ('ORDERTYPE', '1', 'RL'), ('ORDERTYPE', '2', 'RL MKT'), ('ORDERTYPE', '3', 'SL'), ('ORDERTYPE', '4', 'SL MKT'),
  ('PRODUCTTYPE', '1', 'MARGIN'), ('PRODUCTTYPE', '2', 'DELIVERY'), ('PRODUCTTYPE', '4', 'MP'), ('PRODUCTTYPE', '8', 'MTF'), ('PRODUCTTYPE', '64', 'PTST')//

-- The catalogue of report columns: id (as the reports name their columns) and display name.
CREATE TABLE tbl_NetNetColumns (
  sColumnId VARCHAR(50) NOT NULL PRIMARY KEY,
  sColumnName VARCHAR(100) NOT NULL
)//

CREATE PROCEDURE stp_GetNetNetColumns()
BEGIN
  SELECT sColumnId, sColumnName FROM tbl_NetNetColumns ORDER BY sColumnId;
END//

DELIMITER ;
