/*
 * Opens embedded resources and loads bitmaps from them. The ordinary type-scoped manifest lookup
 * is tried first. When it finds nothing for a type defined in this same assembly, the real
 * manifest name is resolved through an index resource. The index is read as a run of
 * length-prefixed records whose bytes are decoded one at a time against a running counter. A
 * record matches when hashes of the type's outer name and of a resource-name prefix equal the
 * values it stores. LoadBitmap builds on OpenResourceStream and falls back to the Bitmap(Type,
 * string) constructor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;

	static class EmbeddedResourceLoader
	{
		static readonly Assembly Executing_Assembly = typeof(EmbeddedResourceLoader).Assembly;

		static internal Stream OpenResourceStream(Assembly assembly, Type type, string name)
		{
			// The index search below runs only when this standard lookup returns null.
			Stream stream = assembly.GetManifestResourceStream(type, name);
			if(stream != null) return stream;
			
			if(assembly == null || type == null || name == null)
				return stream;
			// Only types defined in this assembly go through the index lookup; others return the
			// null stream.
			if(type.Assembly != Executing_Assembly)
				return stream;
			string key = GetManifestResourceKey(assembly, type, name);
			if(key != null)
				stream = assembly.GetManifestResourceStream(key);
			return stream;
		}

		static private byte Decrypt(byte code, ref byte Base, byte Seed)
		{
			// Each call mixes the byte with Seed and the counter Base and then advances Base.
			// Bytes must therefore be decoded in stream order, or every later byte decodes
			// wrongly.
			code = (byte)(code ^ Seed ^ (Base ^ ((Base & 0x1) << ((2 + Base) & 0x3))));
			Base = (byte)(Base + 0x1);
			return code;
		}

		static private byte Decrypt(int code, ref byte Base, byte Seed)
		{
			return Decrypt((byte)code, ref Base, Seed);
		}

		/// <summary>
		/// Shift-add-xor hash over the string's UTF-16 little-endian bytes. Unsigned arithmetic
		/// wraps on overflow, and the final bits are reinterpreted as an int.
		/// </summary>
		static private int History(string str)
		{
			uint hash = 0;
			foreach(byte Code in Encoding.Unicode.GetBytes(str)) {
				hash += Code;
				hash += (hash << 10);
				hash ^= (hash >> 6);
			}
			hash += (hash << 3);
			hash ^= (hash >> 11);
			hash += (hash << 15);
			return (int)hash;
		}

		static private int History(byte Method, string str)
		{
			// Only method 1 actually hashes the string; every other method yields the same
			// constant, so the string has no effect on the match.
			if(Method == 0x01) return History(str);
			return 1282383;
		}

		static private string GetManifestResourceKey(Assembly assembly, Type type, string name)
		{
			if(type == null || name == null)
				return null;
			byte[] Data;
			using(Stream stream = Executing_Assembly.GetManifestResourceStream("28679bc0ef4c4ab6a6e296edfca2c7b1")) {
				if(stream == null)
					return null;
				string namePart_tv = type.FullName;
				if (namePart_tv == null)
					return null;

				// Nested types match on the outermost type's full name, for example "A+B" becomes
				// "A".
				int plusIndex = namePart_tv.IndexOf('+');
				if (plusIndex != -1)
				{
					namePart_tv = namePart_tv.Substring(0, plusIndex);
				}
				Data = new byte[6];
				// The header bytes land in Data[1] to Data[5] and only feed Seed; Data[0] stays
				// unused.
				stream.Read(Data, 1, 5);
				byte Base, Seed = 
					(byte)(
						(Data[1] | 18 ^ (Data[3] + Data[2])) +
						(Data[2] >> 3) |
						(Data[5] << 2) + (Data[3] ^ 56) |
						(Data[1] & ~3 ^ (Data[4] << 7))
					);

				string[] Keys = EmbeddedResourceLoader.GetResourceNames(assembly);
				if(Keys == null || Keys.Length == 0)
					return null;

				// The index stream is opened fresh on each call, so the counter restarts at the
				// same value every time.
				Base = 0x5;
				while(true) {
					// Each record starts with a decoded 16-bit little-endian size and a one-byte
					// code. Code 2 ends the index. The size includes the code byte, which is why
					// it is decremented.
					short BlockSize = (short)
						(Decrypt(stream.ReadByte(), ref Base, Seed) | (Decrypt(stream.ReadByte(), ref Base, Seed) << 8));
					byte Code = Decrypt(stream.ReadByte(), ref Base, Seed);
					if(Code == 0x2) break;
					BlockSize -= 1;
					if(Code == 0x1) {
						int number1 = BlockSize + 3;
						// The payload is stored from Data[3] onward so that the fixed offsets 3 to
						// 16 read below line up; they need at least 14 payload bytes.
						Data = new byte[number1];
						stream.Read(Data, 3, BlockSize);
						for(short i = 3; i != number1; ++i) Data[i] = Decrypt(Data[i], ref Base, Seed);
					}
					else {
						// A skipped record still advances Base by its size, wrapping modulo 256,
						// so later records keep decoding in step.
						stream.Seek(BlockSize, SeekOrigin.Current);
						Base += (byte)BlockSize;
					}
					if(Code == 0x1) {
						// A record must first match the outer type name by length and hash. It
						// then names a prefix length, for example 4; with name "a.png", a key
						// matches only if it is 10 characters long, has '.' at index 4, ends with
						// the name, and its 4-character prefix hashes to the stored value.
						int lengthOfNamePart = Data[15] | (Data[13] << 8);
						if(namePart_tv.Length == lengthOfNamePart) {
							byte method = Data[10];
							int keyOfNamePart = History(method, namePart_tv);
							int historyKey = Data[16] | (Data[8] << 8) | (Data[12] << 16) | (Data[14] << 24);
							if(keyOfNamePart == historyKey) {
								int lengthOfName2 = Data[3] | (Data[4] << 8);
								byte method2 = Data[6];
								int name2Key = Data[5] | (Data[7] << 8) | (Data[9] << 16) | (Data[11] << 24);

								foreach(string ThisKey in Keys)
									if(ThisKey.Length > lengthOfName2 && ThisKey[lengthOfName2] == '.' &&
										ThisKey.EndsWith(name, StringComparison.InvariantCulture))
									{
										string name2_tv = ThisKey.Substring(0, lengthOfName2);
										int keyOfName2 = History(method2, name2_tv);
										if(keyOfName2 == name2Key && ThisKey.Length == lengthOfName2 + name.Length + 1)
											return ThisKey;
									}
							}
						}
					}
				}
			}
			return null;
		}

		static internal Bitmap LoadBitmap(Type type, string name)
		{
			Stream stream = EmbeddedResourceLoader.OpenResourceStream(type.Module.Assembly, type, name);
			if(stream == null)
				return new Bitmap(type, name);
			// The stream is disposed after an independent copy of the bitmap is built.
			using(stream)
			using(Bitmap source = new Bitmap(stream))
				return new Bitmap(source);
		}		
		
        internal static string[] GetResourceNames(Assembly assembly)
        {
            var names = assembly.GetManifestResourceNames();
            return names;
        }        
	}
