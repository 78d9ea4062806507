/*
 * Stamps version and company details into several kinds of files and compares the text that comes
 * back. Each test writes a file into its own temporary folder. Stamp runs UpdateFileVersion on it
 * with a four-part file version format and a three-part product version format, then reads the
 * file again. The cases cover C#, Visual Basic and C++ assembly info, resource scripts, and WiX
 * product, module and bundle sources. Further cases cover the per-field replace rules and files
 * that are unsupported, broken, hold nothing to change or are read-only.
 */
using System;
using System.IO;
using Evnonex.Build.Engine;
using Xunit;

namespace Evnonex.Tests
{
    public class UpdateFileVersionTests : IDisposable
    {
        private const string WixNamespace = "http://schemas.microsoft.com/wix/2006/wi";

        /// <summary>
        /// xUnit builds a new instance for every test, so each test has its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public UpdateFileVersionTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Clears the read-only flag that the read-only test leaves behind; the recursive
            // delete can fail on such a file.
            foreach (string file in Directory.GetFiles(_folder))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(_folder, true);
        }

        private static UpdateFileVersionOptions Options()
        {
            return new UpdateFileVersionOptions
            {
                FileVersion = new Version(2, 1, 30, 400),
                ProductVersion = new Version(2, 1, 0, 5),
                Company = "New Co",
                Product = "New Product",
                Copyright = "(c) New Co",
                Trademark = "New TM",
                AboutUrl = "http://www.evnonex.example/new"
            };
        }

        private string Stamp(string name, string content, UpdateFileVersionOptions options)
        {
            string file = Path.Combine(_folder, name);
            File.WriteAllText(file, content);
            // The two formats shape the file version text and the product version text, and the
            // file is rewritten in place.
            new UpdateFileVersion(file, options, "{0}.{1}.{2}.{3}", "{0}.{1}.{2}").UpdateFile();
            return File.ReadAllText(file);
        }

        private const string AssemblyInfoCs =
            "using System.Reflection;\n" +
            "[assembly: AssemblyTitle(\"Tool\")]\n" +
            "[assembly: AssemblyCompany(\"Old Co\")]\n" +
            "[assembly: AssemblyProduct(\"Old Product\")]\n" +
            "[assembly: AssemblyCopyright(\"(c) Old Co\")]\n" +
            "[assembly: AssemblyTrademark(\"\")]\n" +
            "[assembly: AssemblyFileVersion(\"1.0.0.0\")]\n" +
            "[assembly: AssemblyInformationalVersion(\"1.0\")]\n";

        [Fact]
        public void CSharpAssemblyInfo()
        {
            string stamped = Stamp("AssemblyInfo.cs", AssemblyInfoCs, Options());

            // AssemblyTitle has no option and stays as written; the empty AssemblyTrademark is
            // filled, and AssemblyInformationalVersion takes the three-part product version.
            Assert.Equal(
                "using System.Reflection;\n" +
                "[assembly: AssemblyTitle(\"Tool\")]\n" +
                "[assembly: AssemblyCompany(\"New Co\")]\n" +
                "[assembly: AssemblyProduct(\"New Product\")]\n" +
                "[assembly: AssemblyCopyright(\"(c) New Co\")]\n" +
                "[assembly: AssemblyTrademark(\"New TM\")]\n" +
                "[assembly: AssemblyFileVersion(\"2.1.30.400\")]\n" +
                "[assembly: AssemblyInformationalVersion(\"2.1.0\")]\n", stamped);
        }

        [Fact]
        public void VisualBasicAssemblyInfo()
        {
            string stamped = Stamp("AssemblyInfo.vb",
                "Imports System.Reflection\n<Assembly: AssemblyCompany(\"Old Co\")>\n<Assembly: AssemblyFileVersion(\"1.0.0.0\")>\n", Options());

            Assert.Equal("Imports System.Reflection\n<Assembly: AssemblyCompany(\"New Co\")>\n<Assembly: AssemblyFileVersion(\"2.1.30.400\")>\n", stamped);
        }

        [Fact]
        public void CppAssemblyInfo()
        {
            // C++ spells the attributes with the Attribute suffix and a trailing semicolon, and
            // both are kept around the new values.
            string stamped = Stamp("AssemblyInfo.cpp",
                "using namespace System::Reflection;\n[assembly:AssemblyProductAttribute(\"Old Product\")];\n[assembly:AssemblyFileVersionAttribute(\"1.0.0.0\")];\n", Options());

            Assert.Equal("using namespace System::Reflection;\n[assembly:AssemblyProductAttribute(\"New Product\")];\n[assembly:AssemblyFileVersionAttribute(\"2.1.30.400\")];\n", stamped);
        }

        [Fact]
        public void ResourceScript()
        {
            string stamped = Stamp("Tool.rc",
                "VS_VERSION_INFO VERSIONINFO\n FILEVERSION 1,0,0,1\n PRODUCTVERSION 1,0,0,1\nBEGIN\n" +
                "    VALUE \"CompanyName\", \"Old Co\"\n    VALUE \"FileVersion\", \"1.0.0.1\"\n" +
                "    VALUE \"LegalCopyright\", \"(c) Old Co\"\n    VALUE \"ProductVersion\", \"1.0.0.1\"\nEND\n", Options());

            // The numeric FILEVERSION and PRODUCTVERSION lines take all four comma-separated
            // parts, 2,1,0,5 included, while the quoted ProductVersion string goes through the
            // three-part format and becomes 2.1.0.
            Assert.Equal(
                "VS_VERSION_INFO VERSIONINFO\n FILEVERSION 2,1,30,400\n PRODUCTVERSION 2,1,0,5\nBEGIN\n" +
                "    VALUE \"CompanyName\", \"New Co\"\n    VALUE \"FileVersion\", \"2.1.30.400\"\n" +
                "    VALUE \"LegalCopyright\", \"(c) New Co\"\n    VALUE \"ProductVersion\", \"2.1.0\"\nEND\n", stamped);
        }

