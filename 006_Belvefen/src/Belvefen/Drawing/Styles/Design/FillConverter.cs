/*
 * Design-time converters for fills, strokes, text, render settings and styles. Each
 * GetInstanceDescriptor override checks which properties are explicitly set on the value and picks
 * the public constructor whose argument list covers them. It marks the descriptor incomplete when
 * further properties still have to be assigned after construction. GetSerializationInfo overrides
 * name the properties an XML writer should include, and GetValueString overrides build display
 * text. Each AppearanceConverter override casts its value to its own appearance type without a
 * check, so a converter must only be given its matching type. StyleConverter derives from
 * TypeConverter instead and builds a Style's descriptor from the appearance objects the style
 * holds.
 */
namespace Belvefen.Drawing.Styles.Design
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;
	using System.Security;
	using Belvefen.Drawing.Design;

	/// <summary>
	/// Adds no members. The concrete fill converters below derive from it, and the Fill class names
	/// it as its TypeConverter.
	/// </summary>
	public class FillConverter : AppearanceConverter
	{
		public FillConverter()
		{
		}
	}

	/// <summary>
	/// Shared by the stroke and text converters, whose XML info depends on what kind of fill they
	/// own.
	/// </summary>
	public abstract class FillParentConverter : AppearanceConverter
	{
		protected FillParentConverter()
		{
		}

		/// <summary>
		/// A set solid fill is written through the Color property and any other set fill as the
		/// whole Fill object. An unset fill yields XmlSerializationInfo.Default.
		/// </summary>
		internal override XmlSerializationInfo GetSerializationInfo(Appearance value)
		{
			FillParent fillParent = (FillParent) value;
			if (fillParent.FillIsSet)
			{
				if (fillParent.Fill is SolidFill)
				{
					return new XmlSerializationInfo("Color");
				}
				else
				{
					return new XmlSerializationInfo("Fill");
				}
			}
			else
			{
				return XmlSerializationInfo.Default;
			}
		}
	}

	public class HatchFillConverter : FillConverter
	{
		public HatchFillConverter()
		{
		}

		/// <summary>
		/// Chooses among (HatchStyle), (HatchStyle, Color) and (HatchStyle, Color, Color). Example:
		/// with HatchStyle, ForegroundColor and ForegroundOpacity set, the first test fails and the
		/// second branch picks the two-argument form. The foreground opacity then makes the
		/// descriptor incomplete.
		/// </summary>
		[SecuritySafeCriticalAttribute]
		internal override InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			HatchFill hatchFill = (HatchFill) value;
			Type[] argTypes = Type.EmptyTypes;
			object[] args = null;
			if (hatchFill.HatchStyleIsSet)
			{
				// None of the four color or opacity flags is set, so the hatch style alone is
				// enough.
				if (!(hatchFill.ForegroundColorIsSet || hatchFill.ForegroundOpacityIsSet || hatchFill.BackgroundColorIsSet || hatchFill.BackgroundOpacityIsSet))
				{
					argTypes = new Type[] { typeof(System.Drawing.Drawing2D.HatchStyle) };
					args = new object[] { hatchFill.HatchStyle };
				}
				else if (hatchFill.ForegroundColorIsSet)
				{
					if (!hatchFill.BackgroundColorIsSet && !hatchFill.BackgroundOpacityIsSet)
					{
						argTypes = new Type[] { typeof(System.Drawing.Drawing2D.HatchStyle), typeof(Color) };
						args = new object[] { hatchFill.HatchStyle, hatchFill.ForegroundColor };
					}
					else if (hatchFill.BackgroundColorIsSet)
					{
						argTypes = new Type[] { typeof(System.Drawing.Drawing2D.HatchStyle), typeof(Color), typeof(Color) };
						args = new object[] { hatchFill.HatchStyle, hatchFill.ForegroundColor, hatchFill.BackgroundColor };
					}
				}
			}
			// Any combination without a branch falls back to the parameterless constructor. An
			// empty argument list or a set opacity marks the descriptor incomplete so properties
			// are written separately.
			return new InstanceDescriptor(typeof(HatchFill).GetConstructor(argTypes), args, argTypes.Length != 0 && !hatchFill.ForegroundOpacityIsSet && !hatchFill.BackgroundOpacityIsSet);
		}
	}

	public class ImageFillConverter : FillConverter
	{
		public ImageFillConverter()
		{
		}

		[SecuritySafeCriticalAttribute]
		internal override InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			ImageFill imageFill = (ImageFill) value;
			// A constructor with arguments is used only when image data is present, Bounds and
			// BoundsType need no serialization, and the fill matches the element location.
			if (!string.IsNullOrEmpty(imageFill.ImageData) && !imageFill.ShouldSerializeBounds() && !imageFill.ShouldSerializeBoundsType() && imageFill.MatchElementLocation)
			{
				Type[] argTypes;
				object[] args;
				// Both optional values set selects the three-argument form; otherwise the one set
				// value, if any, follows the image data.
				if (imageFill.WrapModeIsSet && imageFill.OpacityIsSet)
				{
					argTypes = new Type[] { typeof(string), typeof(System.Drawing.Drawing2D.WrapMode), typeof(float) };
					args = new object[] { imageFill.ImageData, imageFill.WrapMode, imageFill.Opacity };
				}
				else if (imageFill.OpacityIsSet)
				{
					argTypes = new Type[] { typeof(string), typeof(float) };
					args = new object[] { imageFill.ImageData, imageFill.Opacity };
				}
				else if (imageFill.WrapModeIsSet)
				{
					argTypes = new Type[] { typeof(string), typeof(System.Drawing.Drawing2D.WrapMode) };
					args = new object[] { imageFill.ImageData, imageFill.WrapMode };
				}
				else
				{
					argTypes = new Type[] { typeof(string) };
					args = new object[] { imageFill.ImageData };
				}
				// The two-argument InstanceDescriptor constructor marks the descriptor complete,
				// so no property assignments follow it.
				return new InstanceDescriptor(typeof(ImageFill).GetConstructor(argTypes), args);
			}
			// Any other image fill is rebuilt with the parameterless constructor and its
			// properties are assigned afterwards.
			return new InstanceDescriptor(typeof(ImageFill).GetConstructor(Type.EmptyTypes), null, false);
		}
	}

	public class LinearGradientFillConverter : FillConverter
	{
		public LinearGradientFillConverter()
		{
		}

		[SecuritySafeCriticalAttribute]
		internal override InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			LinearGradientFill linearGradientFill = (LinearGradientFill) value;
			Type[] argTypes;
			object[] args;
			// Point-defined gradients pass start and end vectors, then coordinate type and
			// gradient type.
			if (linearGradientFill.DefinedByPoints)
			{
				Type floatPairType = typeof(Vector);
				argTypes = new Type[] { floatPairType, floatPairType, typeof(FillCoordinateType), typeof(GradientType) };
				args = new object[] { linearGradientFill.StartPoint, linearGradientFill.EndPoint, linearGradientFill.CoordinateType, linearGradientFill.GradientType };
			}
			else if (linearGradientFill.Bounds == LinearGradientFill.DefaultBounds && !linearGradientFill.ShouldSerializeCoordinateType())
			{
				// With default bounds and no coordinate type to serialize, a Linear gradient needs
				// no arguments; any other gradient type passes only its GradientType.
				if (linearGradientFill.GradientType == GradientType.Linear)
				{
					argTypes = Type.EmptyTypes;
					args = null;
				}
				else
				{
					argTypes = new Type[] { typeof(GradientType) };
					args = new object[] { linearGradientFill.GradientType };
				}
			}
			else
			{
				// Otherwise the bounds are spread into four floats (X, Y, Width, Height), followed
				// by coordinate type and gradient type.
				Type floatType = typeof(float);
				argTypes = new Type[] { floatType, floatType, floatType, floatType, typeof(FillCoordinateType), typeof(GradientType) };
				FRectangle bounds = linearGradientFill.Bounds;
				args = new object[] { bounds.X, bounds.Y, bounds.Width, bounds.Height, linearGradientFill.CoordinateType, linearGradientFill.GradientType };
			}
			// Always marked incomplete, so properties outside the chosen constructor are still
			// assigned after construction.
			return new InstanceDescriptor(typeof(LinearGradientFill).GetConstructor(argTypes), args, false);
		}

		internal override XmlSerializationInfo GetSerializationInfo(Appearance value)
		{
			LinearGradientFill linearGradientFill = (LinearGradientFill) value;
			// Starts from an empty name list. It adds Bounds only when it differs from
			// DefaultBounds and GradientType only when it is not Linear, so a default gradient
			// yields an empty list.
			XmlSerializationInfo xsi = new XmlSerializationInfo(new string[0]);
			if (linearGradientFill.Bounds != LinearGradientFill.DefaultBounds)
			{
				xsi.AddIncludeName("Bounds");
			}
			if (linearGradientFill.GradientType != GradientType.Linear)
			{
				xsi.AddIncludeName("GradientType");
			}
			return xsi;
		}
	}

	public class PathGradientFillConverter : FillConverter
	{
		public PathGradientFillConverter()
		{
		}

		[SecuritySafeCriticalAttribute]
		internal override InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			PathGradientFill pathGradientFill = (PathGradientFill) value;
			Type[] argTypes;
			object[] args;
			// Without a coordinate type to serialize, this follows the linear gradient's
			// default-bounds case. Otherwise coordinate type and gradient type are both passed.
			if (!pathGradientFill.ShouldSerializeCoordinateType())
			{
				if (pathGradientFill.GradientType == GradientType.Linear)
				{
					argTypes = Type.EmptyTypes;
					args = null;
				}
				else
				{
					argTypes = new Type[] { typeof(GradientType) };
					args = new object[] { pathGradientFill.GradientType };
				}
			}
			else
			{
				argTypes = new Type[] { typeof(FillCoordinateType), typeof(GradientType) };
				args = new object[] { pathGradientFill.CoordinateType, pathGradientFill.GradientType };
			}
			// Always incomplete, as for linear gradients, so the remaining properties are assigned
			// afterwards.
			return new InstanceDescriptor(typeof(PathGradientFill).GetConstructor(argTypes), args, false);
		}

		internal override XmlSerializationInfo GetSerializationInfo(Appearance value)
		{
			PathGradientFill pathGradientFill = (PathGradientFill) value;
			XmlSerializationInfo xsi = new XmlSerializationInfo(new string[0]);
			// Only GradientType is ever named, and only when it is not Linear.
			if (pathGradientFill.GradientType != GradientType.Linear)
			{
				xsi.AddIncludeName("GradientType");
			}
			return xsi;
		}
	}

	public class RenderAppearanceConverter : AppearanceConverter
	{
		public RenderAppearanceConverter()
		{
		}

		[SecuritySafeCriticalAttribute]
		internal override InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			RenderAppearance renderAppearance = (RenderAppearance) value;
			Type[] argTypes;
			object[] args;
			bool isComplete = true;
			// Each single-argument constructor is used only when exactly its own flag is set and
			// the other three are not. For example, SmoothingMode alone selects the SmoothingMode
			// constructor and a complete descriptor.
			if (renderAppearance.SmoothingModeIsSet && !renderAppearance.PixelOffsetModeIsSet && !renderAppearance.CompositingQualityIsSet && !renderAppearance.PixelSnapModeIsSet)
			{
				argTypes = new Type[] { typeof(System.Drawing.Drawing2D.SmoothingMode) };
				args = new object[] { renderAppearance.SmoothingMode };
			}
			else if (renderAppearance.PixelOffsetModeIsSet && !renderAppearance.SmoothingModeIsSet && !renderAppearance.CompositingQualityIsSet && !renderAppearance.PixelSnapModeIsSet)
			{
				argTypes = new Type[] { typeof(System.Drawing.Drawing2D.PixelOffsetMode) };
				args = new object[] { renderAppearance.PixelOffsetMode };
			}
			else if (renderAppearance.CompositingQualityIsSet && !renderAppearance.SmoothingModeIsSet && !renderAppearance.PixelOffsetModeIsSet && !renderAppearance.PixelSnapModeIsSet)
			{
				argTypes = new Type[] { typeof(System.Drawing.Drawing2D.CompositingQuality) };
				args = new object[] { renderAppearance.CompositingQuality };
			}
			else if (renderAppearance.PixelSnapModeIsSet && !renderAppearance.SmoothingModeIsSet && !renderAppearance.CompositingQualityIsSet && !renderAppearance.PixelOffsetModeIsSet)
			{
				argTypes = new Type[] { typeof(PixelSnapMode) };
				args = new object[] { renderAppearance.PixelSnapMode };
			}
			else
			{
				// Reached with no flag set or with two or more set. The parameterless constructor
				// is used and the descriptor is incomplete, so every set mode is assigned
				// afterwards.
				argTypes = Type.EmptyTypes;
				args = null;
				isComplete = false;
			}
			return new InstanceDescriptor(typeof(RenderAppearance).GetConstructor(argTypes), args, isComplete);
		}

		internal override string GetValueString(Appearance value)
		{
			RenderAppearance renderAppearance = (RenderAppearance) value;
			// Joins each set mode as Name=Value in a fixed order. With SmoothingMode and
			// PixelSnapMode set the result is "SmoothingMode=X, PixelSnapMode=Y"; with none set it
			// stays null.
			string s = null;
			if (renderAppearance.SmoothingModeIsSet)
			{
				s = "SmoothingMode=" + renderAppearance.SmoothingMode.ToString();
			}
			if (renderAppearance.PixelOffsetModeIsSet)
			{
				// s stays null until the first set mode, so the separator is skipped then; C#
				// concatenation treats the null as empty.
				if (s != null)
				{
					s += ", ";
				}
				s += "PixelOffsetMode=" + renderAppearance.PixelOffsetMode.ToString();
			}
			if (renderAppearance.CompositingQualityIsSet)
			{
				if (s != null)
				{
					s += ", ";
				}
				s += "CompositingQuality=" + renderAppearance.CompositingQuality.ToString();
			}
			if (renderAppearance.PixelSnapModeIsSet)
			{
				if (s != null)
				{
					s += ", ";
				}
				s += "PixelSnapMode=" + renderAppearance.PixelSnapMode.ToString();
			}
			return s;
		}
	}

	public class SolidFillConverter : FillConverter
	{
		public SolidFillConverter()
		{
		}

		[SecuritySafeCriticalAttribute]
		internal override InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			SolidFill solidFill = (SolidFill) value;
			Type[] argTypes;
			object[] args;
			// A set color wins. Otherwise the fill is rebuilt from its opacity through the float
			// constructor, whether or not opacity was set.
			if (solidFill.ColorIsSet)
			{
				argTypes = new Type[] { typeof(Color) };
				args = new object[] { solidFill.Color };
			}
			else
			{
				argTypes = new Type[] { typeof(float) };
				args = new object[] { solidFill.Opacity };
			}
			// The two-argument InstanceDescriptor constructor marks this descriptor complete.
			return new InstanceDescriptor(typeof(SolidFill).GetConstructor(argTypes), args);
		}
	}

	public class StrokeConverter : FillParentConverter
	{
		public StrokeConverter()
		{
		}

		internal override string GetValueString(Appearance value)
		{
			// The display text is just the name of the pen type.
			return ((Stroke) value).PenType.ToString();
		}

		[SecuritySafeCriticalAttribute]
		internal override InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			Stroke stroke = (Stroke) value;
			object fillValue = null;
			// A solid fill with a set color is passed as the stroke's Color and any other set fill
			// as the Fill object itself. With no set fill, the parameterless constructor is used.
			if (stroke.FillIsSet)
			{
				SolidFill solidFill = stroke.Fill as SolidFill;
				if (solidFill != null && solidFill.ColorIsSet)
				{
					fillValue = stroke.Color;
				}
				else
				{
					fillValue = stroke.Fill;
				}
			}
			object[] args;
			Type[] argTypes;
			if (fillValue == null)
			{
				args = null;
				argTypes = Type.EmptyTypes;
			}
			else
			{
				args = new object[] { fillValue };
				// The parameter type is the runtime type of the value. A Color looks up the Color
				// constructor, and a fill looks one up by its concrete fill class.
				argTypes = new Type[] { fillValue.GetType() };
			}
			bool isComplete = true;
			// Any set pen property besides the fill, or a dash pattern that needs serializing,
			// makes the descriptor incomplete.
			if (stroke.WidthIsSet || stroke.AlignmentIsSet || stroke.DashStyleIsSet || stroke.ShouldSerializeDashPattern() || stroke.DashOffsetIsSet || stroke.StartCapIsSet || stroke.EndCapIsSet || stroke.DashCapIsSet || stroke.LineJoinIsSet || stroke.CustomStartCapIsSet || stroke.CustomEndCapIsSet)
			{
				isComplete = false;
			}
			return new InstanceDescriptor(typeof(Stroke).GetConstructor(argTypes), args, isComplete);
		}
	}

	public class StyleConverter : TypeConverter
	{
		public StyleConverter()
		{
		}

		private static Appearance NullIfDefault(Appearance value)
		{
			// Null and default appearances both become null, so the Style constructor receives
			// only appearances that differ from their defaults.
			if (value != null && !value.IsDefault)
			{
				return value;
			}
			return null;
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return WrappedPropertyDescriptor.WrapNonComponentDescriptors(TypeDescriptor.GetProperties(value, attributes));
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) || destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		[SecuritySafeCriticalAttribute]
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			Style style = value as Style;
			if (style != null)
			{
				if (destinationType == typeof(string))
				{
					// Uses the runtime class name, so a subclass shows its own name. A Style named
					// Heading gives "Style Heading"; an unnamed one gives just "Style".
					string valueClassName = style.GetType().Name;
					if (string.IsNullOrEmpty(style.Name))
					{
						return valueClassName;
					}
					else
					{
						return valueClassName + " " + style.Name;
					}
				}
				else if (destinationType == typeof(InstanceDescriptor))
				{

					// A default style is rebuilt from its name alone, which may be null or empty.
					if (style.IsDefault)
					{
						return new InstanceDescriptor(typeof(Style).GetConstructor(new Type[] { typeof(string) }), new object[] { style.Name });
					}
					else
					{
						Type[] argTypes;
						object[] args;
						// Base style and precedence are passed only when BaseStyle is non-empty or
						// Precedence is not Normal. In that case the seven-argument form carries
						// them after the four appearances.
						if (string.IsNullOrEmpty(style.BaseStyle) && style.Precedence == StylePrecedence.Normal)
						{
							argTypes = new Type[] { typeof(string), typeof(Stroke), typeof(Fill), typeof(TextAppearance), typeof(RenderAppearance) };
							args = new object[] { style.Name, NullIfDefault(style.Stroke), NullIfDefault(style.Fill), NullIfDefault(style.TextAppearance), NullIfDefault(style.RenderAppearance) };
						}
						else
						{
							argTypes = new Type[] { typeof(string), typeof(Stroke), typeof(Fill), typeof(TextAppearance), typeof(RenderAppearance), typeof(string), typeof(StylePrecedence) };
							args = new object[] { style.Name, NullIfDefault(style.Stroke), NullIfDefault(style.Fill), NullIfDefault(style.TextAppearance), NullIfDefault(style.RenderAppearance), style.BaseStyle, style.Precedence };
						}
						// Marked complete, so everything the style holds must be in these
						// arguments.
						return new InstanceDescriptor(typeof(Style).GetConstructor(argTypes), args);
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	public class TextAppearanceConverter : FillParentConverter
	{
		public TextAppearanceConverter()
		{
		}

		[SecuritySafeCriticalAttribute]
		internal override InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			TextAppearance textAppearance = (TextAppearance) value;
			object fillValue = null;
			// Same fill rule as StrokeConverter: a set solid color becomes a Color argument, any
			// other set fill the Fill object, and no set fill means no argument.
			if (textAppearance.FillIsSet)
			{
				SolidFill solidFill = textAppearance.Fill as SolidFill;
				if (solidFill != null && solidFill.ColorIsSet)
				{
					fillValue = textAppearance.Color;
				}
				else
				{
					fillValue = textAppearance.Fill;
				}
			}
			object[] args;
			Type[] argTypes;
			if (fillValue == null)
			{
				args = null;
				argTypes = Type.EmptyTypes;
			}
			else
			{
				args = new object[] { fillValue };
				argTypes = new Type[] { fillValue.GetType() };
			}
			bool isComplete = true;
			// Complete only when every listed text, font, padding and layout flag is unset and
			// FontStyle is Regular. FontStyle is compared by value because it has no set flag
			// here.
			isComplete = !(textAppearance.StrokeVisibleIsSet || textAppearance.FillVisibleIsSet || textAppearance.StrokeIsSet || textAppearance.FaceNameIsSet || textAppearance.SizeIsSet || textAppearance.HorizontalAlignmentIsSet || textAppearance.VerticalAlignmentIsSet || textAppearance.FontStyle != FontStyle.Regular || textAppearance.LeftPaddingIsSet || textAppearance.TopPaddingIsSet || textAppearance.RightPaddingIsSet || textAppearance.BottomPaddingIsSet || textAppearance.RenderingHintIsSet || textAppearance.TrimmingIsSet || textAppearance.RightToLeftIsSet || textAppearance.VerticalIsSet || textAppearance.IncludeTrailingSpacesIsSet || textAppearance.WrapIsSet || textAppearance.ClipToBoundsIsSet || textAppearance.WholeLinesIsSet || textAppearance.AllowGlyphOverhangIsSet || textAppearance.HotkeyDisplayIsSet);
			return new InstanceDescriptor(typeof(TextAppearance).GetConstructor(argTypes), args, isComplete);
		}
	}
}
