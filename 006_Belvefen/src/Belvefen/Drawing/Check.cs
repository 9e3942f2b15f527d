using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Argument and state checks: each throws when its condition does not hold.
	/// </summary>
	internal static class Check
	{
		internal static void ArgumentNotNull(object value, string name)
		{
			if (value == null)
				throw new ArgumentNullException(name);
		}

		internal static void ArgumentNotNull(object value, string name, string message)
		{
			if (value == null)
				throw new ArgumentNullException(name, message);
		}

		/// <summary>
		/// The message is always "Invalid argument."; the overload below takes a specific one.
		/// </summary>
		internal static void Argument(bool condition, string name)
		{
			if (!condition)
				throw new ArgumentException("Invalid argument.", name);
		}

		internal static void Argument(bool condition, string name, string message)
		{
			if (!condition)
				throw new ArgumentException(message, name);
		}

		/// <summary>
		/// Throws with the framework's default message; the overload below takes a specific one.
		/// </summary>
		internal static void Operation(bool condition)
		{
			if (!condition)
				throw new InvalidOperationException();
		}

		internal static void Operation(bool condition, string message)
		{
			if (!condition)
				throw new InvalidOperationException(message);
		}
	}
}
