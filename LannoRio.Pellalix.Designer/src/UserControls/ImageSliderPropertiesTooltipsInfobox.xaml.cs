/*
 * A WPF control whose Use text drives two label properties: each change to Use rewrites
 * CheckboxLabel and TemplateLabel through the shared static callback. The constructor fills the
 * tooltip and infobox template combo boxes from their enums, and the two button handlers reset the
 * matching template on the data context when it is an ImageSliderPresenter.
 */
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Designer.UserControls
{
  /// <summary>
  /// Interaction logic for ImageSliderPropertiesTooltipsInfobox.xaml
  /// </summary>
  public partial class ImageSliderPropertiesTooltipsInfobox : UserControl
  {
    #region Dependency properties

    // Use
    public static readonly DependencyProperty UseProperty =
        DependencyProperty.Register("Use", typeof(string),
          typeof(ImageSliderPropertiesTooltipsInfobox), new PropertyMetadata("Tooltips", propertyChangedCallback));
    public string Use
    {
      get { return (string)GetValue(UseProperty); }
      set { SetValue(UseProperty, value); }
    }

    /// <summary>
    /// Called only when Use actually changes value. The registered default "Tooltips" does not
    /// trigger it, so both labels keep their own registered defaults until Use is set. For example,
    /// setting Use to "Infobox" gives "Show Infobox" and "Infobox Template".
    /// </summary>
    private static void propertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var c = d as ImageSliderPropertiesTooltipsInfobox;
      // Check
      c.CheckboxLabel = "Show " + c.Use;
      // Template label
      c.TemplateLabel = c.Use + " Template";
    }

    // Checkbox label
    public static readonly DependencyProperty CheckboxLabelProperty =
        DependencyProperty.Register("CheckboxLabel", typeof(string),
          typeof(ImageSliderPropertiesTooltipsInfobox), new PropertyMetadata("Use Tooltips"));
    public string CheckboxLabel
    {
      get { return (string)GetValue(CheckboxLabelProperty); }
      set { SetValue(CheckboxLabelProperty, value); }
    }

    // Template label
    public static readonly DependencyProperty TemplateLabelProperty =
        DependencyProperty.Register("TemplateLabel", typeof(string),
          typeof(ImageSliderPropertiesTooltipsInfobox), new PropertyMetadata("Tooltip Template"));
    public string TemplateLabel
    {
      get { return (string)GetValue(TemplateLabelProperty); }
      set { SetValue(TemplateLabelProperty, value); }
    }


    #endregion Dependency properties

    public ImageSliderPropertiesTooltipsInfobox()
    {
      InitializeComponent();
      this.cboTemplatesTooltips.ItemsSource = Utilities.EnumToList<ImageSliderTooltipTemplate>();
      this.cboTemplatesInfobox.ItemsSource = Utilities.EnumToList<ImageSliderInfoboxTemplate>();
    }

    /// <summary>
    /// If the data context is not an ImageSliderPresenter, or is null, the click does nothing.
    /// </summary>
    private void Button_Click_Tooltip(object sender, RoutedEventArgs e)
    {
      if (DataContext is ImageSliderPresenter)
      {
        (DataContext as ImageSliderPresenter).ResetTooltipTemplate();
      }
    }
    private void Button_Click_Infobox(object sender, RoutedEventArgs e)
    {
      if (DataContext is ImageSliderPresenter)
      {
        (DataContext as ImageSliderPresenter).ResetInfoboxTemplate();
      }
    }
  }
}
