using System;
using System.Data;
using System.IO;

namespace SysMonClientDialogs
{
    /// <summary>
    /// Reads the server's table XML: the plainest form DataSet.ReadXml takes, one element per
    /// row and one child element per column, as in
    /// &lt;Log&gt;&lt;Entry&gt;&lt;Time&gt;...&lt;/Time&gt;&lt;Message&gt;...&lt;/Message&gt;&lt;/Entry&gt;&lt;/Log&gt;.
    /// </summary>
    internal static class DataTableXml
    {
        /// <summary>
        /// Returns the first table of the document, with every column as text. Null or empty XML,
        /// or a document with no rows, gives an empty table. Malformed XML throws.
        /// </summary>
        internal static DataTable readFirstTable(string xml)
        {
            if (xml == null || xml.Trim() == String.Empty)
            {
                return (new DataTable());
            }

            DataSet dataSet = new DataSet();
            dataSet.ReadXml(new StringReader(xml), XmlReadMode.InferSchema);
            if (dataSet.Tables.Count == 0)
            {
                return (new DataTable());
            }
            return (dataSet.Tables[0]);
        }
    }
}
