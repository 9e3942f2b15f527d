using System;
using System.ComponentModel;
using Belvefen.Drawing.Design;
using Belvefen.Serialization;

namespace Belvefen.Drawing
{
	/// <summary>
	/// One point of a <see cref="PathPointCollection"/>: a position, its <see cref="PointType"/>
	/// and whether the figure is closed after it.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(PathPointConverter))]
	public struct PathPoint
	{
		/// <summary>
		/// Set in the serialized type byte when the point closes its figure.
		/// </summary>
		private const byte ClosedFlag = 0x80;

		private Vector point;
		private PointType type;
		private bool closed;

		/// <summary>
		/// Initializes an <see cref="PointType.EndLine"/> point that does not close its figure.
		/// </summary>
		public PathPoint(float x, float y)
			: this(new Vector(x, y), PointType.EndLine, false)
		{
		}

		/// <summary>
		/// Initializes a point of the given type that does not close its figure.
		/// </summary>
		public PathPoint(float x, float y, PointType type)
			: this(new Vector(x, y), type, false)
		{
		}

		/// <summary>
		/// Initializes a point of the given type.
		/// </summary>
		public PathPoint(float x, float y, PointType type, bool closed)
			: this(new Vector(x, y), type, closed)
		{
		}

		/// <summary>
		/// Initializes a point of the given type that does not close its figure.
		/// </summary>
		public PathPoint(Vector point, PointType type)
			: this(point, type, false)
		{
		}

		/// <summary>
		/// Initializes a point of the given type.
		/// </summary>
		public PathPoint(Vector point, PointType type, bool closed)
		{
			this.point = point;
			this.type = type;
			this.closed = closed;
		}

		/// <summary>
		/// Gets the x coordinate.
		/// </summary>
		public float X
		{
			get { return point.X; }
		}

		/// <summary>
		/// Gets the y coordinate.
		/// </summary>
		public float Y
		{
			get { return point.Y; }
		}

		/// <summary>
		/// Gets the position.
		/// </summary>
		[Browsable(false)]
		public Vector Point
		{
			get { return point; }
		}

		/// <summary>
		/// Gets the role of the point in its collection.
		/// </summary>
		public PointType Type
		{
			get { return type; }
		}

		/// <summary>
		/// Gets or sets whether the figure is closed after this point, back to its start.
		/// </summary>
		public bool Closed
		{
			get { return closed; }
			set { closed = value; }
		}

		/// <summary>
		/// Writes X, Y and one byte holding the type, with 0x80 added when the point is closed.
		/// </summary>
		internal void Serialize(Writer writer)
		{
			writer.Write(point.X);
			writer.Write(point.Y);
			writer.Write((byte)((byte)type | (closed ? ClosedFlag : (byte)0)));
		}

		/// <summary>
		/// Reads a point written by <see cref="Serialize"/>.
		/// </summary>
		internal static PathPoint Deserialize(Reader reader)
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			byte code = reader.ReadByte();
			PointType type = (PointType)(code & ~ClosedFlag);
			if (!Enum.IsDefined(typeof(PointType), type))
				throw new System.IO.InvalidDataException("Unknown PointType " + (int)type + " in the stream.");
			return new PathPoint(x, y, type, (code & ClosedFlag) != 0);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{{X={0}, Y={1}, Type={2}{3}}}",
				point.X, point.Y, type, closed ? ", Closed" : "");
		}
	}
}
