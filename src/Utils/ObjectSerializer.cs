/*
 * Serializes any object to XML with an XmlSerializer built for its runtime type, returning either
 * a string or the root element of a new XmlDocument, optionally with one namespace prefix
 * registered. The element variants write straight into the document through a navigator writer.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Utils {
	public class ObjectSerializer {

		/// <summary>
		/// Serializes the specified data to XML.
		/// </summary>
		/// <param name="data">the data to serialize.</param>
		public static string SerializeToXml(object data) {
            // A null data fails here, since GetType is called on it.
            XmlSerializer xmlSerializer = new XmlSerializer(data.GetType());

			using (StringWriter stringWriter = new StringWriter()) {
				using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter)) {
					xmlSerializer.Serialize(xmlWriter, data);
					return stringWriter.ToString();
				}
			}
		}

        public static XmlElement SerializeToXmlElement(object data)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The writer must be disposed, ending the using block, before DocumentElement is read.
            using (XmlWriter writer = xmlDoc.CreateNavigator().AppendChild())
            {
                new XmlSerializer(data.GetType()).Serialize(writer, data);
            }
            return xmlDoc.DocumentElement;
        }

        /// <summary>
        /// Serializes the specified data to XML Element.
        /// </summary>
        /// <param name="data">the data to serialize.</param>
		public static XmlElement SerializeToXmlElement(object data, string prefix, string nameSpace) {
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add(prefix, nameSpace);
			XmlDocument xmlDoc = new XmlDocument();
			using (XmlWriter writer = xmlDoc.CreateNavigator().AppendChild()) {
                new XmlSerializer(data.GetType()).Serialize(writer, data, ns);
			}
			return xmlDoc.DocumentElement;
		}

		private static void CopyNodes(XmlNode source, XmlNode targetParent, XmlDocument doc, string prefix) {
			// Recreates source under targetParent with a prefixed name, so 'Item' with prefix 'ns'
			// becomes 'ns:Item'; only element children are copied, recursively.
			XmlNode targetNode = targetParent.AppendChild(doc.CreateElement(string.Format("{0}:{1}", prefix, source.Name)));
			if (!source.HasChildNodes) {
				targetNode.Value = source.Value;
			}
			foreach (XmlNode node in source.ChildNodes) {
				if (node.NodeType == XmlNodeType.Element) {
					CopyNodes(node, targetNode, doc, prefix);
				}
			}
		}// CopyNodes
	} // class ObjectSerializer
}
