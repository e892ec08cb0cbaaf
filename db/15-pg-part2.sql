-- Payment gateway, part 2 (PGDataFetcher.ManagerAndBankLists.cs, PGDataFetcher.BankAccountsAndBalances.cs, PGDataFetcher.HoldReleaseAndPriorities.cs, PGDataFetcher.UserLimit.cs): the client's registered bank
-- accounts and bank template, gateways, the banks' link status and error texts, balance enquiries over
-- the BOB/AXIS link, releases, one-time codes of holds, priority settings and bank deposits.
DELIMITER //

-- The bank accounts a client registered with the web administration (nProductCode 0: for every product);
-- bDefault marks the client's default bank.
CREATE TABLE tbl_UserBankAccounts (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  sAccountNo VARCHAR(30) NOT NULL,
  sCustomerId VARCHAR(30) NOT NULL DEFAULT '',
  nProductCode INT NOT NULL DEFAULT 0,
  bDefault TINYINT NOT NULL DEFAULT 0,
  PRIMARY KEY (sUserId, sGroupId, sBankId, sAccountNo)
)//

-- The banks a client may use, as a comma list of quoted bank ids ('HDFC','ICICI').
CREATE TABLE tbl_UserBankTemplates (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sBankList VARCHAR(500) NOT NULL,
  PRIMARY KEY (sUserId, sGroupId)
)//

-- Error texts of the banks' link (-1 link down) and of the trading manager (-2 not running).
CREATE TABLE tbl_PGBankErrorCodes (
  sErrorCode VARCHAR(10) NOT NULL PRIMARY KEY,
  sErrorDesc VARCHAR(200) NOT NULL,
  nMessageMode INT NOT NULL DEFAULT 1
)//

INSERT IGNORE INTO tbl_PGBankErrorCodes (sErrorCode, sErrorDesc, nMessageMode) VALUES
  ('-1', 'The bank is not reachable at the moment. Please try later.', 1),
  ('-2', 'NetNet Service is not running. Please contact administrator', 1)//

-- Requests sent to a bank over its link, and the bank's answer (balances in paise).
CREATE TABLE tbl_PGBankRequests (
  nRequestId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sBankId VARCHAR(20) NOT NULL,
  sTxnReference VARCHAR(30) NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nRequestType INT NOT NULL,
  bResponseRecd TINYINT NOT NULL DEFAULT 0,
  nLedgerBalance BIGINT NOT NULL DEFAULT 0,
  nAvailBalance BIGINT NOT NULL DEFAULT 0,
  nBlockedAmt BIGINT NOT NULL DEFAULT 0,
  dtCreated DATETIME NOT NULL,
  KEY (sBankId, sTxnReference)
)//

-- Releases of held funds a client asked for (uploaded to the bank), by product code (1 client account, 2 MF, 3 IPO).
CREATE TABLE tbl_PGReleaseRequests (
  nReleaseId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sClientId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  sProductCode VARCHAR(5) NOT NULL DEFAULT '1',
  nAmount DECIMAL(18,2) NOT NULL,
  dtRelease DATETIME NOT NULL
)//

-- One-time codes a client was sent to confirm a hold, and the failed attempts.
CREATE TABLE tbl_PGOTAC (
  sClientId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  dtGenerated DATETIME NOT NULL,
  nFailures INT NOT NULL DEFAULT 0,
  PRIMARY KEY (sClientId, sGroupId)
)//

-- Deposits a bank reported for a client (the transaction the manager is asked to credit): sFlag N while
-- being sent, F when it failed.
CREATE TABLE tbl_PGBankDeposits (
  sTransactionRefNo VARCHAR(50) NOT NULL PRIMARY KEY,
  sFlag VARCHAR(5) NOT NULL,
  dtUpdated DATETIME NOT NULL
)//

-- The client's banks for a product (the web administration's): member (user), client (group), product.
CREATE PROCEDURE stp_WAGetUserBankDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sReserved1 VARCHAR(20), IN p_sReserved2 VARCHAR(20),
  IN p_sProductId VARCHAR(20))
