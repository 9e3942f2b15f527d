using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Provides the type converter for name references to styles that must be stored as string properties.
	/// </summary>
	public class StyleReferenceConverter : StringConverter
	{
		public StyleReferenceConverter()
		{
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context == null) return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);

			IDesignerHost host = context.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null) return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);

			Picture picture = host.RootComponent as Picture;
			if (picture == null) return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);

			// Now make sure this isn't going to be circular. If all the possible styles inherit from
			// the style we're editing, they are "bad".
			Styles.StyleCollection styles = picture.Styles;
			ArrayList badStyles = null;

			// Circular choices are filtered out only when the object being edited is itself a
			// Style. For any other object, every available style is offered.
			Styles.Style style = context.Instance as Styles.Style;
			if (style != null)
			{
				badStyles = new ArrayList();
				badStyles.Add(style);
				ArrayList derivationChain = new ArrayList();
				// Each style's base chain is walked. If the chain reaches the edited style, every
				// style on that path is excluded. For example, if C derives from B and B from A,
				// editing A excludes A, B and C.
				foreach (Styles.Style checkStyle in styles)
				{
					if (CheckStyleBase(checkStyle, style.Name, styles, derivationChain))
					{
						badStyles.AddRange(derivationChain);
					}
					// Clearing the chain after each style keeps a walk that did not match from
					// adding its entries to the next one.
					derivationChain.Clear();
				}
			}
			// Else, we're assigning style names to not-a-style, so just return everything we have, because
			// we're going to ignore circularity issues and wait for the Style to bomb.

			Styles.Style[] availableStyles = picture.Styles.GetAvailableStyles();
			ArrayList names = new ArrayList(availableStyles.Length + 1);
			
			// The default is null
			names.Add(Strings.DefaultString);

			foreach (Styles.Style nameStyle in availableStyles)
			{
				if (badStyles == null || !badStyles.Contains(nameStyle))
					names.Add(nameStyle.Name);
			}

			return new System.ComponentModel.TypeConverter.StandardValuesCollection(names);
		}
		
		/// <summary>
		/// Determines if the base style chain of "style" eventually reaches the style named "search".
		/// </summary>
		static private bool CheckStyleBase(Styles.Style style, string search, Styles.StyleCollection styles, ArrayList derivationChain)
		{
			int passes = 0;
			// The cap of 200 passes ends a walk around a chain that is already circular. A base
			// name whose lookup returns null also ends the walk.
			for (Styles.Style scan = style; scan != null && passes < 200; scan = styles[scan.BaseStyle], passes++)
			{
				// A style with no base ends the walk without a match, and that style is not added
				// to the chain.
				if (String.IsNullOrEmpty(scan.BaseStyle))
					return false;

				derivationChain.Add(scan);
				if (scan.BaseStyle == search)
					return true;
			}

			return false;
		}
	}
}
