using System.Collections.Generic;
using System.Xml;

namespace Util
{
    public class XMLParser
    {
        /// <summary>
        /// Returns the document node; paths from it start at the root element's name.
        /// </summary>
        public XMLNode Parse(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return new XMLNode(document);
        }
    }

    /// <summary>
    /// Read-only view of an element; children are its child elements only.
    /// </summary>
    public class XMLNode
    {
        readonly XmlNode m_node;
        readonly List<XmlElement> m_children = new List<XmlElement>();

        public XMLNode(XmlNode node)
        {
            m_node = node;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement) m_children.Add((XmlElement)child);
            }
        }

        public string Name { get { return m_node.Name; } }
        public int count { get { return m_children.Count; } }

        public XMLNode GetChild(int index)
        {
            return new XMLNode(m_children[index]);
        }

        /// <summary>
        /// Null when no node matches the slash-separated path.
        /// </summary>
        public XMLNode SelectSingleNode(string path)
        {
            XmlNode node = m_node.SelectSingleNode(path);
            return node == null ? null : new XMLNode(node);
        }

        /// <summary>
        /// Null when the attribute is absent.
        /// </summary>
        public string GetAttribute(string name)
        {
            XmlAttribute attr = m_node.Attributes == null ? null : m_node.Attributes[name];
            return attr == null ? null : attr.Value;
        }
    }
}
