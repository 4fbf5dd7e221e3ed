/*
 * Accepts drag-and-drop onto the default value text box through Telerik's DragDropManager. The
 * drag-over handler refuses any payload under the "DraggedData" key that is not a BaseElement. On
 * a drop of a BaseElement, the view model's selected element, when it is a Parameter, gets the
 * text box's current text as its DefaultValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.DragDrop;
using LannoRio.Pellalix.Engine.Query.Definition;
using Pellalix.Common.Olap;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    /// <summary>
    /// Interaction logic for ParameterPropertyControl.xaml
    /// </summary>
    public partial class ParameterPropertyControl : UserControl
    {
        public ParameterPropertyControl()
        {
            this.InitializeComponent();

            // handledEventsToo makes both handlers run even after the text box has already marked
            // a drag event handled.
            DragDropManager.AddDropHandler(this.tbDefaultValue, OnDrop, handledEventsToo: true);
            DragDropManager.AddDragOverHandler(this.tbDefaultValue, OnDragOver, true);
        }

        /// <summary>
        /// Other payloads leave the effects unchanged, so the default drag behaviour applies.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            // expect a passed object and that it's of type BaseElement
            bool isBaseElement = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") is BaseElement;
            if (!isBaseElement)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true; // no further handlers
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var payloadData = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            if (payloadData is BaseElement)
            {
                this.HandleDrop(payloadData);
            }
        }

        /// <summary>
        /// The dragged element is only checked to be a non-null BaseElement; the stored value is
        /// the text box's text as read at drop time. Nothing changes without a
        /// QueryBuilderViewModel or a selected Parameter.
        /// </summary>
        private void HandleDrop(Object draggedelem)
        {
            if (draggedelem == null) return;

            var draggedValue = this.tbDefaultValue.Text;
            if (!(draggedelem is BaseElement basel)) return;

            var data = this.DataContext as QueryBuilderViewModel;

            if (data != null)
            {
                var param = data.SelectedElement as Parameter;

                // if we got a Parameter
                if (param != null)
                {
                    param.DefaultValue = draggedValue;
                }
            }
            
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }

}
