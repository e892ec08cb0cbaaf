-- Payment gateway (products, banks, balances, payouts, allocations, withdrawals, hold/release checks),
-- disclaimers, and the trading manager's CRP margins, SPOS and pre-open status, exchange master,
-- multi-leg book, purchase power, holdings by token, trade ticker and scrip lists (DataFetcher.PayoutAndPaymentGateway.cs,
-- DataFetcher.OrderBooksAndPurchasePower.cs).
DELIMITER //

-- Disclaimers by id (FundAlloca, FundWithdr, PG-BA ...) and language.
CREATE TABLE tbl_Disclaimers (
  sDisclaimerId VARCHAR(20) NOT NULL,
  sDisclaimerContent TEXT NOT NULL,
  sLanguage VARCHAR(10) NOT NULL DEFAULT 'en',
  PRIMARY KEY (sDisclaimerId, sLanguage)
)//

-- The notice before a transfer (PG-NOTIFY) and the note under the bank list (PG-BA).
INSERT INTO tbl_Disclaimers (sDisclaimerId, sDisclaimerContent) VALUES
  ('PG-NOTIFY', 'Funds transfers are subject to your bank''s approval and may take up to one working day to show in your limits.'),
  ('PG-BA', 'Only the banks listed here can transfer funds to your trading account.')//

CREATE PROCEDURE stp_GetDisclaimerDetails(IN p_sDisclaimerId VARCHAR(20))
BEGIN
  SELECT sDisclaimerId, sDisclaimerContent, sLanguage FROM tbl_Disclaimers WHERE sDisclaimerId = p_sDisclaimerId ORDER BY sLanguage;
END//

-- The payment gateway's products (funds of a trading product, the module wallets 7 and 8 ...): which
-- the client may see, transfer to, allocate to or withdraw from; nBankMapping 1 when only mapped banks
-- serve it; nOMMktSegId the manager's market segment it funds; bSystemProduct 0 for a premium product;
-- bCashSegment 1 when only cash-segment clients have it; tCutOffTime the day's last withdrawal time.
CREATE TABLE tbl_PGProducts (
  nProductId INT NOT NULL PRIMARY KEY,
  sProductName VARCHAR(50) NOT NULL,
  sActivityCode VARCHAR(10) NOT NULL DEFAULT 'SA',
  bIsDisplay TINYINT NOT NULL DEFAULT 1,
  bIsTransfer TINYINT NOT NULL DEFAULT 1,
  bAllocation TINYINT NOT NULL DEFAULT 1,
  bWithdrawal TINYINT NOT NULL DEFAULT 1,
  nBankMapping INT NOT NULL DEFAULT 0,
  sStatus CHAR(1) NOT NULL DEFAULT 'A',
  nOMMktSegId INT NULL,
  bSystemProduct TINYINT(1) NOT NULL DEFAULT 1,
  nSequenceId INT NOT NULL DEFAULT 0,
  bCashSegment TINYINT(1) NOT NULL DEFAULT 0,
  tCutOffTime TIME NULL,
  sManagerVersion VARCHAR(20) NOT NULL DEFAULT ''
)//

-- The banks of the payment gateway; sBankURL where an HTTP bank answers; sMasterBankId the bank (or
-- aggregator) it belongs to (empty: itself); bLinkUp and bAnswers tell whether the bank's link is up
-- and whether the bank answers on it; sBrokerCode the broker's code at the bank; sS2S its server-to-server
-- integration (empty: none).
CREATE TABLE tbl_PGBanks (
  sBankId VARCHAR(20) NOT NULL PRIMARY KEY,
  sBankName VARCHAR(100) NOT NULL,
  sBankURL VARCHAR(200) NOT NULL DEFAULT '',
  bActive TINYINT NOT NULL DEFAULT 1,
  sMasterBankId VARCHAR(20) NOT NULL DEFAULT '',
  bLinkUp TINYINT NOT NULL DEFAULT 1,
  bAnswers TINYINT NOT NULL DEFAULT 1,
  sBrokerCode VARCHAR(20) NOT NULL DEFAULT '',
  sS2S VARCHAR(10) NOT NULL DEFAULT ''
)//

