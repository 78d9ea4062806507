using System.Net;
using System.Security;

namespace Evnonex.Build.Engine
{
    /// <summary>
    /// A WiX source: each field is an attribute of an element's start tag. Only the attribute's
    /// value is rewritten, so the rest of the text stays as it was.
    /// </summary>
    public abstract class UpdateFileVersionReplacerWix : UpdateFileVersionReplacerFields
    {
        protected UpdateFileVersionReplacerWix(string content)
            : base(content)
        { }

        /// <returns>{ element, attribute } of the field, or null where the element has no place for it.</returns>
        protected abstract string[] GetPlace(string field);

        protected override string GetPattern(string field)
        {
            string[] place = GetPlace(field);
            if (place == null) return null;
            return "<" + place[0] + @"\b[^>]*?\s" + place[1] + @"\s*=\s*(?<quote>[""'])(?<value>[^<]*?)\k<quote>";
        }

        protected override string Escape(string value)
        {
            return SecurityElement.Escape(value);
        }

        protected override string Unescape(string value)
        {
            return WebUtility.HtmlDecode(value);
        }
    }

    /// <summary>
    /// Product/@Version as the product version, @Manufacturer, @Name, and the ARPURLINFOABOUT
    /// property's value as the about URL.
    /// </summary>
    public class UpdateFileVersionReplacerWixProduct : UpdateFileVersionReplacerWix
    {
        public UpdateFileVersionReplacerWixProduct(string content)
            : base(content)
        { }

        protected override string[] GetPlace(string field)
        {
            switch (field)
            {
                case "ProductVersion": return new[] { "Product", "Version" };
                case "Company": return new[] { "Product", "Manufacturer" };
                case "Product": return new[] { "Product", "Name" };
                case "AboutUrl": return new[] { @"Property(?=[^>]*\sId\s*=\s*[""']ARPURLINFOABOUT[""'])", "Value" };
                default: return null;
            }
        }
    }

    /// <summary>
    /// Module/@Version as the product version, and its Package/@Manufacturer.
    /// </summary>
    public class UpdateFileVersionReplacerWixMergeModule : UpdateFileVersionReplacerWix
    {
        public UpdateFileVersionReplacerWixMergeModule(string content)
            : base(content)
        { }

        protected override string[] GetPlace(string field)
        {
            switch (field)
            {
                case "ProductVersion": return new[] { "Module", "Version" };
                case "Company": return new[] { "Package", "Manufacturer" };
                default: return null;
            }
        }
    }

    /// <summary>
    /// Bundle/@Version as the product version, @Manufacturer, @Name, @Copyright, @AboutUrl.
    /// </summary>
    public class UpdateFileVersionReplacerWixBundle : UpdateFileVersionReplacerWix
    {
        public UpdateFileVersionReplacerWixBundle(string content)
            : base(content)
        { }

        protected override string[] GetPlace(string field)
        {
            switch (field)
            {
                case "ProductVersion": return new[] { "Bundle", "Version" };
                case "Company": return new[] { "Bundle", "Manufacturer" };
                case "Product": return new[] { "Bundle", "Name" };
                case "Copyright": return new[] { "Bundle", "Copyright" };
                case "AboutUrl": return new[] { "Bundle", "AboutUrl" };
                default: return null;
            }
        }
    }
}
