/*
 * Runs the whole create-patch job against real files. Each test gets its own temporary folder,
 * which the constructor makes the process's current directory. The constructor fills it with
 * candle.exe and its companions plus light.exe from the StubTools folder, and puts StubTools first
 * on PATH. BuildMsi compiles one product source with wixl into a target MSI (1.0.0) and an upgrade
 * MSI (1.1.0). CreatePatchCreation wires these MSIs, the relative working folder, the out folder
 * and the tool folders into a PatchCreation. The tests check what Execute leaves behind, or how it
 * stops when candle fails, and Dispose restores the current directory and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Evnonex.Build.Engine;
using Xunit;

namespace Evnonex.Tests
{
    /// <summary>
    /// The create-patch job through PatchCreation as Creator calls it: real MSIs made with wixl,
    /// WiX's real candle.exe, and the stand-ins in stubs/tools for light.exe, msimsp.exe and
    /// msiexec.exe.
    /// </summary>
    public class PatchCreationTests : IDisposable
    {
        /// <summary>
        /// Product source for wixl. $(var.Ver) is filled by the -D Ver= argument in BuildMsi.
        /// Manufacturer, Name, Description, Comments and ARPURLINFOABOUT are the values the
        /// metadata assertions expect to find copied into the patch source.
        /// </summary>
        private const string ProductWxs =
            "<Wix xmlns='http://schemas.microsoft.com/wix/2006/wi'>" +
            "<Product Id='*' Name='Demo Tool' Language='1033' Version='$(var.Ver)' Manufacturer='Demo Co' UpgradeCode='6F1C2B34-4A7E-4C1B-9D55-0B8E5C3A9E11'>" +
            "<Package InstallerVersion='200' Compressed='yes' Description='Demo Tool installer' Comments='Demo comments' />" +
            "<Media Id='1' Cabinet='demo.cab' EmbedCab='yes' />" +
            "<Property Id='ARPURLINFOABOUT' Value='http://www.evnonex.example/demo' />" +
            "<Directory Id='TARGETDIR' Name='SourceDir'><Directory Id='ProgramFilesFolder'><Directory Id='INSTALLDIR' Name='DemoTool'>" +
            "<Component Id='Main' Guid='3A0B7C1E-2D4F-4E6A-8B9C-1D2E3F4A5B6C'><File Id='ReadMe' Name='readme.txt' Source='readme.txt' KeyPath='yes' /></Component>" +
            "</Directory></Directory></Directory>" +
            "<Feature Id='Complete' Level='1'><ComponentRef Id='Main' /></Feature>" +
            "</Product></Wix>";

        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets its own GUID-named
        /// folder and shares no files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Captured before the constructor moves the process-wide current directory, so that
        /// Dispose can put it back.
        /// </summary>
        private readonly string _currentDirectory = Environment.CurrentDirectory;
        private readonly string _working;
        private readonly string _out;
        private readonly string _wixTools;

        public PatchCreationTests()
        {
            // WiX's tools take an argument that starts with '/' for a switch, so on Linux the working
            // folder, whose paths the engine hands to candle, is given relative to the current one.
            Directory.CreateDirectory(_folder);
            Environment.CurrentDirectory = _folder;
            // Relative, so it points inside _folder only while that folder is the current
            // directory.
            _working = "working";
            _out = Path.Combine(_folder, "out");
            _wixTools = Path.Combine(_folder, "wix");
            Directory.CreateDirectory(_working);
            Directory.CreateDirectory(_wixTools);

            // candle.exe with what it needs beside it, and the light.exe stand-in, in one folder.
            foreach (string file in new[] { "candle.exe", "candle.exe.config", "wix.dll", "wconsole.dll" })
                File.Copy(Path.Combine(Metadata("WixTools"), file), Path.Combine(_wixTools, file));
            File.Copy(Path.Combine(Metadata("StubTools"), "light.exe"), Path.Combine(_wixTools, "light.exe"));
            // The engine starts msiexec.exe by its bare name.
            string path = Environment.GetEnvironmentVariable("PATH");
            // The constructor runs once per test, so this check keeps PATH from gaining the same
            // entry again each time.
            if (!path.Contains(Metadata("StubTools")))
                Environment.SetEnvironmentVariable("PATH", Metadata("StubTools") + Path.PathSeparator + path);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _currentDirectory;
            // Runs after the current directory has left the folder and removes MSIs, tool copies
            // and patch output in one recursive delete.
            Directory.Delete(_folder, true);
        }

        private static string Metadata(string key)
        {
            // Tool locations come from AssemblyMetadata attributes on the test assembly, keyed
            // WixTools and StubTools; First throws if a key is missing.
            return Path.GetFullPath(typeof(PatchCreationTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value);
        }

        /// <summary>
        /// Builds the product in the given version with wixl into folder/Demo.msi.
        /// </summary>
        private string BuildMsi(string name, string version)
        {
            string folder = Path.Combine(_folder, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "product.wxs"), ProductWxs);
            // The readme text includes the version, so the file really differs between target and
            // upgrade and the patch has a change to carry.
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "Demo Tool " + version);
            // wixl runs inside the product folder so that Source='readme.txt' resolves there, and
            // it always writes Demo.msi, the name the parameters expect.
            var start = new ProcessStartInfo("wixl", "-D Ver=" + version + " -o Demo.msi product.wxs") { WorkingDirectory = folder, UseShellExecute = false };
            using (Process wixl = Process.Start(start))
            {
                wixl.WaitForExit();
                // A nonzero exit fails the test here, before any patch work starts.
                Assert.Equal(0, wixl.ExitCode);
            }
            return folder;
        }

        private PatchCreation CreatePatchCreation(string patchFamily)
        {
            // Upgrade 1.1.0 and a single target 1.0.0, both named Demo.msi and each in its own
            // folder.
            var parameters = new PatchCreationParameters("Demo.msi", BuildMsi("upgrade", "1.1.0"), new List<string> { BuildMsi("target", "1.0.0") }, _out, "DemoPatch")
            {
                PatchFamily = patchFamily
            };
            return new PatchCreation(parameters, new PatchCreationEnvironmentParameters(_working, _wixTools, Metadata("StubTools")));
        }

        [Fact]
        public void ExecuteBuildsThePatchFromAdministrativeImages()
        {
            CreatePatchCreation("RTM").Execute();

            var wxs = new XmlDocument();
            wxs.Load(Path.Combine(_working, "DemoPatch.wxs"));
            var ns = new XmlNamespaceManager(wxs.NameTable);
            ns.AddNamespace("w", "http://schemas.microsoft.com/wix/2006/wi");
            XmlElement metadata = (XmlElement)wxs.SelectSingleNode("//w:PatchMetadata", ns);
            Assert.Equal("Demo Co", metadata.GetAttribute("ManufacturerName"));
            Assert.Equal("Demo Tool", metadata.GetAttribute("TargetProductName"));
            Assert.Equal("Demo Tool installer", metadata.GetAttribute("Description"));
            // The product name followed by the upgrade's version 1.1.0, not the target's.
            Assert.Equal("Demo Tool 1.1.0", metadata.GetAttribute("DisplayName"));
            Assert.Equal("http://www.evnonex.example/demo", metadata.GetAttribute("MoreInfoURL"));
            Assert.Equal("Demo comments", ((XmlElement)wxs.SelectSingleNode("//w:PatchInformation", ns)).GetAttribute("Comments"));

            // Both MSIs are compressed, so each went through its own administrative image.
            string adminImages = Path.Combine(_working, "admin_img") + "/";
            string upgrade = ((XmlElement)wxs.SelectSingleNode("//w:UpgradeImage", ns)).GetAttribute("SourceFile");
            string target = ((XmlElement)wxs.SelectSingleNode("//w:TargetImage", ns)).GetAttribute("SourceFile");
            Assert.StartsWith(adminImages, upgrade);
            Assert.StartsWith(adminImages, target);
            // Different folders show that each MSI got its own image instead of sharing one.
            Assert.NotEqual(Path.GetDirectoryName(upgrade), Path.GetDirectoryName(target));
            Assert.Equal("Demo.msi", Path.GetFileName(upgrade));
            Assert.Equal("Demo.msi", Path.GetFileName(target));
            // The target image is numbered 0000 and the upgrade image 0001.
            Assert.Equal("0000", ((XmlElement)wxs.SelectSingleNode("//w:TargetImage", ns)).GetAttribute("Id"));
            Assert.Equal("0001", ((XmlElement)wxs.SelectSingleNode("//w:UpgradeImage", ns)).GetAttribute("Id"));
            // The log goes to the out folder under the patch name and records the absolute path of
            // each source MSI.
            string log = File.ReadAllText(Path.Combine(_out, "DemoPatch.log"));
            Assert.Contains("administrative image of " + Path.Combine(_folder, "upgrade", "Demo.msi"), log);
            Assert.Contains("administrative image of " + Path.Combine(_folder, "target", "Demo.msi"), log);

            Assert.True(File.Exists(Path.Combine(_working, "DemoPatch.wixobj")));
            Assert.True(File.Exists(Path.Combine(_working, "DemoPatch.pcp")));
            Assert.True(File.Exists(Path.Combine(_out, "DemoPatch.msp")));
            // The administrative images are gone once Execute returns, although the patch was
            // built from them.
            Assert.False(Directory.Exists(adminImages));
        }

        [Fact]
        public void CandleErrorStopsExecuteWithItsExitCode()
        {
            // WiX takes at most 8 characters for a patch family.
            EngineException error = Assert.Throws<EngineException>(() => CreatePatchCreation("FamilyNameTooLong").Execute());

            // [1-9] requires a nonzero code, so a message reporting code 0 would not match.
            Assert.Matches("^Candle has exited with code [1-9]", error.Message);
            // Execute stops after candle, so the .pcp step never runs.
            Assert.False(File.Exists(Path.Combine(_working, "DemoPatch.pcp")));
        }
    }
}
