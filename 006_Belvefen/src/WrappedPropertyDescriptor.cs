/*
 * Wraps property descriptors so that SetValue hands the component the result of Clone for any
 * ICloneable value; every other member forwards to the wrapped descriptor.
 */
using System;
using System.ComponentModel;
internal sealed class WrappedPropertyDescriptor:PropertyDescriptor
{
	private PropertyDescriptor inner;
	public WrappedPropertyDescriptor(PropertyDescriptor descriptor)
		:base(descriptor)
	{
		inner=descriptor;
	}
	/// <summary>
	/// A null collection is returned as is. A descriptor is wrapped only when its property type is
	/// a class that is not an IComponent and merging is allowed or unspecified. Other descriptors
	/// pass through unchanged, and the order is kept.
	/// </summary>
	public static PropertyDescriptorCollection WrapNonComponentDescriptors(PropertyDescriptorCollection descriptors)
	{
		if(descriptors is null)
		{
			return descriptors;
		}
		PropertyDescriptor[] result=new PropertyDescriptor[descriptors.Count];
		int index=0;
		foreach(PropertyDescriptor descriptor in descriptors)
		{
			MergablePropertyAttribute mergable=(MergablePropertyAttribute)descriptor.Attributes[typeof(MergablePropertyAttribute)];
			if((mergable is null||mergable.AllowMerge)&&descriptor.PropertyType.IsClass&&!typeof(IComponent).IsAssignableFrom(descriptor.PropertyType))
			{
				result[index]=new WrappedPropertyDescriptor(descriptor);
			}
			else
			{
				result[index]=descriptor;
			}
			index++;
		}
		return new PropertyDescriptorCollection(result);
	}
	public override Type PropertyType=>inner.PropertyType;
	public override TypeConverter Converter=>inner.Converter;
	public override Type ComponentType=>inner.ComponentType;
	public override bool IsReadOnly=>inner.IsReadOnly;
	public override object GetValue(object component)=>inner.GetValue(component);
	public override void SetValue(object component,object value)
	{
		// A value that is not ICloneable, null included, is passed on as given.
		if(value is ICloneable cloneable)
		{
			value=cloneable.Clone();
		}
		inner.SetValue(component,value);
	}
	public override bool CanResetValue(object component)=>inner.CanResetValue(component);
	public override void ResetValue(object component)
	{
		inner.ResetValue(component);
	}
	public override bool ShouldSerializeValue(object component)=>inner.ShouldSerializeValue(component);
}
