/*
 * Declares serializable request and record shapes for baskets, two-way authentication, user
 * registration, hold status and bank lookups. Each class is a data contract with an empty
 * namespace, so its members are written as unqualified elements named exactly like the C# members,
 * with case mattering. Every member is a string, so prices, quantities, amounts and identifiers
 * travel as text and are neither parsed nor validated here. The classes carry no behaviour and do
 * not reference one another.
 */
using System.Runtime.Serialization;

namespace WEBBL
{
    /// <summary>
    /// No member sets Order, so DataContractSerializer writes members in ordinal alphabetical
    /// order, which puts uppercase names such as BasketId before lowercase ones such as token.
    /// Members that differ only in case, such as token and Token, are separate elements and are
    /// filled independently. Likewise userRefId and sUserRefId, and applicationToken and sAppToken,
    /// are unrelated members; nothing copies one into the other.
    /// </summary>
    [DataContract(Namespace = "")]
    public class clsBasketDetails
    {
        /// <summary>
        /// token, userRefId and applicationToken use the same element names as the three members of
        /// clsVASTwoWayAuth, so one payload with those elements fits either contract.
        /// </summary>
        [DataMember]
        public string token { get; set; }
        [DataMember]
        public string userRefId { get; set; }
        [DataMember]
        public string applicationToken { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public string sUserRefId { get; set; }
        [DataMember]
        public string sAppToken { get; set; }
        [DataMember]
        public string BuySell { get; set; }
        [DataMember]
        public string Days { get; set; }
        [DataMember]
        public string DecimalLocator { get; set; }
        [DataMember]
        public string DisclosedQuantity { get; set; }
        [DataMember]
        public string ExpiryDate { get; set; }
        [DataMember]
        public string InstrumentName { get; set; }
        [DataMember]
        public string MapMktSegId { get; set; }
        [DataMember]
        public string MarketLot { get; set; }
        [DataMember]
        public string MarketSegment { get; set; }
        [DataMember]
        public string NormalMktSegId { get; set; }
        [DataMember]
        public string OFSMargin { get; set; }
        [DataMember]
        public string OptionType { get; set; }
        [DataMember]
        public string OrderType { get; set; }
        [DataMember]
        public string Price { get; set; }
        [DataMember]
        public string PriceTick { get; set; }
        [DataMember]
        public string ProductType { get; set; }
        [DataMember]
        public string RowSequence { get; set; }
        [DataMember]
        public string Series { get; set; }
        [DataMember]
        public string StrikePrice { get; set; }
        [DataMember]
        public string Symbol { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public string TotalQuantity { get; set; }
        [DataMember]
        public string TriggerPrice { get; set; }
        [DataMember]
        public string Validity { get; set; }
        [DataMember]
        public string SellPrice { get; set; }
        [DataMember]
        public string BuyPrice { get; set; }
        [DataMember]
        public string LTP { get; set; }
        [DataMember]
        public string ExchangeName { get; set; }
        [DataMember]
        public string sTWOWayResponseURL { get; set; }
        [DataMember]
        public string BasketId { get; set; }
        [DataMember]
        public string SITemplateId { get; set; }
        [DataMember]
        public string SLOrderPrice { get; set; }
        [DataMember]
        public string SLTriggerPrice { get; set; }

        /// <summary>
        /// This uses the same element name as the single member of clsBasketDetailsReq.
        /// </summary>
        [DataMember]
        public string authorization { get; set; }

        [DataMember]
        public string UserID { get; set; }
        [DataMember]
        public string GroupID { get; set; }
        [DataMember]
        public string OCToken { get; set; }
    }

    /// <summary>
    /// No member sets IsRequired, so an absent element leaves its property null instead of failing
    /// deserialization.
    /// </summary>
    [DataContract(Namespace = "")]
    public class clsVASUserRegistration
    {
        [DataMember]
        public string sAuthId { get; set; }
        [DataMember]
        public string sTradingUserId { get; set; }
        [DataMember]
        public string sName { get; set; }
        [DataMember]
        public string sMobileNo { get; set; }
        [DataMember]
        public string sEmail { get; set; }
        [DataMember]
        public string sPancard { get; set; }
        [DataMember]
        public string sSession { get; set; }
    }

    [DataContract(Namespace = "")]
    public class clsBasketDetailsReq
    {
        [DataMember]
        public string authorization { get; set; }
    }
    [DataContract(Namespace = "")]
    public class clsVASTwoWayAuth
    {
        [DataMember]
        public string token { get; set; }
        [DataMember]
        public string userRefId { get; set; }
        [DataMember]
        public string applicationToken { get; set; }
    }

    /// <summary>
    /// UserId, GroupId, SesionID, ProductID, FEProductCode, DealerID and DealerGroupID recur in the
    /// request classes below. The member names are the element names on the wire, so renaming any
    /// of them changes what the serializer reads and writes.
    /// </summary>
    [DataContract(Namespace = "")]
    public class clsDPHoldStatusRequest
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public string sDPBankId { get; set; }
        [DataMember]
        public string MarketSegmentId { get; set; }
        [DataMember]
        public string ScripName { get; set; }
        [DataMember]
        public string ISIN { get; set; }
        [DataMember]
        public string Quantity { get; set; }
        [DataMember]
        public string ClientBeneficiaryIdVal { get; set; }
        [DataMember]
        public string ClientBeneficiaryIdSel { get; set; }
        [DataMember]
        public string SesionID { get; set; }
        [DataMember]
        public string ProductID { get; set; }
        [DataMember]
        public string FEProductCode { get; set; }
        /// <summary>
        /// Unlike the properties, DealerID and DealerGroupID are public fields with initializers.
        /// DataContractSerializer creates the object without running initializers or constructors,
        /// so after deserialization they are null when their elements are absent; string.Empty
        /// applies only to instances built with new.
        /// </summary>
        [DataMember]
        public string DealerID = string.Empty;
        [DataMember]
        public string DealerGroupID = string.Empty;
    }

