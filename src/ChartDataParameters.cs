/*
 * Holds the settings for one chart data request as plain properties. Most properties pass a string
 * or int straight through to a backing field with no checks. Two behave differently: ProductType
 * substitutes a default for zero, and CompressionLevel comes from configuration instead of from
 * the caller.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;
using FT.GenericBL;
using FT.UserBL;
using FT.ConstantsBL;
namespace WEBBL
{
    public class ChartDataParameters
    {
        #region private variables...
        private int productType;
        private string sMarketSegmentId;
        private string sTokenId;
        private string sLastUpdatedTime;
        private string sIntraDayHistoricFlag;
        private string sIntraDayDays;
        private int iDataType;
        private string sChartType;        
        private string sRecords;
        private string sSymbol;
        private string sIsContinous;
        private int compressionLevel;
        #endregion
        #region public variables...
        /// <summary>
        /// The getter treats 0, the default of a never-set int field, as unset and stores 1 in its
        /// place, so reading it changes the field. Setting 0 explicitly also reads back as 1, while
        /// any other value, negative ones included, is returned as given.
        /// </summary>
        public int ProductType
        {
            get
            {
                if (productType == 0)
                {
                    productType = 1;
                }
                return productType;
            }
            set
            {
                productType = value;
            }
        }
        public string MarketSegmentId
        {
            get
            {
                return sMarketSegmentId; 
            }
            set
            {
                sMarketSegmentId = value;
            }
        }
        public string TokenId
        {
            get
            {
                return sTokenId;
            }
            set
            {
                sTokenId = value;
            }
        }
        public string LastUpdatedTime
        {
            get
            {
                return sLastUpdatedTime;
            }
            set
            {
                sLastUpdatedTime = value;
            }
        }
        public string IntraDayHistoricFlag
        {
            get
            {
                return sIntraDayHistoricFlag;
            }
            set
            {
                sIntraDayHistoricFlag = value;
            }
        }
        public string IntraDayDays
        {
            get
            {
                return sIntraDayDays;
            }
            set
            {
                sIntraDayDays = value;
            }
        }
        public int DataType
        {
            get
            {
                return iDataType;
            }
            set
            {
                iDataType = value;
            }
        }
        public string ChartType
        {
            get
            {
                return sChartType ;
            }
            set
            {
                sChartType = value;
            }
        }
        
        /// <summary>
        /// Records, IntraDayDays and the flags are kept as text. Nothing here checks that they
        /// parse, so code that reads them as numbers or flags must handle null or unexpected text
        /// itself.
        /// </summary>
        public string Records
        {
            get
            {
                return sRecords;
            }
            set
            {
                sRecords = value;
            }
        }
        public string Symbol
        {
            get
            {
                return sSymbol;
            }
            set
            {
                sSymbol = value;
            }
        }
        public string IsContinous
        {
            get
            {
                return sIsContinous;
            }
            set
            {
                sIsContinous = value;
            }
        }
        /// <summary>
        /// This property has no setter and reads ConfigManager.CHART_COMPRESS_LEVEL on every get.
        /// As a result, every instance reports the same value, and a changed configuration value
        /// shows up on the next read. Convert.ToInt32 throws if that value cannot be converted to
        /// an int.
        /// </summary>
        public int CompressionLevel
        {
            get
            {
                return Convert.ToInt32(ConfigManager.CHART_COMPRESS_LEVEL);
            }
        }
        /// <summary>
        /// This is an auto-property with its own hidden field, independent of IsContinous, so
        /// setting one does not change the other.
        /// </summary>
        public string ContinusousFlag { get; set; }
        #endregion
    }
}
