using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class FolderProperties : Window
    {
        /// <summary>
        /// Logger is created per dialog instance from the shared factory; used only to record
        /// failures when setting DialogResult.
        /// </summary>
        private ILogger<FolderProperties> log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger<FolderProperties>();
        public FolderProperties()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Runs after InitializeComponent, so the named controls exist before they are populated.
        /// </summary>
        private void Initialize()
        {
            //This is to ensure that a dialog is owned, otherwise, it will not appear when shell is minimized
            //and will cause problems after the first instance of a dialog is shown and closed
            var main = Application.Current as App;
            // Owner is set only when the shell is active; otherwise the dialog is shown unowned.
            if (main != null && main.MainShell != null && main.MainShell.IsActive)
                Owner = main.MainShell;

            //Populate possible element types - needed for the options to make folder the default for this element type
            cbDefaultFolder.ItemsSource = Enum.GetValues(typeof(global::Pellalix.Common.PellalixEntityType));

            //ensure we are watching for change in value
            DataContextChanged += FolderProperties_DataContextChanged;
        }


        /// <summary>
        /// Subscribes to each new folder set as DataContext; an earlier folder keeps its handler,
        /// and a non-folder context is ignored.
        /// </summary>
        private void FolderProperties_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //watch for changes in folder property
            if ((e.NewValue is global::Pellalix.Common.PellalixFolder folder == false))
                return;

            folder.PropertyChanged += folder_PropertyChanged;
        }

        /// <summary>
        /// Guards SortOrder so a folder can never keep a value of 1000 or more, and records
        /// legitimate changes.
        /// </summary>
        private void folder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SortOrder" && sender is global::Pellalix.Common.PellalixFolder)
            {
                //imposes the right value for SortOrder on folders
                var currentValue = ((sender as global::Pellalix.Common.PellalixFolder).SortOrder);

                // Example: entering 1000 or 1500 resets to 0; 999 is accepted and marks
                // SortOrderChanged.
                if (currentValue >= 1000)
                {
                    //sort orders from 1000 up are reserved for system folders - force to 0
                    new UserInfoDialog("Folder SortOrder 1000 or more is reserved for system folders. Forcing to 0.", UserDialogTypes.UserError);
                    (sender as global::Pellalix.Common.PellalixFolder).SortOrder = 0;
                    // Setting SortOrder to 0 raises this handler again, which then sets
                    // SortOrderChanged; returning here avoids doing it twice.
                    return;
                }

                // Callers read this after the dialog closes to know whether sort order needs
                // reapplying.
                SortOrderChanged = true;
            }
        }

        public bool SortOrderChanged { get; set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult throws if the window was not shown with ShowDialog; the
                // error is logged and the window still closes.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                log.LogError(ex, string.Empty);
            }

            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbCaption.Focus();

            // The default caption is selected whole so typing replaces it; any other caption keeps
            // its text with the caret at the end.
            if (tbCaption.Text == "New folder")
                tbCaption.SelectAll();
            else
                tbCaption.CaretIndex = tbCaption.Text.Length;
        }
    }
}
