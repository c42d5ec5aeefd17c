/*
 * Base for the HTML export elements: each element holds its child elements, attributes and inline
 * styles, and writes itself into a shared StringBuilder. Render starts a new line, then
 * AppendAttributes formats the subclass's StartTag with the collected attributes and one combined
 * style attribute. Children are then rendered recursively, and EndTag closes the element.
 * Subclasses override AppendAttributes to add entries before calling the base, and
 * RenderChildElements to write their own content.
 */
#region Usings

using System.Text;
using System.Collections;

#endregion

namespace Telerik.WinControls.UI.Export.HTML
{
    public abstract class ElementBase : IElement
    {
        protected ElementBase()
            : this(new ElementsCollection(), new AttributesCollection(), new StyleValuesCollection())
        {
        }

        public ElementBase(IElementsCollection elements, IAttributesCollection attributes, IStyleValuesCollection styles)
        {
            this._innerElements = elements;
            this._attributes = attributes;
            this._styles = styles;
        }

        public virtual void SetStyles(IStyleValuesCollection styleValues)
        {
            // A null styles collection is replaced by the given one instead of being merged into.
            if (this._styles == null)
            {
                this._styles = styleValues;
            }
            else
            {
                // Otherwise the entries are merged through IDictionary.Add. The styles object must
                // implement IDictionary or the cast throws, and how duplicates are handled depends
                // on that collection's Add.
                foreach (DictionaryEntry entry in styleValues)
                {
                    ((IDictionary)this._styles).Add(entry.Key, entry.Value);
                }
            }
        }

        private IElementsCollection _innerElements;
        private IAttributesCollection _attributes;
        private IStyleValuesCollection _styles;
        
        public virtual IAttributesCollection Attributes
        {
            get
            {
                return this._attributes;
            }
        }

        public virtual IStyleValuesCollection Styles
        {
            get
            {
                return _styles;
            }
        }

        public virtual void Render(StringBuilder sb)
        {
            sb.AppendLine();

            AppendAttributes(sb);

            RenderChildElements(sb);

            sb.Append(this.EndTag);
        }

        protected virtual void RenderChildElements(StringBuilder sb)
        {
            foreach (IElement element in this._innerElements)
            {
                element.Render(sb);
            }
        }

        protected virtual void AppendAttributes(StringBuilder sb)
        {
            //Generating attributes part
            StringBuilder attributesBuilder = new StringBuilder();
            foreach (DictionaryEntry attr in this._attributes)
            {
                // Null or whitespace-only keys are skipped, and keys must be strings or the cast
                // throws. Values are written as they are, without escaping.
                if (attr.Key != null && ((string)attr.Key).Trim().Length > 0)
                {
                    attributesBuilder.AppendFormat(" {0}=\"{1}\"", attr.Key, attr.Value);
                }
            }

            //Generating style part
            StringBuilder styleBuilder = new StringBuilder();
            foreach (DictionaryEntry style in this._styles)
            {
                if (style.Key != null && ((string)style.Key).Trim().Length > 0)
                {
                    // Example: the entries white-space=nowrap and color=red give "white-space:
                    // nowrap;color: red;", in enumeration order.
                    styleBuilder.AppendFormat("{0}: {1};", style.Key, style.Value);
                }
            }

            //Generate style tag
            if (styleBuilder.Length > 0)
            {
                attributesBuilder.AppendFormat(" style=\"{0}\"", styleBuilder.ToString());
            }

            // StartTag must contain {0}. For example, "<td{0}>" with a colspan of 2 yields <td
            // colspan="2">.
            sb.AppendFormat(this.StartTag, attributesBuilder);
        }

        protected abstract string StartTag { get; }
        protected abstract string EndTag { get; }
    }
}
