#region Usings

using System;
using Telerik.WinControls.UI.Export.HTML;

#endregion


namespace Telerik.WinControls.UI.Export.HTML
{
    /// <summary>
    /// Occures when the table caption is created.
    /// </summary>
    public class HTMLTableCaptionFormattingEventArgs : EventArgs
    {
        #region Class Members

        private CaptionElement captionElement;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="Telerik.WinControls.UI.Export.HTML.CaptionElement"/> that represents the 
        /// caption of the table.
        /// </summary>
        /// <value>The table caption element.</value>
        public CaptionElement TableCaptionElement
        {
            get { return this.captionElement; }
        }

        /// <summary>
        /// Gets or sets the text of the caption.
        /// </summary>
        /// <value>The caption text.</value>
        public string CaptionText
        {
            get
            {
                // Reading with no caption element returns an empty string, but setting then throws
                // NullReferenceException.
                if (this.captionElement != null)
                {
                    return this.captionElement.Text;
                }

                return string.Empty;
            }
            set
            {
                this.captionElement.Text = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HTMLTableCaptionFormattingEventArgs"/> class.
        /// </summary>
        /// <param name="captionElement">The table caption element.</param>
        public HTMLTableCaptionFormattingEventArgs(CaptionElement captionElement)
        {
            this.captionElement = captionElement;
        }

        #endregion
    }
}
