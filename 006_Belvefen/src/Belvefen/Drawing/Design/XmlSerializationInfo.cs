/*
 * Holds a growable list of property names and tests property descriptors against it, with a
 * property called Name always passing; Default starts from a shared empty list.
 */
namespace Belvefen.Drawing.Design {
	using System;
	using System.ComponentModel;
	using Belvefen.Drawing;

	public class XmlSerializationInfo {
		private static string[] EmptyArray = new string[0];
		private static readonly XmlSerializationInfo Def = new XmlSerializationInfo(EmptyArray);
		public static XmlSerializationInfo Default { get { return Def; } }

		private string[] includeNames;
		public XmlSerializationInfo(params string[] includeNames) {
			if (this.includeNames == null || this.includeNames.Length == 0)
				this.includeNames = EmptyArray;
			// The stored array is the argument itself, not a copy; a null argument leaves the
			// field null, and Include then rejects everything.
			this.includeNames = includeNames;
		}

		public string[] IncludeNames { get { return includeNames; } }

		public void AddIncludeName(string name) {
			// The shared empty array is replaced rather than extended; otherwise each add copies
			// the names into a new array one longer.
			if (this.includeNames == null || this.includeNames == EmptyArray) {
				this.includeNames = new string[] { name };
				return;
			}

			string[] names = new string[this.includeNames.Length + 1];
			this.includeNames.CopyTo(names, 0);
			names[this.includeNames.Length] = name;

			this.includeNames = names;
		}

		public bool Include(PropertyDescriptor propertyDescriptor) {
			// This check runs before the argument check, so a null list returns false even for a
			// null descriptor.
			if (this.includeNames == null)
				return false;
			
			Check.ArgumentNotNull(propertyDescriptor, "propertyDescriptor");

			string name = propertyDescriptor.Name;
			if (name == "Name")
				return true;

			foreach (string src in this.includeNames) {
				if (name == src)
					return true;
			}
			return false;
		}
	}
}
