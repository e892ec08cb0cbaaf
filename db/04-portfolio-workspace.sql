-- The risk server's holdings and positions (portfolios), auctions, scrips, recommendations,
-- column templates of a kind, and the client's workspace layouts.
DELIMITER //

-- Holdings of an account (sAccount) and account number (sAccountNumber), valued at fLTP; n*BlockQty:
-- the blocked part of the pool, receivable and today's quantity (nQuantity less DP, receivable, pool).
CREATE TABLE tbl_Holdings (
  sAccount VARCHAR(50) NOT NULL,
  sAccountNumber VARCHAR(20) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nQuantity INT NOT NULL,
  fAvgPrice DECIMAL(18,4) NOT NULL,
  fLTP DECIMAL(18,4) NOT NULL,
  sExchange VARCHAR(10) NOT NULL DEFAULT 'NSE',
  nDPQty INT NOT NULL DEFAULT 0,
  nRecvQty INT NOT NULL DEFAULT 0,
  nPoolQty INT NOT NULL DEFAULT 0,
  nPoolBlockQty INT NOT NULL DEFAULT 0,
  nRecvBlockQty INT NOT NULL DEFAULT 0,
  nTodayBlockQty INT NOT NULL DEFAULT 0,
  PRIMARY KEY (sAccount, sAccountNumber, nMarketSegmentId, nToken)
)//

-- The day's trades of an account summed by scrip.
CREATE TABLE tbl_NetPositions (
  sAccount VARCHAR(50) NOT NULL,
  sAccountNumber VARCHAR(20) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nBuyQty INT NOT NULL DEFAULT 0,
  nSellQty INT NOT NULL DEFAULT 0,
  fBuyAvg DECIMAL(18,4) NOT NULL DEFAULT 0,
  fSellAvg DECIMAL(18,4) NOT NULL DEFAULT 0,
  fLTP DECIMAL(18,4) NOT NULL,
  sExchange VARCHAR(10) NOT NULL DEFAULT 'NSE',
  nPositionType INT NOT NULL DEFAULT 1,
  PRIMARY KEY (sAccount, sAccountNumber, nMarketSegmentId, nToken)
)//

CREATE PROCEDURE stp_GetStockView(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20))
BEGIN
  SELECT sSymbol AS Symbol, nMarketSegmentId, nToken, nQuantity AS Quantity,
         nQuantity * fAvgPrice AS InvestmentCost, nQuantity * fLTP AS CurrentMarketValue,
         nQuantity * (fLTP - fAvgPrice) AS UnrealizedGainLoss,
         IF(fAvgPrice = 0, 0, (fLTP - fAvgPrice) * 100 / fAvgPrice) AS PercentUnrealized
  FROM tbl_Holdings WHERE sAccount = p_sAccount AND sAccountNumber = p_sAccountNumber ORDER BY sSymbol;
END//

CREATE PROCEDURE stp_GetNetPosition(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20))
BEGIN
  SELECT sSymbol AS Symbol, nMarketSegmentId, nToken, nBuyQty AS BuyQty, nSellQty AS SellQty, nBuyQty - nSellQty AS NetQty,
         fBuyAvg AS BuyAvg, fSellAvg AS SellAvg, fLTP AS LTP,
         nSellQty * fSellAvg - nBuyQty * fBuyAvg + (nBuyQty - nSellQty) * fLTP AS MTM
  FROM tbl_NetPositions WHERE sAccount = p_sAccount AND sAccountNumber = p_sAccountNumber ORDER BY sSymbol;
END//

-- Holdings plus the day's net quantity, one row a scrip.
CREATE PROCEDURE stp_GetCombinedPortfolio(IN p_sAccount VARCHAR(50), IN p_sAccountNumber VARCHAR(20))
BEGIN
  SELECT sSymbol AS Symbol, nMarketSegmentId, nToken, SUM(nQty) AS Quantity, SUM(fCost) AS InvestmentCost,
         SUM(nQty) * MAX(fLTP) AS CurrentMarketValue, SUM(nQty) * MAX(fLTP) - SUM(fCost) AS UnrealizedGainLoss
  FROM (SELECT sSymbol, nMarketSegmentId, nToken, nQuantity AS nQty, nQuantity * fAvgPrice AS fCost, fLTP
        FROM tbl_Holdings WHERE sAccount = p_sAccount AND sAccountNumber = p_sAccountNumber
        UNION ALL
        SELECT sSymbol, nMarketSegmentId, nToken, nBuyQty - nSellQty, nBuyQty * fBuyAvg - nSellQty * fSellAvg, fLTP
        FROM tbl_NetPositions WHERE sAccount = p_sAccount AND sAccountNumber = p_sAccountNumber) p
  GROUP BY sSymbol, nMarketSegmentId, nToken ORDER BY sSymbol;
END//

