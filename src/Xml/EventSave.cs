/*
 * Reads event definitions from XML into objects. EventSaveList scans for an EventSaves element and
 * hands each EventSave element after it to an XmlSerializer, which calls EventSave.ReadXml. That
 * method takes the name and handler from the element's first two attributes and builds an argument
 * list in which each element name selects the value type. List and Dictionary arguments recurse
 * through ReadArgument, so values may nest to any depth.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Trashman.Common;
using Trashman.Items;

namespace Trashman.Xml
{
	public class EventSaveList : IXmlSerializable
	{
        #region Methods

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Once EventSaves is found, the inner loop reads to the end of the input and collects
            // every element named EventSave. Deserialize moves the reader past each one.
            while (reader.Read())
            {
                if (reader.Name == "EventSaves")
                {
                    EventSaves = new List<EventSave>();
                    while (reader.Read())
                    {
                        if (reader.Name == "EventSave")
                        {
                            XmlSerializer serializer = Helper.GetXmlSerializer(typeof(EventSave));
                            EventSaves.Add((EventSave)serializer.Deserialize(reader));
                        }
                    }
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new NotImplementedException();
        }

        #endregion


        public List<EventSave> EventSaves;
    }

    public class EventSave : IXmlSerializable
    {
        #region Fields

        public string Name;
        public string Handler;
        public List<object> Arguments;

        public static XmlSerializer RectangleSerializer = Helper.GetXmlSerializer(typeof(Rectangle));
        public static XmlSerializer Vector3Serializer = Helper.GetXmlSerializer(typeof(Vector3));

        #endregion


        #region Methods

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Attributes are read by position, so the name must be the first attribute and the
            // handler the second.
            reader.MoveToAttribute(0);
            Name = reader.Value;
            reader.MoveToAttribute(1);
            Handler = reader.Value;
            // Stops at the first Arguments element or at any node named EventSave, which includes
            // this element's own end tag. If no Arguments element is present, Arguments stays
            // null.
            while (reader.Read() && reader.Name != "EventSave")
            {
                if (reader.Name == "Arguments")
                {
                    Arguments = new List<object>();
                    // For a non-empty element this steps onto the first child. An empty Arguments
                    // element leaves the reader on itself, so the loop below does not run and the
                    // list stays empty.
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    // Loops until the Arguments end tag. ReadArgument leaves the reader after each
                    // value it reads, and nodes it does not recognise, such as whitespace, are
                    // skipped one at a time.
                    while (reader.Name != "Arguments")
                    {
                        object argument = ReadArgument(reader);
                        if (argument != null)
                        {
                            Arguments.Add(argument);
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                    // Moves past the Arguments end tag.
                    reader.Read();
                    break;
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps the current element name to a value type and returns the parsed value, leaving the
        /// reader after that element. For any other name it returns null without moving the reader.
        /// Direction and MaterialSize values are parsed from the enum member name in the element
        /// text.
        /// </summary>
        private object ReadArgument(XmlReader reader)
        {
            switch (reader.Name)
            {
                case "bool":
                    return reader.ReadElementContentAsBoolean();

                case "float":
                    return reader.ReadElementContentAsFloat();

                case "int":
                    return reader.ReadElementContentAsInt();

                case "string":
                    return reader.ReadElementContentAsString();

                case "Rectangle":
                    return (Rectangle)RectangleSerializer.Deserialize(reader);

                case "Direction":
                    return (Direction)Enum.Parse(typeof(Direction), reader.ReadElementContentAsString());

                case "Vector3":
                    return (Vector3)Vector3Serializer.Deserialize(reader);

                case "MaterialSize":
                    return (MaterialSize)Enum.Parse(typeof(MaterialSize), reader.ReadElementContentAsString());

                case "List":
                    List<object> list = new List<object>();
                    // Children lie deeper than the List element. The loop ends on its end tag, at
                    // the same depth, and the final Read steps past it.
                    int listDepth = reader.Depth;
                    reader.Read();
                    while (listDepth < reader.Depth)
                    {
                        object var = ReadArgument(reader);
                        if (var != null)
                        {
                            list.Add(var);
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                    reader.Read();
                    return list;

                case "Dictionary":
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    int dicDepth = reader.Depth;
                    reader.Read();
                    while(dicDepth < reader.Depth)
                    {
                        // Each child's name attribute becomes its key, and Dictionary.Add throws
                        // on a repeated key.
                        string key = reader.GetAttribute("name");
                        object value = ReadArgument(reader);
                        if (value != null)
                        {
                            dic.Add(key, value);
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                    reader.Read();
                    return dic;

                default:
                    break;
            }
            return null;
        }

        #endregion
    }
}
