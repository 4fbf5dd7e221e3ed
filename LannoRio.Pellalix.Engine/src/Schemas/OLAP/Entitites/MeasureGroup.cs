/*
 * Represents a measure group whose measures load from Provider on the first read while expanded.
 * Measures without a display folder stay at the top level. The rest are grouped into
 * MeasureDisplayFolder nodes keyed by their full folder string in DisplayFolders. Every read of
 * Members then puts the folders at the front, in DisplayFolders' sorted key order, ahead of the
 * loose measures.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

[System.Serializable]
public class MeasureGroup : SchemaBaseElement
{
	private static int Counter = 0;

	private List<SchemaBaseElement> _measures;

	private bool isEmpty;

	private SortedList<string, MeasureDisplayFolder> _displayFolders;


	[System.Xml.Serialization.XmlArray(ElementName = "Members")]
	public List<SchemaBaseElement> Members
	{
		get
		{
			if (!IsExpanded)
			{
				return [new Measure()];
			}
			// This branch runs only with IsExpanded true, so DisplayFolders returns the cached
			// list here rather than its collapsed placeholder.
			if (_measures == null && Provider != null)
			{
				List<Measure> measures = Provider.GetMeasures(base.CubeName, base.UniqueName);
				_measures = [];
				foreach (Measure measure in measures)
				{
					measure.QueryConnection = QueryConnection;
					if (string.IsNullOrEmpty(measure.MeasureDisplayFolder))
					{
						_measures.Add(measure);
						continue;
					}
					MeasureDisplayFolder value = null;
					foreach (KeyValuePair<string, MeasureDisplayFolder> displayFolder in DisplayFolders)
					{
						if (displayFolder.Key == measure.MeasureDisplayFolder)
						{
							value = displayFolder.Value;
							break;
						}
					}
					if (value == null)
					{
						// A new folder takes its caption and name from the measure's folder string
						// and copies this group's context, including its ImageKey.
						value = new MeasureDisplayFolder
						{
							Caption = measure.MeasureDisplayFolder,
							QueryConnection = QueryConnection,
							CubeName = base.CubeName,
							CatalogName = CatalogName,
							DatabaseName = base.DatabaseName,
							DbProvider = DbProvider,
							Description = Description,
							FrameworkProvider = FrameworkProvider,
							ImageKey = ImageKey,
							Name = measure.MeasureDisplayFolder
						};
						DisplayFolders.Add(value.Caption, value);
					}
					value.Members.Add(measure);
				}
			}
			// Inserting at num keeps folders in key order before the loose measures, and the
			// Contains check stops repeated reads from adding a folder twice. For example, folders
			// B and A with measures m1 and m2 give A, B, m1, m2.
			int num = 0;
			foreach (KeyValuePair<string, MeasureDisplayFolder> displayFolder2 in DisplayFolders)
			{
				if (!_measures.Contains(displayFolder2.Value))
				{
					_measures.Insert(num, displayFolder2.Value);
				}
				num++;
			}
			return _measures;
		}
	}

	public bool IsEmpty
	{
		get
		{
			return isEmpty;
		}
		set
		{
			// Notifies only when the value changes.
			if (value != isEmpty)
			{
				isEmpty = value;
				RaisePropertyChanged("IsEmpty");
			}
		}
	}

	[System.Xml.Serialization.XmlArray(ElementName = "DisplayFolders")]
	public SortedList<string, MeasureDisplayFolder> DisplayFolders
	{
		get
		{
			if (!IsExpanded)
			{
				// While collapsed, each read returns a new one-entry list with a placeholder under
				// key X, so anything added to it is lost.
				return new SortedList<string, MeasureDisplayFolder>
				{
					{ "X", new MeasureDisplayFolder() }
				};
			}
			if (_displayFolders == null)
			{
				_displayFolders = [];
			}
			return _displayFolders;
		}
	}

	public MeasureGroup()
	: base()
	{
		// IDs come from a counter shared by all measure groups, so each new instance gets the next
		// number.
		ID = Counter++;
		ImageKey = "FolderYellow";
	}
}