-- The banks (and gateways) that serve a product: sGatewayType NB net banking, DC debit card, UPI; an
-- aggregator's bank id, merchant id, third-party block and group, and the name shown for the mapping;
-- sMemberId the client the mapping is for (empty: all).
CREATE TABLE tbl_PGProductBanks (
  nProductId INT NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  sAggregatorBankId VARCHAR(20) NOT NULL DEFAULT '',
  sMerchantId VARCHAR(50) NOT NULL DEFAULT '',
  nBlockThirdParty INT NOT NULL DEFAULT 0,
  nGroupId INT NOT NULL DEFAULT 0,
  sMappedBankName VARCHAR(100) NOT NULL DEFAULT '',
  sGatewayType VARCHAR(5) NOT NULL DEFAULT 'NB',
  sMemberId VARCHAR(50) NOT NULL DEFAULT '',
  PRIMARY KEY (nProductId, sBankId)
)//

-- The client's funds in a product (sAccount the product id) or an exchange (sAccount the exchange).
CREATE TABLE tbl_PGBalances (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sAccount VARCHAR(20) NOT NULL,
  nBalance DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sUserId, sGroupId, sAccount)
)//

-- The client's accounts at a bank: the balance and what is held of it.
CREATE TABLE tbl_PGBankAccounts (
  sClientId VARCHAR(50) NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  sAccountNo VARCHAR(30) NOT NULL,
  nBalance DECIMAL(18,2) NOT NULL DEFAULT 0,
  nHeld DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (sClientId, sBankId, sAccountNo)
)//

-- Payouts from a product to the client's bank.
CREATE TABLE tbl_PGPayouts (
  sTxnRefNo VARCHAR(30) NOT NULL PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nProductId INT NOT NULL,
  sProduct VARCHAR(50) NOT NULL,
  sExchange VARCHAR(20) NOT NULL DEFAULT '',
  nAmount DECIMAL(18,2) NOT NULL,
  sDescription VARCHAR(200) NOT NULL DEFAULT '',
  dtModifiedDate DATETIME NOT NULL
)//

-- The last id given out per kind of document (12 fund transfers, 13 payouts).
CREATE TABLE tbl_PGUniqueIds (
  nDocType INT NOT NULL PRIMARY KEY,
  nLastId BIGINT NOT NULL
)//

INSERT IGNORE INTO tbl_PGUniqueIds (nDocType, nLastId) VALUES (12, 9100000), (13, 9300000)//

-- The next id of a kind of document.
CREATE PROCEDURE stp_GetUniqueID(IN p_nDocType INT)
BEGIN
  INSERT IGNORE INTO tbl_PGUniqueIds (nDocType, nLastId) VALUES (p_nDocType, 0);
  UPDATE tbl_PGUniqueIds SET nLastId = LAST_INSERT_ID(nLastId + 1) WHERE nDocType = p_nDocType;
  SELECT LAST_INSERT_ID() AS nUniqueId;
END//

-- The active banks among a comma-separated list of allowed ones.
CREATE PROCEDURE stp_PGGetAllowedBanks(IN p_sAllowedBanks VARCHAR(500))
BEGIN
  SELECT sBankId, sBankName, sBankURL FROM tbl_PGBanks
  WHERE bActive = 1 AND FIND_IN_SET(sBankId, REPLACE(p_sAllowedBanks, ' ', '')) > 0 ORDER BY sBankId;
END//

