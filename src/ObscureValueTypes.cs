using System;

/// <summary>
/// Play Maker struct for handling int variables encrypted against Cheat Engine
/// </summary>
public struct ObscureInt {
	public const int cObfuscator = 187592762;
	public int ObscureValue;

	public ObscureInt(int actualValue) {
		// XOR with the same constant undoes itself, because (a ^ c) ^ c equals a; this is how the
		// Value getter recovers the number.
		ObscureValue = actualValue ^ cObfuscator;
	}

	public int Value {
		set {
			ObscureValue = value ^ cObfuscator;
		}
		get {
			return ObscureValue ^ cObfuscator;
		}
	}

	public static ObscureInt operator +(ObscureInt i1, int i2) {
		// The sum is computed on decoded values, so the result matches plain int addition,
		// overflow included.
		return new ObscureInt((i1.ObscureValue ^ ObscureInt.cObfuscator) + i2);
	}

	public static ObscureInt operator +(int i1, ObscureInt i2) {
		return new ObscureInt((i2.ObscureValue ^ ObscureInt.cObfuscator) + i1);
	}

	public static ObscureInt operator +(ObscureInt i1, ObscureInt i2) {
		return new ObscureInt((i1.ObscureValue ^ ObscureInt.cObfuscator) + (i2.ObscureValue ^ ObscureInt.cObfuscator));
	}

	public static ObscureInt operator -(ObscureInt i1, int i2) {
		return new ObscureInt((i1.ObscureValue ^ ObscureInt.cObfuscator) - i2);
	}

	public static ObscureInt operator -(int i1, ObscureInt i2) {
		return new ObscureInt(i1 - (i2.ObscureValue ^ ObscureInt.cObfuscator));
	}

	public static ObscureInt operator -(ObscureInt i1, ObscureInt i2) {
		return new ObscureInt((i1.ObscureValue ^ ObscureInt.cObfuscator) - (i2.ObscureValue ^ ObscureInt.cObfuscator));
	}

	public static ObscureInt operator *(ObscureInt i1, int i2) {
		return new ObscureInt((i1.ObscureValue ^ ObscureInt.cObfuscator) * i2);
	}

	public static ObscureInt operator *(int i1, ObscureInt i2) {
		return new ObscureInt(i1 * (i2.ObscureValue ^ ObscureInt.cObfuscator));
	}

	public static ObscureInt operator *(ObscureInt i1, ObscureInt i2) {
		return new ObscureInt((i1.ObscureValue ^ ObscureInt.cObfuscator) * (i2.ObscureValue ^ ObscureInt.cObfuscator));
	}

	public static ObscureInt operator ++(ObscureInt i) {
		// Going through Value and the constructor applies the increment to the real value rather
		// than to the stored pattern.
		return new ObscureInt(i.Value + 1);
	}

	public static ObscureInt operator --(ObscureInt i) {
		return new ObscureInt(i.Value - 1);
	}

	public static implicit operator int(ObscureInt i) {
		// Being implicit, this lets an ObscureInt stand wherever an int is expected.
		return i.ObscureValue ^ ObscureInt.cObfuscator;
	}

	public static explicit operator ObscureInt(int i) {
		return new ObscureInt() {
			ObscureValue = i
		};
	}
}

/// <summary>
/// Play Maker struct for handling float variables encrypted against Cheat Engine
/// </summary>
public struct ObscureFloat {
	public const int cObfuscator = 17284899;
	public int ObscureValue;

	public ObscureFloat(float actualValue) {
		ObscureValue = EncodeFloat(actualValue);
	}

	private static int EncodeFloat(float value) {
		byte[] bytes = BitConverter.GetBytes(value);
		// Assembles the float's bytes into an int with byte 0 lowest before the XOR. DecodeFloat
		// splits it back in the same order, so encoding then decoding returns the same bit pattern
		// on any host.
		int result = bytes[3];
		result = (result << 8) + bytes[2];
		result = (result << 8) + bytes[1];
		result = (result << 8) + bytes[0];
		return result ^ cObfuscator;
	}

	private static float DecodeFloat(int value) {
		int result = value ^ cObfuscator;
		byte[] bytes = {
			(byte) result,
			(byte) (result >> 8),
			(byte) (result >> 16),
			(byte) (result >> 24)
		};
		return BitConverter.ToSingle(bytes, 0);
	}

	public float Value {
		set {
			ObscureValue = EncodeFloat(value);
		}
		get {
			return DecodeFloat(ObscureValue);
		}
	}

	public static ObscureFloat operator +(ObscureFloat f1, float f2) {
		// Addition takes a float, but subtraction and multiplication take an int, which is widened
		// to float before the operation.
		return new ObscureFloat(DecodeFloat(f1.ObscureValue) + f2);
	}

	public static ObscureFloat operator +(float f1, ObscureFloat f2) {
		return new ObscureFloat(DecodeFloat(f2.ObscureValue) + f1);
	}

	public static ObscureFloat operator +(ObscureFloat f1, ObscureFloat f2) {
		return new ObscureFloat(DecodeFloat(f1.ObscureValue) + DecodeFloat(f2.ObscureValue));
	}

	public static ObscureFloat operator -(ObscureFloat f1, int f2) {
		return new ObscureFloat(DecodeFloat(f1.ObscureValue) - f2);
	}

	public static ObscureFloat operator -(int f1, ObscureFloat f2) {
		return new ObscureFloat(f1 - DecodeFloat(f2.ObscureValue));
	}

	public static ObscureFloat operator -(ObscureFloat f1, ObscureFloat f2) {
		return new ObscureFloat(DecodeFloat(f1.ObscureValue) - DecodeFloat(f2.ObscureValue));
	}

	public static ObscureFloat operator *(ObscureFloat f1, int f2) {
		return new ObscureFloat(DecodeFloat(f1.ObscureValue) * f2);
	}

	public static ObscureFloat operator *(int f1, ObscureFloat f2) {
		return new ObscureFloat(f1 * DecodeFloat(f2.ObscureValue));
	}

	public static ObscureFloat operator *(ObscureFloat f1, ObscureInt f2) {
		// Multiplies by f2's decoded int, converted to float.
		return new ObscureFloat(DecodeFloat(f1.ObscureValue) * f2.Value);
	}

	public static ObscureFloat operator ++(ObscureFloat f) {
		return new ObscureFloat(f.Value + 1.0f);
	}

	public static ObscureFloat operator --(ObscureFloat f) {
		return new ObscureFloat(f.Value - 1.0f);
	}

	public static implicit operator float(ObscureFloat f) {
		// Each read decodes afresh and allocates a small byte array.
		return DecodeFloat(f.ObscureValue);
	}

	public static explicit operator ObscureFloat(float f) {
		return new ObscureFloat() {
			ObscureValue = EncodeFloat(f)
		};
	}
}
