/*
 * Runs patch creation on a separate STA thread and reports its progress through two events. Create
 * copies the document's model into parameter objects, derives the msimsp log and patch file paths,
 * sets the status to CreatingPatch and starts CreateProc. Abort sets a flag and calls
 * PatchCreation.StopProcess. CreateProc reports CreatingPatch and then Finished, Aborted or Error,
 * sends each log line to LogAppend and to the daily log file, renames any msimsp log and resets
 * the status to Idle. The events are raised on the worker thread, so handlers that touch UI must
 * dispatch.
 */
using Evnonex.Build.Engine;
using System;
using System.IO;
using System.Threading;

namespace Evnonex.WiX.PatchCreator.Controls
{
    public class Creator
    {

        #region EventHandler
        public delegate void StatusChangedEventHandler(object sender, CreatorStatusChangedEventArgs e);
        public event StatusChangedEventHandler StatusChanged;
        public delegate void LogAppendEventHandler(object sender, CreatorLogAppendEventArgs e);
        public event LogAppendEventHandler LogAppend;
        #endregion //EventHandler

        /// <summary>
        /// Read and written by both the caller's thread and the worker; after a run, only the
        /// worker's finally block puts it back to Idle.
        /// </summary>
        private CreatorStatus _status;
        public CreatorStatus Status { get { return _status; } }

        private Thread _creatorThread;
        private PatchCreationParameters _patchCreationParameters;
        private PatchCreationEnvironmentParameters _patchCreationEnvironmentParameters;
        /// <summary>
        /// Checked only after Execute returns, so a run that completes after Abort is still
        /// reported as Aborted.
        /// </summary>
        private bool _abort;
        private string _msimspLog = "";
        private string _patchFile = "";

        public Creator()
        {
            _status = CreatorStatus.Idle;
        }
        public void Create(PatchCreatorDocument doc)
        {
            // Calls are ignored unless the status is Idle. It is CreatingPatch from here until
            // CreateProc is done with the fields below.
            if (_status != CreatorStatus.Idle) return;
            // The folder list is copied into a new List, so edits to the model during a run do not
            // reach it. A null TargetImageFolders throws here, before the status leaves Idle.
            _patchCreationParameters = new PatchCreationParameters(doc.PatchCreatorModel.MsiFileName,
                doc.PatchCreatorModel.UpgradeImageFolder,
                new System.Collections.Generic.List<string>(doc.PatchCreatorModel.TargetImageFolders),
                doc.PatchCreatorModel.OutFolder,
                doc.PatchCreatorModel.PatchFileName)
            {
                AboutUrl = doc.PatchCreatorModel.AboutUrl,
                AllowRemoval = doc.PatchCreatorModel.AllowRemoval,
                Category = doc.PatchCreatorModel.Category,
                Comments = doc.PatchCreatorModel.Comments,
                DeleteAdminImgFolder = doc.PatchCreatorModel.DeleteAdminImgFolder,
                Description = doc.PatchCreatorModel.Description,
                DisplayName = doc.PatchCreatorModel.DisplayName,
                IgnoreMissingFiles = doc.PatchCreatorModel.IgnoreMissingFiles,
                IncludeWholeFiles = doc.PatchCreatorModel.IncludeWholeFiles,
                Manufacturer = doc.PatchCreatorModel.Manufacturer,
                PatchFamily = doc.PatchCreatorModel.PatchFamily,
                Sequence = doc.PatchCreatorModel.Sequence,
                Supersede = doc.PatchCreatorModel.Supersede,
                TargetProductName = doc.PatchCreatorModel.TargetProductName
            };

            _patchCreationEnvironmentParameters = new PatchCreationEnvironmentParameters(doc.PatchCreatorModel.EnvironmentWorkingFolder,
                doc.PatchCreatorModel.EnvironmentWixToolsetFolder,
                doc.PatchCreatorModel.EnvironmentMsiMspFolder);

            _abort = false;
            // PatchFileName is joined to "msimsp.log" with no separator: a PatchFileName of
            // Fix.msp gives Fix.mspmsimsp.log in OutFolder.
            _msimspLog = Path.Combine(doc.PatchCreatorModel.OutFolder, doc.PatchCreatorModel.PatchFileName + "msimsp.log");
            _patchFile = Path.Combine(doc.PatchCreatorModel.OutFolder, doc.PatchCreatorModel.PatchFileName);
            _status = CreatorStatus.CreatingPatch;
            _creatorThread = new Thread(CreateProc);
            _creatorThread.SetApartmentState(ApartmentState.STA);
            _creatorThread.Start();

        }
        /// <summary>
        /// The flag is set before StopProcess so CreateProc sees it once Execute returns. If
        /// Execute throws instead, the run ends in the Error branch, not Aborted.
        /// </summary>
        public void Abort()
        {
            _abort = true;
            PatchCreation.StopProcess();
        }
        #region private
        /// <summary>
        /// Subscribers get the entry first. Then it is appended as one line to the day's log file,
        /// which is opened and closed for each entry.
        /// </summary>
        private void AppendLog(string log)
        {
            LogAppend(this, new CreatorLogAppendEventArgs(log));
            using (StreamWriter sw = File.AppendText(Configuration.Instance.LogfileName))
            {
                sw.WriteLine(log);
            }
        }

