using System;

namespace Evnonex.Build.Engine
{
    /// <summary>
    /// Each subclass reads and writes the fields inside Content using the syntax of its own file
    /// type.
    /// </summary>
    public abstract class UpdateFileVersionReplacer
    {
    #region Public Properties

        public virtual string Content { get; set; }
        
        private string _fileVersionFormat;
        public string FileVersionFormat 
        {
            get { return _fileVersionFormat; }
            set { _fileVersionFormat = value; }
        }
        
        private string _productVersionFormat;
        public string ProductVersionFormat 
        { 
            get { return _productVersionFormat; }
            set { _productVersionFormat = value; }
        }

    #endregion

    #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Evnonex.Build.Engine.UpdateFileVersionReplacer" /> class.
        /// </summary>
        /// <param name="content">Content.</param>
        public UpdateFileVersionReplacer(string content)
        {
            this.Content = content;
            _fileVersionFormat = "{0:0}.{1:00}.{2:0000}.{3:0000}";
            _productVersionFormat = "{0:0}.{1:00}.{2:00}.{3:0000}";
        }

    #endregion

    #region Abstract Methods

        /// <returns>The file version.</returns>
        public abstract Version GetFileVersion();
        
        /// <summary>
        /// Sets the file version.
        /// </summary>
        /// <param name="version">Version.</param>
        public abstract void SetFileVersion(Version version);
        
         /// <returns>The product version.</returns>
        public abstract Version GetProductVersion();
        
        /// <summary>
        /// Sets the product version.
        /// </summary>
        /// <param name="version">Version.</param>
        public abstract void SetProductVersion(Version version);
        
        /// <returns>The company.</returns>
        public abstract string GetCompany();
        
        /// <summary>
        /// Sets the company.
        /// </summary>
        /// <param name="company">Company.</param>
        public abstract void SetCompany(string company);
        
        /// <returns>The product.</returns>
        public abstract string GetProduct();
        
        /// <summary>
        /// Sets the product.
        /// </summary>
        /// <param name="product">Product.</param>
        public abstract void SetProduct(string product);
        
        /// <returns>The copyright.</returns>
        public abstract string GetCopyright();
        
        /// <summary>
        /// Sets the copyright.
        /// </summary>
        /// <param name="copyright">Copyright.</param>
        public abstract void SetCopyright(string copyright);
        
        /// <returns>The trademark.</returns>
        public abstract string GetTrademark();
        
        /// <summary>
        /// Sets the trademark.
        /// </summary>
        /// <param name="trademark">Trademark.</param>
        public abstract void SetTrademark(string trademark);
        
        /// <returns>The About URL.</returns>
        public abstract string GetAboutUrl();
        
        /// <summary>
        /// Sets the about url.
        /// </summary>
        /// <param name="aboutUrl">About url.</param>
        public abstract void SetAboutUrl(string aboutUrl);

    #endregion

    #region Public Methods
            
        public static string FormatVersion(Version version, string formatString)
        {
            // Build or Revision may be -1 on a two-part Version, and that value then appears in
            // the output.
            return string.Format(formatString, version.Major, version.Minor, version.Build, version.Revision);
        }

    #endregion

    #region Protected Methods

        /// <param name="version">Version.</param>
        protected string FormatFileVersion(Version version)
        {
            return string.Format(_fileVersionFormat, version.Major, version.Minor, version.Build, version.Revision);
        }

        /// <param name="version">Version.</param>
        protected string FormatProductVersion(Version version)
        {
            return string.Format(_productVersionFormat, version.Major, version.Minor, version.Build, version.Revision);
        }

    #endregion
    }
}
