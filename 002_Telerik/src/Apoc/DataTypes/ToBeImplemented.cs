/*
 * Placeholders for unsupported values: ToBeImplemented ignores its argument, while
 * ToBeImplementedProperty raises a warning through the active driver each time one is constructed,
 * and its Maker turns any other property into one.
 */
using Telerik.Apoc.Fo;
using Telerik.Apoc.Fo.Expr;

namespace Telerik.Apoc.DataTypes
{
    internal class ToBeImplemented
    {
        public ToBeImplemented(string value)
        {
        }
    }

    internal class ToBeImplementedProperty : Property
    {
        internal class Maker : Telerik.Apoc.Fo.PropertyMaker
        {
            public Maker(string propName) : base(propName)
            {
            }

            public override Property ConvertProperty(Property prop, PropertyList propertyList, FObj fo)
            {
                // An existing placeholder is returned as is, so no second warning is raised.
                if (prop is ToBeImplementedProperty)
                {
                    return prop;
                }
                else
                {
                    return new ToBeImplementedProperty(PropName);
                }
            }
        }

        public ToBeImplementedProperty(string propName)
        {
            ApocDriver.ActiveDriver.FireApocWarning("property - \"" + propName + "\" is not implemented yet.");
        }
    }
}
