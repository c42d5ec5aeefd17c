namespace Telerik.WinControls.UI.Export.HTML
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// An html element that renders itself.
    /// </summary>
    public interface IElement
    {
        void Render(StringBuilder sb);

        void SetStyles(IStyleValuesCollection styleValues);
    }

    public interface IElementsCollection : ICollection<IElement>
    {
    }

    public class ElementsCollection : List<IElement>, IElementsCollection
    {
    }

    /// <summary>
    /// The attributes of an html element, by name.
    /// </summary>
    public interface IAttributesCollection : IDictionary
    {
        void Add(string key, string value);

        bool Contains(string key);

        void Remove(string key);

        string this[string key] { get; set; }
    }

    /// <summary>
    /// The inline style values of an html element, by property name.
    /// </summary>
    public interface IStyleValuesCollection : IAttributesCollection
    {
    }

    /// <summary>
    /// The CSS white-space setting of a cell.
    /// </summary>
    public enum CellWhiteSpace
    {
        Normal,
        NoWrap,
        Pre,
        PreLine,
        PreWrap
    }
}