-- The client's banks and the products each serves.
CREATE PROCEDURE stp_PGGetProductBankDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT p.nProductId, p.sProductName, b.sBankId, b.sBankName
  FROM tbl_UserBanks u
  JOIN tbl_PGBanks b ON b.sBankId = u.sBankId AND b.bActive = 1
  JOIN tbl_PGProductBanks pb ON pb.sBankId = b.sBankId
  JOIN tbl_PGProducts p ON p.nProductId = pb.nProductId AND p.sStatus = 'A'
  WHERE u.sUserId = p_sUserId AND u.sGroupId = p_sGroupId
  ORDER BY p.nProductId, b.sBankId;
END//

-- Active products of an activity (empty: all), one product when given, only displayed / transferable ones when asked.
CREATE PROCEDURE stp_PGGetProductList(IN p_sProductId VARCHAR(20), IN p_sActivityCode VARCHAR(10), IN p_bIsDisplay TINYINT, IN p_bIsTransfer TINYINT)
BEGIN
  SELECT nProductId AS sProductId, sProductName FROM tbl_PGProducts
  WHERE sStatus = 'A'
    AND (IFNULL(p_sProductId, '') IN ('', '0') OR nProductId = p_sProductId)
    AND (IFNULL(p_sActivityCode, '') = '' OR sActivityCode = p_sActivityCode)
    AND (IFNULL(p_bIsDisplay, 0) = 0 OR bIsDisplay = 1)
    AND (IFNULL(p_bIsTransfer, 0) = 0 OR bIsTransfer = 1)
  ORDER BY nProductId;
END//

-- Products open to withdrawal (W) or allocation (A), one when given, with the client's balance in each.
CREATE PROCEDURE stp_PGGetProductBalances(IN p_sKind CHAR(1), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sProductId VARCHAR(20))
BEGIN
  SELECT p.nProductId, p.sProductName, IFNULL(b.nBalance, 0) AS nBalance
  FROM tbl_PGProducts p
  LEFT JOIN tbl_PGBalances b ON b.sUserId = p_sUserId AND b.sGroupId = p_sGroupId AND b.sAccount = CAST(p.nProductId AS CHAR)
  WHERE p.sStatus = 'A'
    AND ((p_sKind = 'W' AND p.bWithdrawal = 1) OR (p_sKind = 'A' AND p.bAllocation = 1))
    AND (IFNULL(p_sProductId, '') IN ('', '0') OR p.nProductId = p_sProductId)
  ORDER BY p.nProductId;
END//

CREATE PROCEDURE stp_PGGetBanksForTransReport()
BEGIN
  SELECT sBankId, sBankName FROM tbl_PGBanks WHERE bActive = 1 ORDER BY sBankId;
END//

-- A payout from a product to the bank: refused (nResult 1) when the amount is above the product's balance.
CREATE PROCEDURE stp_PGInsertPayoutRequest(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sProductId VARCHAR(20), IN p_sExchange VARCHAR(20),
  IN p_sNarration VARCHAR(200), IN p_nAmount DECIMAL(18,2))
BEGIN
  DECLARE v_nId BIGINT;
  UPDATE tbl_PGBalances SET nBalance = nBalance - p_nAmount
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sAccount = p_sProductId AND nBalance >= p_nAmount;
  IF ROW_COUNT() = 0 THEN
    SELECT 1 AS nResult, 'Amount exceeds the available balance' AS sMessage;
  ELSE
    UPDATE tbl_PGUniqueIds SET nLastId = LAST_INSERT_ID(nLastId + 1) WHERE nDocType = 13;
    SET v_nId = LAST_INSERT_ID();
    INSERT INTO tbl_PGPayouts (sTxnRefNo, sUserId, sGroupId, nProductId, sProduct, sExchange, nAmount, sDescription, dtModifiedDate)
    SELECT v_nId, p_sUserId, p_sGroupId, p_sProductId, IFNULL((SELECT sProductName FROM tbl_PGProducts WHERE nProductId = p_sProductId), p_sProductId),
           IFNULL(p_sExchange, ''), p_nAmount, IFNULL(p_sNarration, ''), NOW();
    SELECT 0 AS nResult, CONCAT('Payout request submitted. Transaction Reference No: ', v_nId) AS sMessage;
  END IF;
