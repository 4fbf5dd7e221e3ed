/*
 * Lets the user pick a color, either from a list of system colors or from a free color control,
 * and reports the choice as a string. The system color list is read once from the running App's
 * main shell, gets a "no system color" entry at its head, and is cached. Choosing a system color
 * copies its StartColor into the color control. If the control has not loaded yet, the color waits
 * in TempColor and is applied in its Loaded handler. SelectedColor returns a system color as its
 * ID in double brackets and any other color as #AARRGGBB, and its setter accepts both forms.
 */
using GalaSoft.MvvmLight;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.General;
using Pellalix.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LannoRio.Pellalix.Designer.CommonControls;

public partial class ColorPicker : Window
{
    /// <summary>
    /// Used only to log an exception raised while setting DialogResult in the OK handler.
    /// </summary>
    private ILogger log = Logging.LoggerFactory.CreateLogger<ColorPicker>();
    public static readonly DependencyProperty HideSystemColorsProperty = DependencyProperty.Register(nameof(HideSystemColors), typeof(bool), typeof(ColorPicker), new PropertyMetadata(false));
    public bool HideSystemColors
    {
        get { return (bool)GetValue(HideSystemColorsProperty); }
        set { SetValue(HideSystemColorsProperty, value); }
    }
    /// <summary>
    /// Holds a color set before acpColorPicker has loaded, until AcpColorPicker_Loaded applies it.
    /// </summary>
    private Color TempColor { get; set; }
    /// <summary>
    /// Filled by the first GetSystemColors call that finds an App and reused after that.
    /// </summary>
    private List<SystemColor>? _systemColors;

    public ColorPicker(bool hideSystemColors = false)
    {
        InitializeComponent();
        this.HideSystemColors = hideSystemColors;

        // The "no system color" entry is at index 0, so it starts out selected.
        var systemColors = GetSystemColors();
        cbSystemColors.ItemsSource = systemColors;
        if (systemColors.Count > 0)
        {
            cbSystemColors.SelectedItem = systemColors[0];
        }

        acpColorPicker.Loaded += AcpColorPicker_Loaded;
    }

    private void AcpColorPicker_Loaded(object sender, RoutedEventArgs e)
    {
        // A zero alpha, as in an unset Color, is raised to 255 so the color shows opaque; R, G and
        // B are kept.
        if (TempColor.A == 0) TempColor = Color.FromArgb(255, TempColor.R, TempColor.G, TempColor.B);
        acpColorPicker.SelectedColor = TempColor;
    }

    private List<SystemColor>? GetSystemColors()
    {
        if (_systemColors != null)
        {
            return _systemColors;
        }
        // Nothing is cached on this path, so a later call tries again.
        if (!(Application.Current is App))
        {
            return null;
        }

        var systemColors = (Application.Current as App).MainShell.SystemColors.ToList();
        // ColorID -999 marks this entry, and SelectedColor's getter treats it as no system color.
        var noSystemValue = new SystemColor() { ColorDescription = "-- No system color selected --", ColorID = -999 };
        systemColors.Insert(0, noSystemValue);
        _systemColors = systemColors;

        return _systemColors;
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // WPF throws here when the window was not opened with ShowDialog. The exception is
            // logged and the window is still closed.
            this.DialogResult = true;
        }
        catch (Exception ex)
        {
            log.LogError(ex, string.Empty);
        }
        this.Close();
    }

    public SystemColor? SelectedSystemColor
    {
        get
        {
            return cbSystemColors.SelectedItem as SystemColor;
        }
        set
        {
            var systemColors = GetSystemColors();
            if (systemColors == null) return;
            // The match is taken by ColorID from the cached list, so an ID that is not in the list
            // selects nothing.
            var systemColor = systemColors.Where(p => p.ColorID == value.ColorID).FirstOrDefault();
            cbSystemColors.SelectedItem = systemColor;
        }
    }

    public string? SelectedColor
    {
        get
        {
            var systemColor = cbSystemColors.SelectedItem as SystemColor;
            if (systemColor != null && systemColor.ColorID != -999)
            {
                // For example, ColorID 12 gives "[[12]]".
                return $"[[{systemColor.ColorID.ToString()}]]";
            }
            else
            {
                // Each channel becomes two uppercase hex digits in A, R, G, B order: A=255, R=16,
                // G=32, B=48 gives "#FF102030".
                return $"#{acpColorPicker.SelectedColor.A.ToString("X2")}{acpColorPicker.SelectedColor.R.ToString("X2")}{acpColorPicker.SelectedColor.G.ToString("X2")}{acpColorPicker.SelectedColor.B.ToString("X2")}";
            }
        }
        set
        {
            if (value != null && value.StartsWith("[["))
            {
                var systemColors = GetSystemColors();
                if (systemColors == null) return;
                // "[[12]]" becomes "12" and parses to 12. This path only sets the color control
                // from that entry's StartColor; the combo box selection is left as it is.
                if (short.TryParse(value.Replace("[[", "").Replace("]]", ""), out short colorId))
                {
                    var systemColor = systemColors.Where(p => p.ColorID == colorId).FirstOrDefault();
                    if (systemColor != null)
                    {
                        SystemColor sc = systemColor;
                        if (sc != null)
                        {
                            var systemColorValue = (Color)ColorConverter.ConvertFromString(sc.StartColor);
                            SetSelectedColor(systemColorValue);
                            return;
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(value) && value.StartsWith('#') && value.Length == 9)
            {
                Color color = (Color)ColorConverter.ConvertFromString(value);
                SetSelectedColor(color);
            }
        }
    }

    private void SetSelectedColor(Color color)
    {
        // Until the control has loaded, the color is kept in TempColor.
        if (!acpColorPicker.IsLoaded)
        {
            TempColor = color;
        }
        else
        {
            acpColorPicker.SelectedColor = color;
        }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
    }

    private void cbSystemColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var systemColor = cbSystemColors.SelectedItem as SystemColor;
        if (systemColor == null) return;
        // An entry with no StartColor leaves the current color unchanged.
        if (!string.IsNullOrEmpty(systemColor.StartColor))
        {
            var color = (Color)ColorConverter.ConvertFromString(systemColor.StartColor);
            SetSelectedColor(color);
        }
    }
}
