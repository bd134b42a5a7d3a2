/*
 * Lets a dictionary round-trip through XmlSerializer by writing each entry as an item element that
 * holds key and value elements, each serialized with its own XmlSerializer for TKey or TValue.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;

namespace DrameTro.OQ.GSP
{
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
	{
		public XmlSchema GetSchema() { return (null) ; }
		
		public void ReadXml(XmlReader reader)
		{
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

			// An empty wrapper element has no end tag to consume, so reading stops right after
			// stepping past it.
			bool wasEmpty = reader.IsEmptyElement ;
			
      reader.Read();

			if (wasEmpty)
				return ;

			while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
			{
			  reader.ReadStartElement("item");			
			  reader.ReadStartElement("key");
			  TKey key = (TKey)keySerializer.Deserialize(reader);
			  reader.ReadEndElement();
						
			  reader.ReadStartElement("value");
			  TValue value = (TValue)valueSerializer.Deserialize(reader);
			  reader.ReadEndElement();
						
			  // Add throws on a repeated key, so duplicate keys in the XML fail the whole read.
			  this.Add(key, value);
			  reader.ReadEndElement();
			  reader.MoveToContent();
			}
					
			reader.ReadEndElement();
		}

		/// <summary>
		/// Only the items are written; the enclosing element comes from the caller's serializer.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
			
      foreach (TKey key in this.Keys)
			{
			  writer.WriteStartElement("item");

			  writer.WriteStartElement("key");
			  keySerializer.Serialize(writer, key);
			  writer.WriteEndElement();

			  writer.WriteStartElement("value");
			  TValue value = this[key];
			  valueSerializer.Serialize(writer, value);
			  writer.WriteEndElement();

			  writer.WriteEndElement();
			}
		}
	}
}
