-- Payment gateway, part 1 (PGDataFetcher.cs, PGDataFetcher.ProductBalances.cs, PGDataFetcher.FundAllocation.cs, PGDataFetcher.FundWithdrawal.cs): product and bank mapping,
-- products by manager version, the ledger, payouts to the client's account, product balances over the
-- risk server's periodicity funds (tbl_RMSMargins), allocations between periodicities and products,
-- withdrawals and their cancellation, and the trading manager's side of a fund message.
DELIMITER //

-- The periodicities (risk-server fund pools) whose funds a product uses.
CREATE TABLE tbl_PGProductPeriodicities (
  nProductId INT NOT NULL,
  nPeriodicity INT NOT NULL,
  PRIMARY KEY (nProductId, nPeriodicity)
)//

-- Products denied to the clients of a market segment (premium products), by manager version.
CREATE TABLE tbl_PGProductSegments (
  nProductId INT NOT NULL,
  nMarketSegmentId INT NOT NULL,
  PRIMARY KEY (nProductId, nMarketSegmentId)
)//

-- The payment gateway's ledger of a client.
CREATE TABLE tbl_PGLedger (
  nEntryId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sClientId VARCHAR(50) NOT NULL,
  sBankId VARCHAR(20) NOT NULL DEFAULT '',
  sTxnRefNo VARCHAR(30) NOT NULL,
  sTransactionDesc VARCHAR(200) NOT NULL DEFAULT '',
  nDebitAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
  nCreditAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
  dtTransactionDate DATETIME NOT NULL
)//

-- Requests to pay funds out to the client's bank account (status I initiated).
CREATE TABLE tbl_PGClientTransfers (
  sTransferId VARCHAR(30) NOT NULL PRIMARY KEY,
  sBankId VARCHAR(20) NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sIRef1 VARCHAR(50) NOT NULL DEFAULT '',
  sStatus VARCHAR(20) NOT NULL,
  sRequestTime VARCHAR(30) NOT NULL,
  sAccountNo VARCHAR(30) NOT NULL,
  nAmount DECIMAL(18,2) NOT NULL,
  sClientId VARCHAR(50) NOT NULL DEFAULT '',
  sTransRefId VARCHAR(50) NOT NULL DEFAULT ''
)//

-- Transfers between two periodicities of a client (amount in paise).
CREATE TABLE tbl_PGPeriodicityTransfers (
  sRmsNo VARCHAR(30) NOT NULL PRIMARY KEY,
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nFromPeriodicity BIGINT NOT NULL,
  sFromUserId VARCHAR(50) NOT NULL,
  nToPeriodicity BIGINT NULL,
  sToUserId VARCHAR(50) NULL,
  nAmount DECIMAL(18,2) NOT NULL,
  dtCreated DATETIME NOT NULL
)//

-- The trading manager's side of the fund messages it took: nStatus 1 applied, 2 refused (not enough funds).
CREATE TABLE tbl_PGManagerTxns (
  nId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sClientRmsNo VARCHAR(50) NOT NULL,
  sDealerId VARCHAR(50) NOT NULL,
  nPeriodicity BIGINT NOT NULL,
  nAmount DECIMAL(18,2) NOT NULL,
  nStatus INT NOT NULL,
  KEY (sClientRmsNo)
)//

-- Fund moves between the payment gateway's own products (7, 8) by reference, so that the manager's copy
-- of a move (the same database here) is not applied twice.
CREATE TABLE tbl_PGFundMoves (
  sRefNo VARCHAR(30) NOT NULL,
  sType VARCHAR(10) NOT NULL,
  PRIMARY KEY (sRefNo, sType)
)//

-- A deposit or release per periodicity and transaction, as the manager took it (nStatus 1 done, -1 pending).
CREATE TABLE tbl_PGFundPeriodicityMapping (
  sTransactionId VARCHAR(50) NOT NULL,
  nPeriodicity BIGINT NOT NULL,
  nProductCode INT NOT NULL DEFAULT 0,
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
  sFlag VARCHAR(5) NOT NULL DEFAULT '',
  nStatus INT NOT NULL DEFAULT 1,
  sErrorDesc VARCHAR(200) NOT NULL DEFAULT '',
  PRIMARY KEY (sTransactionId, nPeriodicity)
)//

