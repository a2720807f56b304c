/*
 * Reads and writes the complete user list as one XML file through static methods. A missing file
 * reads as an empty list, and any failure is rethrown as a plain Exception whose message carries
 * the original message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace i4ClientCore
{
    public abstract class UsersXmlSerializer
    {
        protected UsersXmlSerializer()
        {
        }

        public static List<User> DeserializeUsers(string fileName)
        {
            FileStream fsin = null;
            try
            {
                // A missing file is not an error and gives an empty list, so the first save
                // creates the file.
                if (File.Exists(fileName))
                {
                    fsin = new FileStream(fileName, FileMode.Open);
                    // DTD processing is prohibited and no resolver is set, so the file cannot pull
                    // in external entities or documents.
                    XmlReader reader = XmlReader.Create(fsin, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                    return (List<User>)new XmlSerializer(typeof(List<User>)).Deserialize(reader);
                }
                return new List<User>();
            }
            catch (Exception ex)
            {
                // Only the original message is carried over; its type and stack are not kept.
                throw new Exception("Exception occured while deserializing users. Error:" + ex.Message);
            }
            finally
            {
                if (fsin != null)
                    fsin.Close();
            }
        }

        public static void SerializeUsers(string fileName, List<User> users)
        {
            FileStream fsout = null;
            try
            {
                // FileMode.Create truncates any existing file, so each save replaces the entire
                // list.
                fsout = new FileStream(fileName, FileMode.Create);
                new XmlSerializer(typeof(List<User>)).Serialize(fsout, users);
            }
            catch (Exception ex)
            {
                throw new Exception("Exception occured while serializing users. Error:" + ex.Message);
            }
            finally
            {
                if (fsout != null)
                    fsout.Close();
            }
        }
    }
}
