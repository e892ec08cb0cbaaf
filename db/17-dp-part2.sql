-- The depository gateway, part 2: hold and release requests and the banks' answers, the holding
-- view they change, the trading manager's DP stock (allocation and deallocation), EDIS approvals
-- and their request/response log.
DELIMITER //

-- A hold or release request row (the log that stp_GetDPHoldReleaseDetails reads); the CNT dealer
-- is sent by some callers only.
CREATE PROCEDURE stp_InsertDPBankRequest(IN p_sAppId VARCHAR(50), IN p_sTranId VARCHAR(5), IN p_sTxnRefNo VARCHAR(30), IN p_sUserId VARCHAR(50),
  IN p_sGroupId VARCHAR(20), IN p_sDealerCode VARCHAR(50), IN p_sManagerId VARCHAR(50), IN p_sExchange VARCHAR(10), IN p_sDPBankId VARCHAR(20),
  IN p_sDPClientId VARCHAR(50), IN p_sDPBeneficiaryId VARCHAR(50), IN p_sScripName VARCHAR(100), IN p_sISINNo VARCHAR(20), IN p_nQuantity INT,
  IN p_sDescription VARCHAR(200), IN p_sBatchId VARCHAR(80), IN p_sCNTDealerId VARCHAR(50))
BEGIN
  INSERT INTO tbl_DPBankRequests (sAppId, sTranId, sDPTxnRefNo, sUserId, sGroupId, sInitiatedBy, sManagerId, sExchange, sDPBankId, sDPClientId,
    sDPBeneficiaryId, sScripName, sISINNo, nQuantity, sDescription, sBatchId, sCNTDealerId, dtDateTime)
  VALUES (IFNULL(p_sAppId, ''), p_sTranId, p_sTxnRefNo, p_sUserId, p_sGroupId, IFNULL(p_sDealerCode, ''), IFNULL(p_sManagerId, ''), IFNULL(p_sExchange, ''),
    p_sDPBankId, IFNULL(p_sDPClientId, ''), IFNULL(p_sDPBeneficiaryId, ''), IFNULL(p_sScripName, ''), p_sISINNo, p_nQuantity, IFNULL(p_sDescription, ''),
    IFNULL(p_sBatchId, ''), IFNULL(p_sCNTDealerId, ''), NOW());
END//

-- A bank's answer to one ISIN of a request (response code 0 done, 1 refused).
CREATE PROCEDURE stp_InsertDPBankResponse(IN p_sAppId VARCHAR(50), IN p_sTranId VARCHAR(5), IN p_sTxnRefNo VARCHAR(30), IN p_sUserId VARCHAR(50),
  IN p_sGroupId VARCHAR(20), IN p_sExchange VARCHAR(10), IN p_sDPBankId VARCHAR(20), IN p_sDPClientId VARCHAR(50), IN p_sDPBeneficiaryId VARCHAR(50),
  IN p_sISINNo VARCHAR(20), IN p_nQuantity INT, IN p_sBankRefNo VARCHAR(50), IN p_nResponseCode INT, IN p_sResponseMsg VARCHAR(300), IN p_sBankRespCode VARCHAR(20))
BEGIN
  INSERT INTO tbl_DPBankResponses (sAppId, sTranId, sDPTxnRefNo, sUserId, sGroupId, sExchange, sDPBankId, sDPClientId, sDPBeneficiaryId, sISINNo,
    nQuantity, sBankRefNo, nResponseCode, sResponseMsg, sBankRespCode, dtDateTime)
  VALUES (IFNULL(p_sAppId, ''), IFNULL(p_sTranId, ''), IFNULL(p_sTxnRefNo, ''), p_sUserId, p_sGroupId, IFNULL(p_sExchange, ''), p_sDPBankId,
    IFNULL(p_sDPClientId, ''), IFNULL(p_sDPBeneficiaryId, ''), p_sISINNo, p_nQuantity, IFNULL(p_sBankRefNo, ''), p_nResponseCode,
    IFNULL(p_sResponseMsg, ''), IFNULL(p_sBankRespCode, ''), NOW());
END//

-- Marks the request rows of a reference and ISIN as answered (flag Y).
CREATE PROCEDURE stp_DPUpdateResponseStatus(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sISINNo VARCHAR(20), IN p_sTxnRefNo VARCHAR(30),
  IN p_sFlag VARCHAR(1))
