-- Comm requests (CommDataFetcher.cs, QueueHandler.cs): the trading manager's market data (quotes, depth,
-- market status), the order gateway's orders and their messages (tbl_OrderMessages of db/08), margin plus parameters, spread legs and
-- the smart-order log. Prices are in paise, as in tbl_Orders.
DELIMITER //

-- Templates of the comm requests: CMQ sends orders to the message queue commqueue, CMR to the order
-- gateway's REST API (the stand-in served by the host).
INSERT IGNORE INTO tbl_SITemplates (sTemplateId, sOMIP, sOCMsmqPath) VALUES ('CMQ', '127.0.0.1', 'commqueue'),
  ('CMR', '127.0.0.1', 'http://127.0.0.1:8080/stubs/OrderGateway.ashx')//

-- The feed's latest quote of a scrip (tbl_MarketQuotes of db/08), also in paise as the comm requests read it.
ALTER TABLE tbl_MarketQuotes MODIFY fLTP DECIMAL(18,4) NOT NULL DEFAULT 0, ADD COLUMN nLTP INT NOT NULL DEFAULT 0, ADD COLUMN nOpen INT NOT NULL DEFAULT 0, ADD COLUMN nHigh INT NOT NULL DEFAULT 0,
  ADD COLUMN nLow INT NOT NULL DEFAULT 0, ADD COLUMN nClose INT NOT NULL DEFAULT 0//

-- The five best bids and offers of a scrip, level 1 the best.
CREATE TABLE tbl_BestFive (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nLevel INT NOT NULL,
  nBuyQty INT NOT NULL DEFAULT 0,
  nBuyPrice INT NOT NULL DEFAULT 0,
  nBuyOrders INT NOT NULL DEFAULT 0,
  nSellQty INT NOT NULL DEFAULT 0,
  nSellPrice INT NOT NULL DEFAULT 0,
  nSellOrders INT NOT NULL DEFAULT 0,
  PRIMARY KEY (nMarketSegmentId, nToken, nLevel)
)//

-- The quotes of the scrips of a market-watch XML (<ScripDetails><Sequence SegmentId="" Token=""/>...),
-- columns named by tag: 1 segment, 7 token, 8 last traded price.
CREATE PROCEDURE stp_GetMWDataForSL(IN p_sScripXml TEXT)
BEGIN
  CALL stp_ParseScripXml(p_sScripXml, '/ScripDetails/Sequence', 'SegmentId', 'Token');
  SELECT q.nMarketSegmentId AS `1`, q.nToken AS `7`, q.nLTP AS `8`, q.nOpen AS `Open`, q.nHigh AS `High`, q.nLow AS `Low`, q.nClose AS `Close`, q.nVolume AS `Volume`
  FROM tbl_MarketQuotes q JOIN tmp_Scrips t ON t.nMarketSegmentId = q.nMarketSegmentId AND t.nToken = q.nToken
  ORDER BY q.nMarketSegmentId, q.nToken;
  DROP TEMPORARY TABLE tmp_Scrips;
END//

