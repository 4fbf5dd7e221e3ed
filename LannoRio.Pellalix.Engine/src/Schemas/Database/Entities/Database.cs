/*
 * Models a relational database as a lazily loaded tree for a bound view. The database exposes
 * three fixed group nodes (tables, views, stored procedures) through Collections and Members. Each
 * group returns a single placeholder child while collapsed. Once its IsExpanded is set true, it
 * raises a change for Members, so the view re-reads it and gets the real list from the parent
 * database. The parent's Tables, Views and StoredProcedures fetch their lists from DbProvider on
 * first read and give each item the database's QueryConnection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Pellalix.Common;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using LannoRio.Pellalix.Engine.Schemas.Database.Entitites;


namespace LannoRio.Pellalix.Engine.Schemas.Database.Entities;

public class Database : CommonDatabase
{
	/// <summary>
	/// Base for the group nodes; Parent must be set before Members is read on an expanded group,
	/// because the subclasses read their lists through it.
	/// </summary>
	public class DatabaseCollection : INotifyPropertyChanged
	{
		private bool _isExpanded;

		private string _imageKey;

		public Database Parent { get; set; }

		public string Caption { get; set; }

		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				// Events fire only on an actual change. Expanding also signals Members, because
				// the subclasses switch Members from the placeholder to the parent's list once
				// IsExpanded is true; collapsing raises only IsExpanded.
				if (_isExpanded != value)
				{
					_isExpanded = value;
					RaisePropertyChanged("IsExpanded");
					if (_isExpanded)
					{
						RaisePropertyChanged("Members");
					}
				}
			}
		}

		public string ImageKey
		{
			get
			{
				// Falls back to the runtime type name, e.g. "TableCollection", when no key has
				// been assigned or the key was set back to null.
				if (_imageKey == null)
				{
					_imageKey = GetType().Name;
				}
				return _imageKey;
			}
			set
			{
				if (_imageKey != value)
				{
					_imageKey = value;
				}
			}
		}

		public virtual List<SchemaBaseElement> Members { get; set; }

		protected void RaisePropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}

	public class TableCollection : DatabaseCollection
	{
		public override List<SchemaBaseElement> Members
		{
			get
			{
				if (IsExpanded)
				{
					return base.Parent.Tables;
				}
				// While collapsed, one empty element stands in for the children, so the node can
				// show an expander before anything is loaded.
				return [new SchemaBaseElement()];
			}
			// Assignments are ignored; the contents come only from the parent database or the
			// placeholder.
			set
			{
			}
		}
	}

	public class ViewCollection : DatabaseCollection
	{
		public override List<SchemaBaseElement> Members
		{
			get
			{
				if (IsExpanded)
				{
					return base.Parent.Views;
				}
				return [new SchemaBaseElement()];
			}
		}
	}

	public class StoreProcedureCollection : DatabaseCollection
	{
		public override List<SchemaBaseElement> Members
		{
			get
			{
				if (IsExpanded)
				{
					return base.Parent.StoredProcedures;
				}
				return [new SchemaBaseElement()];
			}
		}
	}

	private List<SchemaBaseElement> _tables;

	private List<SchemaBaseElement> _views;

	private List<SchemaBaseElement> _storedProcedures;

	private List<DatabaseCollection> _dbCollections;

	[System.Xml.Serialization.XmlArray(ElementName = "Tables")]
	public List<SchemaBaseElement> Tables
	{
		get
		{
			// Loaded once. A null DbProvider leaves the list null and the next read tries again;
			// after a load, later reads return the same list without asking the provider.
			if (_tables == null && DbProvider != null)
			{
				_tables = DbProvider.GetTables();
				// Each item is cast to Table, so the provider must return only Table instances or
				// the loop throws InvalidCastException.
				foreach (Table item in _tables)
				{
					item.QueryConnection = QueryConnection;
				}
			}
			return _tables;
		}
	}

	[System.Xml.Serialization.XmlArray(ElementName = "Views")]
	public List<SchemaBaseElement> Views
	{
		get
		{
			if (_views == null && DbProvider != null)
			{
				_views = DbProvider.GetViews();
				// Same cast rule as Tables, here every item must be a View.
				foreach (View item in _views)
				{
					item.QueryConnection = QueryConnection;
				}
			}
			return _views;
		}
	}

	[System.Xml.Serialization.XmlArray(ElementName = "StoredProcedures")]
	public List<SchemaBaseElement> StoredProcedures
	{
		get
		{
			if (_storedProcedures == null && DbProvider != null)
			{
				_storedProcedures = DbProvider.GetStoredProcedures();
				// Every item must be a StoredProcedure for this cast to succeed.
				foreach (StoredProcedure item in _storedProcedures)
				{
					item.QueryConnection = QueryConnection;
				}
			}
			return _storedProcedures;
		}
	}

	/// <summary>
	/// Kept out of XML, JSON, BSON and property grids; it holds group nodes whose Parent points
	/// back to this database.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	[JsonIgnore]
	[BsonIgnore]
	[Browsable(false)]
	public List<DatabaseCollection> Collections
	{
		get
		{
			// Built on first read and cached, in the fixed order Tables, Views, Stored Procedures;
			// the ImageKey values set here replace the type-name fallback.
			if (_dbCollections == null)
			{
				_dbCollections = [];
				TableCollection tableCollection = new TableCollection
				{
					Caption = "Tables",
					Parent = this,
					ImageKey = "Table"
				};
				_dbCollections.Add(tableCollection);
				ViewCollection viewCollection = new ViewCollection
				{
					Caption = "Views",
					Parent = this,
					ImageKey = "View"
				};
				_dbCollections.Add(viewCollection);
				StoreProcedureCollection storeProcedureCollection = new StoreProcedureCollection
				{
					Caption = "Stored Procedures",
					Parent = this,
					ImageKey = "StoredProcedure"
				};
				_dbCollections.Add(storeProcedureCollection);
			}
			return _dbCollections;
		}
	}

	public override List<object> Members
	{
		get
		{
			// A new list is built on every read, but it holds the same cached group nodes from
			// Collections.
			List<object> list = [];
			foreach (DatabaseCollection collection in Collections)
			{
				list.Add(collection);
			}
			return list;
		}
	}

	public Database()
	{
		// Default server type for a new instance.
		base.DatabaseType = ServerTypes.AzureSQL;
	}
}
