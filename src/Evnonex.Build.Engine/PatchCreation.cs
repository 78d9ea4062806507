/*
 * Builds a Windows Installer patch (.msp) from one upgrade MSI and one or more target MSIs by
 * running external tools. Execute runs four steps in a fixed order: PrepareMsis fills empty
 * metadata from the upgrade MSI and swaps cabinet-based images for administrative images,
 * CreatePatchWxs writes a WiX patch-creation source, CompileWixCode turns it into a .pcp with
 * candle and light, and CreateMsp runs msimsp. Every tool goes through RunProcess, which adds its
 * output to Log and to a .log file in OutFolder; a nonzero exit code becomes an EngineException.
 * Two static flags, shared by all instances, let StopProcess kill the running tool and skip the
 * remaining steps.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Microsoft.Deployment.WindowsInstaller;

namespace Evnonex.Build.Engine
{
    /// <summary>
    /// The steps write back into the PatchCreationParameters instance passed in, so after Execute
    /// the caller's object, including its TargetImageFolders list, holds the filled-in metadata and
    /// admin image folders.
    /// </summary>
    public class PatchCreation
    {       
    #region Class Members

        /// <summary>
        /// Builds image ids from a prefix and a four-digit number; with the empty prefix used
        /// below, 0 becomes "0000" and 12 becomes "0012".
        /// </summary>
        private const string _targetIdFormat = "{0}{1:0000}";

        private PatchCreationParameters _patchCreationParameters;
        private PatchCreationEnvironmentParameters _patchEnvParameters;
        private string _log;
        /// <summary>
        /// Static, so StopProcess reaches a tool started by any instance; RunProcess clears it at
        /// the start of each tool run and polls it while the tool runs.
        /// </summary>
        private static bool _stopPatchProcess = false;
        /// <summary>
        /// Also static; StopProcess sets it, and only the start of Execute clears it, so it makes
        /// Execute return between steps.
        /// </summary>
        private static bool _stopPatchNextStep = false;

    #endregion
        
    #region Properties

        /// <summary>
        /// Gets the console log string
        /// </summary>
        public string Log { get { return _log; } }

    #endregion
    
    #region Constructors

        public PatchCreation(PatchCreationParameters parameters, PatchCreationEnvironmentParameters envParams)
        {
            _patchCreationParameters = parameters;
            _patchEnvParameters = envParams;
            // Starts empty, so the first tool run's output is the first text in Log.
            _log = "";
        }

    #endregion

    #region Public Methods

        /// <summary>
        /// Order matters: the .wxs uses the folders and metadata that PrepareMsis writes back into
        /// the parameters, candle reads the .wxs, and msimsp reads the .pcp that light writes. A
        /// step that fails throws and ends Execute before any later step.
        /// </summary>
        public void Execute()
        {
            _stopPatchNextStep = false;

            PrepareMsis();
            // A stop request returns early here and at the checks below, which also skips deleting
            // the admin image folder.
            if (_stopPatchNextStep) { return; }
            
            CreatePatchWxs();
            if (_stopPatchNextStep) { return; }

            CompileWixCode();
            if (_stopPatchNextStep) { return; }

            CreateMsp();

            // admin_img holds the administrative images MakePatchReady creates; this runs only
            // after msimsp succeeds, because any earlier exception leaves Execute first.
            string adminImgFolder = Path.Combine(_patchEnvParameters.WorkingFolder, "admin_img");
            if (_patchCreationParameters.DeleteAdminImgFolder && Directory.Exists(adminImgFolder)) Directory.Delete(adminImgFolder, true);
        }

        /// <summary>
        /// Execute blocks while a tool runs, so a stop has to come from another thread; setting
        /// both flags makes RunProcess kill the running tool at its next 10 ms poll and keeps
        /// Execute from starting another step.
        /// </summary>
        public static void StopProcess()
        {
        	_stopPatchProcess = true;
            _stopPatchNextStep = true;
        }
   
    #endregion

    #region Private Methods

        /// <summary>
        /// Creates the wxs-file for a patch file
        /// </summary>
        private void CreatePatchWxs()
        {            
            string idPrefix = "";
            // The patch sequence targets the first target image, whose id is "0000".
            string target = string.Format(_targetIdFormat, idPrefix, 0);
            
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "");
            doc.AppendChild(xmldecl);
                     
            XmlElement root = doc.CreateElement("Wix");
            root.SetAttribute("xmlns", "http://schemas.microsoft.com/wix/2006/wi");

            XmlElement patchInformationNode = doc.CreateElement("PatchInformation");
            patchInformationNode.SetAttribute("Description", _patchCreationParameters.Description);
            patchInformationNode.SetAttribute("Comments", _patchCreationParameters.Comments);
            patchInformationNode.SetAttribute("Manufacturer", _patchCreationParameters.Manufacturer);

            XmlElement metaDataNode = doc.CreateElement("PatchMetadata");
            metaDataNode.SetAttribute("AllowRemoval", _patchCreationParameters.AllowRemoval ? "yes" : "no");
            metaDataNode.SetAttribute("Description", _patchCreationParameters.Description);
            metaDataNode.SetAttribute("ManufacturerName", _patchCreationParameters.Manufacturer);
            // This fallback applies only when PrepareMsis also found no value in the upgrade MSI,
            // since PrepareMsis fills empty fields first.
            if (string.IsNullOrEmpty(_patchCreationParameters.AboutUrl)) _patchCreationParameters.AboutUrl = "www.evnonex.example";
            metaDataNode.SetAttribute("MoreInfoURL", _patchCreationParameters.AboutUrl);
            metaDataNode.SetAttribute("Classification", _patchCreationParameters.Category);
            if (string.IsNullOrEmpty(_patchCreationParameters.TargetProductName)) _patchCreationParameters.TargetProductName = "Evnonex Patch Creator";
            metaDataNode.SetAttribute("TargetProductName", _patchCreationParameters.TargetProductName);
            metaDataNode.SetAttribute("DisplayName", _patchCreationParameters.DisplayName);
            
            XmlElement patchCreationNode = doc.CreateElement("PatchCreation");
            // A new GUID on each run, so two builds from the same inputs get different
            // patch-creation ids.
            patchCreationNode.SetAttribute("Id", Guid.NewGuid().ToString());
            patchCreationNode.SetAttribute("CleanWorkingFolder", "yes");
            // Same path as light's -out argument in CompileWixCode and msimsp's -s argument in
            // CreateMsp; the three have to change together.
            patchCreationNode.SetAttribute("OutputPath", Path.Combine(_patchEnvParameters.WorkingFolder, _patchCreationParameters.PatchFileName + ".pcp"));
            patchCreationNode.SetAttribute("WholeFilesOnly", _patchCreationParameters.IncludeWholeFiles ? "yes" : "no");

            XmlElement patchSequenceNode = doc.CreateElement("PatchSequence");
            patchSequenceNode.SetAttribute("PatchFamily", _patchCreationParameters.PatchFamily);
            patchSequenceNode.SetAttribute("Sequence", _patchCreationParameters.Sequence.ToString());
            patchSequenceNode.SetAttribute("Supersede", _patchCreationParameters.Supersede ? "yes" : "no");
            patchSequenceNode.SetAttribute("Target", target);

            XmlElement upgradeImageNode = doc.CreateElement("UpgradeImage");
            upgradeImageNode.SetAttribute("SourceFile", Path.Combine(_patchCreationParameters.UpgradeImageFolder, _patchCreationParameters.MsiFileName));
            // The upgrade image takes the number after the last target image: with two target
            // folders the targets get "0000" and "0001" and the upgrade image "0002", so the ids
            // do not collide.
            upgradeImageNode.SetAttribute("Id", string.Format(_targetIdFormat, idPrefix, _patchCreationParameters.TargetImageFolders.Count));

            // i is both the Order value and the id number, so target images are ordered as they
            // appear in TargetImageFolders.
            int i = 0;
            foreach (string targetImage in _patchCreationParameters.TargetImageFolders)
            {
                XmlElement targetImageNode = doc.CreateElement("TargetImage");
                // Every image uses the same MSI file name; only the folder differs.
                targetImageNode.SetAttribute("SourceFile", Path.Combine(targetImage, _patchCreationParameters.MsiFileName));
                targetImageNode.SetAttribute("Order", i.ToString());
                targetImageNode.SetAttribute("Id", string.Format(_targetIdFormat, idPrefix, i));
                targetImageNode.SetAttribute("IgnoreMissingFiles", _patchCreationParameters.IgnoreMissingFiles ? "yes" : "no");
                upgradeImageNode.AppendChild(targetImageNode);
                ++i;
            }

            XmlElement familyNode = doc.CreateElement("Family");
            // Disk id, source property, name and start sequence of the patch media family are
            // fixed values here, except Name, which comes from PatchFamily.
            familyNode.SetAttribute("DiskId", "5000");
            familyNode.SetAttribute("MediaSrcProp", "MySourceProp");
            familyNode.SetAttribute("Name", _patchCreationParameters.PatchFamily);
            familyNode.SetAttribute("SequenceStart", "8000");

            // Resulting nesting: Wix > PatchCreation > PatchInformation, PatchMetadata, Family >
            // UpgradeImage > TargetImage elements, then PatchSequence.
            familyNode.AppendChild(upgradeImageNode);

            patchCreationNode.AppendChild(patchInformationNode);
            patchCreationNode.AppendChild(metaDataNode);
            patchCreationNode.AppendChild(familyNode);
            patchCreationNode.AppendChild(patchSequenceNode);

            root.AppendChild(patchCreationNode);
            doc.AppendChild(root);
            // Saved as PatchFileName plus ".wxs" in WorkingFolder, the path candle reads next.
            doc.Save(Path.Combine(_patchEnvParameters.WorkingFolder, _patchCreationParameters.PatchFileName + ".wxs"));
        }

        /// <summary>
        /// Compiles the wxs-file to a wix-object file and links
        /// that wix-object file into a pcp-file.
        /// </summary>
        private void CompileWixCode()
        {
            // Compile PatchWxs
            ProcessStartInfo candleStartInfo = new ProcessStartInfo();
            candleStartInfo.FileName = Path.Combine(_patchEnvParameters.WixToolsetFolder, "candle.exe");
            // Each path is wrapped in quotes so folders with spaces reach the tool as single
            // arguments.
            candleStartInfo.Arguments = "\"" + Path.Combine(_patchEnvParameters.WorkingFolder, _patchCreationParameters.PatchFileName) + ".wxs\"" +
                                        " -out \"" + Path.Combine(_patchEnvParameters.WorkingFolder, _patchCreationParameters.PatchFileName) + ".wixobj\"";
            int exitCodeCandle = this.RunProcess(candleStartInfo);
            
            // The message carries the whole Log, which also holds output from every earlier tool
            // run of this instance.
            if (exitCodeCandle != 0) { throw new EngineException(string.Format("Candle has exited with code {0} \r\n{1}", exitCodeCandle, _log)); }

            // Compile PcpFile from WixObj with Light
            ProcessStartInfo lightStartInfo = new ProcessStartInfo();
            lightStartInfo.FileName = Path.Combine(_patchEnvParameters.WixToolsetFolder, "light.exe");
            lightStartInfo.Arguments = "\"" + Path.Combine(_patchEnvParameters.WorkingFolder, _patchCreationParameters.PatchFileName) + ".wixobj\"" +
                                       " -out \"" + Path.Combine(_patchEnvParameters.WorkingFolder, _patchCreationParameters.PatchFileName) + ".pcp\"";

            // light links the .wixobj candle just wrote into the .pcp that msimsp needs.
            int exitCodeLight =  this.RunProcess(lightStartInfo);

            if(exitCodeLight != 0) { throw new EngineException(string.Format("Light has exited with code {0} \r\n{1}", exitCodeLight, _log)); }
        }

        /// <summary>
        /// Creates the msp-file from a pcp.file with msimsp.exe.
        /// Also takes care about the outfoulder and format.
        /// </summary>
        private void CreateMsp() 
        {
            // Create MSP from PCP file with MsiMsp
            ProcessStartInfo msimspStartInfo = new ProcessStartInfo();

            // Take care about the outfolder
            Directory.CreateDirectory(_patchCreationParameters.OutFolder);

            msimspStartInfo.FileName = Path.Combine(_patchEnvParameters.MsiMspFolder, "msimsp.exe");
            // -s names the .pcp input, -p the .msp output in OutFolder and -l the log file; the
            // log name is PatchFileName followed directly by "msimsp.log".
            msimspStartInfo.Arguments = "-s \"" + Path.Combine(_patchEnvParameters.WorkingFolder, _patchCreationParameters.PatchFileName) + ".pcp\"" +
                                        " -p \"" + Path.Combine(_patchCreationParameters.OutFolder, _patchCreationParameters.PatchFileName) + ".msp\"" +
                                        " -l \"" + Path.Combine(_patchCreationParameters.OutFolder, _patchCreationParameters.PatchFileName) + "msimsp.log\"";
            int exitCodeMsimsp = this.RunProcess(msimspStartInfo);
            if (exitCodeMsimsp != 0) { throw new EngineException(string.Format("MsiMsp has exited with code {0} \r\n{1}", exitCodeMsimsp, _log)); }
        }

        /// <summary>
        /// Starts an external process
        /// </summary>
        private int RunProcess(ProcessStartInfo startInfo)
        {
            // Clears the kill request so each tool run starts unkilled; only a StopProcess call
            // made while this run polls below kills it.
            _stopPatchProcess = false;

            // Take care about the outfolder
            Directory.CreateDirectory(_patchCreationParameters.OutFolder);

            // Opens in append mode, so every tool of every run adds to one PatchFileName plus
            // ".log" file; OutFolder is created just above so the writer can open it.
            using (StreamWriter logWriter = new StreamWriter(Path.Combine(_patchCreationParameters.OutFolder, _patchCreationParameters.PatchFileName) + ".log", true))
            using (Process process = new Process())
            {
                process.StartInfo = startInfo;
                // Redirecting output requires UseShellExecute false; CreateNoWindow keeps a
                // console window from opening.
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;

                StringBuilder output = new StringBuilder();
                StringBuilder error = new StringBuilder();

                // A null Data marks the end of a stream and is skipped.
                process.OutputDataReceived += new DataReceivedEventHandler((sender, e) => { if (e.Data != null) output.AppendLine(e.Data); });
                process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) => { if (e.Data != null) error.AppendLine(e.Data); });
                
                process.Start();

                // Reading starts asynchronously after Start, so the tool does not block on a full
                // pipe buffer while this thread polls.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Polls every 10 ms so a stop request is seen quickly; after Kill, WaitForExit
                // returns once the process has ended and the loop exits.
                while (!process.HasExited)
                {
                    System.Threading.Thread.Sleep(10);
                    if (_stopPatchProcess) 
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                }
                // Waits for the last redirected output, which can arrive after the process has exited.
                process.WaitForExit();
                // Standard output comes first, then standard error, not interleaved as the tool
                // wrote them.
                string data = output.ToString() + Environment.NewLine + error.ToString();
                // _log grows across all tool runs of this instance and is what the exception
                // messages include.
                _log += data;
                Console.Write(data);
                logWriter.Write(data);
                // The exit code is returned without a check; each caller turns a nonzero code into
                // an EngineException.
                return process.ExitCode;
            }
        }

        /// <summary>
        /// The upgrade and target msi's will be prepared for msimsp.exe
        /// </summary>
        private void PrepareMsis()
        {
            // Read Data from Upgrade MSI
            Database upgradeDatabase = new Database(Path.Combine(_patchCreationParameters.UpgradeImageFolder, _patchCreationParameters.MsiFileName), DatabaseOpenMode.ReadOnly);           
            // Each field is read from the upgrade MSI only when the caller left it null or empty,
            // so values the caller set are kept.
            if(string.IsNullOrEmpty(_patchCreationParameters.Manufacturer)) _patchCreationParameters.Manufacturer = upgradeDatabase.ExecutePropertyQuery("Manufacturer");
            if(string.IsNullOrEmpty(_patchCreationParameters.TargetProductName)) _patchCreationParameters.TargetProductName = upgradeDatabase.ExecutePropertyQuery("ProductName");
            // Description and Comments come from the summary information; the other fields come
            // from the Property table.
            if(string.IsNullOrEmpty(_patchCreationParameters.Description)) _patchCreationParameters.Description = upgradeDatabase.SummaryInfo.Subject;
            if(string.IsNullOrEmpty(_patchCreationParameters.Comments)) _patchCreationParameters.Comments = upgradeDatabase.SummaryInfo.Comments;
            // For example, ProductName "Tool" and ProductVersion "2.1.0" give "Tool 2.1.0".
            if(string.IsNullOrEmpty(_patchCreationParameters.DisplayName)) _patchCreationParameters.DisplayName = upgradeDatabase.ExecutePropertyQuery("ProductName") + " " + upgradeDatabase.ExecutePropertyQuery("ProductVersion");
            if(string.IsNullOrEmpty(_patchCreationParameters.AboutUrl)) _patchCreationParameters.AboutUrl = upgradeDatabase.ExecutePropertyQuery("ARPURLINFOABOUT");
            // Closed before MakePatchReady opens the same file again.
            upgradeDatabase.Close();

            // Take care if the msi is compressed or if it has external cabs
            // MSI Patches can create error about not enough data when large cabs
            // are compressed embedded into the msi file. So we split the huge compressed 
            // msi into cab-files.
            string sourcePath = _patchCreationParameters.UpgradeImageFolder;
            string sourceMsi = _patchCreationParameters.MsiFileName;
            
            // Update and prepare the upgrade msi folder
            _patchCreationParameters.UpgradeImageFolder = this.MakePatchReady(sourcePath, sourceMsi);

            // Update and prepare the target msis folder
            for (int i = 0; i < _patchCreationParameters.TargetImageFolders.Count; ++i)
            {
                sourcePath = _patchCreationParameters.TargetImageFolders[i];
                string targetMsi = _patchCreationParameters.MsiFileName;

                // Writes back into the list passed in, so that list must allow index assignment.
                _patchCreationParameters.TargetImageFolders[i] = this.MakePatchReady(sourcePath, targetMsi);
            }
        }

        /// <summary>
        /// Workaround: Make or check if msi are ready for 
        /// patching with msimsp. 
        /// </summary>            
        private string MakePatchReady(string imageFolder, string msiFileName)
        {
            // Opened read-only, only to inspect it.
            Database database = new Database(Path.Combine(imageFolder, msiFileName), DatabaseOpenMode.ReadOnly);
                       
            // Check if source is already an administrative image or if source has no cabs
            bool isPatchReady = ((database.SummaryInfo.WordCount & 4) != 0);
            // In Windows Installer summary information, the word count bit with value 4 marks an
            // administrative image; an image that is not one still counts as ready when no Media
            // row names a cabinet.
            if (!isPatchReady)
            {
                var checkCabQuery = database.ExecuteQuery("SELECT * FROM Media WHERE Cabinet <> NULL");
                // An empty result means no cabinets, so the image is used as is.
                if (checkCabQuery.Count <= 0) isPatchReady = true;
            }
            database.Close();

            // Each image that needs converting gets its own GUID-named folder under
            // WorkingFolder\admin_img, so the upgrade and target images never overwrite each
            // other.
            if (!isPatchReady)
            {
                // Create Admin Image
                return this.CreateAdminImage(imageFolder, Path.Combine(_patchEnvParameters.WorkingFolder, "admin_img", Guid.NewGuid().ToString()), msiFileName);
            }
            
            // Images that are already ready keep their original folder, which Execute never
            // deletes.
            return imageFolder;
        }

        /// <summary>
        /// Workaround: Makes an administrative installation image for   
        /// msi patch creation. Splits the very huge msi cabs into parts
        /// </summary>
        private string CreateAdminImage(string srcFolder, string dscFolder, string msiFileName)
        {
            // Create Admin Image with start options
            ProcessStartInfo startInfo = new ProcessStartInfo();

            // Take care about the outfolder
            Directory.CreateDirectory(dscFolder);

            startInfo.FileName = "msiexec.exe";
            // /a runs an administrative installation and /qn suppresses all UI; TARGETDIR names
            // the folder that receives the image.
            startInfo.Arguments = "/a \"" + Path.Combine(srcFolder, msiFileName) + "\" /qn TARGETDIR=\"" + dscFolder + "\"";

            // A failed extraction stops the build here rather than leaving an empty image folder.
            int exitCodeMsiexec = this.RunProcess(startInfo);
            if (exitCodeMsiexec != 0) { throw new EngineException(string.Format("Msiexec has exited with code {0} \r\n{1}", exitCodeMsiexec, _log)); }
            // The returned folder replaces the image folder in the parameters, and the .wxs then
            // points at the MSI inside it.
            return dscFolder;
        }

    #endregion
    }
}
