/*
 * Stores one link from a member unique name to an image source, plus a caption flag, all
 * serialized as XML attributes. Each setter stores a new value and raises PropertyChanged with the
 * property's name only when the value actually differs.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Image
{
	public class MemberImageLink : INotifyPropertyChanged
	{
		private string _memberUniqueName = string.Empty;
		private string _imageSource = string.Empty;
		private bool _includeCaption;

		public MemberImageLink()
		{

		}

		[XmlAttribute("MemberUniqueName")]
		public string MemberUniqueName
		{
			get { return _memberUniqueName; }
			set
			{
				// Assigning an equal value returns without raising PropertyChanged.
				if (_memberUniqueName != value)
				{
					_memberUniqueName = value;
					RaisePropertyChanged("MemberUniqueName");
				}
			}
		}

		[XmlAttribute("ImageSource")]
		public string ImageSource
		{
			get { return _imageSource; }
			set
			{
				if (_imageSource != value)
				{
					_imageSource = value;
					RaisePropertyChanged("ImageSource");
				}
			}
		}

		[XmlAttribute("IncludeCaption")]
		public bool IncludeCaption
		{
			get
			{
				return _includeCaption;
			}
			set
			{
				if (_includeCaption != value)
				{
					_includeCaption = value;
					RaisePropertyChanged("IncludeCaption");
				}
			}
		}

		public bool Validate()
		{
			return true;
		}

		public object Clone()
		{
			// The copy is shallow, and the event's delegate field is copied too, so the clone
			// notifies the original's subscribers.
			return this.MemberwiseClone();
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			// With no subscribers the field is null, so nothing is raised.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