CREATE PROCEDURE stp_GetBestFive(IN p_nMarketSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT nMarketSegmentId AS `1`, nToken AS `7`, nLevel AS `Level`, nBuyQty AS `BuyQty`, nBuyPrice AS `BuyPrice`, nBuyOrders AS `BuyOrders`,
    nSellQty AS `SellQty`, nSellPrice AS `SellPrice`, nSellOrders AS `SellOrders`
  FROM tbl_BestFive WHERE nMarketSegmentId = p_nMarketSegmentId AND nToken = p_nToken AND nLevel BETWEEN 1 AND 5 ORDER BY nLevel;
END//

-- Last traded price and the best bid and offer (level 1 of the depth; 0 when that side is empty).
CREATE PROCEDURE stp_GetMarketPrice(IN p_nMarketSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT IFNULL(q.nLTP, 0) AS nLTP, IFNULL(b.nBuyPrice, 0) AS nBestBuy, IFNULL(b.nSellPrice, 0) AS nBestSell
  FROM (SELECT p_nMarketSegmentId AS nMarketSegmentId, p_nToken AS nToken) s
  LEFT JOIN tbl_MarketQuotes q ON q.nMarketSegmentId = s.nMarketSegmentId AND q.nToken = s.nToken
  LEFT JOIN tbl_BestFive b ON b.nMarketSegmentId = s.nMarketSegmentId AND b.nToken = s.nToken AND b.nLevel = 1
  WHERE q.nToken IS NOT NULL OR b.nToken IS NOT NULL;
END//

-- Each segment's market status by market type (1 normal, 2 odd lot ...).
CREATE TABLE tbl_MarketStatus (
  nMarketSegmentId INT NOT NULL,
  nMarketType INT NOT NULL,
  sStatus VARCHAR(20) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nMarketType)
)//

CREATE PROCEDURE stp_GetMarketStatus()
BEGIN
  SELECT nMarketSegmentId, nMarketType, sStatus FROM tbl_MarketStatus ORDER BY nMarketSegmentId, nMarketType;
END//

-- The feed's figures of the indices whose tokens are in the '$'-separated list (tbl_IndexTicks).
CREATE PROCEDURE stp_GetIndexSubscription(IN p_sTokens VARCHAR(1000))
BEGIN
  SELECT nToken AS `7`, nLTP AS `8`, nOpen AS `Open`, nHigh AS `High`, nLow AS `Low`, nClose AS `Close`
  FROM tbl_IndexTicks WHERE FIND_IN_SET(nToken, REPLACE(IFNULL(p_sTokens, ''), '$', ',')) > 0 ORDER BY nToken;
END//

-- The two legs of a spread contract.
CREATE TABLE tbl_SpreadLegs (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nLeg1Token INT NOT NULL,
  nLeg2Token INT NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

-- The leg tokens in the columns the order entry reads them from (nFIILimit first leg, nNRILimit second).
CREATE PROCEDURE stp_GetSpreadTokens(IN p_nMarketSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT nLeg1Token AS nFIILimit, nLeg2Token AS nNRILimit FROM tbl_SpreadLegs WHERE nMarketSegmentId = p_nMarketSegmentId AND nToken = p_nToken;
END//

-- The order gateway's order numbers, from 19000001, never given twice.
CREATE TABLE tbl_OGOrderNumbers (
  nOrderNo INT NOT NULL AUTO_INCREMENT PRIMARY KEY
) AUTO_INCREMENT = 19000001//

-- The order gateway: a new order of a known scrip with a quantity above 0 and a price not below 0 gets
-- the next order number; each answers nOrderNo and sError (empty when done).
CREATE PROCEDURE stp_OGPlaceOrder(IN p_nUserId INT, IN p_nMarketSegmentId INT, IN p_nToken INT, IN p_nBuySell INT, IN p_nQuantity INT, IN p_nPrice INT)
BEGIN
  DECLARE v_sSymbol VARCHAR(50);
  DECLARE v_nOrderNo INT;
  SELECT sSymbol INTO v_sSymbol FROM tbl_Scrips WHERE nMarketSegmentId = p_nMarketSegmentId AND nToken = p_nToken;
  IF v_sSymbol IS NULL THEN
    SELECT 0 AS nOrderNo, 'Unknown scrip' AS sError;
  ELSEIF p_nQuantity <= 0 OR p_nBuySell NOT IN (1, 2) OR p_nPrice < 0 THEN
    SELECT 0 AS nOrderNo, 'Invalid quantity, side or price' AS sError;
  ELSE
    INSERT INTO tbl_OGOrderNumbers (nOrderNo) VALUES (NULL);
    SET v_nOrderNo = LAST_INSERT_ID();
    INSERT INTO tbl_Orders (nOrderNo, nUserId, nMarketSegmentId, nToken, sSymbol, nBuySell, nQuantity, nPrice)
    VALUES (v_nOrderNo, p_nUserId, p_nMarketSegmentId, p_nToken, v_sSymbol, p_nBuySell, p_nQuantity, p_nPrice);
    INSERT INTO tbl_OrderMessages (nBuySell, sMessage, bInteractive)
    VALUES (p_nBuySell, CONCAT('Order ', v_nOrderNo, ' accepted: ', IF(p_nBuySell = 1, 'Buy ', 'Sell '), p_nQuantity, ' ', v_sSymbol, ' at ', p_nPrice), 1);
    SELECT v_nOrderNo AS nOrderNo, '' AS sError;
  END IF;
END//

CREATE PROCEDURE stp_OGModifyOrder(IN p_nOrderNo INT, IN p_nQuantity INT, IN p_nPrice INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tbl_Orders WHERE nOrderNo = p_nOrderNo) THEN
    SELECT p_nOrderNo AS nOrderNo, 'No such order' AS sError;
  ELSEIF p_nQuantity <= 0 OR p_nPrice < 0 THEN
    SELECT p_nOrderNo AS nOrderNo, 'Invalid quantity or price' AS sError;
  ELSE
    UPDATE tbl_Orders SET nQuantity = p_nQuantity, nPrice = p_nPrice WHERE nOrderNo = p_nOrderNo;
    INSERT INTO tbl_OrderMessages (nBuySell, sMessage, bInteractive)
    SELECT nBuySell, CONCAT('Order ', p_nOrderNo, ' modified: ', p_nQuantity, ' at ', p_nPrice), 1 FROM tbl_Orders WHERE nOrderNo = p_nOrderNo;
    SELECT p_nOrderNo AS nOrderNo, '' AS sError;
  END IF;
END//

-- A cancelled order leaves the book.
CREATE PROCEDURE stp_OGCancelOrder(IN p_nOrderNo INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tbl_Orders WHERE nOrderNo = p_nOrderNo) THEN
    SELECT p_nOrderNo AS nOrderNo, 'No such order' AS sError;
  ELSE
    INSERT INTO tbl_OrderMessages (nBuySell, sMessage, bInteractive)
    SELECT nBuySell, CONCAT('Order ', p_nOrderNo, ' cancelled'), 1 FROM tbl_Orders WHERE nOrderNo = p_nOrderNo;
    DELETE FROM tbl_Orders WHERE nOrderNo = p_nOrderNo;
    SELECT p_nOrderNo AS nOrderNo, '' AS sError;
  END IF;
END//

-- Margin plus (cover and bracket) parameters of a scrip for a side: B, S, or MP for either.
CREATE TABLE tbl_MarginPlusParams (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sBuySell VARCHAR(2) NOT NULL,
  fMarginPct DECIMAL(8,2) NOT NULL,
  fSLMinPct DECIMAL(8,2) NOT NULL,
  fSLMaxPct DECIMAL(8,2) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken, sBuySell)
)//

-- The side's parameters (the MP row when the side has none) with the last traded price (tag 8).
CREATE PROCEDURE stp_GetMarginPlusParams(IN p_nMarketSegmentId INT, IN p_nToken INT, IN p_sBuySell VARCHAR(2))
BEGIN
  SELECT m.fMarginPct AS MarginPct, m.fSLMinPct AS SLMinPct, m.fSLMaxPct AS SLMaxPct, IFNULL(q.nLTP, 0) AS `8`
  FROM tbl_MarginPlusParams m
  LEFT JOIN tbl_MarketQuotes q ON q.nMarketSegmentId = m.nMarketSegmentId AND q.nToken = m.nToken
  WHERE m.nMarketSegmentId = p_nMarketSegmentId AND m.nToken = p_nToken AND m.sBuySell IN (p_sBuySell, 'MP')
  ORDER BY m.sBuySell = p_sBuySell DESC LIMIT 1;
END//

-- An option contract's MP parameters, when the scrip is of the instrument and (if given) the expiry ddMONyyyy.
CREATE PROCEDURE stp_GetMarginPlusParamForOptions(IN p_nMarketSegmentId INT, IN p_nToken INT, IN p_sInstrument VARCHAR(20), IN p_sExpiry VARCHAR(20))
BEGIN
  SELECT m.fMarginPct AS MarginPct, m.fSLMinPct AS SLMinPct, m.fSLMaxPct AS SLMaxPct, s.sInstrumentName AS `29`,
    UPPER(DATE_FORMAT(s.dExpiryDate, '%d%b%Y')) AS `33`
  FROM tbl_MarginPlusParams m JOIN tbl_Scrips s ON s.nMarketSegmentId = m.nMarketSegmentId AND s.nToken = m.nToken
  WHERE m.nMarketSegmentId = p_nMarketSegmentId AND m.nToken = p_nToken AND m.sBuySell = 'MP' AND s.sInstrumentName = p_sInstrument
    AND (IFNULL(p_sExpiry, '') = '' OR UPPER(DATE_FORMAT(s.dExpiryDate, '%d%b%Y')) = UPPER(p_sExpiry));
END//

-- A smart order's submission in the SOR log book, under the next SOR id (from 19000001), with the scrip's
-- best bid and offer at that time; answers the id.
CREATE PROCEDURE stp_InsertSORLog(IN p_sSegment VARCHAR(10), IN p_sToken VARCHAR(20), IN p_sRequest VARCHAR(1000))
BEGIN
  DECLARE v_nSORId BIGINT;
  SELECT GREATEST(IFNULL(MAX(nSORId), 0), 19000000) + 1 INTO v_nSORId FROM tbl_SORLogBook WHERE nSORId > 19000000;
  INSERT INTO tbl_SORLogBook (nSORId, dLogTime, sEvent, sDetails)
  SELECT v_nSORId, NOW(), 'Submitted', LEFT(CONCAT('BestBuy=', IFNULL(MAX(b.nBuyPrice), 0), '|BestSell=', IFNULL(MAX(b.nSellPrice), 0), '|', p_sRequest), 500)
  FROM (SELECT 1) x LEFT JOIN tbl_BestFive b ON b.nMarketSegmentId = p_sSegment AND b.nToken = p_sToken AND b.nLevel = 1;
  SELECT v_nSORId AS nSORId;
END//

DELIMITER ;
