using System;
using System.Text.RegularExpressions;

namespace Evnonex.Build.Engine
{
    /// <summary>
    /// A resource script's version resource: the FILEVERSION and PRODUCTVERSION statements
    /// (a,b,c,d) with the "FileVersion" and "ProductVersion" VALUE strings, and the
    /// "CompanyName", "ProductName", "LegalCopyright" and "LegalTrademarks" VALUE strings. There is
    /// no place for an about URL.
    /// </summary>
    public class UpdateFileVersionReplacerRc : UpdateFileVersionReplacerFields
    {
        public UpdateFileVersionReplacerRc(string content)
            : base(content)
        { }

        public override void SetFileVersion(Version version)
        {
            base.SetFileVersion(version);
            SetStatement("FILEVERSION", version);
        }

        public override void SetProductVersion(Version version)
        {
            base.SetProductVersion(version);
            SetStatement("PRODUCTVERSION", version);
        }

        protected override string GetPattern(string field)
        {
            string name;
            switch (field)
            {
                case "Company": name = "CompanyName"; break;
                case "Product": name = "ProductName"; break;
                case "Copyright": name = "LegalCopyright"; break;
                case "Trademark": name = "LegalTrademarks"; break;
                case "AboutUrl": return null;
                default: name = field; break;
            }
            return @"\bVALUE\s+""" + name + @"""\s*,\s*""(?<value>[^""]*)""";
        }

        private void SetStatement(string statement, Version version)
        {
            Content = Regex.Replace(Content, @"^(\s*" + statement + @"\s+)\d+\s*,\s*\d+\s*,\s*\d+\s*,\s*\d+",
                m => m.Groups[1].Value + FormatVersion(version, "{0},{1},{2},{3}"),
                RegexOptions.Multiline);
        }
    }
}