CREATE TABLE tbl_AuctionStatus (
  nMarketSegmentId INT NOT NULL,
  sAuctionNumber VARCHAR(20) NOT NULL,
  sStatus VARCHAR(20) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, sAuctionNumber)
)//

CREATE PROCEDURE stp_GetAllAuctionStatus()
BEGIN
  SELECT nMarketSegmentId, sAuctionNumber, sStatus FROM tbl_AuctionStatus ORDER BY nMarketSegmentId, sAuctionNumber;
END//

-- Scrips of the scrip master: segment and token, names, ISIN, for-one code, sector, asset class.
CREATE TABLE tbl_Scrips (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sSeries VARCHAR(10) NOT NULL DEFAULT '',
  sInstrumentName VARCHAR(20) NOT NULL DEFAULT '',
  sISIN VARCHAR(20) NOT NULL DEFAULT '',
  nForOneCode INT NOT NULL DEFAULT 0,
  sSector VARCHAR(50) NOT NULL DEFAULT '',
  sAssetClass VARCHAR(50) NOT NULL DEFAULT '',
  -- contract details: derivatives have an expiry (options also a strike and CE/PE) and the token
  -- of their underlying scrip (nAssetToken)
  dExpiryDate DATE NULL,
  nStrikePrice INT NOT NULL DEFAULT 0,
  sOptionType VARCHAR(2) NOT NULL DEFAULT '',
  nAssetToken INT NOT NULL DEFAULT 0,
  nRegularLot INT NOT NULL DEFAULT 1,
  nPriceTick INT NOT NULL DEFAULT 5,
  nPriceBdAttribute INT NOT NULL DEFAULT 0,
  nSPOS INT NOT NULL DEFAULT 0,
  sGlobalNormalFlag CHAR(1) NOT NULL DEFAULT 'N',
  nPriceNum INT NOT NULL DEFAULT 1,
  nPriceDen INT NOT NULL DEFAULT 1,
  nAVMBuyMargin DECIMAL(18,2) NOT NULL DEFAULT 0,
  nAVMSellMargin DECIMAL(18,2) NOT NULL DEFAULT 0,
  nPrevClose DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

CREATE PROCEDURE stp_GetScripDetailsForPMS(IN p_sISIN VARCHAR(20), IN p_sForOneCode VARCHAR(20))
BEGIN
  SELECT nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName FROM tbl_Scrips
  WHERE sISIN = p_sISIN AND (IFNULL(p_sForOneCode, '') = '' OR nForOneCode = p_sForOneCode) ORDER BY nMarketSegmentId, nToken;
END//

CREATE PROCEDURE stp_GetScripDetailsForNetNet(IN p_nScripCode INT, IN p_nForOneCode INT)
BEGIN
  SELECT CONCAT_WS('|', sSymbol, sSeries, sInstrumentName, sISIN, sSector, sAssetClass) AS sDetails FROM tbl_Scrips
  WHERE nToken = p_nScripCode AND nForOneCode = p_nForOneCode LIMIT 1;
END//

-- The product types each scrip may be traded under.
CREATE TABLE tbl_ScripProductTypes (
  nToken INT NOT NULL,
  sProductType VARCHAR(20) NOT NULL,
  PRIMARY KEY (nToken, sProductType)
)//

CREATE PROCEDURE stp_GetScripProductTypeMaster(IN p_nScripCode INT, IN p_sSector VARCHAR(50), IN p_sAssetClass VARCHAR(50))
BEGIN
  SELECT DISTINCT s.nToken, s.sSymbol, p.sProductType, s.sSector, s.sAssetClass
  FROM tbl_ScripProductTypes p JOIN tbl_Scrips s ON s.nToken = p.nToken
  WHERE (p_nScripCode = -1 OR p.nToken = p_nScripCode)
    AND (IFNULL(p_sSector, '') IN ('', '-1') OR s.sSector = p_sSector)
    AND (IFNULL(p_sAssetClass, '') IN ('', '-1') OR s.sAssetClass = p_sAssetClass)
  ORDER BY s.sSymbol, p.sProductType;
END//

CREATE TABLE tbl_Recommendations (
  nRecommendationId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nScripCode INT NOT NULL,
  nForOneCode INT NOT NULL DEFAULT 0,
  sISIN VARCHAR(20) NOT NULL DEFAULT '',
  sRecommendation VARCHAR(10) NOT NULL,
  fTargetPrice DECIMAL(18,4) NOT NULL,
  sRemarks VARCHAR(200) NOT NULL DEFAULT ''
)//

-- A filter left NULL (or an empty ISIN) matches every recommendation.
CREATE PROCEDURE stp_GetRecommendationsForScrip(IN p_nScripCode INT, IN p_nForOneCode INT, IN p_sISIN VARCHAR(20))
BEGIN
  SELECT nScripCode, nForOneCode, sISIN, sRecommendation, fTargetPrice, sRemarks FROM tbl_Recommendations
  WHERE (p_nScripCode IS NULL OR nScripCode = p_nScripCode) AND (p_nForOneCode IS NULL OR nForOneCode = p_nForOneCode)
    AND (IFNULL(p_sISIN, '') = '' OR sISIN = p_sISIN)
  ORDER BY nRecommendationId;
END//

-- Column templates of a kind (nTemplateType) that a user keeps.
CREATE TABLE tbl_UserTemplates (
  sUserCode VARCHAR(50) NOT NULL,
  nTemplateType INT NOT NULL,
  sTemplateName VARCHAR(100) NOT NULL,
  cIsDefault CHAR(1) NOT NULL DEFAULT 'N',
  sMarket VARCHAR(20) NOT NULL DEFAULT '',
  sAssignedColumns VARCHAR(1000) NOT NULL DEFAULT '',
  sSortColumnId VARCHAR(50) NOT NULL DEFAULT '',
  sColumnFreezeId VARCHAR(50) NOT NULL DEFAULT '',
  PRIMARY KEY (sUserCode, nTemplateType, sTemplateName)
)//

CREATE PROCEDURE stp_GetUserTemplate(IN p_sUserCode VARCHAR(50), IN p_nTemplateType INT)
BEGIN
  SELECT sTemplateName, sAssignedColumns, cIsDefault, sSortColumnId, sColumnFreezeId FROM tbl_UserTemplates WHERE sUserCode = p_sUserCode AND nTemplateType = p_nTemplateType
  ORDER BY cIsDefault = 'Y' DESC, sTemplateName LIMIT 1;
END//

-- The client's windows; the rows of user '' are the default layout.
CREATE TABLE tbl_CustomLayouts (
  sUserId VARCHAR(50) NOT NULL,
  sWindowId VARCHAR(50) NOT NULL,
  sWindowName VARCHAR(100) NOT NULL,
  sWidth VARCHAR(20) NOT NULL DEFAULT '',
  sHeight VARCHAR(20) NOT NULL DEFAULT '',
  sTop VARCHAR(20) NOT NULL DEFAULT '',
  sGroupingFlag VARCHAR(10) NOT NULL DEFAULT '',
  sWindowReqFields VARCHAR(2000) NOT NULL DEFAULT '',
  PRIMARY KEY (sUserId, sWindowId, sWindowName)
)//

-- The user's windows; with p_bDefault the default layout.
CREATE PROCEDURE stp_GetCustomLayoutMapping(IN p_sUserId VARCHAR(50), IN p_bDefault TINYINT, IN p_sWindowCount VARCHAR(10), IN p_sClientCode VARCHAR(50))
BEGIN
  IF IFNULL(p_bDefault, 0) = 1 THEN
    SELECT sWindowId, sWindowName, sWidth, sHeight, sTop, sGroupingFlag, sWindowReqFields FROM tbl_CustomLayouts
    WHERE sUserId = '' ORDER BY sWindowId;
  ELSE
    SELECT sWindowId, sWindowName, sWidth, sHeight, sTop, sGroupingFlag, sWindowReqFields FROM tbl_CustomLayouts
    WHERE sUserId = p_sUserId ORDER BY sWindowId;
  END IF;
END//

CREATE PROCEDURE stp_SaveCustomLayoutMapping(IN p_sUserId VARCHAR(50), IN p_sWindowId VARCHAR(50), IN p_sWidth VARCHAR(20), IN p_sHeight VARCHAR(20),
  IN p_sTop VARCHAR(20), IN p_sWindowName VARCHAR(100), IN p_sGroupingFlag VARCHAR(10), IN p_sWindowReqFields VARCHAR(2000))
BEGIN
  REPLACE INTO tbl_CustomLayouts VALUES (p_sUserId, p_sWindowId, p_sWindowName, IFNULL(p_sWidth, ''), IFNULL(p_sHeight, ''), IFNULL(p_sTop, ''),
    IFNULL(p_sGroupingFlag, ''), IFNULL(p_sWindowReqFields, ''));
  SELECT sWindowId, sWindowName, sWidth, sHeight, sTop, sGroupingFlag, sWindowReqFields FROM tbl_CustomLayouts
  WHERE sUserId = p_sUserId AND sWindowId = p_sWindowId AND sWindowName = p_sWindowName;
END//

CREATE PROCEDURE stp_DeleteCustomLayoutMapping(IN p_sUserId VARCHAR(50), IN p_sWindowId VARCHAR(50), IN p_sWindowName VARCHAR(100))
BEGIN
  DELETE FROM tbl_CustomLayouts WHERE sUserId = p_sUserId AND sWindowId = p_sWindowId AND sWindowName = p_sWindowName;
END//

DELIMITER ;
