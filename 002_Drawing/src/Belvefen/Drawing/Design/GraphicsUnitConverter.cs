/*
 * Enum converter for GraphicsUnit whose standard-value list leaves out World.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Converts System.Drawing.GraphicsUnits into legal values for Pictures.
	/// </summary>
	public class GraphicsUnitConverter : EnumConverter
	{
		/// <exclude/>
		public GraphicsUnitConverter() : base(typeof(GraphicsUnit))
		{
		}

		/// <exclude/>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The filtered list is built on the first request and then cached in Values, so later
			// contexts get the same collection.
			if (Values == null)
			{
				ArrayList values = new ArrayList(base.GetStandardValues(context));
				values.Remove(GraphicsUnit.World);
				Values = new TypeConverter.StandardValuesCollection(values);
			}
			
			return Values;
		}
	}
}
