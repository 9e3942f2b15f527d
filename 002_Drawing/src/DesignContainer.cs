using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

/// <summary>
/// Container that gives each added component a design-time site.  Names are not validated.
/// </summary>
sealed class DesignContainer : Container
{
	/// <summary>
	/// Each component gets a DesignSite whose name is copied to an Element component.
	/// </summary>
	protected override ISite CreateSite(IComponent component, string name)
	{
		DesignSite ns = new DesignSite(component, this);
		
		if (name != null || !(component is Belvefen.Drawing.Element))
			ns.Name = name;

		return ns;
	}
	
	protected override object GetService(Type service)
	{
		return base.GetService (service);
	}
	
	/// <summary>
	/// Left empty so duplicate or empty names are accepted without any exception.
	/// </summary>
	protected override void ValidateName(IComponent component, string name)
	{
		//keep the name as it is
	}

	/// <summary>
	/// Site that answers IDictionaryService itself and passes every other service request to the
	/// container.
	/// </summary>
	sealed class DesignSite : ISite, IDictionaryService
	{
		readonly DesignContainer _container;
		readonly Hashtable _dictionary; //Hashtable for SetValue(), GetValue(), GetKey()
		string _name; //site's instance name
		readonly IComponent _comp;
		
		/// <summary>
		/// Initializes a new instance of DesignSite.
		/// </summary>
		/// <param name="comp"></param>
		/// <param name="container"></param>
		public DesignSite(IComponent comp, DesignContainer container)
		{
			_comp = comp;
			_container = container;
			_dictionary = new Hashtable();
			Belvefen.Drawing.Element element = comp as Belvefen.Drawing.Element;
			// An Element keeps its own name; other components start with an empty name until one
			// is set.
			_name = element != null ? element.Name : "";
		}
		
		///<summary>
		/// Returns an IComponent for this object.
		/// </summary>
		public IComponent Component
		{
			get{ return _comp; }
		}
		
		///<summary>
		/// Returns the IContainer this object resides in.
		/// </summary>
		public IContainer Container
		{
			get{ return _container; }
		}
		
		///<summary>
		/// Indicates that we are in design-time mode always.
		/// </summary>
		public Boolean DesignMode
		{
			//we're always in designmode
			get{ return true; }
		}
		
		public String Name
		{
			get{ return _name; }
			set
			{
				// The element's name is changed too, so site and element stay equal.
				_name = value;
				Belvefen.Drawing.Element element = Component as Belvefen.Drawing.Element;
				if (element != null)
					element.Name = value;
			}
		}
		
		///<summary>
		/// Returns the key stored for the specified value.
		/// </summary>
		public object GetKey(object value)
		{
			foreach(DictionaryEntry de in this._dictionary)
			{
				// Matches by reference, not Equals, and gives the first key found; with duplicate
				// values the choice depends on Hashtable order.
				if (de.Value == value)
					return de.Key;
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns a value for the specified key.
		/// </summary>
		public object GetValue(object key)
		{
			// A missing key gives null, the same as a key removed by setting null.
			return _dictionary[key];
		}
		
		/// <summary>Sets a value for the specified key.</summary>
		public void SetValue(object key, object value)
		{
			//remove the dictionary entry if the value is null, otherwise
			//add it
			if (value == null)
				_dictionary.Remove(key);
			else
				_dictionary[key] = value;
		}
		
		/// <summary>
		/// Returns an object for the requested service type.  The IDictionaryService is
		/// served by the site itself, all others by the container.
		/// </summary>
		public object GetService(Type service)
		{
			if (service == typeof(IDictionaryService))
				return this;
			return _container.GetService(service);
		}
	}
}
