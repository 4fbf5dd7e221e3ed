/*
 * Describes MDX functions and their parameters. MdxFunction derives a display caption, a call
 * template (Expression) and a parameter list from FunctionName, Object and ParameterList.
 * Expression and FunctionParameters are computed on first read and cached, so those inputs should
 * be set before either is read. DescriptionExpression joins the description with the template
 * unless the template could not be formed. SimplifiedMdxFunction carries the same plain fields
 * without the derived ones.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    [Serializable]
    public class FunctionParameter {
        public string ParameterName { get; set; }
        public string ParameterType { get; set; }
        public bool IsOptional { get; set; }
        public bool CanBeRepeated { get; set; }
        public List<string> ValidValues { get; set; }
    }

    [Serializable]
    public class MdxFunction : SchemaBaseElement
    {
        /// <summary>
        /// Marker stored in Expression when there are neither parameters nor an Object;
        /// DescriptionExpression checks for it.
        /// </summary>
        private const string _error = "ERROR";

        private List<FunctionParameter> _functionParameters;
        private string _functionCaption = string.Empty;

        private string _expression = string.Empty;

        public MdxFunction()
        {
        }

        [XmlElement(ElementName = "FunctionName")]
        public string FunctionName { get; set; }

        [XmlElement(ElementName = "FunctionCaption")]
        public new string FunctionCaption
        {
            get
            {
                // Falls back to the bracketed function name, so FunctionName "Sum" gives "[Sum]".
                if (string.IsNullOrEmpty(_functionCaption))
                {
                    return "[" + FunctionName + "]";
                }
                
                return _functionCaption; 
            }
            set { _functionCaption = value; }
        }

        [XmlElement(ElementName = "ReturnType")]
        public string ReturnType { get; set; }

        [XmlElement(ElementName = "HelpContext")]
        public string HelpContext { get; set; }

        [XmlElement(ElementName = "Object")]
        public string Object { get; set; }

        [XmlElement(ElementName = "InterfaceName")]
        public string InterfaceName { get; set; }

        public string DescriptionExpression { 
            get { 
                if (Expression == _error) {
                    return this.Description;
                }
                // Description reads as null when empty, and concatenation treats that as an empty
                // string, so the result then starts with the line break.
                return this.Description + Environment.NewLine + Expression;
            }
        }

        [XmlElement(ElementName = "Expression")]
        public override string Expression
        {
            get
            {
                if (string.IsNullOrEmpty(_expression))
                {
                    // Cases with FunctionName "Item": ParameterList "Index" and no Object gives
                    // "Item( Index )"; the same with Object "Tuple" gives "Tuple.Item( Index )".
                    // No parameters (empty or "(none)") with Object "Tuple" gives "Tuple.Item". No
                    // parameters and no Object stores the error marker.
                    if (!string.IsNullOrEmpty(ParameterList) && ParameterList != "(none)")
                    {
                        if (string.IsNullOrEmpty(Object))
                        {
                            _expression = FunctionName + "( " + ParameterList + " )";
                        } else {
                            _expression = Object + "." + FunctionName + "( " + ParameterList + " )";
                        }
                    } else if (string.IsNullOrEmpty(Object))
                    {
                        _expression = _error;
                    } else {
                        _expression = Object + "." + FunctionName;
                    }
                }

                return _expression;
            }
        }

        [XmlElement(ElementName = "ParameterList")]
        public string ParameterList { get; set; }

        public List<FunctionParameter> FunctionParameters {
            get { 
                if (_functionParameters == null) {
                    // Each comma-separated piece is split at " As " into name and type, so "Index
                    // As Numeric" becomes name "Index" and type "Numeric". A piece that follows a
                    // comma keeps its leading space in the name. Pieces without exactly one " As "
                    // are dropped.
                    string[] split = this.ParameterList.Split(',');
                    _functionParameters = new List<FunctionParameter>();

                    if (split.Length > 0) {
                        foreach (string strParam in split) {
                            string[] splitParam = strParam.Replace(" As ", "|").Split('|');
                            if (splitParam.Length == 2) {
                                var p = new FunctionParameter();
                                p.ParameterName = splitParam[0];
                                p.ParameterType = splitParam[1];
                                _functionParameters.Add(p);
                            }
                        }
                    }
                }
                return _functionParameters;
            }
        }
    }

    /// <summary>
    /// Simplified version of an MDX Function to reduce payloads and in-memory size.
    /// </summary>
    public class SimplifiedMdxFunction
    {
        public string FunctionName { get; set; }
        public string FunctionCaption { get; set; }
        public string Description { get; set; }
        public string ReturnType { get; set; } 
        public string HelpContext { get; set; }
        public string Object { get; set; }
        public string ParameterList { get; set; }
        public string InterfaceName { get; set; }
    }



}
