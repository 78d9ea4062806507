/*
 * Provides WPF validation rules that treat the bound value as a string and report errors with
 * messages from Configuration's string resources. Each rule first fails null, empty or non-string
 * input with the required-value message. After that, CreatePathValidator creates the directory,
 * PathValidator requires an existing one, and VersionValidator requires text that System.Version
 * parses. A pass returns a valid result with no error content.
 */
using System.Windows.Controls;
using System.IO;
using System;

namespace Evnonex.WiX.PatchCreator.Controls.ValidationRules
{
    public class CreatePathValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // The as cast turns non-string values into null, so they fail as missing.
            string path = value as string;
            if (string.IsNullOrEmpty(path))
            {
                return new ValidationResult(false, Configuration.Instance.Resources["loc_validate_requiredValue"]);
            }
            try
            {
                // Validating creates the folder on disk as a side effect. An existing folder
                // passes, and any exception becomes the createpath message.
                Directory.CreateDirectory(path);
            }
            catch
            {
                return new ValidationResult(false, Configuration.Instance.Resources["loc_validate_createpath"]);
            }
            return new ValidationResult(true, null);
        }
    }

    public class PathValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string path = value as string;
            if (string.IsNullOrEmpty(path))
            {
                return new ValidationResult(false, Configuration.Instance.Resources["loc_validate_requiredValue"]);
            }
            // Directory.Exists is false for a file path or for one the process cannot access.
            if (!Directory.Exists(path))
            {
                return new ValidationResult(false, Configuration.Instance.Resources["loc_validate_path"]);
            }
            return new ValidationResult(true, null);
        }
    }

    public class RequiredValueValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string v = value as string;
            if (string.IsNullOrEmpty(v))
            {
                return new ValidationResult(false, Configuration.Instance.Resources["loc_validate_requiredValue"]);
            }
            return new ValidationResult(true, null);
        }
    }

    public class VersionValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string v = value as string;
            if (string.IsNullOrEmpty(v))
            {
                return new ValidationResult(false, Configuration.Instance.Resources["loc_validate_requiredValue"]);
            }
            try
            {
                new Version(v);
            }
            catch
            {
                return new ValidationResult(false, Configuration.Instance.Resources["loc_validate_version"]);
            }
            return new ValidationResult(true, null);
        }
    }
}