BEGIN
  UPDATE tbl_DPBankRequests SET sResponseStatus = p_sFlag
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sISINNo = p_sISINNo AND sDPTxnRefNo = p_sTxnRefNo;
END//

-- A hold (positive) or release (negative) moves the quantity between available and blocked.
CREATE PROCEDURE stp_UpdateHoldingView(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sDPBankId VARCHAR(20), IN p_sDPClientId VARCHAR(50),
  IN p_sDPId VARCHAR(20), IN p_sISINNo VARCHAR(20), IN p_nQuantity INT)
BEGIN
  UPDATE tbl_DPHoldingView SET nBlockedQty = nBlockedQty + p_nQuantity, nAvailDPBalanceQty = nAvailDPBalanceQty - p_nQuantity, dtUpdated = NOW()
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sDPBankId = p_sDPBankId AND sISINNo = p_sISINNo;
END//

-- The manager and dealer a request of a reference and ISIN was sent for.
CREATE PROCEDURE stp_GetDPOMSDetails(IN p_sTxnRefNo VARCHAR(30), IN p_sISINNo VARCHAR(20))
BEGIN
  SELECT sManagerId, sInitiatedBy AS sDealerCode FROM tbl_DPBankRequests
  WHERE sDPTxnRefNo = p_sTxnRefNo AND sISINNo = p_sISINNo ORDER BY nId DESC LIMIT 1;
END//

-- The trading manager's DP stock per user and ISIN (what may be sold against DP holdings), and its
-- answers to allocation requests by reference number: 0 done, -227 not enough quantity.
CREATE TABLE tbl_DPManagerStock (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sISIN VARCHAR(20) NOT NULL,
  nQuantity INT NOT NULL DEFAULT 0,
  nCollateralQty INT NOT NULL DEFAULT 0,
  PRIMARY KEY (sUserId, sGroupId, sISIN)
)//

CREATE TABLE tbl_DPManagerResponses (
  sRefNo VARCHAR(30) NOT NULL,
  sISIN VARCHAR(20) NOT NULL,
  nMessageCode INT NOT NULL,
  nQuantity INT NOT NULL,
  nResponseCode INT NOT NULL,
  dtDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sRefNo, sISIN)
)//

CREATE PROCEDURE stp_DPManagerAllocDealloc(IN p_sRefNo VARCHAR(30), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sISIN VARCHAR(20),
  IN p_nQuantity INT, IN p_nCollateralQty INT, IN p_nMessageCode INT)
BEGIN
  DECLARE v_nHeld INT DEFAULT 0;
  DECLARE v_nCode INT DEFAULT 0;
  SELECT IFNULL(SUM(nQuantity), 0) INTO v_nHeld FROM tbl_DPManagerStock WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sISIN = p_sISIN;
  IF v_nHeld + p_nQuantity < 0 THEN
    SET v_nCode = -227;
  ELSE
    INSERT INTO tbl_DPManagerStock (sUserId, sGroupId, sISIN, nQuantity, nCollateralQty) VALUES (p_sUserId, p_sGroupId, p_sISIN, p_nQuantity, p_nCollateralQty)
    ON DUPLICATE KEY UPDATE nQuantity = nQuantity + p_nQuantity, nCollateralQty = nCollateralQty + p_nCollateralQty;
  END IF;
  REPLACE INTO tbl_DPManagerResponses (sRefNo, sISIN, nMessageCode, nQuantity, nResponseCode, dtDateTime)
  VALUES (p_sRefNo, p_sISIN, p_nMessageCode, p_nQuantity, v_nCode, NOW());
END//

CREATE PROCEDURE stp_DPManagerGetResponse(IN p_sRefNo VARCHAR(30))
BEGIN
  SELECT nResponseCode FROM tbl_DPManagerResponses WHERE sRefNo = p_sRefNo ORDER BY dtDateTime DESC LIMIT 1;
END//

