/*
 * Provides a three-component vector of Float values, with arithmetic, dot and cross products,
 * length, normalization, interpolation and byte serialization. Every operation works component by
 * component through Float's operators, so results inherit Float's 20-bit fixed-point rounding and
 * its division fallbacks.
 */
using System;
using UnityEngine;

public struct Float3 {

	public Float x;
	public Float y;
	public Float z;

	/// <summary>
	/// Maps 0, 1 and 2 to x, y and z; any other index throws on both get and set.
	/// </summary>
	public Float this[int index] {
		get {
			switch (index) {
			case 0:
				return x;
			case 1:
				return y;
			case 2:
				return z;
			default:
				throw new System.Exception ("invalid index!");
			}
		}
		set {
			switch (index) {
			case 0:
				x = value;
				break;
			case 1:
				y = value;
				break;
			case 2:
				z = value;
				break;
			default:
				throw new System.Exception ("invalid index!");
			}
		}
	}

	/// <summary>
	/// The length is Float.Sqrt of the squared length, so it truncates to fixed-point precision.
	/// </summary>
	public Float magnitude { get { return Float.Sqrt (sqrMagnitude); } }
	public Float sqrMagnitude { get { return x * x + y * y + z * z; } }
	/// <summary>
	/// Computes one reciprocal and multiplies each component by it. For a zero vector the division
	/// returns its large fallback, and multiplying zero components by it leaves the zero vector.
	/// </summary>
	public Float3 normalized {
		get {
			var scale = Float.unit / magnitude;
			return New (x * scale, y * scale, z * scale);
		}
	}

	/// <summary>
	/// Serialize writes three eight-byte Floats, so one vector takes 24 bytes.
	/// </summary>
	static public int sizeInBytes {
		get {
			return Float.sizeInBytes * 3;
		}
	}


	public override string ToString () {
		return "x:" + x + ",y:" + y + ",z:" + z;
	}

	public static Float3 New (double x, double y, double z) {
		Float3 inst;
		inst.x = Float.New (x);
		inst.y = Float.New (y);
		inst.z = Float.New (z);
		return inst;
	}
	public static Float3 New (float x, float y, float z) {
		Float3 inst;
		inst.x = Float.New (x);
		inst.y = Float.New (y);
		inst.z = Float.New (z);
		return inst;
	}
	public static Float3 New (int x, int y, int z) {
		Float3 inst;
		inst.x = Float.New (x);
		inst.y = Float.New (y);
		inst.z = Float.New (z);
		return inst;
	}

	public static Float3 New (Float x, Float y, Float z) {
		Float3 inst;
		inst.x = x;
		inst.y = y;
		inst.z = z;
		return inst;
	}

	/// <summary>
	/// These static vectors are built through Float.New(int), so they depend on Float's static
	/// constructor having set the unit scale.
	/// </summary>
	static public Float3 one = New (1, 1, 1);
	static public Float3 up = New (0, 1, 0);
	static public Float3 right = New (1, 0, 0);
	static public Float3 forward = New (0, 0, 1);
	static public Float3 zero = New (0, 0, 0);
	static public Float3 left = New (-1, 0, 0);
	static public Float3 back = New (0, 0, -1);
	static public Float3 down = New (0, -1, 0);

	public static Float3 operator -(Float3 vec) {
		vec.x = -vec.x;
		vec.y = -vec.y;
		vec.z = -vec.z;
		return vec;
	}

	public static Float3 operator +(Float3 lhs, Float3 rhs) {
		return New (lhs.x + rhs.x, lhs.y + rhs.y, lhs.z + rhs.z);
	}
	public static Float3 operator -(Float3 lhs, Float3 rhs) {
		return New (lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);
	}
	public static Float3 operator *(Float3 lhs, Float rhs) {
		return New (lhs.x * rhs, lhs.y * rhs, lhs.z * rhs);
	}
	public static Float3 operator *(Float lhs, Float3 rhs) {
		return New (lhs * rhs.x, lhs * rhs.y, lhs * rhs.z);
	}
	/// <summary>
	/// Uses one Float division and three multiplications; a zero divisor scales by Float's 999999
	/// fallback.
	/// </summary>
	public static Float3 operator /(Float3 lhs, Float rhs) {
		var __invValue = Float.unit / rhs;
		return New (lhs.x * __invValue, lhs.y * __invValue, lhs.z * __invValue);
	}