BEGIN
  SELECT DISTINCT u.sBankId, u.sBankName FROM tbl_UserBanks u
  WHERE u.sUserId = p_sUserId AND u.sGroupId = p_sGroupId
    AND (IFNULL(p_sProductId, '') IN ('', '0') OR NOT EXISTS (SELECT 1 FROM tbl_UserBankAccounts a WHERE a.sUserId = u.sUserId AND a.sGroupId = u.sGroupId AND a.sBankId = u.sBankId)
         OR EXISTS (SELECT 1 FROM tbl_UserBankAccounts a WHERE a.sUserId = u.sUserId AND a.sGroupId = u.sGroupId AND a.sBankId = u.sBankId AND a.nProductCode IN (0, p_sProductId)))
  ORDER BY u.sBankId;
END//

-- The client's default bank account for a product.
CREATE PROCEDURE stp_GetDefaultBankDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nProductCode INT)
BEGIN
  SELECT sBankId, sAccountNo, sCustomerId FROM tbl_UserBankAccounts
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND bDefault = 1 AND nProductCode IN (0, p_nProductCode)
  ORDER BY nProductCode DESC LIMIT 1;
END//

CREATE PROCEDURE stp_WAGetUserBankTemplate(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT sBankList FROM tbl_UserBankTemplates WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END//

-- The client's accounts at a bank, with the product each serves.
CREATE PROCEDURE stp_GetUserBankDetailsForPG(IN p_sUserId VARCHAR(50), IN p_sBankId VARCHAR(20), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT sAccountNo, sCustomerId, CAST(nProductCode AS CHAR) AS nProductCode FROM tbl_UserBankAccounts
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sBankId = p_sBankId ORDER BY sAccountNo;
END//

-- The UPI gateways mapped to products.
CREATE PROCEDURE stp_PGGetUPIGateway()
BEGIN
  SELECT IF(b.sMasterBankId = '', b.sBankId, b.sMasterBankId) AS sMasterBankId, b.sBankId, pb.sAggregatorBankId, pb.sMerchantId, pb.nBlockThirdParty,
         pb.nGroupId, IF(pb.sMappedBankName = '', b.sBankName, pb.sMappedBankName) AS sMappedBankName, CAST(pb.nProductId AS CHAR) AS sProductId
  FROM tbl_PGProductBanks pb JOIN tbl_PGBanks b ON b.sBankId = pb.sBankId AND b.bActive = 1
  WHERE pb.sGatewayType = 'UPI' ORDER BY pb.nProductId, b.sBankId;
END//

-- The debit-card gateways of a product.
CREATE PROCEDURE stp_PGGetMasterDebitCardGateway(IN p_sProductId VARCHAR(20))
BEGIN
  SELECT IF(b.sMasterBankId = '', b.sBankId, b.sMasterBankId) AS sMasterBankId, b.sBankId, pb.sAggregatorBankId, pb.sMerchantId, pb.nBlockThirdParty,
         pb.nGroupId, IF(pb.sMappedBankName = '', b.sBankName, pb.sMappedBankName) AS sMappedBankName
  FROM tbl_PGProductBanks pb JOIN tbl_PGBanks b ON b.sBankId = pb.sBankId AND b.bActive = 1
  WHERE pb.sGatewayType = 'DC' AND CAST(pb.nProductId AS CHAR) = p_sProductId ORDER BY b.sBankId;
END//

CREATE PROCEDURE stp_PGGetS2SBankDetails()
BEGIN
  SELECT sBankId, sS2S FROM tbl_PGBanks WHERE bActive = 1 AND sS2S <> '' ORDER BY sBankId;
END//

CREATE PROCEDURE stp_GetActiveBankDetails(IN p_sBankId VARCHAR(20))
BEGIN
  SELECT sBankId, sBankName, sBankURL FROM tbl_PGBanks WHERE sBankId = p_sBankId AND bActive = 1;
END//

CREATE PROCEDURE stp_GetPGBankBrokerCode(IN p_sBankId VARCHAR(20))
BEGIN
  SELECT sBrokerCode FROM tbl_PGBanks WHERE sBankId = p_sBankId AND sBrokerCode <> '';
END//

-- Whether the bank's link is up; the error text when it is not.
CREATE PROCEDURE stp_PGBOBCheckTCPConnection(IN p_sBankId VARCHAR(20))
BEGIN
  SELECT IFNULL(b.bLinkUp, 0) = 1 AS bStatus, IF(IFNULL(b.bLinkUp, 0) = 1, '', e.sErrorDesc) AS sErrorDesc, e.nMessageMode
  FROM tbl_PGBankErrorCodes e LEFT JOIN tbl_PGBanks b ON b.sBankId = p_sBankId
  WHERE e.sErrorCode = '-1';
END//

CREATE PROCEDURE stp_PGBOBGetErrorCodeDetails(IN p_sErrorCode VARCHAR(10))
BEGIN
  SELECT sErrorDesc, nMessageMode FROM tbl_PGBankErrorCodes WHERE sErrorCode = p_sErrorCode;
END//

CREATE PROCEDURE stp_PGInsertBankRequest(IN p_sBankId VARCHAR(20), IN p_sTxnReference VARCHAR(30), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20),
  IN p_nRequestType INT)
BEGIN
  INSERT INTO tbl_PGBankRequests (sBankId, sTxnReference, sUserId, sGroupId, nRequestType, dtCreated)
  VALUES (p_sBankId, p_sTxnReference, p_sUserId, p_sGroupId, p_nRequestType, NOW());
END//

-- The bank's side of a balance enquiry on its link: the client's accounts at the bank (paise), unless the
-- bank does not answer.
CREATE PROCEDURE stp_PGBankLinkAnswer(IN p_sBankId VARCHAR(20), IN p_sTxnReference VARCHAR(30), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  UPDATE tbl_PGBankRequests r
  JOIN tbl_PGBanks b ON b.sBankId = r.sBankId AND b.bAnswers = 1
  JOIN (SELECT SUM(nBalance) AS nBalance, SUM(nHeld) AS nHeld FROM tbl_PGBankAccounts WHERE sClientId = p_sUserId AND sBankId = p_sBankId) a ON a.nBalance IS NOT NULL
  SET r.bResponseRecd = 1, r.nLedgerBalance = ROUND(a.nBalance * 100), r.nAvailBalance = ROUND((a.nBalance - a.nHeld) * 100), r.nBlockedAmt = ROUND(a.nHeld * 100)
  WHERE r.sBankId = p_sBankId AND r.sTxnReference = p_sTxnReference AND r.sUserId = p_sUserId AND r.bResponseRecd = 0;
END//

-- The latest such request: whether the link is up and whether the bank answered, with its balances.
CREATE PROCEDURE stp_PGCheckIfBOBRequestProcessed(IN p_sBankId VARCHAR(20), IN p_sTxnReference VARCHAR(30), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20),
  IN p_nRequestType INT, IN p_bCheckLink TINYINT)
BEGIN
  SELECT IFNULL((SELECT bLinkUp FROM tbl_PGBanks WHERE sBankId = p_sBankId), 0) = 1 AS bBOBTCPStatus, r.bResponseRecd = 1 AS bResponseRecd,
         r.nLedgerBalance, r.nAvailBalance, r.nBlockedAmt
  FROM tbl_PGBankRequests r
  WHERE r.sBankId = p_sBankId AND r.sTxnReference = p_sTxnReference AND r.sUserId = p_sUserId AND r.nRequestType = p_nRequestType
  ORDER BY r.nRequestId DESC LIMIT 1;
END//

-- Releases the client uploaded today at a bank (between two yyyyMMdd dates).
CREATE PROCEDURE stp_PGGetTodaysUploadedReleaseAmount(IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sBankId VARCHAR(20), IN p_nFrom BIGINT, IN p_nTo BIGINT)
BEGIN
  SELECT IFNULL(SUM(nAmount), 0) FROM tbl_PGReleaseRequests
  WHERE sClientId = p_sClientId AND sGroupId = p_sGroupId AND sBankId = p_sBankId
    AND DATE_FORMAT(dtRelease, '%Y%m%d') + 0 BETWEEN p_nFrom AND p_nTo;
END//

-- What the client transferred in today (successful pay-ins between two yyyyMMdd dates), less what was released
-- of it, for a product code (1 client account, 2 MF, 3 IPO).
CREATE PROCEDURE stp_PGGetTodaysReleaseAmount(IN p_sManagerClientId VARCHAR(50), IN p_sManagerGroupId VARCHAR(20), IN p_sClientId VARCHAR(50), IN p_nFrom BIGINT,
  IN p_nTo BIGINT, IN p_sProductCode VARCHAR(5))
BEGIN
  SELECT IFNULL((SELECT SUM(nAmount) FROM tbl_PGFundsTransfers
                 WHERE sDealerId = p_sClientId AND sTransType = 'PAYIN' AND nResponseCode = 0 AND DATE_FORMAT(dTxnDate, '%Y%m%d') + 0 BETWEEN p_nFrom AND p_nTo), 0)
       - IFNULL((SELECT SUM(nAmount) FROM tbl_PGReleaseRequests
                 WHERE sClientId = p_sClientId AND sProductCode = p_sProductCode AND DATE_FORMAT(dtRelease, '%Y%m%d') + 0 BETWEEN p_nFrom AND p_nTo), 0) AS nAmount;
END//

-- The client's balance (paise) in a product code (1 client account, 2 MF, 3 IPO), as the manager keeps it.
CREATE PROCEDURE stp_PGGetAvailableBalance(IN p_sProductCode VARCHAR(5), IN p_sClientId VARCHAR(50), IN p_sKind VARCHAR(5), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT ROUND(IFNULL((SELECT nBalance FROM tbl_PGBalances WHERE sUserId = p_sClientId AND sGroupId = p_sGroupId AND sAccount = p_sProductCode), 0) * 100) AS nAmount;
END//

-- Whether a hold may go on: a one-time code sent within the expiry (minutes) and fewer failures than allowed.
CREATE PROCEDURE stp_PGGetOTACDetails(IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nExpiryMinutes INT, IN p_nFailureAttempts INT)
BEGIN
  SELECT IF(dtGenerated >= NOW() - INTERVAL p_nExpiryMinutes MINUTE AND nFailures < p_nFailureAttempts, 1, 0) AS IsValidHold
  FROM tbl_PGOTAC WHERE sClientId = p_sClientId AND sGroupId = p_sGroupId;
END//

-- The order of the client's products for withdrawals (a comma list of product codes) as last set; when a
-- client has one, stp_GetPGPrioritySettings answers from it.
CREATE TABLE tbl_PGPriorityOrders (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sProductCodes VARCHAR(500) NOT NULL,
  PRIMARY KEY (sUserId, sGroupId)
)//

-- Sets the order of the client's products for withdrawals from a comma list of product codes: one row
-- changed when the order is new or changed, none when it was already so (or the list is empty).
CREATE PROCEDURE stp_InsertPGPrioritySettings(IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sProductCodes VARCHAR(500))
BEGIN
  UPDATE tbl_PGPriorityOrders SET sProductCodes = REPLACE(p_sProductCodes, ' ', '')
  WHERE sUserId = p_sClientId AND sGroupId = p_sGroupId AND sProductCodes <> REPLACE(p_sProductCodes, ' ', '') AND IFNULL(p_sProductCodes, '') <> '';
  INSERT IGNORE INTO tbl_PGPriorityOrders (sUserId, sGroupId, sProductCodes)
  SELECT p_sClientId, p_sGroupId, REPLACE(p_sProductCodes, ' ', '') FROM DUAL WHERE IFNULL(p_sProductCodes, '') <> '';
END//

CREATE PROCEDURE stp_PGUpdateBankRequestFlag(IN p_sTransactionRefNo VARCHAR(50), IN p_sFlag VARCHAR(5))
BEGIN
  INSERT INTO tbl_PGBankDeposits (sTransactionRefNo, sFlag, dtUpdated) VALUES (p_sTransactionRefNo, p_sFlag, NOW())
  ON DUPLICATE KEY UPDATE sFlag = p_sFlag, dtUpdated = NOW();
END//

CREATE PROCEDURE stp_PGUpdateBankRequestFlagForFailure(IN p_sTransactionRefNo VARCHAR(50), IN p_sFlag VARCHAR(5))
BEGIN
  INSERT INTO tbl_PGBankDeposits (sTransactionRefNo, sFlag, dtUpdated) VALUES (p_sTransactionRefNo, 'F', NOW())
  ON DUPLICATE KEY UPDATE sFlag = 'F', dtUpdated = NOW();
END//

-- Takes back what a failed deposit allocated.
CREATE PROCEDURE stp_PGDeleteFundAllocationForPGFailure(IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nProductCode INT, IN p_sTxnRefNo VARCHAR(50),
  IN p_nAmount DECIMAL(18,2))
BEGIN
  DELETE FROM tbl_PGFundAllocationRequests WHERE sTxnRefNo = p_sTxnRefNo AND sClientId = p_sClientId;
END//

-- The manager's answer per periodicity to a deposit (1 done, -1 pending), for a 10x+ manager that reports it.
CREATE PROCEDURE stp_PGCheckFundPeriodicityMapping(IN p_sDealerId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sTransactionId VARCHAR(50))
BEGIN
  SELECT MIN(nStatus) AS nStatus, MAX(sErrorDesc) AS sErrorDesc FROM tbl_PGFundPeriodicityMapping
  WHERE sDealerId = p_sDealerId AND sTransactionId = p_sTransactionId HAVING COUNT(*) > 0;
END//

DELIMITER ;
DELIMITER //

-- The South Indian Bank's side: a client's balance and held funds over its accounts.
CREATE PROCEDURE stp_PGSIBBalance(IN p_sClientId VARCHAR(50))
BEGIN
  SELECT SUM(nBalance) AS nBalance, SUM(nHeld) AS nHeld FROM tbl_PGBankAccounts WHERE sClientId = p_sClientId AND sBankId LIKE 'SIB%';
END//

-- The payment page's side of a hold (H) or release (R) of a client's funds at a bank (an account, or the
-- client's first account there): a hold must fit the free balance, a release what is held. A hold shows
-- among the client's transfers (HOLD), a release among the releases. nResult 0 when done.
CREATE PROCEDURE stp_PGProcessHoldRelease(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sBankId VARCHAR(20), IN p_sAccountNo VARCHAR(30),
  IN p_sProductId VARCHAR(20), IN p_sProductName VARCHAR(50), IN p_nAmount DECIMAL(18,2), IN p_sHoldRelease VARCHAR(5))
BEGIN
  DECLARE v_sAccountNo VARCHAR(30);
  DECLARE v_nId BIGINT;
  SELECT MIN(sAccountNo) INTO v_sAccountNo FROM tbl_PGBankAccounts
  WHERE sClientId = p_sUserId AND sBankId = p_sBankId AND (IFNULL(p_sAccountNo, '') = '' OR sAccountNo = p_sAccountNo);
  IF v_sAccountNo IS NULL OR IFNULL(p_nAmount, 0) <= 0 THEN
    SELECT 1 AS nResult, '' AS sTxnRefNo, 'Invalid account or amount' AS sMessage;
  ELSEIF p_sHoldRelease = 'R' THEN
    UPDATE tbl_PGBankAccounts SET nHeld = nHeld - p_nAmount
    WHERE sClientId = p_sUserId AND sBankId = p_sBankId AND sAccountNo = v_sAccountNo AND nHeld >= p_nAmount;
    IF ROW_COUNT() = 0 THEN
      SELECT 2 AS nResult, '' AS sTxnRefNo, 'Amount exceeds the held amount' AS sMessage;
    ELSE
      INSERT INTO tbl_PGReleaseRequests (sClientId, sGroupId, sBankId, sProductCode, nAmount, dtRelease)
      VALUES (p_sUserId, p_sGroupId, p_sBankId, '1', p_nAmount, NOW());
      SELECT 0 AS nResult, CAST(LAST_INSERT_ID() AS CHAR) AS sTxnRefNo, 'Release successful' AS sMessage;
    END IF;
  ELSE
    UPDATE tbl_PGBankAccounts SET nHeld = nHeld + p_nAmount
    WHERE sClientId = p_sUserId AND sBankId = p_sBankId AND sAccountNo = v_sAccountNo AND nBalance - nHeld >= p_nAmount;
    IF ROW_COUNT() = 0 THEN
      SELECT 3 AS nResult, '' AS sTxnRefNo, 'Amount exceeds the available balance' AS sMessage;
    ELSE
      INSERT IGNORE INTO tbl_PGUniqueIds (nDocType, nLastId) VALUES (12, 9100000);
      UPDATE tbl_PGUniqueIds SET nLastId = LAST_INSERT_ID(nLastId + 1) WHERE nDocType = 12;
      SET v_nId = LAST_INSERT_ID();
      INSERT INTO tbl_PGFundsTransfers (nTxnRefNo, sDealerId, sGroupId, sProductName, sBankId, sTransType, sDescription, nAmount, nResponseCode, dTxnDate)
      VALUES (v_nId, p_sUserId, p_sGroupId, IFNULL(p_sProductName, ''), p_sBankId, 'HOLD', 'Hold of funds', p_nAmount, 0, NOW());
      SELECT 0 AS nResult, CAST(v_nId AS CHAR) AS sTxnRefNo, 'Hold successful' AS sMessage;
    END IF;
  END IF;
END//

DELIMITER ;