END//

-- The client's latest payouts (p_nCount of them) between two yyyyMMdd dates ('0': no bound), of a product
-- id and name (empty: all).
CREATE PROCEDURE stp_GetPayoutReport(IN p_sUserId VARCHAR(50), IN p_sFrom VARCHAR(8), IN p_sTo VARCHAR(8), IN p_sProductId VARCHAR(20),
  IN p_sGroupId VARCHAR(20), IN p_sProduct VARCHAR(50), IN p_nCount INT)
BEGIN
  SELECT sProduct, nAmount, sTxnRefNo, sDescription, dtModifiedDate FROM tbl_PGPayouts
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId
    AND (IFNULL(p_sProductId, '') IN ('', '0') OR nProductId = p_sProductId)
    AND (IFNULL(p_sProduct, '') = '' OR sProduct = p_sProduct)
    AND (IFNULL(p_sFrom, '') IN ('', '0') OR DATE_FORMAT(dtModifiedDate, '%Y%m%d') >= p_sFrom)
    AND (IFNULL(p_sTo, '') IN ('', '0') OR DATE_FORMAT(dtModifiedDate, '%Y%m%d') <= p_sTo)
  ORDER BY dtModifiedDate DESC, sTxnRefNo DESC
  LIMIT p_nCount;
END//

-- Moves funds between two exchanges of the client; 1 when done, 0 above the first one's balance.
CREATE PROCEDURE stp_PGAllocateFunds(IN p_sTxnRefNo VARCHAR(30), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sFrom VARCHAR(20),
  IN p_sTo VARCHAR(20), IN p_nAmount DECIMAL(18,2))
BEGIN
  UPDATE tbl_PGBalances SET nBalance = nBalance - p_nAmount
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sAccount = p_sFrom AND nBalance >= p_nAmount AND p_nAmount > 0;
  IF ROW_COUNT() = 0 THEN
    SELECT 0 AS nDone;
  ELSE
    INSERT INTO tbl_PGBalances (sUserId, sGroupId, sAccount, nBalance) VALUES (p_sUserId, p_sGroupId, p_sTo, p_nAmount)
      ON DUPLICATE KEY UPDATE nBalance = nBalance + p_nAmount;
    INSERT INTO tbl_PGFundAllocations (sTxnRefNo, sDealerId, sGroupId, sProductCode, sTransactionType, sFromProduct, sToProduct, nAmount, sInitiatedBy, dtModifiedDate)
      VALUES (p_sTxnRefNo, p_sUserId, p_sGroupId, '', 'ALLOCATION', p_sFrom, p_sTo, ROUND(p_nAmount * 100), 'W', NOW());
    SELECT 1 AS nDone;
  END IF;
END//

-- A withdrawal request from a product (status R), its amount taken off the balance; 1 when done, 0 above the balance.
CREATE PROCEDURE stp_PGInsertWithdrawal(IN p_sTxnRefNo VARCHAR(30), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sProductId VARCHAR(20),
  IN p_nAmount DECIMAL(18,2))
BEGIN
  UPDATE tbl_PGBalances SET nBalance = nBalance - p_nAmount
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sAccount = p_sProductId AND nBalance >= p_nAmount AND p_nAmount > 0;
  IF ROW_COUNT() = 0 THEN
    SELECT 0 AS nDone;
  ELSE
    INSERT INTO tbl_PGFundWithdrawals (sTxnRefNo, sDealerId, sGroupId, sProductCode, sProduct, nAmount, sStatus, dTransactionDate)
    SELECT p_sTxnRefNo, p_sUserId, p_sGroupId, p_sProductId,
           IFNULL((SELECT sProductName FROM tbl_PGProducts WHERE CAST(nProductId AS CHAR) = p_sProductId), p_sProductId), p_nAmount, 'R', NOW();
    SELECT 1 AS nDone;
  END IF;