        private void CreateProc()
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new CreatorStatusChangedEventArgs(CreatorStatus.CreatingPatch));
            }
            try
            {
                AppendLog((string)Configuration.Instance.Resources["loc_logStartCreatingPatch"]);
                //Create patch
                PatchCreation patchCreation = new PatchCreation(_patchCreationParameters, _patchCreationEnvironmentParameters);
                patchCreation.Execute();
                if (_abort)
                {
                    StatusChanged(this, new CreatorStatusChangedEventArgs(CreatorStatus.Aborted));
                    AppendLog((string)Configuration.Instance.Resources["loc_logCreatingPatchAborted"]);
                    return;
                }
                else
                {
                    StatusChanged(this, new CreatorStatusChangedEventArgs(CreatorStatus.Finished));
                    AppendLog((string)Configuration.Instance.Resources["loc_logPatchCreatedSuccessful"]);
                    AppendLog(_patchFile);
                }
            }
            catch (Exception ex)
            {
                StatusChanged(this, new CreatorStatusChangedEventArgs(CreatorStatus.Error));
                AppendLog((string)Configuration.Instance.Resources["loc_logCreatingPatchFailed"]);
                AppendLog(ex.Message);
                // On failure the msimsp log is copied into the application log, so its contents
                // sit next to the error message.
                if (File.Exists(_msimspLog))
                {
                    AppendLog(File.ReadAllText(_msimspLog));
                }
            }
            finally
            {
                // Runs after success, abort and error alike. The log is renamed with the date and
                // the current tick count, so each run keeps its own file. A failed rename is
                // ignored and leaves the file under its old name.
                if (File.Exists(_msimspLog))
                {
                    try
                    {
                        File.Move(_msimspLog, Path.Combine(Path.GetDirectoryName(_msimspLog), string.Format(@"msimsp{0}_{1:00}_{2:00}_{3}.log", DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, DateTime.Now.Ticks.ToString())));
                    }
                    catch
                    {

                    }
                }
                // Set last, so a new Create call is accepted only after the log handling above is
                // done.
                _status = CreatorStatus.Idle;
            }

        }
        #endregion //private


    }
    public class CreatorStatusChangedEventArgs : EventArgs
    {
        public CreatorStatus Status { get; set; }
        public CreatorStatusChangedEventArgs(CreatorStatus status)
            : base()
        {
            Status = status;
        }
    }
    public class CreatorLogAppendEventArgs : EventArgs
    {
        public string LogEntry { get; set; }

        public CreatorLogAppendEventArgs(string log) : base()
        {
            LogEntry = log;
        }
    }
    public class DocumentStatusChangedEventArgs : EventArgs
    {
        public string DocumentName { get; set; }
        public bool Unsaved { get; set; }

        public DocumentStatusChangedEventArgs(string documentName, bool unsaved)
            : base()
        {
            DocumentName = documentName;
            Unsaved = unsaved;
        }
    }
}
