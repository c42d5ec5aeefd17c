#region Usings

using System.Text;

#endregion

namespace Telerik.WinControls.UI.Export.HTML
{
    /// <summary>
    /// Represents a caption for export
    /// </summary>
    public class CaptionElement : ElementBase
    {
        #region Fields

        private string _text;

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the Text of the caption.
        /// </summary>
        public string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        #endregion

        public CaptionElement()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CaptionElement class.
        /// </summary>
        /// <param name="text">The Text of the Caption.</param>
        public CaptionElement(string text)
        {
            this._text = text;
        }

        /// <summary>
        /// Caption text is written without HTML escaping, before any child elements.
        /// </summary>
        protected override void RenderChildElements(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(this._text))
            {
                sb.Append(this._text);
            }

            base.RenderChildElements(sb);
        }

        protected override string StartTag
        {
            get { return "<caption{0}>"; }
        }

        protected override string EndTag
        {
            get { return "</caption>"; }
        }
    }
}