END//

-- Sets the status of the client's withdrawal request; a cancellation (C) is of a request that may still be
-- cancelled (pending and of today): it gives the amount back to the product's balance kept here and records
-- who cancelled it and when. The rows changed.
CREATE PROCEDURE stp_PGUpdateWithdrawalStatus(IN p_sDealerId VARCHAR(50), IN p_sTxnRefNo VARCHAR(30), IN p_sStatus VARCHAR(20))
BEGIN
  DECLARE v_nRows INT DEFAULT 0;
  IF p_sStatus = 'C' THEN
    UPDATE tbl_PGBalances b JOIN tbl_PGFundWithdrawals w
      ON w.sDealerId = b.sUserId AND w.sGroupId = b.sGroupId AND w.sProductCode = b.sAccount
    SET b.nBalance = b.nBalance + w.nAmount
    WHERE w.sDealerId = p_sDealerId AND w.sTxnRefNo = p_sTxnRefNo AND w.sStatus IN ('R', 'P') AND DATE(w.dTransactionDate) = CURDATE();
    INSERT INTO tbl_PGWithdrawalDetails (sTxnRefNo, sCancelledBy, dtCancelled)
    SELECT sTxnRefNo, p_sDealerId, NOW() FROM tbl_PGFundWithdrawals
    WHERE sDealerId = p_sDealerId AND sTxnRefNo = p_sTxnRefNo AND sStatus IN ('R', 'P') AND DATE(dTransactionDate) = CURDATE()
    ON DUPLICATE KEY UPDATE sCancelledBy = p_sDealerId, dtCancelled = NOW();
    UPDATE tbl_PGFundWithdrawals SET sStatus = 'C'
    WHERE sDealerId = p_sDealerId AND sTxnRefNo = p_sTxnRefNo AND sStatus IN ('R', 'P') AND DATE(dTransactionDate) = CURDATE();
  ELSE
    UPDATE tbl_PGFundWithdrawals SET sStatus = p_sStatus WHERE sDealerId = p_sDealerId AND sTxnRefNo = p_sTxnRefNo AND sStatus <> p_sStatus;
  END IF;
  SET v_nRows = ROW_COUNT();
  SELECT v_nRows AS nRows;
END//

-- Cancels a withdrawal request still pending (R or P) and gives its amount back to the product; the rows cancelled.
CREATE PROCEDURE stp_PGCancelWithdrawalRequest(IN p_sTxnRefNo VARCHAR(30))
BEGIN
  DECLARE v_nRows INT DEFAULT 0;
  UPDATE tbl_PGBalances b JOIN tbl_PGFundWithdrawals w
    ON w.sDealerId = b.sUserId AND w.sGroupId = b.sGroupId AND w.sProductCode = b.sAccount
  SET b.nBalance = b.nBalance + w.nAmount
  WHERE w.sTxnRefNo = p_sTxnRefNo AND w.sStatus IN ('R', 'P');
  UPDATE tbl_PGFundWithdrawals SET sStatus = 'C' WHERE sTxnRefNo = p_sTxnRefNo AND sStatus IN ('R', 'P');
  SET v_nRows = ROW_COUNT();
  SELECT v_nRows AS nRows;
END//

-- A hold must fit the client's free balance at the bank, a release what is held; nResult 0 when it does.
CREATE PROCEDURE stp_PGValidateHoldRelease(IN p_sClientId VARCHAR(50), IN p_sBankId VARCHAR(20), IN p_nAmount DECIMAL(18,2), IN p_bIsHold TINYINT,
  IN p_bIsRelease TINYINT)
