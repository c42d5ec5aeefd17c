// Stand-in for the element tree of the grid control library (RadElement, LightVisualElement and
// their helpers). The maker's library cannot be had and no served package provides it; this plain
// version holds what the exporters read: a parent/children tree whose Font and ForeColor are
// inherited from the parent, local values that GetValueSource reports, and text measuring.
namespace Telerik.WinControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Windows.Forms;

    public enum ValueSource
    {
        DefaultValue,
        Local
    }

    public enum GradientStyles
    {
        Solid,
        Linear
    }

    /// <summary>
    /// Names a property of an element.
    /// </summary>
    public class RadProperty
    {
        public RadProperty(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public static class TelerikHelper
    {
        /// <summary>
        /// Averages the colours channel by channel.
        /// </summary>
        public static Color ColorMixer(params Color[] colors)
        {
            int a = 0, r = 0, g = 0, b = 0;
            foreach (Color color in colors)
            {
                a += color.A;
                r += color.R;
                g += color.G;
                b += color.B;
            }

            int n = colors.Length;
            return Color.FromArgb(a / n, r / n, g / n, b / n);
        }

        /// <summary>
        /// A solid style or a single colour gives the first colour, any other gradient the average
        /// of its first numberOfColors colours.
        /// </summary>
        public static Color ColorMixer(GradientStyles gradientStyle, int numberOfColors,
            float gradientPercent, float gradientPercent2, params Color[] colors)
        {
            if (gradientStyle == GradientStyles.Solid || numberOfColors <= 1)
            {
                return colors[0];
            }

            Color[] used = new Color[Math.Min(numberOfColors, colors.Length)];
            Array.Copy(colors, used, used.Length);
            return ColorMixer(used);
        }
    }

    /// <summary>
    /// An element of the control's element tree.
    /// </summary>
    public class RadElement : IDisposable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private int layoutSuspendCount;

        public RadElement()
        {
            this.Children = new RadElementCollection(this);
        }

        public RadElement Parent { get; internal set; }

        public RadElementCollection Children { get; private set; }

        public SizeF DesiredSize { get; private set; }

        public RadProperty GetRegisteredRadProperty(string name)
        {
            return new RadProperty(name);
        }

        /// <summary>
        /// Local only for a property set on this element.
        /// </summary>
        public ValueSource GetValueSource(RadProperty property)
        {
            return this.values.ContainsKey(property.Name) ? ValueSource.Local : ValueSource.DefaultValue;
        }

        public void SuspendLayout()
        {
            this.layoutSuspendCount++;
        }

        public void ResumeLayout(bool performLayout)
        {
            if (this.layoutSuspendCount > 0)
            {
                this.layoutSuspendCount--;
            }

            if (performLayout && this.layoutSuspendCount == 0)
            {
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// The recursive argument is ignored in this stub, and only this element's own suspend
        /// count changes, whereas the library's recursive resume also resumes the child elements.
        /// </summary>
        public void ResumeLayout(bool recursive, bool performLayout)
        {
            this.ResumeLayout(performLayout);
        }

        /// <summary>
        /// Empty in this stub, so resuming layout lays nothing out, unlike the library, where this
        /// runs a layout pass.
        /// </summary>
        public virtual void UpdateLayout()
        {
        }

        /// <summary>
        /// Measures the element's text in its font, wrapped at the available width.
        /// </summary>
        public void Measure(SizeF availableSize)
        {
            string text = this.GetValue("Text", string.Empty) as string;
            if (string.IsNullOrEmpty(text))
            {
                this.DesiredSize = SizeF.Empty;
                return;
            }

            int width = float.IsInfinity(availableSize.Width) ? int.MaxValue : (int)availableSize.Width;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                this.DesiredSize = graphics.MeasureString(text, (Font)this.GetValue("Font", Control.DefaultFont), width);
            }
        }

        public void Dispose()
        {
            if (this.Parent != null)
            {
                this.Parent.Children.Remove(this);
            }
        }

        protected object GetValue(string name, object defaultValue)
        {
            object value;
            if (this.values.TryGetValue(name, out value))
            {
                return value;
            }

            if (this.Parent != null && IsInherited(name))
            {
                return this.Parent.GetValue(name, defaultValue);
            }

            return this.GetDefaultValue(name, defaultValue);
        }

        protected virtual object GetDefaultValue(string name, object defaultValue)
        {
            return defaultValue;
        }

        protected void SetValue(string name, object value)
        {
            this.values[name] = value;
        }

        private static bool IsInherited(string name)
        {
            return name == "Font" || name == "ForeColor";
        }
    }

    /// <summary>
    /// The children of an element; adding one makes the owner its parent.
    /// </summary>
    public class RadElementCollection : Collection<RadElement>
    {
        private readonly RadElement owner;

        public RadElementCollection(RadElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, RadElement item)
        {
            item.Parent = this.owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }
    }
}

namespace Telerik.WinControls.UI
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// An element with text, font, colours and a fill.
    /// </summary>
    public class LightVisualElement : RadElement
    {
        public string Text
        {
            get { return (string)this.GetValue("Text", string.Empty); }
            set { this.SetValue("Text", value); }
        }

        public Font Font
        {
            get { return (Font)this.GetValue("Font", Control.DefaultFont); }
            set { this.SetValue("Font", value); }
        }

        public Color ForeColor
        {
            get { return (Color)this.GetValue("ForeColor", Color.Black); }
            set { this.SetValue("ForeColor", value); }
        }

        public Color BackColor
        {
            get { return (Color)this.GetValue("BackColor", Color.Transparent); }
            set { this.SetValue("BackColor", value); }
        }

        public Color BackColor2
        {
            get { return (Color)this.GetValue("BackColor2", Color.Transparent); }
            set { this.SetValue("BackColor2", value); }
        }

        public Color BackColor3
        {
            get { return (Color)this.GetValue("BackColor3", Color.Transparent); }
            set { this.SetValue("BackColor3", value); }
        }

        public Color BackColor4
        {
            get { return (Color)this.GetValue("BackColor4", Color.Transparent); }
            set { this.SetValue("BackColor4", value); }
        }

        public GradientStyles GradientStyle
        {
            get { return (GradientStyles)this.GetValue("GradientStyle", GradientStyles.Solid); }
            set { this.SetValue("GradientStyle", value); }
        }

        public int NumberOfColors
        {
            get { return (int)this.GetValue("NumberOfColors", 1); }
            set { this.SetValue("NumberOfColors", value); }
        }

        public float GradientPercentage
        {
            get { return (float)this.GetValue("GradientPercentage", 0.5f); }
            set { this.SetValue("GradientPercentage", value); }
        }

        public float GradientPercentage2
        {
            get { return (float)this.GetValue("GradientPercentage2", 0.5f); }
            set { this.SetValue("GradientPercentage2", value); }
        }

        public bool DrawFill
        {
            get { return (bool)this.GetValue("DrawFill", false); }
            set { this.SetValue("DrawFill", value); }
        }

        public ContentAlignment TextAlignment
        {
            get { return (ContentAlignment)this.GetValue("TextAlignment", ContentAlignment.MiddleLeft); }
            set { this.SetValue("TextAlignment", value); }
        }
    }
}
