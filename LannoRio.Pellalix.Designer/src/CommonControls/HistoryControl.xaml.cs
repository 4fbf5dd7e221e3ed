/*
 * Shows the revision history of the element held in the DataContext, with refresh, cleanup, detail
 * view and restore actions. When the DataContext becomes a BaseViewModel, Refresh asks the main
 * shell's current provider for the history of that element's ID and ElementType, and sorts it
 * newest first. Hovering over cleanup marks the revisions it would delete and unmarks them on
 * leave; clicking runs the cleanup and reloads the list. Restore and copy ask for confirmation,
 * then send a message carrying the revision, the view model and the element type, and the message
 * receivers do the work.
 */
using Pellalix.Common;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.Messages;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.CommonControls
{
	/// <summary>
	/// Interaction logic for HistoryControl.xaml
	/// </summary>
	public partial class HistoryControl : UserControl
	{
		/// <summary>
		/// Passed to every history query, cleanup and restore message; defaults to Unknown.
		/// </summary>
		public static readonly DependencyProperty ElementTypeProperty = DependencyProperty.Register("ElementType", typeof(PellalixEntityType), typeof(HistoryControl), new PropertyMetadata(PellalixEntityType.Unknown));
		public PellalixEntityType ElementType
		{
			get { return (PellalixEntityType)GetValue(ElementTypeProperty); }
			set { SetValue(ElementTypeProperty, value); }
		}

		public static readonly DependencyProperty HistoryProperty = DependencyProperty.Register("History", typeof(HistoryViewModel), typeof(HistoryControl), new PropertyMetadata(null));
		public HistoryViewModel History
		{
			get { return (HistoryViewModel)GetValue(HistoryProperty); }
			set { SetValue(HistoryProperty, value); }
		}

		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(BaseViewModel), typeof(HistoryControl), new PropertyMetadata(null));
		public BaseViewModel ViewModel
		{
			get { return (BaseViewModel)GetValue(ViewModelProperty); }
			set { SetValue(ViewModelProperty, value); }
		}

		public HistoryControl()
		{
			InitializeComponent();
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Any other DataContext value leaves ViewModel and History as they were.
			if (e.NewValue is BaseViewModel)
			{
				ViewModel = e.NewValue as BaseViewModel;
				Refresh();
			}
		}

		private void ImageDetails_MouseLeftButtonDown(object sender, RoutedEventArgs e)
		{
			// Without a running App or main shell there is no owner window, so the details are not
			// shown.
			var app = App.Current as App;
			if (app == null || app.MainShell == null)
				return;

			// Each row's TextBlock has its History entry as DataContext.
			var history = (sender as TextBlock).DataContext as Pellalix.Engine.General.History;

			var def = new XMLDefinitionWindow("")
			{
				XMLContent = history.Details,
				Caption = "Element",
				Owner = app.MainShell
			};
			def.ShowDialog();
		}

		private void Refresh()
		{
			UIServices.SetBusyState();

			// Replaces History on every call, so earlier delete-candidate marks are dropped.
			// Assumes the main shell and a BaseViewModel DataContext are present.
			History = new HistoryViewModel((App.Current as App).MainShell.CurrentProvider.GetHistory((base.DataContext as BaseViewModel).ID, ElementType));
			// Sorts the list's default view by RevisionDate, newest first.
			CollectionViewSource.GetDefaultView(lvHistory.ItemsSource).SortDescriptions.Add(new SortDescription("RevisionDate", ListSortDirection.Descending));
		}

		private void imgCleanup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (History != null)
			{
				UIServices.SetBusyState();
				// Refresh runs right after the cleanup so the list is reloaded from the provider
				// and shows only the revisions that remain.
				History.CleanupHistory(ElementType);
				Refresh();
			}
		}

		private void ImageRestore_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			var response = new UserInfoDialog("This will close the current element, restore the old revision and open it. Do you want to continue?", "Restore from History", UserDialogTypes.UserQuestion, UserInfoDialogButton.YesNo).DialogResult;
			// Any result other than false goes on to restore.
			if (response == false)
				return;

			var history = (sender as TextBlock).DataContext as Pellalix.Engine.General.History;
			if(history != null)
			{
				UIServices.SetBusyState();

				// The restore itself happens in the message receiver; this control only supplies
				// the revision, the element's view model and its type.
				UserControlMessages.RestoreFromHistory.Send(new RestoreFromHistoryPayload()
				{
					History = history,
					ViewModel = base.DataContext as BaseViewModel,
					ElementType = ElementType
				});
			}
		}

		private void ImageCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var response = new UserInfoDialog("This will restore the selected revision to a new copy one and open it. Do you want to continue?", "Restore Copy from History", UserDialogTypes.UserQuestion, UserInfoDialogButton.YesNo).DialogResult;
			if (response == false)
				return;

			var history = (sender as TextBlock).DataContext as Pellalix.Engine.General.History;
			if (history != null)
			{
				UIServices.SetBusyState();

				UserControlMessages.RestoreCopyFromHistory.Send(new RestoreFromHistoryPayload()
				{
					History = history,
					ViewModel = base.DataContext as BaseViewModel,
					ElementType = ElementType
				});
			}
		}

		private void imgCleanup_MouseEnter(object sender, MouseEventArgs e)
		{
			// Hovering previews which revisions a cleanup would remove; MouseLeave clears the
			// preview.
			if (History != null)
				History.SetDeleteCandidates(ElementType);
		}

		private void imgCleanup_MouseLeave(object sender, MouseEventArgs e)
		{
			if (History != null)
				History.ResetDeleteCandidates();
		}

		private void ImgRefresh_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			Refresh();
		}
	}
}