BEGIN
  DECLARE v_nBalance DECIMAL(18,2);
  DECLARE v_nHeld DECIMAL(18,2);
  SELECT SUM(nBalance), SUM(nHeld) INTO v_nBalance, v_nHeld FROM tbl_PGBankAccounts WHERE sClientId = p_sClientId AND sBankId = p_sBankId;
  IF v_nBalance IS NULL THEN
    SELECT 1 AS nResult, 'No account of the client at this bank' AS sMessage;
  ELSEIF p_nAmount <= 0 THEN
    SELECT 2 AS nResult, 'Invalid amount' AS sMessage;
  ELSEIF p_bIsHold = 1 AND p_nAmount > v_nBalance - v_nHeld THEN
    SELECT 3 AS nResult, 'Amount exceeds the available balance' AS sMessage;
  ELSEIF p_bIsRelease = 1 AND p_nAmount > v_nHeld THEN
    SELECT 4 AS nResult, 'Amount exceeds the held amount' AS sMessage;
  ELSE
    SELECT 0 AS nResult, 'Transaction is valid' AS sMessage;
  END IF;
END//

-- The trading manager's CRP margins: threshold, default margin and maximum exposure of a client's
-- scrip by side (1 buy, 2 sell), product type (1, 2, 4, 8, 64) and market type (1 equities, 2 futures, 3 options).
CREATE TABLE tbl_MarginInfo (
  sClientCode VARCHAR(50) NOT NULL,
  sExchange VARCHAR(20) NOT NULL,
  sScripId VARCHAR(20) NOT NULL,
  nBuySell INT NOT NULL,
  nProductType INT NOT NULL,
  nMarketType INT NOT NULL,
  nThreshold DECIMAL(18,2) NOT NULL,
  nDefaultMargin DECIMAL(18,2) NOT NULL,
  nMaxExposure DECIMAL(18,2) NOT NULL,
  PRIMARY KEY (sClientCode, sExchange, sScripId, nBuySell, nProductType, nMarketType)
)//

CREATE PROCEDURE stp_GetMarginInfoByMarketSegment(IN p_sClientCode VARCHAR(50), IN p_sExchange VARCHAR(20), IN p_sScripId VARCHAR(20), IN p_nBuySell INT,
  IN p_nProductType INT, IN p_nMarketType INT)
BEGIN
  SELECT nThreshold, nDefaultMargin, nMaxExposure FROM tbl_MarginInfo
  WHERE sClientCode = p_sClientCode AND sExchange = p_sExchange AND sScripId = p_sScripId AND nBuySell = p_nBuySell
    AND nProductType = p_nProductType AND nMarketType = p_nMarketType;
END//

-- The MCX-SX equity SPOS status of a client and the exchange's pre-open status.
CREATE TABLE tbl_MCXSXStatus (
  sClientCode VARCHAR(50) NOT NULL,
  sExchange VARCHAR(20) NOT NULL,
  sSPOSStatus VARCHAR(10) NOT NULL DEFAULT '',
  sPreOpenStatus VARCHAR(10) NOT NULL DEFAULT '',
  PRIMARY KEY (sClientCode, sExchange)
)//

CREATE PROCEDURE stp_GetMCXSXSPOSStatus(IN p_sClientCode VARCHAR(50), IN p_sExchange VARCHAR(20), IN p_sType VARCHAR(5))
BEGIN
  SELECT sSPOSStatus FROM tbl_MCXSXStatus WHERE sClientCode = p_sClientCode AND sExchange = p_sExchange;
END//

CREATE PROCEDURE stp_GetMCXSXPreOpenStatus(IN p_sClientCode VARCHAR(50), IN p_sExchange VARCHAR(20))
BEGIN
  SELECT sPreOpenStatus FROM tbl_MCXSXStatus WHERE sClientCode = p_sClientCode AND sExchange = p_sExchange;
END//

-- The exchanges with their brokerage, in ten-thousandths.
CREATE TABLE tbl_ExchangeMaster (
  cExchange VARCHAR(10) NOT NULL PRIMARY KEY,
  cExchDesc VARCHAR(100) NOT NULL,
  nBrokeragePercent BIGINT NOT NULL DEFAULT 0,
  nFlatValue BIGINT NOT NULL DEFAULT 0,
  nMinFlatValue BIGINT NOT NULL DEFAULT 0
)//