	public static bool operator ==(Float3 lhs, Float3 rhs) {
		return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
	}
	public static bool operator !=(Float3 lhs, Float3 rhs) {
		return !(lhs == rhs);
	}

	public static Float3 Cross (Float3 lhs, Float3 rhs) {
		return New (
			lhs.y * rhs.z - lhs.z * rhs.y,
			lhs.z * rhs.x - lhs.x * rhs.z,
			lhs.x * rhs.y - lhs.y * rhs.x
		);
	}
	/// <summary>
	/// Returns Dot(vec, dir)*dir, which is the projection onto dir only when dir has unit length;
	/// otherwise the result is scaled by dir's squared length.
	/// </summary>
	public static Float3 Project (Float3 vec, Float3 dir) {
		return Dot (vec, dir) * dir;
	}
	public static Float Distance (Float3 src, Float3 dst) {
		return (dst - src).magnitude;
	}
	public static Float Dot (Float3 lhs, Float3 rhs) {
		return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
	}
	/// <summary>
	/// Each component goes through Float.Lerp, so t below 0 returns from and t above 1
	/// extrapolates.
	/// </summary>
	public static Float3 Lerp (Float3 from, Float3 to, Float t) {
		Float3 ret;
		ret.x = Float.Lerp (from.x, to.x, t);
		ret.y = Float.Lerp (from.y, to.y, t);
		ret.z = Float.Lerp (from.z, to.z, t);
		return ret;
	}
	public static Float3 Max (Float3 lhs, Float3 rhs) {
		return New (
			(lhs.x > rhs.x) ? lhs.x : rhs.x,
			(lhs.y > rhs.y) ? lhs.y : rhs.y,
			(lhs.z > rhs.z) ? lhs.z : rhs.z
		);
	}
	public static Float3 Min (Float3 lhs, Float3 rhs) {
		return New (
			(lhs.x < rhs.x) ? lhs.x : rhs.x,
			(lhs.y < rhs.y) ? lhs.y : rhs.y,
			(lhs.z < rhs.z) ? lhs.z : rhs.z
		);
	}

	public static Float Magnitude (Float3 vec) {
		return vec.magnitude;
	}
	public static Float SqrMagnitude (Float3 vec) {
		return vec.sqrMagnitude;
	}
	public static Float3 Normalize (Float3 vec) {
		return vec.normalized;
	}


	/// <summary>
	/// Writes x, y and z in that order, each as eight little-endian bytes, advancing offset by 24
	/// in total.
	/// </summary>
	public static void Serialize (Float3 vec, byte[] buf, ref int offset) {
		Float.Serialize (vec.x, buf, ref offset);
		Float.Serialize (vec.y, buf, ref offset);
		Float.Serialize (vec.z, buf, ref offset);
	}
	public static Float3 Deserialize (byte[] buf, ref int offset) {
		Float3 vec;
		vec.x = Float.Deserialize (buf, ref offset);
		vec.y = Float.Deserialize (buf, ref offset);
		vec.z = Float.Deserialize (buf, ref offset);
		return vec;
	}

	/// <summary>
	/// other must be a boxed Float3, because the unboxing cast throws for any other type or for
	/// null.
	/// </summary>
	public override bool Equals (object other) {
		Float3 o = (Float3)other;
		return this == o;
	}
	/// <summary>
	/// Sums the raw component values, so equal vectors hash alike and permuted components share a
	/// hash.
	/// </summary>
	public override int GetHashCode () {
		return (x.internal_value + y.internal_value + z.internal_value).GetHashCode ();
	}
}
