using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace DrameTro.OQ.Common
{
    public static class Utility
    {
        /// <summary>
        /// Files are written as UTF-8 without a byte order mark.
        /// </summary>
        private static readonly Encoding FileEncoding = new UTF8Encoding(false);

        /// <summary>
        /// A StringWriter that reports UTF-8, so the XML declaration matches the encoding the
        /// text is written to files with.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return FileEncoding; }
            }
        }

        public static T Xml2Obj<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public static string Obj2Xml<T>(T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (Utf8StringWriter writer = new Utf8StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static string ReadFile(string fileName)
        {
            return File.ReadAllText(fileName, FileEncoding);
        }

        /// <summary>
        /// Writes content with the given mode: FileMode.Append adds to the end (creating the file
        /// if needed), FileMode.Create replaces the file.
        /// </summary>
        public static void WriteFile(string fileName, string content, FileMode mode)
        {
            using (FileStream stream = new FileStream(fileName, mode, FileAccess.Write))
            using (StreamWriter writer = new StreamWriter(stream, FileEncoding))
            {
                writer.Write(content);
            }
        }

        /// <summary>
        /// Splits "a=1&amp;b=2" into a=1 and b=2; null or empty text gives an empty collection.
        /// </summary>
        public static NameValueCollection Url2Collection(string text)
        {
            return HttpUtility.ParseQueryString(text ?? "");
        }

        /// <summary>
        /// The values of the object's public instance properties (indexers left out), by name.
        /// </summary>
        public static Dictionary<string, object> Obj2Dictionary(object obj)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            if (obj == null)
                return dictionary;

            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                    dictionary[property.Name] = property.GetValue(obj, null);
            }
            return dictionary;
        }
    }
}
