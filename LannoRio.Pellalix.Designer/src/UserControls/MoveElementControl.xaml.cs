/*
 * A small overlay whose arrow images shift every region of the assigned Layer by one row or
 * column, and whose close image hides the overlay. Each arrow calls MoveElements with an axis flag
 * and a step of plus or minus one. The ViewModel is told that the report definition changed only
 * when some region actually moved.
 */
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
	public partial class MoveElementControl : UserControl
	{
		/// <summary>
		/// The layer whose Items are shifted; while it is null, MoveElements returns at once.
		/// </summary>
		public Layer Layer { get; set; }
        /// <summary>
        /// When null, regions still move but no change notification is raised.
        /// </summary>
        public PresenterContainerBuilderViewModel ViewModel { get; set; }

		public MoveElementControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// row picks the axis (true for Row, false for Column) and move is the signed step. Each
		/// region is checked on its own: with regions at rows 0 and 2 and move -1, the first stays
		/// at 0 because 0-1 is negative, and the second goes to 1.
		/// </summary>
		private void MoveElements(bool row, int move)
		{
			if (Layer == null)
				return;

			bool elementMoved = false;

			try
			{
				foreach (ReportRegion elem in Layer.Items)
				{
					if (elem == null)
						continue;

					if (row)
					{
						if (elem.Row + move >= 0)
						{
							elem.SetRow(elem.Row + move);
							elementMoved = true;
						}
					}
					else
					{
						if (elem.Column + move >= 0)
						{
							elem.SetColumn(elem.Column + move);
							elementMoved = true;
						}
					}
				}
			}
			finally
			{
				// Being in finally, the notification still goes out for regions already moved if
				// SetRow or SetColumn throws partway.
				if (ViewModel != null && elementMoved)
				{
					ViewModel.RaiseReportDefinitionChanged();
				}
			}
		}

		private void imgLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.MoveElements(false, -1);
		}

		private void imgRight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.MoveElements(false, 1);
		}

		private void imgDown_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.MoveElements(true, 1);
		}

		private void imgUp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.MoveElements(true, -1);
		}

		private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Visibility = Visibility.Collapsed;
		}
	}
}