-- EDIS: the sell quantities the depository approved per user code and ISIN, logged by
-- stp_InsetEDISNonPOARequestResponse.
CREATE TABLE tbl_EDISRequests (
  nId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserCode VARCHAR(50) NOT NULL,
  sRequestType VARCHAR(20) NOT NULL,
  sEDISReqId VARCHAR(50) NOT NULL,
  sISIN VARCHAR(20) NOT NULL,
  sDepository VARCHAR(10) NOT NULL DEFAULT '',
  sDPId VARCHAR(30) NOT NULL DEFAULT '',
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nTotalAvailableQty INT NOT NULL DEFAULT 0,
  nApprovedQty INT NOT NULL DEFAULT 0,
  nOrderQty INT NOT NULL DEFAULT 0,
  sCliOrderNo VARCHAR(50) NOT NULL DEFAULT '',
  sProductCode VARCHAR(20) NOT NULL DEFAULT '',
  dtDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

CREATE PROCEDURE stp_InsetEDISNonPOARequestResponse(IN p_sUserCode VARCHAR(50), IN p_sRequestType VARCHAR(20), IN p_sEDISReqId VARCHAR(50),
  IN p_sISIN VARCHAR(20), IN p_sDepository VARCHAR(10), IN p_sDPId VARCHAR(30), IN p_nMarketSegmentId INT, IN p_nToken INT, IN p_nTotalAvailableQty INT,
  IN p_nApprovedQty INT, IN p_nOrderQty INT, IN p_sCliOrderNo VARCHAR(50), IN p_sProductCode VARCHAR(20))
BEGIN
  INSERT INTO tbl_EDISRequests (sUserCode, sRequestType, sEDISReqId, sISIN, sDepository, sDPId, nMarketSegmentId, nToken, nTotalAvailableQty,
    nApprovedQty, nOrderQty, sCliOrderNo, sProductCode, dtDateTime)
  VALUES (p_sUserCode, p_sRequestType, p_sEDISReqId, p_sISIN, p_sDepository, p_sDPId, p_nMarketSegmentId, p_nToken, p_nTotalAvailableQty,
    p_nApprovedQty, p_nOrderQty, p_sCliOrderNo, p_sProductCode, NOW());
  SELECT LAST_INSERT_ID() AS nId;
END//

-- A scrip's DP free quantity (the holdings' DP quantity), today's free quantity (received today)
-- and the quantity approved through EDIS today; then whether the user's DP quantity is checked
-- (1 when the user has a beneficiary account).
CREATE PROCEDURE stp_GetEDISDPApprovedFreeQty(IN p_sUserCode VARCHAR(50), IN p_nMarketSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT IFNULL(SUM(h.nDPQty), 0) AS DPFreeQty, IFNULL(SUM(h.nRecvQty), 0) AS TodayFreeQty,
         (SELECT SUM(e.nApprovedQty) FROM tbl_EDISRequests e WHERE e.sUserCode = p_sUserCode AND e.sISIN = s.sISIN AND DATE(e.dtDateTime) = CURDATE()) AS ApprovedQuantity,
         s.sISIN AS sISINCode, s.sSymbol AS sSecurityDesc
  FROM tbl_Scrips s LEFT JOIN tbl_Holdings h ON h.sAccount = p_sUserCode AND h.nMarketSegmentId = s.nMarketSegmentId AND h.nToken = s.nToken
  WHERE s.nMarketSegmentId = p_nMarketSegmentId AND s.nToken = p_nToken GROUP BY s.sISIN, s.sSymbol;
  SELECT IF(EXISTS (SELECT 1 FROM tbl_DPBeneficiaries b JOIN tbl_Users u ON u.sUserId = b.sUserId AND u.sGroupId = b.sGroupId
                    WHERE u.sUserCode = p_sUserCode), 1, 0) AS DPCheck;
END//

-- The bank's books: a hold (positive) moves free quantity to blocked, a release (negative) back.
CREATE PROCEDURE stp_DPBankMoveQty(IN p_sDPBankId VARCHAR(20), IN p_sClientKey VARCHAR(50), IN p_sISIN VARCHAR(20), IN p_nQuantity INT)
BEGIN
  UPDATE tbl_DPBankHoldings SET nFreeQty = nFreeQty - p_nQuantity, nBlockedQty = nBlockedQty + p_nQuantity
  WHERE sDPBankId = p_sDPBankId AND sClientKey = p_sClientKey AND sISIN = p_sISIN;
END//

DELIMITER ;
