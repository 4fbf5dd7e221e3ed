/*
 * Holds one cube action's coordinate, coordinate type, invocation and content as plain settings;
 * the constructor only sets ImageKey to "Action".
 */
using System;
using System.Xml.Serialization;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    [Serializable]
    public class Action : SchemaBaseElement
    {
        public ActionType ActionType;

        public Action()
        {
            ImageKey = "Action";
        }

        public string Coordinate { get; set; }
        public int CoordinateType { get; set; }
        public int Invocation { get; set; }
        public string Content { get; set; }
    }
}
