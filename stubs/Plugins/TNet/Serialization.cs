// Stand-in for the TNet networking plug-in's Serialization: writes the values of RFCs and remote creation
// calls into a packet and reads them back on the other side, field by field: null, primitives, strings,
// enums, arrays of these, and plain classes (the game's NetMessage* messages) by their fields.

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TNet
{
	/// <summary>
	/// Reads and writes tagged values.
	/// </summary>

	internal static class Serialization
	{
		private enum Tag : byte { Null, Bool, Byte, Int, UInt, Float, Double, Long, Short, UShort, Char, String, Enum, Array, Object }

		private const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		/// <summary>
		/// Write the values: their count, then each one.
		/// </summary>

		public static void WriteArray (BinaryWriter writer, object[] values)
		{
			int count = values != null ? values.Length : 0;
			writer.Write(count);
			for (int i = 0; i < count; ++i) WriteObject(writer, values[i]);
		}

		/// <summary>
		/// Read the values written by WriteArray.
		/// </summary>

		public static object[] ReadArray (BinaryReader reader)
		{
			object[] values = new object[reader.ReadInt32()];
			for (int i = 0; i < values.Length; ++i) values[i] = ReadObject(reader);
			return values;
		}

		/// <summary>
		/// Write one value: its tag, then its contents.
		/// </summary>

		public static void WriteObject (BinaryWriter writer, object value)
		{
			if (value == null) { writer.Write((byte)Tag.Null); return; }

			Type type = value.GetType();

			if (type.IsEnum)
			{
				writer.Write((byte)Tag.Enum);
				writer.Write(type.AssemblyQualifiedName);
				writer.Write(Convert.ToInt64(value));
			}
			else if (value is bool) { writer.Write((byte)Tag.Bool); writer.Write((bool)value); }
			else if (value is byte) { writer.Write((byte)Tag.Byte); writer.Write((byte)value); }
			else if (value is int) { writer.Write((byte)Tag.Int); writer.Write((int)value); }
			else if (value is uint) { writer.Write((byte)Tag.UInt); writer.Write((uint)value); }
			else if (value is float) { writer.Write((byte)Tag.Float); writer.Write((float)value); }
			else if (value is double) { writer.Write((byte)Tag.Double); writer.Write((double)value); }
			else if (value is long) { writer.Write((byte)Tag.Long); writer.Write((long)value); }
			else if (value is short) { writer.Write((byte)Tag.Short); writer.Write((short)value); }
			else if (value is ushort) { writer.Write((byte)Tag.UShort); writer.Write((ushort)value); }
			else if (value is char) { writer.Write((byte)Tag.Char); writer.Write((char)value); }
			else if (value is string) { writer.Write((byte)Tag.String); writer.Write((string)value); }
			else if (type.IsArray)
			{
				Array array = (Array)value;
				writer.Write((byte)Tag.Array);
				writer.Write(type.GetElementType().AssemblyQualifiedName);
				writer.Write(array.Length);
				foreach (object item in array) WriteObject(writer, item);
			}
			else if (type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				writer.Write((byte)Tag.Object);
				writer.Write(type.AssemblyQualifiedName);
				foreach (FieldInfo field in GetFields(type)) WriteObject(writer, field.GetValue(value));
			}
			else throw new ArgumentException("TNet cannot send a value of type " + type);
		}

		/// <summary>
		/// Read one value written by WriteObject. An object is made with its parameterless constructor, as
		/// the receiver's own code would make it, and then takes the sender's field values.
		/// </summary>

		public static object ReadObject (BinaryReader reader)
		{
			switch ((Tag)reader.ReadByte())
			{
				case Tag.Null: return null;
				case Tag.Bool: return reader.ReadBoolean();
				case Tag.Byte: return reader.ReadByte();
				case Tag.Int: return reader.ReadInt32();
				case Tag.UInt: return reader.ReadUInt32();
				case Tag.Float: return reader.ReadSingle();
				case Tag.Double: return reader.ReadDouble();
				case Tag.Long: return reader.ReadInt64();
				case Tag.Short: return reader.ReadInt16();
				case Tag.UShort: return reader.ReadUInt16();
				case Tag.Char: return reader.ReadChar();
				case Tag.String: return reader.ReadString();
				case Tag.Enum:
				{
					Type type = FindType(reader.ReadString());
					return Enum.ToObject(type, reader.ReadInt64());
				}
				case Tag.Array:
				{
					Type type = FindType(reader.ReadString());
					Array array = Array.CreateInstance(type, reader.ReadInt32());
					for (int i = 0; i < array.Length; ++i) array.SetValue(ReadObject(reader), i);
					return array;
				}
				case Tag.Object:
				{
					Type type = FindType(reader.ReadString());
					object value = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
						? Activator.CreateInstance(type, true)
						: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
					foreach (FieldInfo field in GetFields(type)) field.SetValue(value, ReadObject(reader));
					return value;
				}
			}
			throw new InvalidDataException("TNet: unknown value in a packet");
		}

		/// <summary>
		/// The fields sent for an object: its own and its base classes', all but static and [NonSerialized] ones.
		/// </summary>

		private static System.Collections.Generic.List<FieldInfo> GetFields (Type type)
		{
			System.Collections.Generic.List<FieldInfo> fields = new System.Collections.Generic.List<FieldInfo>();

			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo field in t.GetFields(kFields))
					if (!field.IsDefined(typeof(NonSerializedAttribute), false)) fields.Add(field);
			return fields;
		}

		private static Type FindType (string name)
		{
			Type type;
			if (!s_types.TryGetValue(name, out type))
			{
				type = Type.GetType(name, true);
				s_types[name] = type;
			}
			return type;
		}
	}
}
