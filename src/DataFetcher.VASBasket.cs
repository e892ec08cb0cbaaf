/*
 * Fetches a stored basket of orders from a remote service and turns it into a JSON list for the
 * caller. A POST with a JSON body holding the caller's authorization value goes out, and the whole
 * reply is read and parsed with Newtonsoft dynamic access. Each basket entry is enriched with
 * scrip details from a pipe-delimited lookup. The results are serialized with JavaScriptSerializer
 * into a WebGenericResponse. Entries the lookup cannot resolve still appear as minimal objects,
 * while an unsuccessful reply or any exception yields ResponseStatus false.
 */
#region NameSpaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.ServiceModel.Web;
using System.Web;

using System.Web.Caching;
using System.Web.SessionState;
using System.Web.Security;
using System.Text;
using System.Web.UI;
using System.Web.Script.Serialization;
using HtmlAgilityPack;

using FT.GenericBL;
using FT.TradingBL;
using FT.Constant;
using FT.UserBL;

using NetNetSL;
using MSGSender;
using FIXHandler;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Diagnostics.Eventing.Reader;

using Newtonsoft.Json;
#endregion

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Reads SITemplateId and authorization from dctRequest; a missing key throws and ends in
        /// the catch below, returning status false.
        /// </summary>
        public static WebGenericResponse VASGetBasketDetails(Dictionary<string, string> dctRequest)
        {
            WebGenericResponse response = new WebGenericResponse();

            try
            {
                System.Net.WebProxy proxy = null;

                string strResponse = string.Empty;
                string strRequest = string.Empty;
                // The endpoint comes from configuration and is logged before sending.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(ConfigManager.VAS_GETBASKET_URL));
                req.Method = "POST";
                req.ContentType = "application/json";

                if (proxy != null)
                {
                    req.Proxy = proxy;
                }

                //Retrieving Basic Data
                string sTemplateId = dctRequest["SITemplateId"].ToString();
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(sTemplateId);

                clsBasketDetailsReq reqObj = new clsBasketDetailsReq();

               
                // authorization is the only field set on the request object, so it is the only
                // content of the JSON body.
                reqObj.authorization = dctRequest["authorization"].ToString();
                
                ErrorLogInfo.WriteInfoLog("Basket Request URL " + ConfigManager.VAS_GETBASKET_URL);
                var data = new JavaScriptSerializer().Serialize(reqObj);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);

                // ContentLength must be set to the exact UTF-8 byte count before GetRequestStream
                // is called, or the request stream cannot be written correctly.
                req.ContentLength = bytes.Length;
                req.AllowAutoRedirect = true;
                Stream os = req.GetRequestStream();
                os.Write(bytes, 0, bytes.Length); //Push it out there  
                os.Close();


                //GET A RESPONSE  
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                Stream stream = resp.GetResponseStream();
                BinaryReader br = new BinaryReader(stream);
                ArrayList al = new ArrayList();
                while (true)
                {
                    // Reads the response in 4096-byte chunks until ReadBytes returns an empty
                    // array, which marks the end of the stream.
                    byte[] nbytes = br.ReadBytes(4096);
                    if (nbytes.Length == 0)
                    {
                        break;
                    }
                    // Each chunk is decoded separately as ASCII and appended, so strResponse grows
                    // with every pass.
                    strResponse += System.Text.Encoding.ASCII.GetString(nbytes);
                }
                br.Close();
                resp.Close();

                ErrorLogInfo.WriteInfoLog("Basket strResponse" + strResponse);

                // Properties such as success and data are resolved at run time; a reply that is
                // not a JSON object throws and goes to the catch.
                dynamic obj = Newtonsoft.Json.Linq.JObject.Parse(strResponse);
                if (obj.success == true)
                {
                    string sFinalReply = string.Empty;


                    // One output object is added per basketData entry, so the list keeps the order
                    // and count of the service's entries.
                    for(int z = 0;z< obj.data.basketData.Count;z++)
                    {


                        string sMktSegid = obj.data.basketData[z].mktSegId;




                        // The lookup gets the template id, the mapped segment id and the raw scrip
                        // token; an empty string means the scrip was not found.
                        sFinalReply = Scrip.GetScripDetailsForBasket(sTemplateId, FT.TradingBL.CommonMethods.ConvertToMappedSegmentId(sMktSegid), Convert.ToString(obj.data.basketData[z].scripTkn));



                       





                        if (sFinalReply != string.Empty)
                        {


                            // The reply fields are used by position: 0 token, 1 symbol, 2 option
                            // type, 3 strike, 4 expiry, 5 series, 6 instrument, 7 decimal locator,
                            // 8 market lot, 9 price tick. Fewer than ten fields throws and fails
                            // the whole basket.
                            string[] arrReply = sFinalReply.Split("|".ToCharArray());
                            clsBasketDetails objCds = new clsBasketDetails();

                            string orderType = obj.data.basketData[z].validity;
                            // mktSegId must be numeric text, since every helper here converts it
                            // with Convert.ToInt32.
                            string sExchangeName = CommonMethods.GetExchangeName(Convert.ToInt32(sMktSegid));
                            string sOrderType = CommonMethods.GetOrderType(Convert.ToString(obj.data.basketData[z].ordType), Convert.ToInt32(sMktSegid));
                            string orderTypeDesc = CommonMethods.GetValdDesc(Convert.ToInt32(sMktSegid), Convert.ToInt32(orderType));
                            string sProductType = CommonMethods.GetProductType(Convert.ToString(obj.data.basketData[z].prodType), Convert.ToInt32(sMktSegid), ManagerVersion);

                            
                            // The product type depends only on the segment: the six cash segments
                            // listed get delivery, and any other segment gets carry-forward. The
                            // value from GetProductType is replaced in every case.
                            switch (Convert.ToInt32(sMktSegid))
                            {
                                case (int)MktSegId.BSECM:
                                    {
                                        sProductType = Constants.C_S_PRODUCTTYPE_DELIVERY_TEXT;

                                        break;
                                    }
                                case (int)MktSegId.NSECM:
                                    {
                                        sProductType = Constants.C_S_PRODUCTTYPE_DELIVERY_TEXT;

                                        break;
                                    }
                                case (int)MktSegId.NSECM2:
                                    {
                                        sProductType = Constants.C_S_PRODUCTTYPE_DELIVERY_TEXT;

                                        break;
                                    }
                                case (int)MktSegId.BSECM2:
                                    {

                                        sProductType = Constants.C_S_PRODUCTTYPE_DELIVERY_TEXT;

                                        break;
                                    }
                                case (int)MktSegId.MSECM:
                                    {
                                        sProductType = Constants.C_S_PRODUCTTYPE_DELIVERY_TEXT;

                                        break;
                                    }
                                case (int)MktSegId.MSECM2:
                                    {
                                        sProductType = Constants.C_S_PRODUCTTYPE_DELIVERY_TEXT;

                                        break;
                                    }
                                default:
                                    {
                                        sProductType = Constants.C_S_PRODUCTTYPE_CARRYFORWARD_TEXT;

                                        break;
                                    }
                            }

                            objCds.BuySell = Convert.ToString(obj.data.basketData[z].orderSide);
                            objCds.NormalMktSegId = sMktSegid;
                            objCds.Token = arrReply[0];
                            objCds.Symbol = arrReply[1];
                            // "XX" is turned into an empty option type.
                            objCds.OptionType = arrReply[2] == "XX" ? "" : arrReply[2];
                            // A strike of zero or less becomes empty; a non-numeric strike makes
                            // Convert.ToDecimal throw.
                            objCds.StrikePrice = Convert.ToDecimal(arrReply[3]) <= 0 ? "" : arrReply[3];
                            objCds.ExpiryDate = arrReply[4];
                            objCds.Series = arrReply[5];
                            // An empty instrument name defaults to EQUITIES.
                            objCds.InstrumentName = arrReply[6] == "" ? "EQUITIES" : arrReply[6];
                            objCds.ExchangeName = sExchangeName;
                            objCds.DecimalLocator = arrReply[7];
                            objCds.MarketLot = arrReply[8];
                            objCds.PriceTick = arrReply[9];
                            objCds.MarketSegment = sExchangeName;
                            // OrderType is fixed to RL MKT here, not taken from the basket entry.
                            objCds.OrderType = "RL MKT";
                            objCds.ProductType = sProductType;
                            objCds.RowSequence = "1";
                            objCds.Validity = orderTypeDesc;
                            objCds.OFSMargin = string.Empty;
                            
                            objCds.Days = Convert.ToString(obj.data.basketData[z].days);
                            objCds.TriggerPrice = Convert.ToString(obj.data.basketData[z].trigPrice);

                            objCds.SLOrderPrice = Convert.ToString(obj.data.basketData[z].sLOrderPrice);
                            objCds.SLTriggerPrice = Convert.ToString(obj.data.basketData[z].sLTriggerPrice);
                            string sPrice;
                            // Because OrderType was just set to RL MKT, this branch always gives
                            // sPrice "0". That same "0" then fills Price, SellPrice, BuyPrice and
                            // LTP.
                            if (objCds.OrderType == "RL MKT")
                            {
                                sPrice = "0";
                            }
                            else
                            {
                                sPrice = Convert.ToString(obj.data.basketData[z].ordPrice);

                            }
                            string finalPrice = Convert.ToString(sPrice);
                            objCds.Price = finalPrice;
                            objCds.MapMktSegId =sMktSegid;


                            objCds.DisclosedQuantity = Convert.ToString(obj.data.basketData[z].discQty);
                            objCds.TotalQuantity =  Convert.ToString(obj.data.basketData[z].orgQty);
                            objCds.SellPrice = finalPrice;
                            objCds.BuyPrice = finalPrice;
                            objCds.LTP = finalPrice;
                            // sRecoId is read from the top-level data object, so every entry in
                            // the list carries the same BasketId.
                            objCds.BasketId = Convert.ToString(obj.data.sRecoId);
                          
                            
                           

                            al.Add(objCds);

                            

                        }
                        else {

                            // The fallback object carries only the segment, exchange name, side
                            // and the raw scrip token from the service, so the caller can still
                            // see which entry could not be resolved.
                            clsBasketDetails objCds = new clsBasketDetails();
                            objCds.MapMktSegId = sMktSegid;
                            objCds.MarketSegment = CommonMethods.GetExchangeName(Convert.ToInt32(sMktSegid));
                            objCds.BuySell = Convert.ToString(obj.data.basketData[z].orderSide);
                            objCds.token = Convert.ToString(obj.data.basketData[z].scripTkn);
                            al.Add(objCds); 
                        }



                    }

                    var jsSerializer = new JavaScriptSerializer();
                    // Raising MaxJsonLength keeps a large basket from going over the serializer's
                    // default length limit.
                    jsSerializer.MaxJsonLength = Int32.MaxValue;

                    response.ResponseString = jsSerializer.Serialize(al);
                    // The raw service reply is returned next to the enriched list.
                    response.ResponseObject = strResponse;
                    response.ResponseStatus = true;
                }
                else {
                    // On an unsuccessful reply, ResponseString is left unset and only the status
                    // reports failure.
                    response.ResponseStatus = false;
                
                }

            }
            catch (Exception ex)
            {

                // Network errors, parse errors, missing keys and bad field values all end here;
                // the error is logged and the response is returned with status false.
                response.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetBasketDetails", ex);
            }

            return response;
        }

    }

}
