/*
 * A single shared view model holds every field of the patch form and keeps it in step with a
 * PatchCreatorDocument. VmToDoc builds a fresh model from the fields, stores it in the document
 * and compares it with the old one to set the changed flag; DocToVm copies a loaded model back
 * into the fields. Opening a document, starting a new one, closing and creating a patch all pass
 * through UpdateDocumentAndSave, which asks to save unsaved changes and reports whether the caller
 * may go on. Creator events lock or unlock editing, show the progress bar and append to the log.
 * The browse helpers share one static last-folder field, which is both the dialog's start path and
 * the value kept on cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.IO;
using System.Windows.Input;
using Evnonex.Base.MVVM;
using Evnonex.Base.UI;
using Evnonex.License.Core;
using Evnonex.WiX.PatchCreator.Controls.Properties;
using MessageBox = Evnonex.Base.UI.MessageBox;

namespace Evnonex.WiX.PatchCreator.Controls
{
    /// <summary>
    /// The constructor is private, so the only instance is the one built lazily by Instance.
    /// </summary>
    public class PatchCreatorViewModel : ViewModelBase
    {

        #region Member Variables

        /// <summary>
        /// Built once in the constructor, which also subscribes to its status and log events;
        /// CreatePatch hands it _currentDoc.
        /// </summary>
        private Creator _creator;
        /// <summary>
        /// The document that VmToDoc writes into and compares against; OpenDocument replaces it,
        /// while NewDocument keeps the same object and replaces only its model.
        /// </summary>
        private PatchCreatorDocument _currentDoc;
        private static PatchCreatorViewModel _instance;
        /// <summary>
        /// Static and shared by every browse helper: each helper stores its field's current value
        /// here before opening the dialog, and BrowseForFolder reads it as the start path.
        /// </summary>
        private static string _rememberLastFolder;

        #endregion

        #region Events

        /// <summary>
        /// Raised only by OnDocumentStatusChanged, after a successful save or an open, with the
        /// document's file name without extension and the changed flag.
        /// </summary>
        public delegate void DocumentStatusChangedEventHandler(object sender, DocumentStatusChangedEventArgs e);
        public event DocumentStatusChangedEventHandler DocumentStatusChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Turned false only while the creator reports CreatingPatch, and back to true on any other
        /// status.
        /// </summary>
        public bool EditEnabled
        {
            get { return GetValue<bool>(() => EditEnabled); }
            set { SetValue<bool>(() => EditEnabled, value); }
        }

        /// <summary>
        /// Cleared at the start of each patch run; each creator log entry is appended with a
        /// trailing newline.
        /// </summary>
        public string Log
        {
            get { return GetValue<string>(() => Log); }
            set { SetValue<string>(() => Log, value); }
        }

        public string MsiFileName
        {
            get { return GetValue<string>(() => MsiFileName); }
            set { SetValue<string>(() => MsiFileName, value); }
        }

        public string UpgradeImageFolder
        {
            get { return GetValue<string>(() => UpgradeImageFolder); }
            set { SetValue<string>(() => UpgradeImageFolder, value); }
        }

        public string CurrentTargetImageFolder
        {
            get { return GetValue<string>(() => CurrentTargetImageFolder); }
            set
            {
                SetValue<string>(() => CurrentTargetImageFolder, value);
                // An empty folder text disables the add button, so NewDocument's reset to "" also
                // disables it.
                ButtonAddTargetImageEnabled = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// VmToDoc puts this same list object into the document's model. For that reason, add and
        /// remove build a new list and assign it instead of changing this one in place. A change
        /// made in place would also change the stored model, and the next comparison would find no
        /// difference.
        /// </summary>
        public List<string> TargetImageFolders
        {
            get { return GetValue<List<string>>(() => TargetImageFolders); }
            set { SetValue<List<string>>(() => TargetImageFolders, value); }
        }

        public string CurrentSelectedTargetImageFolder
        {
            get { return GetValue<string>(() => CurrentSelectedTargetImageFolder); }
            set
            {
                SetValue<string>(() => CurrentSelectedTargetImageFolder, value);
                // An empty selection disables the remove button.
                ButtonRemoveTargetImageEnabled = !string.IsNullOrEmpty(value);
            }
        }

        public bool IncludeWholeFiles
        {
            get { return GetValue<bool>(() => IncludeWholeFiles); }
            set { SetValue<bool>(() => IncludeWholeFiles, value); }
        }

        public bool AllowRemoval
        {
            get { return GetValue<bool>(() => AllowRemoval); }
            set { SetValue<bool>(() => AllowRemoval, value); }
        }

        public string Description
        {
            get { return GetValue<string>(() => Description); }
            set { SetValue<string>(() => Description, value); }
        }

        public string Manufacturer
        {
            get { return GetValue<string>(() => Manufacturer); }
            set { SetValue<string>(() => Manufacturer, value); }
        }

        public string Comments
        {
            get { return GetValue<string>(() => Comments); }
            set { SetValue<string>(() => Comments, value); }
        }

        public string AboutUrl
        {
            get { return GetValue<string>(() => AboutUrl); }
            set { SetValue<string>(() => AboutUrl, value); }
        }

        public string Category
        {
            get { return GetValue<string>(() => Category); }
            set { SetValue<string>(() => Category, value); }
        }

        public string TargetProductName
        {
            get { return GetValue<string>(() => TargetProductName); }
            set { SetValue<string>(() => TargetProductName, value); }
        }

        public string DisplayName
        {
            get { return GetValue<string>(() => DisplayName); }
            set { SetValue<string>(() => DisplayName, value); }
        }

        public string PatchFamily
        {
            get { return GetValue<string>(() => PatchFamily); }
            set { SetValue<string>(() => PatchFamily, value); }
        }

        /// <summary>
        /// Held as text, but VmToDoc parses it with new Version. It must therefore hold two to four
        /// dot-separated numbers, or Version throws. For example, "1.2" parses and "1" throws.
        /// </summary>
        public string Sequence
        {
            get { return GetValue<string>(() => Sequence); }
            set { SetValue<string>(() => Sequence, value); }
        }

        public bool Supersede
        {
            get { return GetValue<bool>(() => Supersede); }
            set { SetValue<bool>(() => Supersede, value); }
        }

        public bool IgnoreMissingFiles
        {
            get { return GetValue<bool>(() => IgnoreMissingFiles); }
            set { SetValue<bool>(() => IgnoreMissingFiles, value); }
        }

        public string OutFolder
        {
            get { return GetValue<string>(() => OutFolder); }
            set { SetValue<string>(() => OutFolder, value); }
        }

        public string PatchFileName
        {
            get { return GetValue<string>(() => PatchFileName); }
            set { SetValue<string>(() => PatchFileName, value); }
        }

        public bool DeleteAdminImgFolder
        {
            get { return GetValue<bool>(() => DeleteAdminImgFolder); }
            set { SetValue<bool>(() => DeleteAdminImgFolder, value); }
        }

        /// <summary>
        /// Set only by VmToDoc when fields differ from the document, and cleared after a successful
        /// save, a reset or an open. It is a plain property, so it raises no change notice; the
        /// DocumentStatusChanged event carries it instead.
        /// </summary>
        public bool CurrentDocumentChanged { get; set; }

        // Environment

        public string EnvironmentMsiMspFolder
        {
            get { return GetValue<string>(() => EnvironmentMsiMspFolder); }
            set { SetValue<string>(() => EnvironmentMsiMspFolder, value); }
        }

        public string EnvironmentWixToolsetFolder
        {
            get { return GetValue<string>(() =>EnvironmentWixToolsetFolder); }
            set { SetValue<string>(() => EnvironmentWixToolsetFolder, value); }
        }

        public string EnvironmentWorkingFolder
        {
            get { return GetValue<string>(() => EnvironmentWorkingFolder); }
            set { SetValue<string>(() => EnvironmentWorkingFolder, value); }
        }

        /// <summary>
        /// Visible only while the creator reports CreatingPatch.
        /// </summary>
        public Visibility ProgressBarVisibility
        {
            get { return GetValue<Visibility>(() => ProgressBarVisibility); }
            set { SetValue<Visibility>(() => ProgressBarVisibility, value); }
        }

        public bool ButtonAddTargetImageEnabled
        {
            get { return GetValue<bool>(() => ButtonAddTargetImageEnabled); }
            set { SetValue<bool>(() => ButtonAddTargetImageEnabled, value); }
        }

        public bool ButtonRemoveTargetImageEnabled
        {
            get { return GetValue<bool>(() => ButtonRemoveTargetImageEnabled); }
            set { SetValue<bool>(() => ButtonRemoveTargetImageEnabled, value); }
        }

        public Visibility EnvSettingsVisibility
        {
            get { return GetValue<Visibility>(() => EnvSettingsVisibility); }
            set { SetValue<Visibility>(() => EnvSettingsVisibility, value); }
        }

        /// <summary>
        /// Each command getter returns a new RelayCommand wrapping the same private method on every
        /// read.
        /// </summary>
        public ICommand CreatePatchCommand
        {
            get { return new RelayCommand(cmd => CreatePatch()); }
        }

        public ICommand CreatePatchCancelCommand
        {
            get { return new RelayCommand(cmd => CreatePatchCancel()); }
        }

        public ICommand BrowseForUpgradeImageFolderCommand
        {
            get { return new RelayCommand(cmd => BrowseForUpgradeImageFolder()); }
        }

        public ICommand BrowseForTargetImageFolderCommand
        {
            get { return new RelayCommand(cmd => BrowseForTargetImageFolder()); }
        }

        public ICommand RemoveSelectedTargetImageFolderCommand
        {
            // Reads the selected folder when the command runs, not when the command is created.
            get { return new RelayCommand(cmd => RemoveSelectedTargetImageFolder(CurrentSelectedTargetImageFolder)); }
        }

        public ICommand AddTargetImageFolderCommand
        {
            get { return new RelayCommand(cmd => AddTargetImageFolder(CurrentTargetImageFolder)); }
        }
        
        public ICommand BrowseForEnvironmentWorkingFolderCommand
        {
            get { return new RelayCommand(cmd => BrowseForEnvironmentWorkingFolder()); }
        }

        public ICommand BrowseForEnvironmentWixToolsetFolderCommand
        {
            get { return new RelayCommand(cmd => BrowseForEnvironmentWixToolsetFolder()); }
        }

        public ICommand BrowseForEnvironmentMsiMspFolderCommand
        {
            get { return new RelayCommand(cmd => BrowseForEnvironmentMsiMspFolder()); }
        }

        public ICommand BrowseForOutfolderFolderCommand
        {
            get { return new RelayCommand(cmd => BrowseForOutfolderFolder()); }
        }

        public ICommand LoadDocumentCommand
        {
            get { return new RelayCommand(cmd => OpenDocument()); }
        }

        public ICommand SaveDocumentCommand
        {
            get { return new RelayCommand(cmd => SaveDocument()); }
        }

        #endregion

        /// <summary>
        /// Created lazily on first read, with no locking.
        /// </summary>
        public static PatchCreatorViewModel Instance
        {
            get
            {
                if(_instance == null)
                    _instance = new PatchCreatorViewModel();
                return _instance;
            }
        }

        /// <summary>
        /// Events are hooked up first. _currentDoc must exist before NewDocument, because
        /// NewDocument ends with VmToDoc(_currentDoc). Passing false skips the save prompt, since
        /// there is nothing to save yet.
        /// </summary>
        private PatchCreatorViewModel()
        {
            _creator = new Creator();
            _creator.StatusChanged += OnCreatorStatusChanged;
            _creator.LogAppend += OnLogAppended;

            _currentDoc = new PatchCreatorDocument();
            CurrentDocumentChanged = false;
            NewDocument(false);
            EditEnabled = true;
        }

        #region Public methods

        /// <summary>
        /// VmToDoc runs first, so the latest field values reach the document and set the flag. The
        /// write happens only when the flag is set. If SaveProvideDefaultFilename returns false,
        /// the flag stays set, and UpdateDocumentAndSave reads that as Cancel.
        /// </summary>
        public void SaveDocument()
        {
            // Bind last changes
            VmToDoc(_currentDoc);
            if (CurrentDocumentChanged)
            {
                if (_currentDoc.SaveProvideDefaultFilename(_currentDoc.PatchDescription))
                {
                    CurrentDocumentChanged = false;
                    OnDocumentStatusChanged();
                }
            }
        }

        /// <summary>
        /// Unlike SaveDocument, this writes even when nothing changed, and clears the flag only if
        /// SaveAs succeeds.
        /// </summary>
        public void SaveDocumentAs()
        {
            VmToDoc(_currentDoc);
            if (_currentDoc.SaveAs(_currentDoc.PatchDescription))
            {
                CurrentDocumentChanged = false;
                OnDocumentStatusChanged();
            }
        }

        public void OpenDocument()
        {
            // The user may cancel at the save prompt or in the save dialog; either way the current
            // document stays loaded.
            if(UpdateDocumentAndSave(true) != DialogResult.OK)
                return;

            var file = _currentDoc.Open();
            // A null or empty path from Open leaves the current document and fields untouched.
            if(string.IsNullOrEmpty(file))
                return;

            // The document is replaced before the fields are filled, so DocToVm's setters can't
            // mark it as changed, and the flag is cleared: edits the user chose not to save are
            // gone with the old document.
            _currentDoc = PatchCreatorDocument.OpenDocument(file);
            CurrentDocumentChanged = false;
            OnDocumentStatusChanged();
            DocToVm(_currentDoc);
        }
        
        /// <summary>
        /// When saveChanges is true, a cancelled prompt or save stops the reset. Otherwise every
        /// field goes back to its default, and the environment folders and out folder take the
        /// defaults from Configuration.Instance.
        /// </summary>
        public void NewDocument(bool saveChanges)
        {
            if(saveChanges)
                if(UpdateDocumentAndSave(true) != DialogResult.OK)
                    return;

            MsiFileName = "";
            UpgradeImageFolder = "";
            CurrentTargetImageFolder = "";
            TargetImageFolders = new List<string>();
            IncludeWholeFiles = false;
            AllowRemoval = true;
            Description = "";
            Manufacturer = "";
            Comments = "";
            AboutUrl = "";
            Category = "Update";
            TargetProductName = "";
            DisplayName = "";
            PatchFamily = "RTM";
            Sequence = new Version("1.0.0.0").ToString();
            Supersede = true;
            IgnoreMissingFiles = false;
            OutFolder = Configuration.Instance.DefaultOutFolder;
            PatchFileName = "";
            DeleteAdminImgFolder = true;
            
            EnvironmentMsiMspFolder = Configuration.Instance.DefaultEnvironmentMsiMspFolder;
            EnvironmentWixToolsetFolder = Configuration.Instance.DefaultEnvironmentWixToolsetFolder;
            EnvironmentWorkingFolder = Configuration.Instance.DefaultEnvironmentWorkingFolder;
            ProgressBarVisibility = Visibility.Hidden;

            // The defaults usually differ from the document's previous model, so VmToDoc sets the
            // flag. Clearing it right after means a fresh document does not count as changed.
            VmToDoc(_currentDoc);
            CurrentDocumentChanged = false;
        }

        /// <summary>
        /// Returns false when the user cancels the save prompt or the save; the caller should then
        /// keep the screen open.
        /// </summary>
        public bool RequestClose()
        {
            // Any result other than OK from the prompt or the save keeps the screen open.
            if (UpdateDocumentAndSave(true) != DialogResult.OK)
                return false;
            return true;
        }

        #endregion
        
        #region Private methods

        /// <summary>
        /// Finished, Idle, Error and Aborted all unlock editing and hide the progress bar; only
        /// CreatingPatch locks the form.
        /// </summary>
        private void OnCreatorStatusChanged(object sender, CreatorStatusChangedEventArgs e)
        {
            // don't allow editing gui when creation is in progress
            if (e.Status == CreatorStatus.Finished)
            {
                EditEnabled = true;
                ProgressBarVisibility = Visibility.Hidden;
            }
            else if (e.Status == CreatorStatus.CreatingPatch)
            {
                EditEnabled = false;
                ProgressBarVisibility = Visibility.Visible;
            }
            else
            {
                EditEnabled = true;
                ProgressBarVisibility = Visibility.Hidden;
            }
        }

        private void OnLogAppended(object sender, CreatorLogAppendEventArgs e)
        {
            AppendLog(e.LogEntry);
        }

        /// <summary>
        /// Validation gathers every problem into one message, so the user sees all missing fields
        /// at once. Each line is the localized prefix followed by the field name.
        /// TargetImageFolders is read without a null check; NewDocument and DocToVm each assign a
        /// list to it.
        /// </summary>
        private void CreatePatch()
        {
            // validate
            String messages = "";
            if (string.IsNullOrEmpty(MsiFileName))
                messages += Configuration.Instance.Resources["loc_msgRequiredValuesMissing"] + "Msi File Name" + Environment.NewLine;
            if (string.IsNullOrEmpty(PatchFileName))
                messages += Configuration.Instance.Resources["loc_msgRequiredValuesMissing"] + "Patch File Name" + Environment.NewLine;
            if (string.IsNullOrEmpty(UpgradeImageFolder))
                messages += Configuration.Instance.Resources["loc_msgRequiredValuesMissing"] + "Upgrade Image" + Environment.NewLine;
            if (string.IsNullOrEmpty(OutFolder))
                messages += Configuration.Instance.Resources["loc_msgRequiredValuesMissing"] + "Out Folder" + Environment.NewLine;
            if (string.IsNullOrEmpty(PatchFamily))
                messages += Configuration.Instance.Resources["loc_msgRequiredValuesMissing"] + "Patch Family" + Environment.NewLine;
            if (string.IsNullOrEmpty(Category))
                messages += Configuration.Instance.Resources["loc_msgRequiredValuesMissing"] + "Category" + Environment.NewLine;
            if (TargetImageFolders.Count == 0)
                messages += Configuration.Instance.Resources["loc_msgRequiredValuesMissing"] + "Target Images"+Environment.NewLine;
            // List.Contains compares strings exactly. "C:\Img" and "c:\img\" therefore count as
            // different folders and pass this check.
            if (TargetImageFolders.Contains(UpgradeImageFolder))
                messages += "Target Images must not contain Upgrade Image" + Environment.NewLine;
            
            // Any validation problem stops the run before the save prompt is shown.
            if (!string.IsNullOrEmpty(messages))
            {
                MessageBox.Show(messages, (string)Configuration.Instance.Resources["loc_msgError"], Configuration.Instance.Theme);
                return;
            }

            // request user to confirm and/or save doc
            if(UpdateDocumentAndSave(true)!=DialogResult.OK)
                return;

            // The log is cleared before Create, so entries from the new run are not mixed with the
            // last one.
            ClearLog();   
            _creator.Create(_currentDoc);
        }

        private void CreatePatchCancel()
        {
            // Only asks the creator to abort; the status events it raises then restore the form.
            _creator.Abort();
        }

        private void ClearLog()
        {
            Log = "";
        }

        private void AppendLog(String appendString)
        {
            // Rebuilds the whole string on each entry, one entry per line.
            Log += appendString + Environment.NewLine;
        }

        /// <summary>
        /// Returns Cancel when the user cancels, or when the changes are still unsaved after the
        /// save, e.g. because the file dialog was cancelled. Otherwise OK.
        /// </summary>
        private DialogResult UpdateDocumentAndSave(bool askUser)
        {
            // Write values in windows to doc and check if the document state has been updated
            VmToDoc(_currentDoc);

            // Every caller shown passes true. With false, the prompt is skipped and the method
            // goes straight to the save. The prompt appears only when VmToDoc found a difference.
            if (askUser && CurrentDocumentChanged)
            {
                var result = MessageBox.Show(
                    Configuration.Instance.Resources["loc_msgDocumentNotSaved"] + Environment.NewLine + Configuration.Instance.Resources["loc_msgDoYouWantToSave"],
                    _currentDoc.FileNameWithoutExtension + " - " + Configuration.Instance.Resources["loc_Document"],
                    MessageBoxButtons.YesNoCancel, Configuration.Instance.Theme);
                // Cancel stops the caller. No lets the caller go on without saving, and the
                // changed flag stays set.
                if (result == DialogResult.Cancel)
                    return DialogResult.Cancel;
                if (result == DialogResult.No)
                    return DialogResult.OK;
            }
            
            // Reached on Yes, when no prompt was needed, or when askUser is false. SaveDocument
            // itself writes only when the changed flag is set, and clears it when the write is done.
            SaveDocument();
            return CurrentDocumentChanged ? DialogResult.Cancel : DialogResult.OK;
        }

        private void VmToDoc(PatchCreatorDocument doc)
        {
            // A new model is built on every call. Its equality with the stored model depends on
            // PatchCreatorModel.Equals. Sequence is parsed here, so bad sequence text throws
            // before any comparison or save happens.
            var model = new PatchCreatorModel
                                  {
                                      AboutUrl = AboutUrl,
                                      AllowRemoval = AllowRemoval,
                                      Category = Category,
                                      Comments = Comments,
                                      DeleteAdminImgFolder = DeleteAdminImgFolder,
                                      Description = Description,
                                      DisplayName = DisplayName,
                                      IgnoreMissingFiles = IgnoreMissingFiles,
                                      IncludeWholeFiles = IncludeWholeFiles,
                                      Manufacturer = Manufacturer,
                                      MsiFileName = MsiFileName,
                                      OutFolder = OutFolder,
                                      PatchFamily = PatchFamily,
                                      PatchFileName = PatchFileName,
                                      Sequence = new Version(Sequence),
                                      Supersede = Supersede,
                                      TargetImageFolders = TargetImageFolders,
                                      TargetProductName = TargetProductName,
                                      UpgradeImageFolder = UpgradeImageFolder,
                                      EnvironmentMsiMspFolder = EnvironmentMsiMspFolder,
                                      EnvironmentWixToolsetFolder = EnvironmentWixToolsetFolder,
                                      EnvironmentWorkingFolder = EnvironmentWorkingFolder
                                  };

            // Sets the flag but never clears it; only a save, NewDocument or OpenDocument clears it.
            // Undoing an edit by hand still counts as a change.
            if (!model.Equals(doc.PatchCreatorModel))
                CurrentDocumentChanged = true;
            // The new model replaces the stored one even when the two are equal, so the document
            // always holds the latest field values.
            doc.PatchCreatorModel = model;
            
        }

        /// <summary>
        /// This only assigns properties and never touches CurrentDocumentChanged, so callers set
        /// the flag themselves.
        /// </summary>
        private void DocToVm(PatchCreatorDocument doc)
        {
            AboutUrl = doc.PatchCreatorModel.AboutUrl;
            AllowRemoval = doc.PatchCreatorModel.AllowRemoval;
            Category = doc.PatchCreatorModel.Category;
            Comments = doc.PatchCreatorModel.Comments;
            DeleteAdminImgFolder = doc.PatchCreatorModel.DeleteAdminImgFolder;
            Description = doc.PatchCreatorModel.Description;
            DisplayName = doc.PatchCreatorModel.DisplayName;
            IgnoreMissingFiles = doc.PatchCreatorModel.IgnoreMissingFiles;
            IncludeWholeFiles = doc.PatchCreatorModel.IncludeWholeFiles;
            Manufacturer = doc.PatchCreatorModel.Manufacturer;
            MsiFileName = doc.PatchCreatorModel.MsiFileName;
            OutFolder = doc.PatchCreatorModel.OutFolder;
            PatchFamily = doc.PatchCreatorModel.PatchFamily;
            PatchFileName = doc.PatchCreatorModel.PatchFileName;
            Sequence = doc.PatchCreatorModel.Sequence.ToString();
            Supersede = doc.PatchCreatorModel.Supersede;
            // ToList gives the view model its own list, separate from the document's. Later add or
            // remove calls then build lists that never alias the loaded model.
            TargetImageFolders = doc.PatchCreatorModel.TargetImageFolders.ToList();
            TargetProductName = doc.PatchCreatorModel.TargetProductName;
            UpgradeImageFolder = doc.PatchCreatorModel.UpgradeImageFolder;
            EnvironmentMsiMspFolder = doc.PatchCreatorModel.EnvironmentMsiMspFolder;
            EnvironmentWixToolsetFolder = doc.PatchCreatorModel.EnvironmentWixToolsetFolder;
            EnvironmentWorkingFolder = doc.PatchCreatorModel.EnvironmentWorkingFolder;
        }

        private void OnDocumentStatusChanged()
        {
            // With no subscribers nothing is raised.
            if (DocumentStatusChanged != null)
                DocumentStatusChanged(this, new DocumentStatusChangedEventArgs(_currentDoc.FileNameWithoutExtension, CurrentDocumentChanged));
        }

        #endregion

        #region Helper

        /// <summary>
        /// BrowseForFolder returns null on cancel, so the ?? puts back the value saved just before.
        /// For example, with UpgradeImageFolder "D:\old", cancelling leaves "D:\old". The same
        /// pattern repeats in the five helpers below.
        /// </summary>
        private void BrowseForUpgradeImageFolder()
        {
            _rememberLastFolder = UpgradeImageFolder;
            UpgradeImageFolder = BrowseForFolder() ?? _rememberLastFolder;
        }

        private void BrowseForEnvironmentWorkingFolder()
        {
            _rememberLastFolder = EnvironmentWorkingFolder;
            EnvironmentWorkingFolder = BrowseForFolder() ?? _rememberLastFolder;
        }

        private void BrowseForEnvironmentWixToolsetFolder()
        {
            _rememberLastFolder = EnvironmentWixToolsetFolder;
            EnvironmentWixToolsetFolder = BrowseForFolder() ?? _rememberLastFolder;
        }

        private void BrowseForEnvironmentMsiMspFolder()
        {
            _rememberLastFolder = EnvironmentMsiMspFolder;
            EnvironmentMsiMspFolder = BrowseForFolder() ?? _rememberLastFolder;
        }

        private void BrowseForOutfolderFolder()
        {
            _rememberLastFolder = OutFolder;
            OutFolder = BrowseForFolder() ?? _rememberLastFolder;
        }

        private void BrowseForTargetImageFolder()
        {
            _rememberLastFolder = CurrentTargetImageFolder;
            // This only fills the text box; the folder joins the list only when the add command
            // runs.
            CurrentTargetImageFolder = BrowseForFolder() ?? _rememberLastFolder;            
        }

        /// <summary>
        /// Empty input is ignored, and the property is reassigned only when the folder was actually
        /// in the list. A missing entry therefore leaves TargetImageFolders as it was.
        /// </summary>
        private void RemoveSelectedTargetImageFolder(String file)
        {
            if (string.IsNullOrEmpty(file))
                return;
            var list = new List<string>(TargetImageFolders ?? new List<string>());  // ensure valid List
            if (list.Contains(file))
            {
                list.Remove(file);
                TargetImageFolders = list;
            }
        }

        /// <summary>
        /// Duplicates, matched by exact string comparison, are ignored without any message. A null
        /// list is treated as empty, so the first add creates one.
        /// </summary>
        private void AddTargetImageFolder(String file)
        {
            if (String.IsNullOrEmpty(file))
                return;
            var list = new List<string>(TargetImageFolders ?? new List<string>());  // ensure valid List
            if (!list.Contains(file))
            {
                list.Add(file);
                TargetImageFolders = list;
            }
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog is not confirmed with OK. The dialog
        /// opens at _rememberLastFolder, which each caller has just set to its own field's value.
        /// </summary>
        private String BrowseForFolder()
        {
            String folderName = null;
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.SelectedPath = _rememberLastFolder;
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                folderName = folderDialog.SelectedPath;
                // On OK the shared field tracks the chosen path, so it always holds the last
                // folder picked.
                _rememberLastFolder = folderDialog.SelectedPath;
            }
            return folderName;
        }

        #endregion

    }
}
