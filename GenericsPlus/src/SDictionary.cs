/*
 * Dictionary that serializes itself as XML and as binary. In XML, each entry becomes an item
 * element wrapping key and value elements, each filled by an XmlSerializer for its type, and
 * ReadXml expects that same shape. In binary, all keys are written as one flagged list and all
 * values as another, and reading pairs them back by position.
 */
using System.Collections.Generic;
using System.Resources;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.IO;

namespace GenericsPlus 
{
	public class SDictionary<TKey,TValue> : Dictionary<TKey,TValue>, IXmlSerializable ,IBinarizable
	{
		
		public SDictionary() {}
		// XML SERIALIZATION
		public XmlSchema GetSchema()
		{
            return (null);
        }

       	public void ReadXml(XmlReader reader)
        {
			XmlSerializer KeySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer ValueSerializer = new XmlSerializer(typeof(TValue));
			// A self-closing wrapper has no end tag to consume, so reading stops right after
			// moving past it.
			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();
			if(wasEmpty) return;
			while(reader.NodeType != System.Xml.XmlNodeType.EndElement)
			{
				reader.ReadStartElement("item");
				reader.ReadStartElement("key");
				TKey key = (TKey) KeySerializer.Deserialize(reader);
				reader.ReadEndElement();
				reader.ReadStartElement("value");
				TValue value = (TValue) ValueSerializer.Deserialize(reader);
				reader.ReadEndElement();
				this.Add(key,value);
				reader.ReadEndElement();
				// Skips whitespace so the loop test sees the next item or the wrapper's end tag.
				reader.MoveToContent();
			}
			reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
			XmlSerializer KeySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer ValueSerializer = new XmlSerializer(typeof(TValue));
			foreach(TKey key in this.Keys)
			{
				writer.WriteStartElement("item");
				writer.WriteStartElement("key");
				KeySerializer.Serialize(writer,key);
				writer.WriteEndElement();
				writer.WriteStartElement("value");
				TValue value = this[key];
				ValueSerializer.Serialize(writer, value);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
        }

	
		/// <summary>
		/// Keys and Values enumerate in matching order, which lets binary_read pair them by index.
		/// </summary>
		public virtual void binary_write(BinaryWriter bw)
		{
			bw.Write<TKey>(new List<TKey>(this.Keys));
			bw.Write<TValue>(new List<TValue>(this.Values));
		}

		public virtual void binary_read(BinaryReader br)
		{
			this.Clear();
			List<TKey> thiskeys = new List<TKey>();
			List<TValue> thisvalues = new List<TValue>();
			br.Read<TKey>(ref thiskeys);
			br.Read<TValue>(ref thisvalues);
			// Assigning through the indexer lets a repeated key overwrite rather than throw;
			// values beyond the key count are not used.
			for(int i = 0; i < thiskeys.Count; i++) this[thiskeys[i]] = thisvalues[i];
		}

		//END OF BINARY SERIALIZATION


	}
}
