/*
 * A length expressed as a fraction of a base length; the factor is stored as a ratio, so 0.25
 * prints as 25%.
 */
using Telerik.Apoc.Fo;
using Telerik.Apoc.Fo.Expr;

namespace Telerik.Apoc.DataTypes
{
    internal class PercentLength : Length
    {
        double factor;
        IPercentBase lbase;

        public PercentLength(double factor) : this(factor, null) { }

        public PercentLength(double factor, IPercentBase lbase)
        {
            this.factor = factor;
            this.lbase = lbase;
        }

        public IPercentBase BaseLength
        {
            get { return lbase; }
            set { lbase = value; }
        }

        public override void ComputeValue()
        {
            // BaseLength must be set first, as the one-argument constructor leaves it null; the
            // product truncates, so 0.5 of 1001 gives 500.
            SetComputedValue((int)(factor * lbase.GetBaseLength()));
        }

        public double value()
        {
            return factor;
        }

        public override string ToString()
        {
            return ((factor * 100).ToString()) + "%";
        }

        public override Telerik.Apoc.Fo.Expr.Numeric AsNumeric()
        {
            return new Numeric(this);
        }
    }
}
