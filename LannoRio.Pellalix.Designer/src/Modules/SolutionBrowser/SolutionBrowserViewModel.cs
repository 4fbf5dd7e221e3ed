/*
 * Keeps the solution browser in step with the solution server and with edits made elsewhere in the
 * designer. The folder tree is built lazily from SolutionServerProvider, or from
 * FrameworkDbProvider while that is null, and it is thrown away whenever the provider changes so
 * the next read rebuilds it. Server, Database and DataSource are read-only text derived from the
 * same provider, and the provider setter raises all of them. Element messages registered at
 * construction feed added or edited elements into the folder tree. A non-null Error is shown as a
 * dialog by the view that listens to this view model.
 */
using GalaSoft.MvvmLight.Command;
using LannoRio.Pellalix.Designer.Designer;
using LannoRio.Pellalix.Designer.Modules.Folders;
using LannoRio.Pellalix.Designer.UserControls;
using LannoRio.Pellalix.Engine;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using Serilog;
using Serilog.Context;
using Pellalix.Common;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.SolutionBrowser
{
    /// <summary>
    /// Backs the solution browser with the server, database and folder tree of the solution server.
    /// </summary>
    public class SolutionBrowserViewModel : BaseViewModel
    {
        /// <summary>
        /// Null means the next read of FoldersViewModel builds a fresh instance; the
        /// SolutionServerProvider setter resets it to null.
        /// </summary>
        private LannoRio.Pellalix.Designer.Modules.Folders.FoldersViewModel _foldersViewModel;

       private LannoRio.Pellalix.Designer.Designer.DesignerError _error;

       /// <summary>
       /// Stays null until a solution server is chosen; until then Server, Database and DataSource
       /// all return an empty string.
       /// </summary>
       private LannoRio.Pellalix.Engine.Providers.Database.FrameworkDbProvider _solutionServerProvider;


        public SolutionBrowserViewModel(LannoRio.Pellalix.Engine.Providers.Database.FrameworkDbProvider provider)
        {
            // Set before Initialize, so the fallback provider is already in place if a message
            // arrives and the folder tree is built as a result.
            this.FrameworkDbProvider = provider;
            Initialize();
        }

        public void Initialize()
        {
            NewElementAddedMessage.Register(this, OnNewElementAdded);
            // All four change messages share one handler, because that handler copies caption,
            // name, description and status together.
            ElementCaptionChangedMessage.Register(this, OnElementChanged);
            ElementNameChangedMessage.Register(this, OnElementChanged);
            ElementDescriptionChangedMessage.Register(this, OnElementChanged);
            ElementStatusChangedMessage.Register(this, OnElementChanged);
        }

        #region Properties

        public DesignerError Error
        {
            get { return _error; }
            set
            {
                // Compares references, so assigning the same error instance again raises no
                // notification and the view shows no second dialog.
                if (_error != value)
                {
                    _error = value;
                    RaisePropertyChanged("Error");
                }
            }
        }

        public LannoRio.Pellalix.Designer.Modules.Folders.FoldersViewModel FoldersViewModel
        {
            get
            {
                if (_foldersViewModel == null)
                {
                    // Created lazily from SolutionServerProvider, or from FrameworkDbProvider while none is set.
                    _foldersViewModel = new LannoRio.Pellalix.Designer.Modules.Folders.FoldersViewModel(this.SolutionServerProvider ?? this.FrameworkDbProvider);

                }
                return _foldersViewModel;
            }
            // Raises no change notification; assigning null makes the next read build a new folder
            // view model from the current provider.
            set
            {
                _foldersViewModel = value;
            }
        }

        public LannoRio.Pellalix.Engine.Providers.Database.FrameworkDbProvider SolutionServerProvider
        {
            get { return _solutionServerProvider; }
            set
            {
                if (_solutionServerProvider != value)
                {
                    _solutionServerProvider = value;
                    // Dropping the folder view model makes the next read rebuild it; every
                    // dependent property is then raised.
                    _foldersViewModel = null;
                    RaisePropertyChanged("SolutionServerProvider");
                    RaisePropertyChanged("FoldersViewModel");
                    RaisePropertyChanged("Server");
                    RaisePropertyChanged("Database");
                    RaisePropertyChanged("DataSource");
                }
            }
        }

        public string Server
        {
            get
            {
                if (SolutionServerProvider == null)
                {
                    return string.Empty;
                }
                return SolutionServerProvider.DataSource;
            }
        }

        public string Database
        {
            get
            {
                if (SolutionServerProvider == null)
                {
                    return string.Empty;
                }
                return SolutionServerProvider.InitialCatalog;
            }
        }

        /// <summary>
        /// Format is "server\catalog", for example "SRV01\Reports", or just the server when the
        /// catalog is blank. The values come from SolutionServerProvider.
        /// </summary>
        public string DataSource
        {
            get
            {
                if (SolutionServerProvider == null)
                {
                    return string.Empty;
                }

                // A blank or whitespace-only catalog counts as missing; for example, an
                // InitialCatalog of "  " yields just the server name.
                if (!string.IsNullOrWhiteSpace(this.SolutionServerProvider.InitialCatalog))
                {
                    return SolutionServerProvider.DataSource + "\\" + this.SolutionServerProvider.InitialCatalog;
                }
                else
                {
                    return SolutionServerProvider.DataSource;
                }
            }
        }


        #endregion



        #region Methods


        private void solutionObjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("SolutionObjects");
        }





        /// <summary>
        /// A saved new element appears in its folder.
        /// </summary>
        private void OnNewElementAdded(AddDeleteSaveElementPayload payload)
        {
            // A payload with no element is ignored; reading FoldersViewModel here may create the
            // folder tree on first use.
            if (payload.ObjectToHandle != null)
            {
                FoldersViewModel.AddElement(payload.ObjectToHandle);
            }
        }

        /// <summary>
        /// The browser holds its own copy of each element: an edit of an open element is copied to it.
        /// </summary>
        private void OnElementChanged(AddDeleteSaveElementPayload payload)
        {
            // Looks up the browser's own element by ID; if none is found, or it is the same
            // instance that was edited, there is nothing to copy.
            IPellalixBaseElement element = payload.ObjectToHandle == null ? null : FoldersViewModel.GetElement(payload.ObjectToHandle.ID);
            if (element == null || element == payload.ObjectToHandle)
            {
                return;
            }
            // Copies all four fields whichever message arrived, so a name change also refreshes
            // the caption, description and status.
            element.Caption = payload.ObjectToHandle.Caption;
            element.Name = payload.ObjectToHandle.Name;
            element.Description = payload.ObjectToHandle.Description;
            element.Status = payload.ObjectToHandle.Status;
        }

        /// <summary>
        /// Goes through the FoldersViewModel property, so the folder view model is created on
        /// demand.
        /// </summary>
        public PellalixFolder GetDefaultFolder(PellalixEntityType entityType)
        {
            return FoldersViewModel.GetDefaultFolder(entityType);
        }


        



        #endregion
    }
}
