/*
 * Wraps a template group definition for editing: its properties read and write through to the
 * wrapped object and raise change notifications only when a value differs. A blank group is
 * created lazily if none has been set, and opening an existing one swaps it in through the
 * TemplateGroup setter, which also sets Content and subscribes to the group's change events. Those
 * events become view notifications for the save fields and designer messages for caption, name,
 * description and status changes. The folder is resolved through the main shell's solution
 * browser, and only while that shell is active.
 */
using GalaSoft.MvvmLight.Command;
using LannoRio.Pellalix.Designer.Modules.Folders;
using LannoRio.Pellalix.Engine;
using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Pellalix.Common;
using Pellalix.Common.Collections;
using System;
using System.ComponentModel;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.TemplateGroup.ViewModels
{
    public class TemplateGroupBuilderViewModel : BaseViewModel
    {
        
      
        private LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup _templateGroup;

        
        /// <summary>
        /// True only when the group is a system element and the main shell does not allow editing
        /// system elements.
        /// </summary>
        public bool IsSystemElementAndReadOnly
        {
            get
            {
                return TemplateGroup.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements;
            }
        }

        #region Definition Properties
        /// <summary>
        /// Each definition property reads and writes the wrapped TemplateGroup directly and raises
        /// PropertyChanged only when the value differs, so setting the same value twice notifies
        /// once.
        /// </summary>
        public override string ID
        {
            get { return TemplateGroup.ID; }
            set
            {
                if (TemplateGroup.ID != value)
                {
                    TemplateGroup.ID = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        public string Name
        {
            get { return TemplateGroup.Name; }
            set
            {
                if (TemplateGroup.Name != value)
                {
                    TemplateGroup.Name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string Description
        {
            get { return TemplateGroup.Description; }
            set
            {
                if (TemplateGroup.Description != value)
                {
                    TemplateGroup.Description = value;
                    RaisePropertyChanged("Description");

                }
            }
        }
      
        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return this.TemplateGroup; }
        }

        /// <summary>
        /// True exactly when Image is non-null, computed on each read.
        /// </summary>
        public bool UseImage
        {
            get
            {
                if (Image != null)
                {
                    return true;
                }
                return false;
            }
        }

        public LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.ReportGraphic Image
        {
            get
            {
                return TemplateGroup.Image;
            }
            set
            {
                if (this.TemplateGroup.Image != value)
                {
                    this.TemplateGroup.Image = value;
                    RaisePropertyChanged("Image");

                }
            }
        }

        /// <summary>
        /// Null unless the current application is App with a MainShell that is active; callers must
        /// handle null, as Folder does.
        /// </summary>
        private LannoRio.Pellalix.Designer.Modules.Folders.FoldersViewModel foldersViewModel
        {
            get
            {
                var app = Application.Current as App;
                if (app != null && app.MainShell != null && app.MainShell.IsActive)
                {
                    return app.MainShell.SolutionBrowser.FoldersViewModel;
                }
                return null;
            }
        }

        public global::Pellalix.Common.PellalixFolder Folder
        {
            get
            {
                var vm = foldersViewModel;
                if (vm == null)
                {
                    return null;
                }
                if (TemplateGroup == null)
                {
                    return null;
                }
                // Maps the stored folder ID to a folder object through the folders view model.
                return vm.GetFolder(TemplateGroup.Folder);
            }
            set
            {
                // A null folder is ignored, so the stored folder ID cannot be cleared through this
                // setter.
                if (TemplateGroup != null && value != null)
                {
                    if (TemplateGroup.Folder != value.ID)
                    {
                        TemplateGroup.Folder = value.ID;
                        RaisePropertyChanged("Folder");
                        // FolderCaption is computed from Folder, so it is raised alongside it.
                        RaisePropertyChanged("FolderCaption");
                    }
                }
            }
        }

        /// <summary>
        /// Null when Folder is null: for a new group, which its first save places, or while the
        /// main shell is inactive.
        /// </summary>
        public string FolderCaption
        {
            get { return Folder?.Caption; }
        }

        public string LastSavedBy
        {
            get { return TemplateGroup.LastSavedBy; }
            set
            {
                if (TemplateGroup.LastSavedBy != value)
                {
                    TemplateGroup.LastSavedBy = value;
                    RaisePropertyChanged("LastSavedBy");
                }
            }
        }

        public string LastSaved
        {
            get { return TemplateGroup.LastSaved; }
            set
            {
                if (TemplateGroup.LastSaved != value)
                {
                    TemplateGroup.LastSaved = value;
                    RaisePropertyChanged("LastSaved");
                }
            }
        }

        public string FrameworkBuildNumber
        {
            get
            {
                return TemplateGroup.FrameworkBuildNumber;
            }
            set
            {
                if (TemplateGroup.FrameworkBuildNumber != value)
                {
                    TemplateGroup.FrameworkBuildNumber = value;
                    RaisePropertyChanged("FrameworkBuildNumber");
                }
            }
        }

        public LannoRio.Pellalix.Engine.ElementDependencies.PellalixElementNode Root
        {
            get
            {
                return this.TemplateGroup.Root;
            }
            set
            {
                if (this.TemplateGroup.Root != value)
                {
                    this.TemplateGroup.Root = value;
                    RaisePropertyChanged("Root");
                    // RootAsEnumerable wraps Root, so both are raised together.
                    RaisePropertyChanged("RootAsEnumerable");
                }
            }
        }

        /// <summary>
        /// Builds a fresh one-item collection on each read so a tree-style control can bind to the
        /// single root; edits to the returned collection do not reach Root.
        /// </summary>
        public ObservableCollectionEx<LannoRio.Pellalix.Engine.ElementDependencies.PellalixElementNode> RootAsEnumerable
        {
            get
            {
                ObservableCollectionEx<LannoRio.Pellalix.Engine.ElementDependencies.PellalixElementNode> result = new ObservableCollectionEx<LannoRio.Pellalix.Engine.ElementDependencies.PellalixElementNode>();
                result.Add(Root);
                return result;
            }
        }


        #endregion

        /// <summary>
        /// Only stores the provider; the template group itself is created on first access to
        /// TemplateGroup.
        /// </summary>
        public TemplateGroupBuilderViewModel(FrameworkDbProvider provider)
        {
            this.FrameworkDbProvider = provider;

        }

        public LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup TemplateGroup
        {
            get
            {
                // Lazy default: a blank group subscribed to the change handler, but Content is not
                // set on this path.
                if (_templateGroup == null)
                {
                    _templateGroup = new LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup();
                    _templateGroup.PropertyChanged += _templateGroup_PropertyChanged;


                }
                return _templateGroup;
            }
            set
            {
                // Reference comparison: assigning the same instance again neither resets Content
                // nor subscribes a second time.
                if (_templateGroup != value)
                {
                    _templateGroup = value;
                    this.Content = value;

                    _templateGroup.PropertyChanged += _templateGroup_PropertyChanged;
                }
            }
        }

        private void _templateGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matching is case-insensitive through ToUpper; property names not listed here are
            // ignored.
            switch (e.PropertyName.ToUpper())
            {
                case "LASTSAVED":
                case "LASTSAVEDBY":
                    // Re-raised under the group's own property name so bindings to LastSaved and
                    // LastSavedBy refresh.
                    RaisePropertyChanged(e.PropertyName);
                    break;
                // Caption, name, description and status changes are each broadcast as a message
                // carrying the group, so other parts of the designer can react.
                case "CAPTION":
                    {
                        var payload = new AddDeleteSaveElementPayload()
                        { ObjectToHandle = this.TemplateGroup };

                        LannoRio.Pellalix.Engine.Messages.UserControlMessages.ElementCaptionChangedMessage.Send(payload);
                    }
                    break;
                case "NAME":
                    {
                        var payload = new AddDeleteSaveElementPayload()
                        { ObjectToHandle = this.TemplateGroup };

                        LannoRio.Pellalix.Engine.Messages.UserControlMessages.ElementNameChangedMessage.Send(payload);
                        break;
                    }
                case "DESCRIPTION":
                    {
                        var payload = new AddDeleteSaveElementPayload()
                        { ObjectToHandle = this.TemplateGroup };

                        LannoRio.Pellalix.Engine.Messages.UserControlMessages.ElementDescriptionChangedMessage.Send(payload);
                        break;
                    }
                case "STATUS":
                    {
                        var payload = new AddDeleteSaveElementPayload()
                        { ObjectToHandle = this.TemplateGroup };

                        LannoRio.Pellalix.Engine.Messages.UserControlMessages.ElementStatusChangedMessage.Send(payload);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns false for null input, or when populating throws after the exception is reported
        /// by message; true otherwise.
        /// </summary>
        internal bool OpenTemplateGroup(LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup templateGroup)
        {
            try
            {
                if (templateGroup == null)
                {
                    return false;
                }


                this.PopulateFromDefinition(templateGroup);
                return true;
            }
            catch (Exception ex)
            {
                LannoRio.Pellalix.Engine.Messages.UserControlMessages.RaiseErrorMessage.Send(ex);
                return false;
            }
            finally
            {
                // The TemplateGroup getter never returns null, so this always runs, even for null
                // input, creating a blank group if none existed and marking it clean.
                if (this.TemplateGroup != null)
                {
                    this.TemplateGroup.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Replaces the wrapped group through the TemplateGroup setter, which sets Content and
        /// hooks the group's change events.
        /// </summary>
        private void PopulateFromDefinition(LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup templateGroup)
        {
            this.TemplateGroup = templateGroup;
        }
    }
}
