/*
 * Fills the crosshair tooltip format list with a fixed set of .NET format strings once, when the
 * control is constructed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;


namespace LannoRio.Pellalix.Designer.UserControls
    {
    /// <summary>
    /// Interaction logic for ChartAxisPropertiesCrosshair.xaml
    /// </summary>
    public partial class ChartAxisPropertiesCrosshair : UserControl
        {
        public ChartAxisPropertiesCrosshair()
            {
            InitializeComponent();


            List<String> tooltipFormat = new List<string>();
            tooltipFormat.Add("c0");
            tooltipFormat.Add("c2");
            tooltipFormat.Add("n0");
            tooltipFormat.Add("n2");
            tooltipFormat.Add("d0");
            tooltipFormat.Add("d2");
            tooltipFormat.Add("p");
            tooltipFormat.Add("d");
            tooltipFormat.Add("D");
            // In this custom pattern the trailing comma divides by 1000, so 1234567 shows as
            // "1,235".
            tooltipFormat.Add("#,#,");
            cboTooltipFormat.ItemsSource = tooltipFormat;
            }
        }
    }