-- Funds allocated (blocked) for a client by a payment-gateway transaction (paise).
CREATE TABLE tbl_PGFundAllocationRequests (
  sTxnRefNo VARCHAR(50) NOT NULL PRIMARY KEY,
  nProductCode INT NOT NULL,
  sClientId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL DEFAULT '',
  nAmount DECIMAL(18,2) NOT NULL,
  sType VARCHAR(10) NOT NULL,
  dtCreated DATETIME NOT NULL
)//

-- Whether a trading manager runs (sStatus 0) and the payment-gateway dealer id its messages carry (tbl_PGDealers).
CREATE TABLE tbl_ManagerStatus (
  sManagerId VARCHAR(50) NOT NULL PRIMARY KEY,
  sStatus VARCHAR(5) NOT NULL
)//

INSERT IGNORE INTO tbl_ManagerStatus (sManagerId, sStatus) VALUES ('127.0.0.1', '0')//

CREATE PROCEDURE stp_GetManagerStatus(IN p_sManagerId VARCHAR(50))
BEGIN
  SELECT sStatus FROM tbl_ManagerStatus WHERE sManagerId = p_sManagerId;
END//

CREATE PROCEDURE stp_GetManagerDealerID(IN p_sManagerId VARCHAR(50))
BEGIN
  SELECT sPGDealerId FROM tbl_PGDealers WHERE sManagerId = p_sManagerId;
END//