        [Fact]
        public void WixProductModuleAndBundle()
        {
            string product = Stamp("Product.wxs",
                "<?xml version=\"1.0\"?>\n<Wix xmlns=\"" + WixNamespace + "\">\n  <Product Id=\"*\" Name=\"Old\" Version=\"1.0.0\" Manufacturer=\"Old Co\">\n" +
                "    <Property Id=\"ARPURLINFOABOUT\" Value=\"http://old\" />\n  </Product>\n</Wix>\n", Options());
            string module = Stamp("Module.wxs",
                "<Wix xmlns=\"" + WixNamespace + "\"><Module Id=\"M\" Version=\"1.0.0\"><Package Id=\"*\" Manufacturer=\"Old Co\" /></Module></Wix>", Options());
            string bundle = Stamp("Bundle.wxs",
                "<Wix xmlns=\"" + WixNamespace + "\"><Bundle Name='Old' Version='1.0' Manufacturer='Old Co' Copyright='(c) Old' AboutUrl='http://old' /></Wix>", Options());

            // Name takes the product, Version the three-part product version, Manufacturer the
            // company, and the ARPURLINFOABOUT property the about URL; the XML declaration and
            // whitespace come back untouched.
            Assert.Equal(
                "<?xml version=\"1.0\"?>\n<Wix xmlns=\"" + WixNamespace + "\">\n  <Product Id=\"*\" Name=\"New Product\" Version=\"2.1.0\" Manufacturer=\"New Co\">\n" +
                "    <Property Id=\"ARPURLINFOABOUT\" Value=\"http://www.evnonex.example/new\" />\n  </Product>\n</Wix>\n", product);
            Assert.Equal("<Wix xmlns=\"" + WixNamespace + "\"><Module Id=\"M\" Version=\"2.1.0\"><Package Id=\"*\" Manufacturer=\"New Co\" /></Module></Wix>", module);
            Assert.Equal("<Wix xmlns=\"" + WixNamespace + "\"><Bundle Name='New Product' Version='2.1.0' Manufacturer='New Co' Copyright='(c) New Co' AboutUrl='http://www.evnonex.example/new' /></Wix>", bundle);
        }

        [Fact]
        public void ReplaceRulesNeverNewerAndEmpty()
        {
            UpdateFileVersionOptions options = Options();
            options.FileVersion = new Version(0, 9, 0, 0);
            options.ReplaceOptionFileVersion = UpdateFileVersionReplaceOptionVersion.Newer;
            options.ReplaceOptionProductVersion = UpdateFileVersionReplaceOptionVersion.Newer;
            options.ReplaceOptionCompany = UpdateFileVersionReplaceOption.Never;
            options.ReplaceOptionProduct = UpdateFileVersionReplaceOption.Empty;
            options.ReplaceOptionTrademark = UpdateFileVersionReplaceOption.Empty;

            string stamped = Stamp("AssemblyInfo.cs", AssemblyInfoCs, options);

            Assert.Contains("AssemblyFileVersion(\"1.0.0.0\")", stamped);
            Assert.Contains("AssemblyInformationalVersion(\"2.1.0\")", stamped);
            Assert.Contains("AssemblyCompany(\"Old Co\")", stamped);
            Assert.Contains("AssemblyProduct(\"Old Product\")", stamped);
            Assert.Contains("AssemblyTrademark(\"New TM\")", stamped);
            Assert.Contains("AssemblyCopyright(\"(c) New Co\")", stamped);
        }

        [Fact]
        public void UnsupportedOrBrokenFilesAndAttributes()
        {
            // A .txt file has no handler and raises EngineException, and so does unparseable XML.
            Assert.Throws<EngineException>(() => Stamp("notes.txt", "text", Options()));
            Assert.Throws<EngineException>(() => Stamp("Broken.wxs", "<Wix><Product", Options()));

            string other = "<Wix xmlns=\"" + WixNamespace + "\"><Fragment Id=\"F\" /></Wix>";
            // A WiX file holding only a Fragment has nothing to stamp and comes back unchanged.
            Assert.Equal(other, Stamp("Fragment.wxs", other, Options()));

            string file = Path.Combine(_folder, "ReadOnly.cs");
            File.WriteAllText(file, AssemblyInfoCs);
            File.SetAttributes(file, FileAttributes.ReadOnly);
            // Called directly rather than through Stamp, because the file must already be
            // read-only when UpdateFile runs.
            new UpdateFileVersion(file, Options(), "{0}.{1}.{2}.{3}", "{0}.{1}.{2}").UpdateFile();
            Assert.Contains("AssemblyFileVersion(\"2.1.30.400\")", File.ReadAllText(file));
            // The new version was written despite the flag, and the flag is set again afterwards.
            Assert.True((File.GetAttributes(file) & FileAttributes.ReadOnly) != 0);
        }
    }
}
