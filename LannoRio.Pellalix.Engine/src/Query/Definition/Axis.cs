/*
 * Holds an ordered, observable list of query definition elements, together with two hierarchy
 * flags: Hierarchize, off by default, and HierarchicalSorting, on by default. The list is created
 * on first read. Elements are appended, or placed at the position stored in their NewPosition.
 * Clone and Copy both produce a memberwise copy whose Elements is a new collection holding the
 * same element objects, and the cloningElements flag suppresses the Elements notification while
 * that list is installed.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace LannoRio.Pellalix.Engine.Query.Definition	
{
	[XmlInclude(typeof(CalculatedMember))]
	public class Axis : QueryDefinitionBaseElement
	{

		#region member fields
		private ObservableCollection<QueryDefinitionBaseElement> _elements;

		private bool _hierarchize = false;
        private bool _hierarchicalSorting = true;

		#endregion

		#region constructor
		public Axis()
		{
            CopyType = global::Pellalix.Common.CopyableObjectType.Axis;
		}
		#endregion

		#region properties

		[XmlArray(ElementName = "Elements")]
		public ObservableCollection<QueryDefinitionBaseElement> Elements
		{
			get
			{
				if (_elements == null)
				{
					_elements = new ObservableCollection<QueryDefinitionBaseElement>();
				}
				return _elements;
			}
			set
			{
				_elements = value;
				if (!cloningElements)
				{
					RaisePropertyChanged("Elements");
				}
			}
		}        

		[XmlElement(ElementName = "Hierarchize")]
		public bool Hierarchize
		{
			get { return _hierarchize; }
			set
			{
				if (_hierarchize != value)
				{
					_hierarchize = value;
					RaisePropertyChanged("Hierarchize");
				}
			}
		}

        [XmlElement(ElementName = "HierarchicalSorting")]
        public bool HierarchicalSorting
        {
            get
            {
                return _hierarchicalSorting;
            }
            set 
            {
                if (_hierarchicalSorting != value)
                {
                    _hierarchicalSorting = value;
                    RaisePropertyChanged("HierarchicalSorting");
                }
            }
        }

        #endregion

		#region methods
		void Axis_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RaisePropertyChanged("Elements");
		}

		public bool AddElement(QueryDefinitionBaseElement Element)
		{
			// A negative NewPosition means no requested slot, so the element is appended and the
			// call returns true.
			if (Element.NewPosition < 0)
			{
				Elements.Add(Element);
				return true;
			}
			else
			{
				return InsertElement(Element);
			}
		}

		/// <summary>
		/// Puts the element at NewPosition and appends it when the position is at or past the end;
		/// returns false, without adding, when NewPosition is negative. Example: with three
		/// elements, NewPosition 1 inserts at index 1 and NewPosition 5 appends at index 3.
		/// </summary>
		public bool InsertElement(QueryDefinitionBaseElement Element)
		{
			if (Element.NewPosition < 0)
			{
				return false;
			}
			else
			{
				if (Element.NewPosition >= Elements.Count)
				{
					Elements.Add(Element);
				}
				else
				{
					Elements.Insert(Element.NewPosition, Element);
				}

				return true;
			}
		}

		#endregion


		#region ICloneable Members
		/// <summary>
		/// Set only while Clone or Copy assigns the new list.
		/// </summary>
		bool cloningElements = false;

		///<summary>
		///Shallow copy
		///</summary>
		public virtual object Clone()
		{
			var axisClone = (Axis)this.MemberwiseClone();
			axisClone.cloningElements = true;
            axisClone.Elements = new ObservableCollection<QueryDefinitionBaseElement>(this.Elements);
			axisClone.cloningElements = false;
			return axisClone;
		}

        public object Copy()
        {
            var axisClone = MemberwiseClone() as Axis;
            axisClone.cloningElements = true;
            axisClone.Elements = new ObservableCollection<QueryDefinitionBaseElement>(this.Elements);
            axisClone.cloningElements = false;
            return axisClone;
        }
		#endregion

    }
}