CREATE PROCEDURE stp_GetExchangeMaster()
BEGIN
  SELECT cExchange, cExchDesc, nBrokeragePercent, nFlatValue, nMinFlatValue FROM tbl_ExchangeMaster ORDER BY cExchange;
END//

-- A client's multi-leg orders, a row a leg, and the columns a client assigned to a book.
CREATE TABLE tbl_MultiLegOrders (
  sClientCode VARCHAR(50) NOT NULL,
  nOrderNo BIGINT NOT NULL,
  nLegNo INT NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nBuySell INT NOT NULL,
  nQuantity INT NOT NULL,
  nPrice DECIMAL(18,2) NOT NULL,
  sStatus VARCHAR(20) NOT NULL,
  PRIMARY KEY (sClientCode, nOrderNo, nLegNo)
)//

CREATE TABLE tbl_BookColumns (
  sClientCode VARCHAR(50) NOT NULL,
  sBook VARCHAR(20) NOT NULL,
  sAssignedColumns VARCHAR(500) NOT NULL,
  PRIMARY KEY (sClientCode, sBook)
)//

-- The legs, the orders (legs counted), and the columns assigned to the multi-leg book.
CREATE PROCEDURE stp_GetMultiLegOrderBook(IN p_sClientCode VARCHAR(50))
BEGIN
  SELECT nOrderNo, nLegNo, nMarketSegmentId, nToken, sSymbol, nBuySell, nQuantity, nPrice, sStatus FROM tbl_MultiLegOrders
  WHERE sClientCode = p_sClientCode ORDER BY nOrderNo, nLegNo;
  SELECT nOrderNo, COUNT(*) AS nLegs FROM tbl_MultiLegOrders WHERE sClientCode = p_sClientCode GROUP BY nOrderNo ORDER BY nOrderNo;
  SELECT sAssignedColumns AS AssignedColumns FROM tbl_BookColumns WHERE sClientCode = p_sClientCode AND sBook = 'MULTILEG';
END//

-- The equity purchase power of an account.
CREATE TABLE tbl_PurchasePower (
  sAccount VARCHAR(50) NOT NULL PRIMARY KEY,
  nCash DECIMAL(18,2) NOT NULL DEFAULT 0,
  nCollateral DECIMAL(18,2) NOT NULL DEFAULT 0,
  nUtilized DECIMAL(18,2) NOT NULL DEFAULT 0
)//

CREATE PROCEDURE stp_PurchasePowerEquity(IN p_sAccount VARCHAR(50))
BEGIN
  SELECT sAccount, nCash, nCollateral, nUtilized, nCash + nCollateral - nUtilized AS Balance FROM tbl_PurchasePower WHERE sAccount = p_sAccount;
END//

