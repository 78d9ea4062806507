using System;
using System.Text.RegularExpressions;

namespace Evnonex.Build.Engine
{
    /// <summary>
    /// A replacer whose fields are all text in its file, each found by a pattern whose group
    /// "value" holds the field (FileVersion, ProductVersion, Company, Product, Copyright,
    /// Trademark, AboutUrl). A field that the file type has no place for, or that the file lacks,
    /// reads as null, and setting it leaves Content as it is. Only that group is rewritten.
    /// </summary>
    public abstract class UpdateFileVersionReplacerFields : UpdateFileVersionReplacer
    {
        protected UpdateFileVersionReplacerFields(string content)
            : base(content)
        { }

        /// <returns>The field's pattern, or null where the file type has no place for it.</returns>
        protected abstract string GetPattern(string field);

        protected virtual string Escape(string value) { return value; }

        protected virtual string Unescape(string value) { return value; }

        protected string GetField(string field)
        {
            Group value = FindField(field);
            return value == null ? null : Unescape(value.Value);
        }

        protected void SetField(string field, string value)
        {
            Group old = FindField(field);
            if (old != null)
                Content = Content.Substring(0, old.Index) + Escape(value ?? "") + Content.Substring(old.Index + old.Length);
        }

        private Group FindField(string field)
        {
            string pattern = GetPattern(field);
            if (pattern == null) return null;
            Match match = Regex.Match(Content, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            return match.Success ? match.Groups["value"] : null;
        }

        public override Version GetFileVersion() { return ParseVersion(GetField("FileVersion")); }
        public override void SetFileVersion(Version version) { SetField("FileVersion", FormatFileVersion(version)); }
        public override Version GetProductVersion() { return ParseVersion(GetField("ProductVersion")); }
        public override void SetProductVersion(Version version) { SetField("ProductVersion", FormatProductVersion(version)); }
        public override string GetCompany() { return GetField("Company"); }
        public override void SetCompany(string company) { SetField("Company", company); }
        public override string GetProduct() { return GetField("Product"); }
        public override void SetProduct(string product) { SetField("Product", product); }
        public override string GetCopyright() { return GetField("Copyright"); }
        public override void SetCopyright(string copyright) { SetField("Copyright", copyright); }
        public override string GetTrademark() { return GetField("Trademark"); }
        public override void SetTrademark(string trademark) { SetField("Trademark", trademark); }
        public override string GetAboutUrl() { return GetField("AboutUrl"); }
        public override void SetAboutUrl(string aboutUrl) { SetField("AboutUrl", aboutUrl); }

        /// <summary>
        /// A missing or unparsable version (such as "1.0.*") reads as null.
        /// </summary>
        private static Version ParseVersion(string text)
        {
            Version version;
            return Version.TryParse(text, out version) ? version : null;
        }
    }
}
