/*
 * Defines the serializable request that carries user, session, scrip and depository identifiers
 * along with quantities, plus an array of per-scrip detail records. Every value is held as a
 * string, so nothing here checks that quantities are numeric.
 */
using System.Runtime.Serialization;

namespace WEBBL.DP
{
    /// <summary>
    /// The empty namespace means the serialized element names carry no XML namespace, so callers
    /// must send them unqualified.
    /// </summary>
    [DataContract(Namespace = "")]
    public class clsDPBankAndClientBeneficiaryRequest
    {
        #region DataMember
       
        [DataMember] 
        public string SellQuantity { get; set; }
        [DataMember]
        public string UserCode { get; set; }
        [DataMember]
        public string MarketSegmentId { get; set; }
        [DataMember]
        public string ScripToken { get; set; }
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public string ProductID { get; set; }
        [DataMember]
        public string FEProductCode { get; set; }
        [DataMember]
        public string SesionID { get; set; }
        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string totalAvailableQty { get; set; }
        [DataMember]
        public string requestType { get; set; }
        [DataMember]
        public string orderQty { get; set; }
        [DataMember]
        public string edisReqId { get; set; }
        [DataMember]
        public string ISIN { get; set; }
        [DataMember]
        public string dpId { get; set; }
        [DataMember]
        public string depository { get; set; }
        [DataMember]
        public string approvedFree { get; set; }
        [DataMember]
        public string cliOrderNo { get; set; }
        /// <summary>
        /// Unlike the other members this is a field, starting as empty rather than null; DataMember
        /// still includes it in serialization.
        /// </summary>
        [DataMember]
        public string DealerID= string.Empty;
        [DataMember]
        public string DealerGroupID=string.Empty;
        [DataMember]
        public Scripdetail[] ScripDetails { get; set; }
        #endregion

    }

    /// <summary>
    /// This type has no DataContract attribute, so the data contract serializer treats it as a
    /// plain type and serializes all its public read-write properties.
    /// </summary>
    public class Scripdetail
    {
        #region DataMember
        public string ApprovedQuantity { get; set; }
        public string DPFreeQty { get; set; }
        public string ISIN { get; set; }
        public string Quantity { get; set; }
        public string Status { get; set; }
        #endregion
    }
}
