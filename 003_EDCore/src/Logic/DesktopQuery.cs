using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Represents a Desktop Query.
    /// </summary>
    public class DesktopQuery : DesktopItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesktopQuery"/> class.
        /// </summary>
        /// <param name="id">the id value for the task</param>
        /// <param name="module">the module the query exists in</param>
        /// <param name="name">the name for the query</param>
        /// <param name="query">the name of the query</param>
        /// <param name="recordtype">the type of CPS query</param>
        public DesktopQuery(string id, string module, string name, string query, QueryBase.RecordType recordtype)
            : base(TaskEnum.TaskType.Query, id, module, name)
        {
            QueryName = query;
            RecordType = recordtype;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesktopQuery"/> class.
        /// </summary>
        public DesktopQuery()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the query name.
        /// </summary>
        public string QueryName { get; protected set; }

        /// <summary>
        /// Gets or sets the type of query type.
        /// </summary>
        public QueryBase.RecordType RecordType { get; protected set; }

        /// <summary>
        /// Gets or sets the parameters for the query.
        /// </summary>
        public Dictionary<uint, string> Parameters { get; set; }

        /// <summary>
        /// Serializes an object to XML
        /// </summary>
        /// <param name="element">where to store the data</param>
        /// <returns>true if serialization was successful</returns>
        public override bool SerializeToXml(XElement element)
        {
            // The base result is returned, but this class's elements are appended even when the
            // base serialization reports failure.
            bool success = base.SerializeToXml(element);

            XElement parameterelement = new XElement("Parameters");
            // A null Parameters dictionary still writes an empty Parameters element, so the output
            // shape does not depend on whether parameters were ever set.
            foreach (var param in Parameters ?? Enumerable.Empty<KeyValuePair<uint, string>>())
            {
                XElement child = new XElement("Parameter", param.Value);
                child.Add(new XAttribute("ID", param.Key));
                parameterelement.Add(child);
            }

            // RecordType is written by enum name, and that name is what Enum.TryParse matches when
            // reading it back.
            element.Add
                (
                    new XElement("QueryName", QueryName),
                    new XElement("RecordType", Enum.GetName(typeof(QueryBase.RecordType), RecordType)),
                    parameterelement);

            return success;
        }

        /// <summary>
        /// Deserializes an object from the XML
        /// </summary>
        /// <param name="element">where to retrieve the data</param>
        /// <returns>returns false if the task information is wrong</returns>
        protected override bool DeserializeFromXmlInternal(XElement element)
        {
            bool success = base.DeserializeFromXmlInternal(element);

            // Descendants searches the whole subtree, not just direct children, so the first
            // QueryName found anywhere below the element wins.
            XElement name = element.Descendants("QueryName").FirstOrDefault();
            if (name != null)
            {
                QueryName = name.Value;
            }
            else
            {
                // Without a QueryName element, the display name is used, as it stands after the
                // base deserialization has run.
                QueryName = Name;
            }

            QueryBase.RecordType rectype = QueryBase.RecordType.Demographic;
            XElement rtype = element.Descendants("RecordType").FirstOrDefault();
            if (rtype != null)
            {
                // If parsing fails, TryParse overwrites rectype with the enum's default value. A
                // numeric string is also accepted.
                Enum.TryParse<QueryBase.RecordType>(rtype.Value, out rectype);
            }

            RecordType = rectype;

            foreach (var param in element.Descendants("Parameter"))
            {
                // Parameters is created only when at least one Parameter element exists. Otherwise
                // it keeps its previous value, possibly null.
                if (Parameters == null)
                {
                    Parameters = new Dictionary<uint, string>();
                }

                // A duplicate ID overwrites the earlier entry. A missing ID attribute, a
                // non-numeric ID or one outside the uint range throws instead of returning false.
                Parameters[Convert.ToUInt32(param.Attribute("ID").Value)] = param.Value;
            }

            return success;
        }
    }
}
