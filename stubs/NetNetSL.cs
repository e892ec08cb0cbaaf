// Stand-in for the maker's NetNetSL library: the response envelope of every WEBBL job and the
// plain data set that Silverlight clients receive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace NetNetSL
{
    /// <summary>A job's answer; it counts as a success (ResponseStatus true) until the job says otherwise.</summary>
    [Serializable]
    public class WebGenericResponse
    {
        public bool ResponseStatus { get; set; } = true;
        public string ResponseString { get; set; }
        public int ResponseCode { get; set; }
        public object ResponseObject { get; set; }
        public Dictionary<string, string> ResponseDictionary { get; set; }
        public SLDataSet ResponseSLDataSet { get; set; }
        public byte[] ByteData { get; set; }
        public List<string> Messages { get; set; } = new List<string>();
        public List<string> ResponseList { get; set; }
        public int SucessRecords { get; set; }
        public int TotalRecords { get; set; }
    }

    [Serializable]
    public class SLDataSet
    {
        public SLDataSet(string strName)
        {
            DataSetName = strName;
            Tables = new Dictionary<string, SLDataTable>();
        }

        public string DataSetName { get; set; }
        public Dictionary<string, SLDataTable> Tables { get; set; }
    }

    [Serializable]
    public class SLDataTable
    {
        public SLDataTable(string strName)
        {
            TableName = strName;
            Columns = new Dictionary<string, SLDataColumn>();
            Rows = new Dictionary<string, SLDataRow>();
        }

        public string TableName { get; set; }
        public Dictionary<string, SLDataColumn> Columns { get; set; }
        public Dictionary<string, SLDataRow> Rows { get; set; }
    }

    [Serializable]
    public class SLDataColumn
    {
        public string ColumnName { get; set; }
        public string FullTypeName { get; set; }
    }

    [Serializable]
    public class SLDataRow : Dictionary<string, object>
    {
        public SLDataRow() { }

        protected SLDataRow(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    public static class SilverlightSerializer
    {
        public static byte[] Serialize(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                return ms.ToArray();
            }
        }
    }
}
