/*
 * Holds the values and the per-field replace rules that UpdateFileVersion applies to a file. The
 * two version fields pair with UpdateFileVersionReplaceOptionVersion rules and the five text
 * fields with UpdateFileVersionReplaceOption rules. UpdateFileVersion skips a field whose rule is
 * Never. It keeps the existing version under Newer unless that version is null or lower. Under
 * Empty it keeps the existing text unless that text is exactly "". Under any other rule it writes
 * the value given here.
 */
using System;

namespace Evnonex.Build.Engine
{
    public class UpdateFileVersionOptions
    {
        public Version FileVersion { get; set; }
        public Version ProductVersion { get; set; }
        public string Company { get; set; }
        public string Product { get; set; }
        public string Copyright { get; set; }
        public string Trademark { get; set; }
        public string AboutUrl { get; set; }
        public UpdateFileVersionReplaceOptionVersion ReplaceOptionFileVersion { get; set; }
        public UpdateFileVersionReplaceOptionVersion ReplaceOptionProductVersion { get; set; }
        public UpdateFileVersionReplaceOption ReplaceOptionCompany { get; set; }
        public UpdateFileVersionReplaceOption ReplaceOptionProduct { get; set; }
        public UpdateFileVersionReplaceOption ReplaceOptionCopyright { get; set; }
        public UpdateFileVersionReplaceOption ReplaceOptionTrademark { get; set; }
        public UpdateFileVersionReplaceOption ReplaceOptionAboutUrl { get; set; }

        /// <summary>
        /// With these defaults every field is replaced: a default Version is 0.0, so an unchanged
        /// instance writes 0.0 versions and empty strings wherever the file holds other values.
        /// </summary>
        public UpdateFileVersionOptions()
        {
            FileVersion = new Version();
            ProductVersion = new Version();
            Company = "";
            Product = "";
            Copyright = "";
            Trademark = "";
            AboutUrl = "";

            ReplaceOptionFileVersion = UpdateFileVersionReplaceOptionVersion.Always;
            ReplaceOptionProductVersion = UpdateFileVersionReplaceOptionVersion.Always;
            ReplaceOptionCompany = UpdateFileVersionReplaceOption.Always;
            ReplaceOptionProduct = UpdateFileVersionReplaceOption.Always;
            ReplaceOptionCopyright = UpdateFileVersionReplaceOption.Always;
            ReplaceOptionTrademark = UpdateFileVersionReplaceOption.Always;
            ReplaceOptionAboutUrl = UpdateFileVersionReplaceOption.Always;
        }

        /// <summary>
        /// Stores each argument as given, without checks; under Empty a text field is filled only
        /// when its existing value is exactly "", not when it is null.
        /// </summary>
        public UpdateFileVersionOptions(Version fileVersion, Version productVersion, string company, string product, string copyright, string trademark, string abouturl,
                                     UpdateFileVersionReplaceOptionVersion roFileVersion, UpdateFileVersionReplaceOptionVersion roProductVersion, 
                                     UpdateFileVersionReplaceOption roCompany, UpdateFileVersionReplaceOption roProduct, UpdateFileVersionReplaceOption roCopyright,
                                     UpdateFileVersionReplaceOption roTrademark, UpdateFileVersionReplaceOption roAboutUrl)
        {
            this.FileVersion = fileVersion;
            this.ProductVersion = productVersion;
            this.Company = company;
            this.Product = product;
            this.Copyright = copyright;
            this.Trademark = trademark;
            this.AboutUrl = abouturl;

            this.ReplaceOptionFileVersion = roFileVersion;
            this.ReplaceOptionProductVersion = roProductVersion;
            this.ReplaceOptionCompany = roCompany;
            this.ReplaceOptionProduct = roProduct;
            this.ReplaceOptionCopyright = roCopyright;
            this.ReplaceOptionTrademark = roTrademark;
            this.ReplaceOptionAboutUrl = roAboutUrl;
        }
    }
}
