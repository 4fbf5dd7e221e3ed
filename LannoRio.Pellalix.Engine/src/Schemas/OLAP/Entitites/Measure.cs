/*
 * Holds one cube measure's metadata: display folder, measure group, calculated and KPI flags, and
 * source column name.
 */
using System;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Microsoft.AnalysisServices.AdomdClient;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;

[System.Serializable]
public class Measure : SchemaBaseElement
{
	public bool IsVisible = true;

	public string MeasureDisplayFolder { get; set; }

	public int Ordinal { get; set; }

	public bool Checked { get; set; }

	public bool IsKPIGraphic { get; set; }

	public bool IsCalculated { get; set; }

	public string MeasureGroupName { get; set; }

	public string SQLColumnName { get; set; }

	public Measure()
	{
		// Ordinal starts at -1 rather than 0; new measures are visible and use the Measure image
		// key.
		Ordinal = -1;
		ImageKey = "Measure";
	}
}