-- The banks mapped to products: the mappings (sProductId, sMasterBankId, sBankId, the aggregator's details),
-- the product to master bank mapping with the master bank's name, and the master banks.
CREATE PROCEDURE stp_PGGetBankListMappedToProduct()
BEGIN
  SELECT CAST(pb.nProductId AS CHAR) AS sProductId, IF(b.sMasterBankId = '', b.sBankId, b.sMasterBankId) AS sMasterBankId, b.sBankId, b.sBankName,
         pb.sAggregatorBankId, pb.sMerchantId, pb.nBlockThirdParty, pb.nGroupId, IF(pb.sMappedBankName = '', b.sBankName, pb.sMappedBankName) AS sMappedBankName,
         pb.sMemberId
  FROM tbl_PGProductBanks pb JOIN tbl_PGBanks b ON b.sBankId = pb.sBankId AND b.bActive = 1
  ORDER BY pb.nProductId, b.sBankId;
  SELECT DISTINCT CAST(pb.nProductId AS CHAR) AS sProductId, IF(b.sMasterBankId = '', b.sBankId, b.sMasterBankId) AS sMasterBankId, m.sBankName
  FROM tbl_PGProductBanks pb JOIN tbl_PGBanks b ON b.sBankId = pb.sBankId AND b.bActive = 1
  JOIN tbl_PGBanks m ON m.sBankId = IF(b.sMasterBankId = '', b.sBankId, b.sMasterBankId)
  ORDER BY sProductId, sMasterBankId;
  SELECT sBankId AS sMasterBankId, sBankName FROM tbl_PGBanks WHERE bActive = 1 AND sMasterBankId IN ('', sBankId) ORDER BY sBankId;
END//

-- The disclaimer shown before a transfer (the first one of PG-NOTIFY).
CREATE PROCEDURE stp_GetDisclaimer()
BEGIN
  SELECT sDisclaimerContent FROM tbl_Disclaimers WHERE sDisclaimerId = 'PG-NOTIFY' ORDER BY sLanguage LIMIT 1;
END//

CREATE PROCEDURE stp_PGGetProductName(IN p_sProductCode VARCHAR(20))
BEGIN
  SELECT sProductName FROM tbl_PGProducts WHERE CAST(nProductId AS CHAR) = p_sProductCode;
END//

-- The displayed products of a manager version (products without one serve all).
CREATE PROCEDURE stp_GetProducts(IN p_sManagerVersion VARCHAR(20))
BEGIN
  SELECT nProductId AS sProductId, sProductName FROM tbl_PGProducts
  WHERE sStatus = 'A' AND bIsDisplay = 1 AND (sManagerVersion = '' OR sManagerVersion = IFNULL(p_sManagerVersion, ''))
  ORDER BY nSequenceId, nProductId;
END//

-- The same products with their market segment, kind and order, and the products denied to a segment.
-- Callers pass a manager version or a group: a group with rows in tbl_PGGroupSegments sees the
-- products of those segments only.
CREATE PROCEDURE stp_PGGetProducts(IN p_sManagerVersion VARCHAR(20))
BEGIN
  SELECT CAST(nProductId AS CHAR) AS sProductId, sProductName, nOMMktSegId, bSystemProduct, nSequenceId, nBankMapping FROM tbl_PGProducts
  WHERE sStatus = 'A' AND bIsDisplay = 1 AND (sManagerVersion = '' OR sManagerVersion = IFNULL(p_sManagerVersion, ''))
    AND (NOT EXISTS (SELECT 1 FROM tbl_PGGroupSegments WHERE sGroupCode = p_sManagerVersion)
         OR nOMMktSegId IN (SELECT nOMMktSegId FROM tbl_PGGroupSegments WHERE sGroupCode = p_sManagerVersion))
  ORDER BY nSequenceId, nProductId;
  SELECT CAST(s.nProductId AS CHAR) AS sProductId, s.nMarketSegmentId FROM tbl_PGProductSegments s ORDER BY s.nProductId, s.nMarketSegmentId;
END//

-- The client's ledger: an opening-balance row (the balance before the from date), then the entries between
-- two yyyyMMdd dates ('0' or empty: no bound) of a bank (empty: all) whose description (or, search type REF,
-- reference) contains the search text, each with the running balance.
CREATE PROCEDURE stp_PGGetLedgerReport(IN p_sClientId VARCHAR(50), IN p_sFrom VARCHAR(8), IN p_sTo VARCHAR(8), IN p_sBankId VARCHAR(20),
  IN p_sSearchText VARCHAR(100), IN p_sSearchType VARCHAR(20))
BEGIN
  SELECT p_sClientId AS sClientId, '' AS sTxnRefNo, 'Opening Balance' AS sTransactionDesc, 0.00 AS nDebitAmount, 0.00 AS nCreditAmount,
         IFNULL((SELECT SUM(nCreditAmount - nDebitAmount) FROM tbl_PGLedger
                 WHERE sClientId = p_sClientId AND (IFNULL(p_sBankId, '') IN ('', '0') OR sBankId = p_sBankId)
                   AND IFNULL(p_sFrom, '') NOT IN ('', '0') AND DATE_FORMAT(dtTransactionDate, '%Y%m%d') < p_sFrom), 0) AS nBalanceAmount,
         NOW() AS dtTransactionDate
  UNION ALL
  SELECT l.sClientId, l.sTxnRefNo, l.sTransactionDesc, l.nDebitAmount, l.nCreditAmount,
         (SELECT SUM(x.nCreditAmount - x.nDebitAmount) FROM tbl_PGLedger x
          WHERE x.sClientId = l.sClientId AND (IFNULL(p_sBankId, '') IN ('', '0') OR x.sBankId = p_sBankId) AND x.nEntryId <= l.nEntryId) AS nBalanceAmount,
         l.dtTransactionDate
  FROM tbl_PGLedger l
  WHERE l.sClientId = p_sClientId
    AND (IFNULL(p_sBankId, '') IN ('', '0') OR l.sBankId = p_sBankId)
    AND (IFNULL(p_sFrom, '') IN ('', '0') OR DATE_FORMAT(l.dtTransactionDate, '%Y%m%d') >= p_sFrom)
    AND (IFNULL(p_sTo, '') IN ('', '0') OR DATE_FORMAT(l.dtTransactionDate, '%Y%m%d') <= p_sTo)
    AND (IFNULL(p_sSearchText, '') = '' OR IF(p_sSearchType = 'REF', l.sTxnRefNo, l.sTransactionDesc) LIKE CONCAT('%', p_sSearchText, '%'));
END//

-- The periodicities a product uses (the second value, a manager version, segment or bank, does not narrow them).
CREATE PROCEDURE stp_GetMappedPeriodicity(IN p_nProductId INT, IN p_sReserved VARCHAR(50))
BEGIN
  SELECT nPeriodicity AS nPGPeriodicityId FROM tbl_PGProductPeriodicities WHERE nProductId = p_nProductId ORDER BY nPeriodicity;
END//

-- The same for a payout (account, kind, product) or a deposit (product, kind, manager version): the third
-- value when it names a product, else the first.
CREATE PROCEDURE stp_GetMappedPGPeriodicity(IN p_sAccount VARCHAR(50), IN p_sKind VARCHAR(5), IN p_sProductId VARCHAR(20))
BEGIN
  SELECT nPeriodicity AS nPGPeriodicityId FROM tbl_PGProductPeriodicities
  WHERE CAST(nProductId AS CHAR) = IF(EXISTS (SELECT 1 FROM tbl_PGProducts WHERE CAST(nProductId AS CHAR) = p_sProductId), p_sProductId, p_sAccount)
  ORDER BY nPeriodicity;
END//

CREATE PROCEDURE stp_GetUniqueTransferRequestID()
BEGIN
  INSERT IGNORE INTO tbl_PGUniqueIds (nDocType, nLastId) VALUES (14, 9400000);
  UPDATE tbl_PGUniqueIds SET nLastId = LAST_INSERT_ID(nLastId + 1) WHERE nDocType = 14;
  SELECT CONCAT('TR', LAST_INSERT_ID()) AS sTransferId;
END//

CREATE PROCEDURE stp_InsertTransferToClientRequest(IN p_sTransferId VARCHAR(30), IN p_sBankId VARCHAR(20), IN p_sUserId VARCHAR(50), IN p_sIRef1 VARCHAR(50),
  IN p_sStatus VARCHAR(20), IN p_sRequestTime VARCHAR(30), IN p_sAccountNo VARCHAR(30), IN p_sAmount VARCHAR(30), IN p_sClientId VARCHAR(50),
  IN p_sTransRefId VARCHAR(50))
BEGIN
  INSERT INTO tbl_PGClientTransfers (sTransferId, sBankId, sUserId, sIRef1, sStatus, sRequestTime, sAccountNo, nAmount, sClientId, sTransRefId)
  VALUES (p_sTransferId, p_sBankId, p_sUserId, IFNULL(p_sIRef1, ''), p_sStatus, p_sRequestTime, p_sAccountNo, CAST(p_sAmount AS DECIMAL(18,2)),
          IFNULL(p_sClientId, ''), IFNULL(p_sTransRefId, ''));
END//

-- Products of the balance table: all configured ones, or those open to withdrawal (with their cut-off time);
-- cash-segment-only products only for a cash-segment client.
CREATE PROCEDURE stp_PGAllConfiguredProducts(IN p_bCash TINYINT)
BEGIN
  SELECT nProductId AS sProductId, sProductName FROM tbl_PGProducts
  WHERE sStatus = 'A' AND (p_bCash = 1 OR bCashSegment = 0) ORDER BY nSequenceId, nProductId;
END//

CREATE PROCEDURE stp_GetFundWithdrawConfig(IN p_bCash TINYINT)
BEGIN
  SELECT nProductId AS sProductId, sProductName, IFNULL(TIME_FORMAT(tCutOffTime, '%H:%i'), '') AS dtCutOffTime FROM tbl_PGProducts
  WHERE sStatus = 'A' AND bWithdrawal = 1 AND (p_bCash = 1 OR bCashSegment = 0) ORDER BY nSequenceId, nProductId;
END//

-- The risk server's funds of a client: each periodicity with its funds available for transfer.
CREATE PROCEDURE stp_RMSBasedFundsViewForAll(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT nPeriodicity, fAvailableMargin FROM tbl_RMSMargins WHERE sUserId = p_sUserId ORDER BY nPeriodicity;
END//

-- The funds of the payment gateway's own product (7 or 8) as a periodicity of its own.
CREATE PROCEDURE stp_PGGetAvailableProductBalanceForMFIPO(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nProductId INT)
BEGIN
  SELECT p_nProductId AS nPeriodicity, nBalance FROM tbl_PGBalances
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sAccount = CAST(p_nProductId AS CHAR);
END//

-- The client's funds view of a periodicity (all when none is given): the funds available for transfer.
CREATE PROCEDURE stp_GenerateClientFundsView(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nReserved1 INT, IN p_sPeriodicity VARCHAR(20),
  IN p_nReserved2 INT)
BEGIN
  SELECT nPeriodicity, 'For Transfer to MF/IPO/Withdrawal' AS sDescription, fAvailableMargin AS nTrading FROM tbl_RMSMargins
  WHERE sUserId = p_sUserId AND (IFNULL(p_sPeriodicity, '') = '' OR nPeriodicity = p_sPeriodicity) ORDER BY nPeriodicity;
END//

-- Products funds can be moved from, open to withdrawal, or moved to (all but the one funds come from).
CREATE PROCEDURE stp_GetFromProductMaster(IN p_sStatus CHAR(1))
BEGIN
  SELECT nProductId AS nFromProductId, sProductName FROM tbl_PGProducts WHERE sStatus = p_sStatus AND bAllocation = 1 ORDER BY nSequenceId, nProductId;
END//

CREATE PROCEDURE stp_PGGetWithdrawProductMaster(IN p_sStatus CHAR(1))
BEGIN
  SELECT nProductId AS nFromProductId, sProductName, IFNULL(TIME_FORMAT(tCutOffTime, '%H:%i'), '') AS dtCutOffTime FROM tbl_PGProducts
  WHERE sStatus = p_sStatus AND bWithdrawal = 1 ORDER BY nSequenceId, nProductId;
END//

CREATE PROCEDURE stp_GetMoveToProductMaster(IN p_nFromProductId INT, IN p_sStatus CHAR(1))
BEGIN
  SELECT nProductId AS nToProductId, sProductName FROM tbl_PGProducts
  WHERE sStatus = p_sStatus AND bAllocation = 1 AND nProductId <> p_nFromProductId ORDER BY nSequenceId, nProductId;
END//

-- The client's periodicity that combines all exchanges (named COMBINED at the risk server); 0 when none.
CREATE PROCEDURE stp_GetAllExchangeCombinedPeriodicity(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT IFNULL(MIN(nPeriodicity), 0) AS nPeriodicity FROM tbl_RMSMargins WHERE sUserId = p_sUserId AND sPeriodicity = 'COMBINED';
END//

CREATE PROCEDURE stp_GetPeriodicities(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT sPeriodicity AS PeriodicityName, nPeriodicity FROM tbl_RMSMargins WHERE sUserId = p_sUserId ORDER BY nPeriodicity;
END//

-- A transfer between two periodicities: the request (from side), then its other side.
CREATE PROCEDURE stp_PGInsertFromPeriodicityWDRequest(IN p_nFromPeriodicity BIGINT, IN p_sFromUserId VARCHAR(50), IN p_sDealerId VARCHAR(50),
  IN p_nAmount DECIMAL(18,2), IN p_sRmsNo VARCHAR(30), IN p_sCreatedBy VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  INSERT IGNORE INTO tbl_PGPeriodicityTransfers (sRmsNo, sDealerId, sGroupId, nFromPeriodicity, sFromUserId, nAmount, dtCreated)
  VALUES (p_sRmsNo, p_sDealerId, p_sGroupId, p_nFromPeriodicity, p_sFromUserId, p_nAmount, NOW());
END//

-- The other side of the transfer; the transfer then shows among the client's allocations.
CREATE PROCEDURE stp_PGInsertToPeriodicityWDRequest(IN p_nToPeriodicity BIGINT, IN p_sToUserId VARCHAR(50), IN p_sDealerId VARCHAR(50),
  IN p_sRmsNo VARCHAR(30), IN p_sCreatedBy VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  UPDATE tbl_PGPeriodicityTransfers SET nToPeriodicity = p_nToPeriodicity, sToUserId = p_sToUserId WHERE sRmsNo = p_sRmsNo;
  INSERT IGNORE INTO tbl_PGFundAllocations (sTxnRefNo, sDealerId, sGroupId, sProductCode, sTransactionType, sFromProduct, sToProduct, nAmount, sInitiatedBy, dtModifiedDate)
  SELECT t.sRmsNo, t.sDealerId, t.sGroupId, '', 'PERIODICITY',
         IFNULL((SELECT sPeriodicity FROM tbl_RMSMargins WHERE sUserId = t.sFromUserId AND nPeriodicity = t.nFromPeriodicity), t.nFromPeriodicity),
         IFNULL((SELECT sPeriodicity FROM tbl_RMSMargins WHERE sUserId = p_sToUserId AND nPeriodicity = p_nToPeriodicity), p_nToPeriodicity),
         ROUND(t.nAmount), 'W', NOW()
  FROM tbl_PGPeriodicityTransfers t WHERE t.sRmsNo = p_sRmsNo;
END//

-- 1 once the manager applied the transfer's first message, 2 when it refused it; no row before it took one.
CREATE PROCEDURE stp_PGGetPeriodicityTxnId(IN p_sRmsNo VARCHAR(30))
BEGIN
  SELECT nStatus FROM tbl_PGManagerTxns WHERE sClientRmsNo = p_sRmsNo ORDER BY nId LIMIT 1;
END//

-- The trading manager's side of a fund message: the amount (rupees; negative takes funds out) goes to the
-- client's periodicity, unless it would take out more than is available (then refused, status 2).
CREATE PROCEDURE stp_PGManagerApplyFunds(IN p_sDealerId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sClientRmsNo VARCHAR(50), IN p_nPeriodicity BIGINT,
  IN p_nAmount DECIMAL(18,2))
BEGIN
  UPDATE tbl_RMSMargins SET fAvailableMargin = fAvailableMargin + p_nAmount
  WHERE sUserId = p_sDealerId AND nPeriodicity = p_nPeriodicity AND fAvailableMargin + p_nAmount >= 0;
  INSERT INTO tbl_PGManagerTxns (sClientRmsNo, sDealerId, nPeriodicity, nAmount, nStatus)
  VALUES (p_sClientRmsNo, p_sDealerId, p_nPeriodicity, p_nAmount, IF(ROW_COUNT() > 0, 1, 2));
END//

-- The manager's side of a deposit message: a cancelled withdrawal (flag C) gives the request's amount back
-- to the periodicity; a deposit adds the cash collateral (paise). The message shows as done (status 1).
CREATE PROCEDURE stp_PGManagerDeposit(IN p_sDealerId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nPeriodicity BIGINT, IN p_nCashCollateral BIGINT,
  IN p_sTransactionId VARCHAR(50), IN p_sFlag VARCHAR(5))
BEGIN
  DECLARE v_nAmount DECIMAL(18,2);
  IF p_sFlag = 'C' THEN
    SET v_nAmount = IFNULL((SELECT nAmount FROM tbl_PGFundWithdrawals WHERE sTxnRefNo = p_sTransactionId), 0);
  ELSE
    SET v_nAmount = p_nCashCollateral / 100;
  END IF;
  UPDATE tbl_RMSMargins SET fAvailableMargin = fAvailableMargin + v_nAmount WHERE sUserId = p_sDealerId AND nPeriodicity = p_nPeriodicity;
  INSERT INTO tbl_PGManagerTxns (sClientRmsNo, sDealerId, nPeriodicity, nAmount, nStatus) VALUES (p_sTransactionId, p_sDealerId, p_nPeriodicity, v_nAmount, 1);
  INSERT INTO tbl_PGFundPeriodicityMapping (sTransactionId, nPeriodicity, sDealerId, sGroupId, nAmount, sFlag, nStatus)
  VALUES (p_sTransactionId, p_nPeriodicity, p_sDealerId, p_sGroupId, v_nAmount, IFNULL(p_sFlag, ''), 1)
  ON DUPLICATE KEY UPDATE nStatus = 1, nAmount = v_nAmount;
END//

-- A withdrawal (the same product on both sides; amount in paise, negative) or a move between two products:
-- the request row. The payment gateway and the manager both write it (the same database here): once.
CREATE PROCEDURE stp_PGInsertFundWithdrawalRequest(IN p_nFromProduct INT, IN p_nToProduct INT, IN p_sDealerId VARCHAR(50), IN p_nAmount DECIMAL(18,2),
  IN p_sRmsNo VARCHAR(30), IN p_sCreatedBy VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sReserved1 VARCHAR(50), IN p_sReserved2 VARCHAR(50),
  IN p_nIsOdin INT, IN p_nDelDirect INT, IN p_nIsBO INT, IN p_sBankId VARCHAR(20), IN p_sSMUserId VARCHAR(50), IN p_sSMGroupId VARCHAR(20))
BEGIN
  IF p_nFromProduct = p_nToProduct THEN
    INSERT IGNORE INTO tbl_PGFundWithdrawals (sTxnRefNo, sDealerId, sGroupId, sProductCode, sProduct, nAmount, sStatus, dTransactionDate)
    SELECT p_sRmsNo, p_sDealerId, p_sGroupId, p_nFromProduct,
           IFNULL((SELECT sProductName FROM tbl_PGProducts WHERE nProductId = p_nFromProduct), p_nFromProduct), ABS(p_nAmount) / 100, 'R', NOW();
    INSERT IGNORE INTO tbl_PGWithdrawalDetails (sTxnRefNo, sBankId, sBankAccountNo)
    SELECT p_sRmsNo, IFNULL(p_sBankId, ''),
           IFNULL((SELECT MIN(sAccountNo) FROM tbl_PGBankAccounts WHERE sClientId = p_sDealerId AND sBankId = p_sBankId), '');
  ELSE
    INSERT IGNORE INTO tbl_PGFundAllocations (sTxnRefNo, sDealerId, sGroupId, sProductCode, sTransactionType, sFromProduct, sToProduct, nAmount, sInitiatedBy, dtModifiedDate)
    SELECT p_sRmsNo, p_sDealerId, p_sGroupId, p_nFromProduct, 'PRODUCT',
           IFNULL((SELECT sProductName FROM tbl_PGProducts WHERE nProductId = p_nFromProduct), p_nFromProduct),
           IFNULL((SELECT sProductName FROM tbl_PGProducts WHERE nProductId = p_nToProduct), p_nToProduct), ABS(p_nAmount), 'W', NOW();
  END IF;
END//

-- Moves funds (paise) of the payment gateway's own products: from one product to another, or, the same
-- product on both sides, into (positive) or out of (negative) it. A reference moves once.
CREATE PROCEDURE stp_PGMoveFunds(IN p_nFromProduct INT, IN p_nToProduct INT, IN p_sDealerId VARCHAR(50), IN p_nAmount DECIMAL(18,2), IN p_sRefNo VARCHAR(30),
  IN p_sType VARCHAR(10), IN p_sCreatedBy VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  INSERT IGNORE INTO tbl_PGFundMoves (sRefNo, sType) VALUES (p_sRefNo, p_sType);
  IF ROW_COUNT() > 0 THEN
    IF p_nFromProduct = p_nToProduct THEN
      INSERT INTO tbl_PGBalances (sUserId, sGroupId, sAccount, nBalance) VALUES (p_sDealerId, p_sGroupId, p_nFromProduct, p_nAmount / 100)
        ON DUPLICATE KEY UPDATE nBalance = nBalance + p_nAmount / 100;
    ELSE
      INSERT INTO tbl_PGBalances (sUserId, sGroupId, sAccount, nBalance) VALUES (p_sDealerId, p_sGroupId, p_nFromProduct, -p_nAmount / 100)
        ON DUPLICATE KEY UPDATE nBalance = nBalance - p_nAmount / 100;
      INSERT INTO tbl_PGBalances (sUserId, sGroupId, sAccount, nBalance) VALUES (p_sDealerId, p_sGroupId, p_nToProduct, p_nAmount / 100)
        ON DUPLICATE KEY UPDATE nBalance = nBalance + p_nAmount / 100;
    END IF;
  END IF;
END//

-- Funds allocated (blocked) by a payment-gateway transaction (paise). Seven values: the raw EXEC of
-- PGDataFetcher.UserLimit.cs passes seven; the callers that add the periodicity and the Odin flag have them dropped.
CREATE PROCEDURE stp_PGInsertFundAllocationRequest(IN p_nProductCode INT, IN p_sClientId VARCHAR(50), IN p_nAmount DECIMAL(18,2), IN p_sTxnRefNo VARCHAR(50),
  IN p_sType VARCHAR(10), IN p_sCreatedBy VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  INSERT INTO tbl_PGFundAllocationRequests (sTxnRefNo, nProductCode, sClientId, sGroupId, nAmount, sType, dtCreated)
  VALUES (p_sTxnRefNo, p_nProductCode, p_sClientId, IFNULL(p_sGroupId, ''), p_nAmount, p_sType, NOW())
  ON DUPLICATE KEY UPDATE nAmount = p_nAmount, sType = p_sType;
END//

-- The withdrawal request behind a cancellation: client, group, amount (rupees) and product; only a request
-- that may still be cancelled (pending and of today, its cancellation window).
CREATE PROCEDURE stp_PGGetDetailsForAllocation(IN p_sClientId VARCHAR(50), IN p_sTxnRefNo VARCHAR(30))
BEGIN
  SELECT sDealerId AS sClientId, sGroupId, nAmount, sProductCode AS nFromProductCode FROM tbl_PGFundWithdrawals
  WHERE sDealerId = p_sClientId AND sTxnRefNo = p_sTxnRefNo AND sStatus IN ('R', 'P') AND DATE(dTransactionDate) = CURDATE();
END//

CREATE PROCEDURE stp_PGInsertFundPeriodicityMapping(IN p_nProductCode INT, IN p_nPeriodicity BIGINT, IN p_sDealerId VARCHAR(50), IN p_sGroupId VARCHAR(20),
  IN p_nAmount DECIMAL(18,2), IN p_sTransactionId VARCHAR(50), IN p_sFlag VARCHAR(5), IN p_sCreatedBy VARCHAR(50), IN p_sManagerId VARCHAR(50))
BEGIN
  INSERT INTO tbl_PGFundPeriodicityMapping (sTransactionId, nPeriodicity, nProductCode, sDealerId, sGroupId, nAmount, sFlag, nStatus)
  VALUES (p_sTransactionId, p_nPeriodicity, p_nProductCode, p_sDealerId, p_sGroupId, p_nAmount, p_sFlag, -1)
  ON DUPLICATE KEY UPDATE nProductCode = p_nProductCode;
END//

-- The client's funds in a product (rupees): the payment gateway's own balance of it.
CREATE PROCEDURE stp_PGGetProductBalance(IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nProductCode INT)
BEGIN
  SELECT IFNULL((SELECT nBalance FROM tbl_PGBalances WHERE sUserId = p_sClientId AND sGroupId = p_sGroupId AND sAccount = CAST(p_nProductCode AS CHAR)), 0) AS nBalance;
END//

-- 1 when the withdrawal request of the reference stands (not cancelled), else 0.
CREATE PROCEDURE stp_PGCheckWithdrawal(IN p_sTxnRefNo VARCHAR(30))
BEGIN
  SELECT COUNT(*) FROM tbl_PGFundWithdrawals WHERE sTxnRefNo = p_sTxnRefNo AND sStatus <> 'C';
END//

DELIMITER ;
