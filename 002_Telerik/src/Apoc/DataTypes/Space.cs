/*
 * A length range that also carries precedence and conditionality components; SetComponent and
 * GetComponent route those two names to their own properties and pass any other name to
 * LengthRange.
 */
using System;
using Telerik.Apoc.Fo;
using Telerik.Apoc.Fo.Expr;

namespace Telerik.Apoc.DataTypes
{
	internal class Space : LengthRange
	{
		Property precedence;
		Property conditionality;
		public override void SetComponent(string componentName, Property componentValue, bool isDefault)
		{
			// Names match exactly and case-sensitively; isDefault is passed on only for components
			// the base class handles.
			if (componentName.Equals("precedence"))
			{
				Precedence = componentValue;
				return;
			}
			else if (componentName.Equals("conditionality"))
			{
				Conditionality = componentValue;
				return;
			}
			base.SetComponent(componentName, componentValue, isDefault);
		}

		public override Property GetComponent(string componentName)
		{
			if (componentName.Equals("precedence"))
			{
				return Precedence;
			}
			else if (componentName.Equals("conditionality"))
			{
				return Conditionality;
			}
			return base.GetComponent(componentName);
		}

		public Property Conditionality
		{
			get
			{
				return conditionality;
			}
			set
			{
				conditionality = value;
			}
		}

		public Property Precedence
		{
			get
			{
				return precedence;
			}
			set
			{
				precedence = value;
			}
		}
	}
}
