// Stand-in for the maker's serialization library (OptimizedSerialization): binary read/write of values.
using System;
using System.IO;

namespace OptimizedSerialization
{
	public interface IOptzSerializable
	{
		IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion);
		void WriteBinary(BinaryWriter aOutput);
	}

	public static class OptzSerializer<T>
	{
		public static void Read(BinaryReader aInput, out T aValue)
		{
			object lValue;
			if (typeof(T) == typeof(bool)) lValue = aInput.ReadBoolean();
			else if (typeof(T) == typeof(long)) lValue = aInput.ReadInt64();
			else if (typeof(T) == typeof(int)) lValue = aInput.ReadInt32();
			else if (typeof(T) == typeof(float)) lValue = aInput.ReadSingle();
			else if (typeof(T) == typeof(string)) lValue = aInput.ReadString();
			else throw new NotSupportedException("OptzSerializer: " + typeof(T));
			aValue = (T)lValue;
		}

		public static void Write(BinaryWriter aOutput, T aValue)
		{
			object lValue = aValue;
			if (lValue is bool) aOutput.Write((bool)lValue);
			else if (lValue is long) aOutput.Write((long)lValue);
			else if (lValue is int) aOutput.Write((int)lValue);
			else if (lValue is float) aOutput.Write((float)lValue);
			else if (lValue is string) aOutput.Write((string)lValue);
			else throw new NotSupportedException("OptzSerializer: " + typeof(T));
		}
	}
}
