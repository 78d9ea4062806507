using System;

namespace Evnonex.License.Core
{
    /// <summary>
    /// A licence, key or key document that can't be read.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException(string message)
            : base(message)
        { }

        public LicenseException(string message, Exception inner)
            : base(message, inner)
        { }
    }

    /// <summary>
    /// A licence that is missing or not valid.
    /// </summary>
    public class InvalidLicenseException : LicenseException
    {
        public InvalidLicenseException(string message)
            : base(message)
        { }

        public InvalidLicenseException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