    /// <summary>
    /// Amount and HoldRelease are text like every other member, and no accepted values are checked
    /// here.
    /// </summary>
    [DataContract(Namespace = "")]
    public class clsGetPGAXISHOLDTransaction
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public string SesionID { get; set; }
        [DataMember]
        public string ProductID { get; set; }
        [DataMember]
        public string BankID { get; set; }
        [DataMember]
        public string Amount { get; set; }
        [DataMember]
        public string HoldRelease { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string BankAccountNo { get; set; }
        [DataMember]
        public string AcctCustId { get; set; }
        [DataMember]
        public string FEProductCode { get; set; }
        [DataMember]
        public string DealerID = string.Empty;
        [DataMember]
        public string DealerGroupID = string.Empty;
    }

    /// <summary>
    /// clsPGBankDetailsRequest has exactly the same members as this class, so only the type name,
    /// which serves as the default root element name, tells their payloads apart.
    /// </summary>
    [DataContract(Namespace = "")]
    public class clsGetPGBankListDetailsRequest
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public string SesionID { get; set; }
        [DataMember]
        public string ProductID { get; set; }
        [DataMember]
        public string FEProductCode { get; set; }
        [DataMember]
        public string DealerID = string.Empty;
        [DataMember]
        public string DealerGroupID = string.Empty;
    }
    
    /// <summary>
    /// This adds BankID to the member set of clsGetPGBankListDetailsRequest, with the same DealerID
    /// and DealerGroupID field behaviour.
    /// </summary>
    [DataContract(Namespace = "")]
    public class clsGetPGGetBankAccountList
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public string SesionID { get; set; }
        [DataMember]
        public string ProductID { get; set; }
        [DataMember]
        public string BankID { get; set; }
        [DataMember]
        public string FEProductCode { get; set; }
        [DataMember]
        public string DealerID = string.Empty;
        [DataMember]
        public string DealerGroupID = string.Empty;
    }

    /// <summary>
    /// Its members match clsGetPGBankListDetailsRequest one for one.
    /// </summary>
    [DataContract(Namespace = "")]
    public class clsPGBankDetailsRequest
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public string SesionID { get; set; }
        [DataMember]
        public string ProductID { get; set; }
        [DataMember]
        public string FEProductCode { get; set; }
        [DataMember]
        public string DealerID = string.Empty;
        [DataMember]
        public string DealerGroupID = string.Empty;
    }
}
