/*
 * Reads and writes objects as XML through XmlSerializer, and opens XML readers for URLs, going
 * through the system proxy when it applies. Before any file access, file names pass through
 * PrepareFileName, which strips angle brackets. Deserialization returns null for a missing file,
 * blank input or any failure, so callers cannot tell these cases apart. Serialization lets most
 * exceptions reach the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Ixvira.SmartRevit.Utils
{
   public static class XmlSerializerUtils
    {
        /// <summary>
        /// Returns a reader that goes through the default proxy with the user's default credentials
        /// when Start.UseDefaultProxy is set and the URL is proxied; otherwise it returns a plain
        /// reader.
        /// </summary>
        public static XmlReader CreateXmlReader(string url)
        {
            XmlReader reader = null;
            try
            {

                // The custom resolver is used only when the default proxy maps the URL somewhere
                // else; a bypassed address comes back as the same Uri.
                if (Start.UseDefaultProxy && !object.Equals(System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), new Uri(url)))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    XmlUrlResolver resolver = new XmlUrlResolver();
                    Uri proxyuri = System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                    System.Net.WebProxy proxy = new System.Net.WebProxy(proxyuri, false);
                    proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    resolver.Proxy = proxy;
                    settings.XmlResolver = resolver;
                    reader = XmlReader.Create(url, settings);
                }
                // Just in case if any exception occurred at the reader
            }
            catch
            {
                // Any failure in the proxy path turns Start.UseDefaultProxy off for all later
                // calls, and the code below falls back to a direct reader.
                Start.UseDefaultProxy = false;
                reader = null;
            }
            if (reader == null)
            {
                // Exceptions from this direct reader are not caught and reach the caller.
                reader = XmlReader.Create(url);
            }
            return reader;
        }

        /// <summary>
        /// Only an ExternalException while building the serializer is swallowed, and the method
        /// returns without writing; errors raised while writing propagate.
        /// </summary>
        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            XmlSerializer serializer = null;
            try
            {
                serializer = new XmlSerializer(oSerializationObject.GetType());
            }
            catch (ExternalException)
            {
                return;
            }
            SerializeXMLToFile(oSerializationObject, sFileName, serializer);
        }
        public static void SerializeXMLToFile(object oSerializationObject, string sFileName, XmlSerializer serializer)
        {
            sFileName = PrepareFileName(sFileName);
            // FileMode.Create overwrites any existing file of the same name.
            using (FileStream stream = new FileStream(sFileName, FileMode.Create))
            {
                serializer.Serialize(stream, oSerializationObject);
            }
        }
        /// <summary>
        /// Example: "report&lt;1&gt;.xml" becomes "report1.xml"; all other characters are kept as
        /// they are.
        /// </summary>
        public static string PrepareFileName(string fileName)
        {
            string result = fileName;
            result = result.Replace("<", "");
            result = result.Replace(">", "");
            return result;
        }
        /// <summary>
        /// Checks the raw path, then DeserializeXml checks the bracket-stripped one, so a path
        /// containing angle brackets must exist in both forms to be read.
        /// </summary>
        public static object DeserializeXmlFromPath(Type oSerializationClass, string fullPath)
        {
            if (File.Exists(fullPath))
            {
                return DeserializeXml(oSerializationClass, fullPath, false);
            }
            else
            {
                return null;
            }
        }
        public static object DeserializeXml(Type oSerializationClass, string sFileName, bool useFileStreamForDeserializer = false)
        {
            sFileName = PrepareFileName(sFileName);
            if (!File.Exists(sFileName))
            {
                return null;
            }

            // Stays null when deserializing fails, because the empty catch below discards the
            // exception.
            object oDeSerializedObject = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(oSerializationClass);
                if (useFileStreamForDeserializer)
                {
                    using (FileStream stream = new FileStream(sFileName, FileMode.Open, FileAccess.Read))
                    {
                        oDeSerializedObject = serializer.Deserialize(stream);
                    }
                }
                else
                {
                    using (XmlTextReader reader = new XmlTextReader(new StreamReader(sFileName)))
                    {
                        // With no resolver set, external resources referenced by the file are not
                        // resolved.
                        reader.XmlResolver = null;
                        oDeSerializedObject = serializer.Deserialize(reader);
                    }
                }
            }
            catch
            {
            }
            return oDeSerializedObject;
        }
        /// <summary>
        /// The argument order is swapped from the file overload, with the XML text first; null or
        /// whitespace text returns null without building a serializer.
        /// </summary>
        public static object DeserializeXml(string s, Type oSerializationClass)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(s))
                {
                    XmlSerializer serializer = new XmlSerializer(oSerializationClass);

                    object oDeSerializedObject = null;
                    using (StringReader reader = new StringReader(s))
                    {
                        oDeSerializedObject = serializer.Deserialize(reader);
                    }
                    return oDeSerializedObject;
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
