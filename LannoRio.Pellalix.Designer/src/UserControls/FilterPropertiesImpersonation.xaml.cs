/*
 * Lets the user drag schema items onto three text boxes and stores the dropped item's unique name
 * in the matching property of the CustomFilterPropertiesViewModel held in DataContext. Each box
 * has its own drag-over handler that rejects the wrong item types while the pointer is over it.
 * All three boxes share OnDrop, which accepts any of the four known types and passes the item to
 * HandleDrop. HandleDrop then picks the view model property from the target box's Name. A static
 * helper also finds a public static DependencyProperty field on a type by its name.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.DragDrop;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;
using LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;
using LannoRio.Pellalix.Engine.Schemas;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for FilterPropertiesImpersonation.xaml
    /// </summary>
    public partial class FilterPropertiesImpersonation : System.Windows.Controls.UserControl
    {
        public FilterPropertiesImpersonation()
        {
            InitializeComponent();

            // The final true makes the handler run even when another handler has already marked
            // the event handled.
            DragDropManager.AddDropHandler(ImpersonationHierarchyTextBox, OnDrop, true);
            DragDropManager.AddDropHandler(CustomTemplateTextBox, OnDrop, true);
            DragDropManager.AddDropHandler(ImpersonationMeasureTextBox, OnDrop, true);

            // Drag-over only narrows what each box accepts; if a mismatched item is dropped
            // anyway, the switch in HandleDrop ignores it.
            DragDropManager.AddDragOverHandler(ImpersonationHierarchyTextBox, OnDragOverHierarchy, true);
            DragDropManager.AddDragOverHandler(CustomTemplateTextBox, OnDragOverCustomTemplate, true);
            DragDropManager.AddDragOverHandler(ImpersonationMeasureTextBox, OnDragOverMeasure, true);
        }

        private void OnDragOverHierarchy(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // The payload is read under the "DraggedData" key, so anything that is not a Hierarchy
            // is refused, including a drag carrying no data under that key.
            object draggedItem = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            if (!(draggedItem is Hierarchy))
            {
                // Setting Effects to None shows the no-drop cursor, and marking the event handled
                // stops later handlers from allowing the drop again.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void OnDragOverMeasure(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            object draggedItem = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            if (!(draggedItem is LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Measure))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void OnDragOverCustomTemplate(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            object draggedItem = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            // The custom template box takes either a DimensionCollection or any SchemaBaseElement.
            if (!(draggedItem is DimensionCollection) && !(draggedItem is SchemaBaseElement))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            object draggedItem = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");

            // The type is not checked against the target box here; HandleDrop does that per box.
            if (draggedItem is Hierarchy || draggedItem is LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Measure || draggedItem is DimensionCollection || draggedItem is SchemaBaseElement)
            {                
                HandleDrop(sender as TextBox, draggedItem);
            }
        }

        private void HandleDrop(TextBox destination, object droppedItem)
        {
            // If the DataContext is not a CustomFilterPropertiesViewModel, the drop is silently
            // ignored.
            var viewModel = this.DataContext as CustomFilterPropertiesViewModel;

            if (destination != null && viewModel != null)
            {
                if (droppedItem == null)
                {
                    return;
                }

                // Dispatch is by element name, so renaming a text box in the XAML stops drops on
                // it from reaching the view model.
                switch (destination.Name)
                {
                    case "CustomTemplateTextBox":
                        if (droppedItem is SchemaBaseElement)
                        {
                            viewModel.CustomTemplate = (droppedItem as SchemaBaseElement).UniqueName;
                        }
                        // A DimensionCollection is stored as the unique name of its Dimension, not
                        // under a name of its own.
                        if (droppedItem is DimensionCollection)
                        {
                            viewModel.CustomTemplate = (droppedItem as DimensionCollection).Dimension.UniqueName;
                        }

                        break;

                    case "ImpersonationHierarchyTextBox":
                        if (droppedItem is Hierarchy)
                        {
                            viewModel.ImpersonationHierarchy = (droppedItem as Hierarchy).UniqueName;
                        }
                        
                        break;

                    case "ImpersonationMeasureTextBox":
                        if (droppedItem is LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Measure)
                        {
                            viewModel.ImpersonationMeasure = (droppedItem as Measure).UniqueName;
                        }
                        
                        break;
                }
            }
        }

        /// <summary>
        /// Returns null when no public static field with that name exists, or when the field is not
        /// a DependencyProperty. FlattenHierarchy also finds fields declared on base types: for
        /// typeof(TextBox) and "BackgroundProperty" it returns the field declared on Control.
        /// </summary>
        public static DependencyProperty GetDependencyPropertyByName(Type dependencyObjectType, string dpName)
        {
            DependencyProperty dependencyProperty = null;

            var fieldInfo = dependencyObjectType.GetField(dpName, BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.Public);
            if (fieldInfo != null)
            {
                dependencyProperty = fieldInfo.GetValue(null) as DependencyProperty;
            }

            return dependencyProperty;
        }

    }
}
