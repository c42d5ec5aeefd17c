/*
 * A length counted in table-column units, which stays unresolved until ResolveTableUnit converts
 * it using the size of one unit.
 */
using Telerik.Apoc.Fo.Expr;

namespace Telerik.Apoc.DataTypes
{
    internal class TableColLength : Length
    {
        private double tcolUnits;

        public TableColLength(double tcolUnits)
        {
            this.tcolUnits = tcolUnits;
        }

        public override double GetTableUnits()
        {
            return tcolUnits;
        }

        public override void ResolveTableUnit(double mpointsPerUnit)
        {
            // Truncates the product, so 1.5 units at 333 per unit give 499 (from 499.5).
            SetComputedValue((int)(tcolUnits * mpointsPerUnit));
        }

        public override string ToString()
        {
            return (tcolUnits.ToString()) + " table-column-units";
        }

        public override Telerik.Apoc.Fo.Expr.Numeric AsNumeric()
        {
            return new Numeric(this);
        }
    }
}
