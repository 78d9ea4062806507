namespace Evnonex.Build.Engine
{
    /// <summary>
    /// The assembly attributes of an AssemblyInfo file: file version = AssemblyFileVersion, product
    /// version = AssemblyInformationalVersion, then AssemblyCompany, AssemblyProduct,
    /// AssemblyCopyright, AssemblyTrademark. There is no place for an about URL.
    /// </summary>
    public abstract class UpdateFileVersionReplacerAssemblyInfo : UpdateFileVersionReplacerFields
    {
        protected UpdateFileVersionReplacerAssemblyInfo(string content)
            : base(content)
        { }

        /// <summary>
        /// The language's syntax up to the opening parenthesis, with the attribute's name as {0}.
        /// </summary>
        protected abstract string AttributeStart { get; }

        protected override string GetPattern(string field)
        {
            string attribute;
            switch (field)
            {
                case "FileVersion": attribute = "AssemblyFileVersion"; break;
                case "ProductVersion": attribute = "AssemblyInformationalVersion"; break;
                case "AboutUrl": return null;
                default: attribute = "Assembly" + field; break;
            }
            return string.Format(AttributeStart, attribute) + @"\s*\(\s*""(?<value>[^""]*)""";
        }
    }

    /// <summary>
    /// C#: [assembly: AssemblyFileVersion("...")]
    /// </summary>
    public class UpdateFileVersionReplacerAssemblyInfoCs : UpdateFileVersionReplacerAssemblyInfo
    {
        public UpdateFileVersionReplacerAssemblyInfoCs(string content)
            : base(content)
        { }

        protected override string AttributeStart { get { return @"\[\s*assembly\s*:\s*{0}(?:Attribute)?"; } }
    }

    /// <summary>
    /// Visual Basic: &lt;Assembly: AssemblyFileVersion("...")&gt;
    /// </summary>
    public class UpdateFileVersionReplacerAssemblyInfoVb : UpdateFileVersionReplacerAssemblyInfo
    {
        public UpdateFileVersionReplacerAssemblyInfoVb(string content)
            : base(content)
        { }

        protected override string AttributeStart { get { return @"<\s*Assembly\s*:\s*{0}(?:Attribute)?"; } }
    }

    /// <summary>
    /// C++/CLI: [assembly:AssemblyFileVersionAttribute("...")]
    /// </summary>
    public class UpdateFileVersionReplacerAssemblyInfoCpp : UpdateFileVersionReplacerAssemblyInfo
    {
        public UpdateFileVersionReplacerAssemblyInfoCpp(string content)
            : base(content)
        { }

        protected override string AttributeStart { get { return @"\[\s*assembly\s*:\s*{0}Attribute"; } }
    }
}
