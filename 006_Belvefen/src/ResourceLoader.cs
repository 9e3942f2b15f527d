/*
 * Loads manifest resources and bitmaps. It tries the usual type-scoped name first, and for types
 * of this assembly it falls back to a name found through a map stored as a resource of this
 * assembly. The map is a five-byte header followed by records, and each byte is decoded with a key
 * derived from the header. A matching record gives the length and hash of the prefix that the real
 * resource name carries before a dot and the requested name.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
internal static class ResourceLoader
{
	private static readonly Assembly ownAssembly;
	static ResourceLoader()
	{
		ownAssembly=typeof(ResourceLoader).Assembly;
	}
	internal static Stream GetResourceStream(Assembly assembly,Type type,string name)
	{
		// The map lookup runs only when this plain lookup misses, all arguments are non-null, and
		// the type is defined in this assembly.
		Stream stream=assembly.GetManifestResourceStream(type,name);
		if(stream!=null)
		{
			return stream;
		}
		if(assembly==null||type==null||name==null)
		{
			return stream;
		}
		if(type.Assembly!=ownAssembly)
		{
			return stream;
		}
		string mappedName=FindMappedResourceName(assembly,type,name);
		if(mappedName!=null)
		{
			stream=assembly.GetManifestResourceStream(mappedName);
		}
		return stream;
	}
	private static byte DecodeByte(byte value,ref byte position,byte key)
	{
		// The mask for each byte depends on its running position, so the position must advance
		// once per byte, skipped bytes included.
		value=(byte)(value^key^(byte)(position^(position&1)<<((2+position)&3)));
		position=(byte)(position+1);
		return value;
	}
	private static byte DecodeByte(int value,ref byte position,byte key)=>DecodeByte((byte)value,ref position,key);
	/// <summary>
	/// Mixes the UTF-16 bytes of the text with add, shift and xor steps, then applies three final
	/// shift steps; the unsigned result is reinterpreted as an int.
	/// </summary>
	private static int HashName(string text)
	{
		uint hash=0;
		foreach(byte current in Encoding.Unicode.GetBytes(text))
		{
			hash+=current;
			hash+=hash<<10;
			hash^=hash>>6;
		}
		hash+=hash<<3;
		hash^=hash>>11;
		hash+=hash<<15;
		return(int)hash;
	}
	/// <summary>
	/// Only kind 1 hashes the text; any other kind gives the same fixed value whatever the text is.
	/// </summary>
	private static int HashName(byte kind,string text)=>kind==1?HashName(text):1282383;
	private static string FindMappedResourceName(Assembly assembly,Type type,string name)
	{
		if(type is null||name is null)
		{
			return null;
		}
		byte[] buffer;
		Stream map=ownAssembly.GetManifestResourceStream("6d0b12a529da4b6daaaac8e13883cb8c");
		if(map is null)
		{
			return null;
		}
		using(map)
		{
			string typeName=type.FullName;
			if(typeName is null)
			{
				return null;
			}
			// Nested type names are cut at '+', so the lookup uses the name of the outermost type.
			int nestedIndex=typeName.IndexOf('+');
			if(nestedIndex!=-1)
			{
				typeName=typeName.Substring(0,nestedIndex);
			}
			// Index 0 is left unused so that the header bytes sit at indexes 1–5.
			buffer=new byte[6];
			map.Read(buffer,1,5);
			byte key=(byte)(((buffer[1]|18^(buffer[3]+buffer[2]))+(buffer[2]>>3))|((buffer[5]<<2)+(buffer[3]^56))|((buffer[1]&-4)^(buffer[4]<<7)));
			string[] names=GetResourceNames(assembly);
			if(names is null||names.Length==0)
			{
				return null;
			}
			// Starts at 5 because five header bytes have already been read.
			byte position=5;
			while(true)
			{
				byte low=DecodeByte(map.ReadByte(),ref position,key);
				byte high=DecodeByte(map.ReadByte(),ref position,key);
				// Each record starts with a two-byte little-endian length and a kind byte. Kind 2
				// ends the map, and the length includes the kind byte, which is why it is reduced
				// by one.
				short length=(short)(low|(high<<8));
				byte kind=DecodeByte(map.ReadByte(),ref position,key);
				if(kind==2)
				{
					break;
				}
				length=(short)(length-1);
				int end;
				short index;
				if(kind==1)
				{
					// The record body starts at index 3, so the field indexes below refer to this
					// buffer.
					end=length+3;
					buffer=new byte[end];
					map.Read(buffer,3,(int)length);
					for(index=3;index!=end;index++)
					{
						buffer[index]=DecodeByte(buffer[index],ref position,key);
					}
				}
				else
				{
					map.Seek((long)length,SeekOrigin.Current);
					// Skipped records still advance the position by their length, which keeps the
					// masks of later records aligned.
					position=(byte)(position+length);
				}
				if(kind==1)
				{
					// A record matches when the type name's length and hash agree. The first
					// resource name that is exactly a prefix of the stored length with the stored
					// hash, a dot and the requested name is returned. Reaching kind 2 without a
					// match returns null.
					int typeNameLength=buffer[15]|(buffer[13]<<8);
					if(typeName.Length==typeNameLength)
					{
						byte typeHashKind=buffer[10];
						int typeHash=HashName(typeHashKind,typeName);
						int expectedTypeHash=buffer[16]|(buffer[8]<<8)|(buffer[12]<<16)|(buffer[14]<<24);
						if(typeHash==expectedTypeHash)
						{
							int prefixLength=buffer[3]|(buffer[4]<<8);
							byte prefixHashKind=buffer[6];
							int expectedPrefixHash=buffer[5]|(buffer[7]<<8)|(buffer[9]<<16)|(buffer[11]<<24);
							foreach(string candidate in names)
							{
								if(candidate.Length>prefixLength&&candidate[prefixLength]=='.'&&candidate.EndsWith(name,StringComparison.InvariantCulture))
								{
									string prefix=candidate.Substring(0,prefixLength);
									int prefixHash=HashName(prefixHashKind,prefix);
									if(prefixHash==expectedPrefixHash&&candidate.Length==(prefixLength+1+name.Length))
									{
										return candidate;
									}
								}
							}
						}
					}
				}
			}
			return null;
		}
	}
	/// <summary>
	/// Falls back to the Bitmap(Type, string) constructor when no stream is found. Otherwise the
	/// stream is copied into a MemoryStream, because a Bitmap built from a stream needs that stream
	/// for its lifetime; this lets the resource stream be disposed.
	/// </summary>
	internal static Bitmap LoadBitmap(Type type,string name)
	{
		Stream stream=GetResourceStream(type.Module.Assembly,type,name);
		if(stream is null)
		{
			return new Bitmap(type,name);
		}
		using(stream)
		{
			MemoryStream copy=new MemoryStream();
			stream.CopyTo(copy);
			copy.Position=0;
			return new Bitmap(copy);
		}
	}
	internal static string[] GetResourceNames(Assembly assembly)=>assembly.GetManifestResourceNames();
}