-- An account's holdings (of a market segment and exchange unless empty) with the day's trades of each scrip.
CREATE PROCEDURE stp_ViewHoldings(IN p_sSegments VARCHAR(20), IN p_sAccount VARCHAR(50), IN p_sMarketSegmentId VARCHAR(20), IN p_sExchange VARCHAR(10))
BEGIN
  SELECT h.nMarketSegmentId, h.nToken, h.sSymbol, h.nQuantity * h.fAvgPrice AS nHoldingValue, h.nQuantity AS nPreviousHolding,
         h.fAvgPrice AS nAvgPrice, 0 AS nOrderBuyQty, 0 AS nOrderSellQty, IFNULL(p.nBuyQty, 0) AS nBuyQuantity, IFNULL(p.fBuyAvg, 0) AS nAvgBuyPrice,
         IFNULL(p.nSellQty, 0) AS nSellQuantity, IFNULL(p.fSellAvg, 0) AS nAvgSellPrice,
         h.nQuantity + IFNULL(p.nBuyQty, 0) - IFNULL(p.nSellQty, 0) AS nNetQuantity, h.nPoolQty AS nBlocked,
         h.nQuantity - h.nPoolQty AS nFreeBalance, h.fLTP AS nLTP
  FROM tbl_Holdings h
  LEFT JOIN tbl_NetPositions p ON p.sAccount = h.sAccount AND p.sAccountNumber = h.sAccountNumber AND p.nMarketSegmentId = h.nMarketSegmentId AND p.nToken = h.nToken
  WHERE h.sAccount = p_sAccount
    AND (IFNULL(p_sSegments, '') = '' OR h.sAccountNumber = p_sSegments)
    AND (IFNULL(p_sMarketSegmentId, '') IN ('', '0') OR h.nMarketSegmentId = p_sMarketSegmentId)
    AND (IFNULL(p_sExchange, '') = '' OR h.sExchange = p_sExchange)
  ORDER BY h.nMarketSegmentId, h.sSymbol;
END//

-- The trades the ticker shows, latest first.
CREATE TABLE tbl_TradeTicker (
  nTradeNo BIGINT NOT NULL PRIMARY KEY,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nQuantity INT NOT NULL,
  nPrice DECIMAL(18,2) NOT NULL,
  dtTradeTime DATETIME NOT NULL
)//

CREATE PROCEDURE stp_GetTradeTickerDetails()
BEGIN
  SELECT nTradeNo, nMarketSegmentId, nToken, sSymbol, nQuantity, nPrice, DATE_FORMAT(dtTradeTime, '%H:%i:%s') AS sTradeTime
  FROM tbl_TradeTicker ORDER BY dtTradeTime DESC, nTradeNo DESC LIMIT 50;
END//

-- Scrip lists of a segment by symbol prefix.
CREATE PROCEDURE stp_GetScripSymbols(IN p_sSegmentId VARCHAR(20), IN p_sPrefix VARCHAR(50), IN p_sSeries VARCHAR(10))
BEGIN
  SELECT DISTINCT sSymbol FROM tbl_Scrips
  WHERE nMarketSegmentId = p_sSegmentId AND sSymbol LIKE CONCAT(IFNULL(p_sPrefix, ''), '%')
    AND (IFNULL(p_sSeries, '') = '' OR sSeries = p_sSeries)
  ORDER BY sSymbol;
END//

CREATE PROCEDURE stp_GetScripSeries(IN p_sSegmentId VARCHAR(20), IN p_sPrefix VARCHAR(50))
BEGIN
  SELECT DISTINCT sSeries FROM tbl_Scrips
  WHERE nMarketSegmentId = p_sSegmentId AND sSymbol LIKE CONCAT(IFNULL(p_sPrefix, ''), '%') AND sSeries <> ''
  ORDER BY sSeries;
END//

-- The contracts of a segment by symbol prefix, of one expiry (ddMONyyyy) unless empty.
CREATE PROCEDURE stp_GetScripDetailsForEquities(IN p_sSegmentId VARCHAR(20), IN p_sPrefix VARCHAR(50), IN p_sExpiry VARCHAR(20))
BEGIN
  SELECT nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, sISIN FROM tbl_Scrips
  WHERE nMarketSegmentId = p_sSegmentId AND sSymbol LIKE CONCAT(IFNULL(p_sPrefix, ''), '%')
    AND (IFNULL(p_sExpiry, '') = '' OR UPPER(DATE_FORMAT(dExpiryDate, '%d%b%Y')) = UPPER(p_sExpiry))
  ORDER BY sSymbol, sSeries;
END//

-- The Dubai Financial Market's segment, whose prices show three decimals.
INSERT IGNORE INTO tbl_Lookups (sKind, sCode, sText) VALUES ('EXCHANGE', '60', 'DFM')//

DELIMITER ;
