/*
 * Stores a number as a decimal, built from int, decimal or double and read back as int, double,
 * float or decimal.
 */
namespace Telerik.Apoc.DataTypes
{
    internal class Number
    {
        private decimal value;

        public Number(int n)
        {
            value = n;
        }

        public Number(decimal n)
        {
            value = n;
        }

        public Number(double n)
        {
            value = (decimal)n;
        }

        public int IntValue()
        {
            // Truncates toward zero; values outside int range throw OverflowException.
            return (int)value;
        }

        public double DoubleValue()
        {
            return (double)value;
        }

        public float FloatValue()
        {
            return (float)value;
        }

        public decimal DecimalValue()
        {
            return value;
        }
    }
}
