/*
 * Implements a signed fixed-point number held in one 64-bit long with 20 fraction bits, so a value
 * is stored as its real value times 2^20 (1048576). The static constructor first derives the bit
 * masks and the unit from the bit count, then builds most named constants and both lookup tables
 * through New(high, low, pos), which needs those masks already set. Arithmetic works on the raw
 * longs with integer operations, and float, double and int operands are converted with New first.
 * Trig functions take degrees; the series functions sum a given number of terms, Atan and Exp also
 * read lookup tables, and Serialize/Deserialize move the raw long as eight little-endian bytes.
 */
using System;
using UnityEngine;

public struct Float {

	/// <summary>
	/// Count of fraction bits; every scale factor, mask and shift in the type is derived from it.
	/// </summary>
	static int __fixed_low_precise = 20;

	static long __fixed_unit_number = 0;
	static long __fixed_zero_number = 0;
	static long __fixed_high_mask = 0;
	static long __fixed_low_mask = 1;

	static long __fixed_angle_360 = 0;
	static long __fixed_angle_180 = 0;
	static long __fixed_angle_90 = 0;
	/// <summary>
	/// Order matters: the masks and __fixed_unit_number must be computed before the first New call
	/// below, because New(high, low, pos) shifts by the precision and fills bits below the unit.
	/// </summary>
	static Float () {
		__fixed_low_mask = 1;
		long __bit_factor = 1;
		// ORs in bits 1..19 on top of bit 0, giving a low mask of 2^20 - 1 (0xFFFFF) that selects
		// the fractional part.
		for (int k = 1; k < __fixed_low_precise; ++k) {
			__fixed_low_mask |= (__bit_factor <<= 1);
		}
		__fixed_high_mask = ~__fixed_low_mask;
		__fixed_unit_number = 1 << __fixed_low_precise;
		__fixed_zero_number = 0;

		// Angle limits are kept as raw values so ClipAngle and the trig shortcuts can compare
		// __value directly.
		__fixed_angle_360 = 360 * __fixed_unit_number;
		__fixed_angle_180 = 180 * __fixed_unit_number;
		__fixed_angle_90 = 90 * __fixed_unit_number;

		// Each constant is built from decimal digits: New(a, b, pos) gives a plus b divided by
		// 10^pos, or by the smallest power of ten above b when pos is 0. For example, New(0, 1, 3)
		// gives 1/1000.
		__EPSILON = New (0, 1, 3);
		__E = New (2, 7182818, 0);
		__LOG_E_10 = New (2, 3025851, 0);
		__PI = New (3, 1415926, 0);
		__Half_PI = New (1, 5707963, 0);
		__Two_PI = New (6, 2831853, 0);
		__Inv_Two_Pi = New (0, 1591550, 0);
		__SQUARD_PI = New (9, 8696044, 0);

		__DEGS_PER_RAD = New (57, 2957796, 0);
		__RADS_PER_DEG = New (0, 1745329, 8);
		__FAST_SIN_MAGIC_NUMER = New (0, 255, 0);
		__FAST_SIN_MAGIC_B = New (1, 2732395, 0);
		__FAST_SIN_MAGIC_C = -New (0, 4052847, 0);

		zero.__value = __fixed_zero_number;
		unit.__value = __fixed_unit_number;
		// minimum is set to -long.MaxValue rather than long.MinValue, so negating minimum still
		// gives maximum.
		maximum.__value = long.MaxValue;
		minimum.__value = -maximum.__value;
		
		inverse_1_2 = New (0, 5, 0);
		inverse_1_3 = New (0, 3333333, 0);
		inverse_1_4 = New (0, 25, 0);
		inverse_1_5 = New (0, 2, 0);
		inverse_1_6 = New (0, 1666667, 0);
		inverse_1_7 = New (0, 1428571, 0);
		inverse_1_8 = New (0, 125, 0);
		inverse_1_9 = New (0, 1111111, 0);

		DECIMAL_DOT_1 = New (0, 1, 0);
		DECIMAL_DOT_2 = New (0, 1, 2);
		DECIMAL_DOT_3 = New (0, 1, 3);
		DECIMAL_DOT_4 = New (0, 1, 4);

		// Index i holds atan(i + 1) for i = 0..9, and index 10 holds atan(100); Atan interpolates
		// between neighbouring entries.
		__AtanTable = new Float [] {
			New (0, 7853982, 0),	//atan(1)
			New (1, 1071487, 0),	//atan(2)
			New (1, 2490458, 0),	//atan(3)
			New (1, 3258177, 0),	//atan(4)
			New (1, 3734008, 0),	//atan(5)
			New (1, 4056476, 0),	//atan(6)
			New (1, 4288993, 0),	//atan(7)
			New (1, 4464413, 0),	//atan(8)
			New (1, 4601391, 0),	//atan(9)
			New (1, 4711277, 0),	//atan(10)
			New (1, 5607967, 0),	//atan(100)
		};

		// Index i holds e^(i + 1), and entry 0 reuses __E, so this table must be built after __E
		// is assigned above.
		__ExpTable = new Float [] {
			__E,
			New (7, 3890561, 0),		//_e^2
			New (20, 855369, 7),		//_e^3
			New (54, 5981500, 0),		//_e^4
			New (148, 4131591, 0),		//_e^5
			New (403, 4287935, 0),		//_e^6
			New (1096, 6331584, 0),		//_e^7
			New (2980, 9579870, 0),		//_e^8
			New (8103, 839276, 7),		//_e^9
			New (22026, 4657948, 0),	//_e^10
		};
	}

	/// <summary>
	/// Raw fixed-point value: the real value times 2^20, in two's complement for negatives.
	/// </summary>
	long __value;

	public float flt_value {
		set {
			__value = Float2Fixed (value);
		}
		get {
			return Fixed2Float (__value);
		}
	}
	public double db_value {
		set {
			__value = Double2Fixed (value);
		}
		get {
			return Fixed2Double (__value);
		}
	}

	/// <summary>
	/// Long division truncates toward zero, so -1.5 reads as -1 here, while Floor gives -2.
	/// </summary>
	public int int_value {
		get {
			return (int)(__value / __fixed_unit_number);
		}
		set {
			__value = value * __fixed_unit_number;
		}
	}

	/// <summary>
	/// Exposes the raw scaled long without conversion; Float3 hashes with it.
	/// </summary>
	public long internal_value {
		get {
			return __value;
		}
		set {
			__value = value;
		}
	}


	/// <summary>
	/// Conversion multiplies by 2^20 and casts, truncating toward zero; for example, 0.3f becomes
	/// raw 314572.
	/// </summary>
	public static Float New (float value) {
		Float inst;
		inst.__value = Float2Fixed (value);
		return inst;
	}
	public static Float New (double value) {
		Float inst;
		inst.__value = Double2Fixed (value);
		return inst;
	}

	public static Float New (long value) {
		Float inst;
		inst.__value = value;
		return inst;
	}

	/// <summary>
	/// Construct a float presents a integer,eg: Float.New(10) = 10.0f
	/// </summary>
	/// <param name="high">for high bits</param>
	public static Float New (int high) {
		// The integer is widened to long before the shift, so values beyond the int range after
		// scaling do not overflow.
		Float inst;
		inst.__value = high;
		inst.__value = inst.__value << __fixed_low_precise;
		return inst;
	}

	/// <summary>
	/// Construct a Float value. eg, Float.New("-132.00034D"), Float.New("-132.00034F")
	/// </summary>
	/// <param name="desc">Description.</param>
	public static Float New (string desc) {
		// Accepts digits, one '.', '-' and the suffix letters D/F in either case; a '-' anywhere
		// makes the result negative, and any other character throws.
		if (string.IsNullOrEmpty (desc)) {
			return zero;
		}
		long high = 0;
		long low = 0;
		bool _dot = false;
		bool _neg = false;
		long base_val = __fixed_unit_number;
		for (int k = 0; k < desc.Length; ++k) {
			switch (desc [k]) {
			case 'D':
			case 'F':
			case 'd':
			case 'f':
				continue;
			case '-':
				_neg = true;
				continue;
			case '.':
				_dot = true;
				continue;
			}
			if (desc [k] < '0' || desc [k] > '9') {
				throw new System.Exception (
					string.Format ("Float construction exception! {0} is not a float!", desc)
				);
			}
			// Integer digits accumulate already scaled: high = high*10 + digit*2^20.
			if (!_dot) {
				high = high * 10;
				high += __fixed_unit_number * (desc [k] - '0');
			} else {
				// Each fractional digit is weighted by 2^20 divided by ten once more; the
				// divisions go 104857, 10485, 1048, 104, 10, 1, so from the seventh fractional
				// digit on base_val is 0 and the digits add nothing.
				if (base_val != 0) {
					base_val /= 10;
					low += base_val * (desc [k] - '0');
				}
			}
		}

		Float a = zero;
		a.__value = high + low;
		if (_neg) {
			a.__value = -a.__value;
		}
		return a;
	}

	/// <summary>
	/// this function will increase the deceimal precise be default,so Float.New(0,1,3) return 0.001f
	/// </summary>
	/// however, you can change this action by give the third paramter.by  default of this function with 
	/// third param , it invoke Float.New(0,1,0) will return 0.1f;
	/// <param name="high">for high bits</param>
	/// <param name="low">for low bits</param>
	public static Float New (int high, int low, int __decimal_unit_pos = 0) {
		// The fraction is low divided by a power of ten; with pos 0 the divisor is the smallest
		// power of ten above low, so New(0, 25, 0) means 25/100 and New(0, 5, 0) means 5/10.
		Float inst;
		inst.__value = high;
		inst.__value = inst.__value << __fixed_low_precise;
		if (low == 0) {
			return inst;
		}
		int __low_mask = 1;
		for (int _pos = 0; _pos < __decimal_unit_pos; ++_pos) {
			__low_mask *= 10;
		}
		if (__low_mask == 1) {
			__low_mask = 1;
			while (__low_mask <= low) {
				__low_mask *= 10;
			}
		}
		// The fraction is emitted as binary digits from 2^19 downward: low is doubled each step,
		// and when it exceeds the divisor that bit is set and the divisor subtracted. The loop
		// ends when the bits run out or the doubling stops being positive.
		long __calc_bit = __fixed_unit_number;
		while ((__calc_bit >>= 1) > 0 && (low <<= 1) > 0) {
			if (low > __low_mask) {
				inst.__value |= __calc_bit;
				low -= __low_mask;
			}
		}
		return inst;
	}

	/// <summary>
	/// Mixed-type operators convert the plain operand with New and then use the Float-Float
	/// operator.
	/// </summary>
	public static Float operator -(Float lhs, float rhs) {
		return lhs - Float.New (rhs);
	}
	public static Float operator +(Float lhs, float rhs) {
		return lhs + Float.New (rhs);
	}
	public static Float operator *(Float lhs, float rhs) {
		return lhs * Float.New (rhs);
	}
	public static Float operator /(Float lhs, float rhs) {
		return lhs / Float.New (rhs);
	}
	public static Float operator %(Float lhs, float rhs) {
		return lhs % Float.New (rhs);
	}
	public static Float operator +(float lhs, Float rhs) {
		return Float.New (lhs) + rhs;
	}
	public static Float operator -(float lhs, Float rhs) {
		return Float.New (lhs) - rhs;
	}
	public static Float operator *(float lhs, Float rhs) {
		return Float.New (lhs) * rhs;
	}
	public static Float operator /(float lhs, Float rhs) {
		return Float.New (lhs) / rhs;
	}
	public static Float operator %(float lhs, Float rhs) {
		return Float.New (lhs) % rhs;
	}

	public static Float operator -(Float lhs, double rhs) {
		return lhs - Float.New (rhs);
	}
	public static Float operator +(Float lhs, double rhs) {
		return lhs + Float.New (rhs);
	}
	public static Float operator *(Float lhs, double rhs) {
		return lhs * Float.New (rhs);
	}
	public static Float operator /(Float lhs, double rhs) {
		return lhs / Float.New (rhs);
	}
	public static Float operator %(Float lhs, double rhs) {
		return lhs % Float.New (rhs);
	}
	public static Float operator +(double lhs, Float rhs) {
		return Float.New (lhs) + rhs;
	}
	public static Float operator -(double lhs, Float rhs) {
		return Float.New (lhs) - rhs;
	}
	public static Float operator *(double lhs, Float rhs) {
		return Float.New (lhs) * rhs;
	}
	public static Float operator /(double lhs, Float rhs) {
		return Float.New (lhs) / rhs;
	}
	public static Float operator %(double lhs, Float rhs) {
		return Float.New (lhs) % rhs;
	}


	public static Float operator -(Float lhs, int rhs) {
		return lhs - Float.New (rhs);
	}
	public static Float operator +(Float lhs, int rhs) {
		return lhs + Float.New (rhs);
	}
	public static Float operator *(Float lhs, int rhs) {
		return lhs * Float.New (rhs);
	}
	public static Float operator /(Float lhs, int rhs) {
		return lhs / Float.New (rhs);
	}
	public static Float operator %(Float lhs, int rhs) {
		return lhs % Float.New (rhs);
	}
	public static Float operator +(int lhs, Float rhs) {
		return Float.New (lhs) + rhs;
	}
	public static Float operator -(int lhs, Float rhs) {
		return Float.New (lhs) - rhs;
	}
	public static Float operator *(int lhs, Float rhs) {
		return Float.New (lhs) * rhs;
	}
	public static Float operator /(int lhs, Float rhs) {
		return Float.New (lhs) / rhs;
	}
	public static Float operator %(int lhs, Float rhs) {
		return Float.New (lhs) % rhs;
	}


	/// <summary>
	/// Two's-complement negation of the raw value; this is the same as -__value.
	/// </summary>
	public static Float operator -(Float val) {
		val.__value = ~val.__value + 1;
		return val;
	}
	public static Float operator +(Float lhs, Float rhs) {
		Float f;
		f.__value = lhs.__value + rhs.__value;
		return f;
	}
	public static Float operator -(Float lhs, Float rhs) {
		Float f;
		f.__value = lhs.__value - rhs.__value;
		return f;
	}
	/// <summary>
	/// Each operand is split into an integer part (arithmetic shift) and a non-negative 20-bit
	/// fraction. The product (h1*2^20 + l1)(h2*2^20 + l2)/2^20 expands to h1*h2*2^20 + h1*l2 +
	/// l1*h2 + l1*l2/2^20, so no full 128-bit product is needed. The split also holds for negatives
	/// because the shift floors.
	/// </summary>
	public static Float operator *(Float lhs, Float rhs) {
		Float f;
		long val1 = lhs.__value & __fixed_low_mask;
		long val2 = rhs.__value & __fixed_low_mask;
		long val3 = lhs.__value >> __fixed_low_precise;
		long val4 = rhs.__value >> __fixed_low_precise;
		long val = val1 * val4 + val2 * val3 +
			   ((val1 * val2) >> __fixed_low_precise) +
			   ((val3 * val4) << __fixed_low_precise);
		f.__value = val;
		return f;
	}
	/// <summary>
	/// A zero divisor returns 999999 whatever the signs; a zero dividend returns zero before any
	/// work.
	/// </summary>
	public static Float operator /(Float lhs, Float rhs) {
		if (rhs.__value == 0) {
			return unit * 999999;
		}
		if (lhs.__value == 0) {
			return zero;
		}
		Float f;
		// Works on magnitudes; the sign is restored at the end from the two sign bits.
		long val1 = (lhs.__value > 0) ? lhs.__value : (~lhs.__value + 1);
		long val2 = (rhs.__value > 0) ? rhs.__value : (~rhs.__value + 1);
		// The integer quotient is placed in the high bits, and the loop below fills the fraction
		// bits from the remainder.
		f.__value = val1 / val2 * __fixed_unit_number;
		long div = val2;
		long rems = val1 % val2;
		int ii = 0;
		// Binary long division on the remainder: ii counts total doublings, so each time rems
		// reaches the divisor, bit (unit >> ii) is set. For example, 1/4 doubles the remainder
		// twice and sets 2^18, which is 0.25. The loop stops once more than 20 doublings are
		// needed.
		while (rems > 0) {
			while (rems < div) {
				if (ii > __fixed_low_precise) {
					break;
				}
				rems <<= 1;
				++ii;
			}
			if (ii > __fixed_low_precise) {
				break;
			}
			f.__value |= (__fixed_unit_number >> ii);
			rems %= div;
		}
		// The result is negated when exactly one operand has its sign bit set.
		if (((lhs.__value & long.MinValue) ^ (rhs.__value & long.MinValue)) != 0) {
			f.__value = ~f.__value + 1;
		}
		return f;
	}
	/// <summary>
	/// Both operands share the same scale, so the raw remainder is the fixed-point remainder; it
	/// takes the dividend's sign, and a zero divisor throws as long % does.
	/// </summary>
	public static Float operator %(Float lhs, Float rhs) {
		Float f;
		f.__value = lhs.__value % rhs.__value;
		return f;
	}

	public static bool operator ==(Float lhs, Float rhs) {
		return lhs.__value == rhs.__value;
	}
	public static bool operator !=(Float lhs, Float rhs) {
		return lhs.__value != rhs.__value;
	}
	public static bool operator <(Float lhs, Float rhs) {
		return lhs.__value < rhs.__value;
	}
	/// <summary>
	/// The int is scaled to raw units as a long, so the comparison needs no Float conversion.
	/// </summary>
	public static bool operator <(Float lhs, int rhs) {
		return lhs.__value < rhs * __fixed_unit_number;
	}
	public static bool operator <=(Float lhs, int rhs) {
		return lhs.__value <= rhs * __fixed_unit_number;
	}
	public static bool operator <=(Float lhs, Float rhs) {
		return lhs.__value <= rhs.__value;
	}
	public static bool operator >(Float lhs, Float rhs) {
		return lhs.__value > rhs.__value;
	}
	public static bool operator >(Float lhs, int rhs) {
		return lhs.__value > rhs * __fixed_unit_number;
	}
	public static bool operator >=(Float lhs, Float rhs) {
		return lhs.__value >= rhs.__value;
	}
	public static bool operator >=(Float lhs, int rhs) {
		return lhs.__value >= rhs * __fixed_unit_number;
	}

	/// <summary>
	/// Non-positive input returns zero.
	/// </summary>
	public static Float Sqrt (Float f) {
		if (f.__value <= 0) {
			return zero;
		}
		long __v = f.__value;
		long __i = 0;
		if (__v < 0) {
			__v = ~__v + 1;
		}
		// Digit-by-digit integer square root of the raw value, starting from the highest power of
		// four not above it.
		long __b = 1;
		__b <<= 62;
		while (__b > __v) __b >>= 2;
		while (__b != 0) {
			if (__v >= __i + __b) {
				__v -= __i + __b;
				__i = (__i >> 1) + __b;
			} else {
				__i >>= 1;
			}
			__b >>= 2;
		}
		Float a;
		// The isqrt of a value scaled by 2^20 is scaled by 2^10, so it shifts left by 10 (division
		// binds before the shift). For example, 4.0 (raw 2^22) gives 2^11, then 2^21, which is
		// 2.0.
		a.__value = __i << __fixed_low_precise / 2;
		return a;
	}

	/// <summary>
	/// Splits n into an integer part read from __ExpTable and a fractional part summed by __ExpLow,
	/// and multiplies them.
	/// </summary>
	public static Float Exp (Float n, int times = 5) {
		if (n == unit) {
			return __E;
		}
		if (n == zero) {
			return unit;
		}
		// Inputs above 20 return the integer 9999999, and inputs below -20 return zero.
		if (n > New (20)) {
			return New (9999999);
		}
		bool _neg = false;
		if (n < 0) {
			n.__value = ~n.__value + 1;
			_neg = true;
		}
		if (_neg && n > New (20)) {
			return zero;
		}
		// Above 10, ten is taken off and e^10 kept as a factor. For example, 12.5 becomes 2.5 with
		// e^10, then index 1 adds e^2 and the series gives e^0.5.
		long integer = __fixed_unit_number * 10;
		Float __up = Float.unit;
		if (n.__value > integer) {
			n.__value -= integer;
			__up = __ExpTable [9];
		}


		// dval is the fractional part, and index is the integer part minus one; when the integer
		// part is 0, no table factor is applied.
		Float dval = n % Float.unit;
		int index = (int)((n - dval).__value / __fixed_unit_number);
		--index;
		if (index >= 0) {
			__up *= __ExpTable [index];
		}
		Float __down = Float.unit;
		if (dval.__value != __fixed_zero_number) {
			__down = __ExpLow (dval, times);
		}
		// Negative inputs were made positive above, so the reciprocal gives e^-|n|.
		if (_neg) {
			return 1 / (__down * __up);
		} else {
			return __up * __down;
		}
	}

	/// <summary>
	/// Sums the first `times` terms of the exponential series; fact carries n^k/k! from one term to
	/// the next.
	/// </summary>
	public static Float __ExpLow (Float n, int times) {
		Float fact = Float.unit;
		Float ret = Float.unit;
		for (var k = 1; k < times; ++k) {
			fact = fact / k * n;
			ret += fact;
		}
		return ret;
	}

	/// <summary>
	/// Returns the logarithm of y in base x, as ln(y)/ln(x).
	/// </summary>
	public static Float Log (Float x, Float y, int times = 30) {
		return LogE (y, times) / LogE (x, times);

	}
	public static Float Log10 (Float x, int times = 30) {
		return LogE (x, times) / __LOG_E_10;
	}

	/// <summary>
	/// Negative input returns -99999, and exactly 1 returns zero. Below 1 it uses the series around
	/// 1; above 1 it scales down by powers of ten first.
	/// </summary>
	public static Float LogE (Float x, int times = 30) {
		if (x < 0) {
			return New (-99999);
		}

		if (x == unit) {
			return zero;
		}
		if (x < 1) {
			return __LogELow (x, times);
		}
		return __LogEHigh (x);
	}

	/// <summary>
	/// Series for ln(1+u) with u = x - 1, summing k = 1..times-1. Each term is the previous times
	/// -(k-1)/k times u.
	/// </summary>
	public static Float __LogELow (Float x, int times = 30) {
		Float e1 = x - 1;
		Float ret = e1;
		for (var k = 2; k < times; ++k) {
			e1 = -e1 * (k - 1) / k * (x - 1);
			ret += e1;
		}

		return ret;
	}

	/// <summary>
	/// Divides by 10 until the value is at most 1, adding ln 10 for each division, then adds the
	/// series for the rest. For example, 50 becomes 0.5 with 2*ln10.
	/// </summary>
	public static Float __LogEHigh (Float x) {
		Float ret = zero;
		Float d;
		for (d = x; d > 1; d /= 10) {
			ret += __LOG_E_10;
		}
		if (d == zero) {
			return ret;
		}
		return ret + __LogELow (d, 30);
	}

	/// <summary>
	/// Computes x^y as exp(y * ln x), so it inherits LogE's handling of non-positive x.
	/// </summary>
	public static Float Pow (Float x, Float y) {
		return Exp (y * LogE (x, 30), 5);
	}

	public static Float DEGS_2_RADS (Float angles) {
		return angles * __RADS_PER_DEG;
	}

	public static Float RADS_2_DEGS (Float rads) {
		return rads * __DEGS_PER_RAD;
	}

	/// <summary>
	/// C# % keeps the dividend's sign, so val lies in (-360, 360) and is then folded into [-180,
	/// 180]. For example, 270 becomes -90 and -190 becomes 170.
	/// </summary>
	public static Float ClipAngle (Float angle) {
		long val = angle.__value % __fixed_angle_360;
		if (val > __fixed_angle_180) {
			val -= __fixed_angle_360;
		} else if (val < -__fixed_angle_180) {
			val += __fixed_angle_360;
		}
		angle.__value = val;
		return angle;
	}

	/// <summary>
	/// Multiples of 90 degrees return exact values. Other angles use a parabola in radians, B*x +
	/// C*x*|x|, refined once by blending with ret*|ret|.
	/// </summary>
	public static Float FastSin (Float angles, bool clip = true) {
		if (clip) {
			angles = ClipAngle (angles);
		}
		if (angles.__value == __fixed_angle_90) {
			return Float.unit;
		}
		if (angles.__value == -__fixed_angle_90) {
			return -Float.unit;
		}
		if (angles.__value == 0) {
			return Float.zero;
		}

		if (angles.__value == __fixed_angle_180) {
			return Float.zero;
		}
		if (angles.__value == -__fixed_angle_180) {
			return Float.zero;
		}
		Float rads = Float.__RADS_PER_DEG * angles;
		Float ret = Float.__FAST_SIN_MAGIC_B * rads + Float.__FAST_SIN_MAGIC_C * rads * Float.Abs (rads);
		ret = Float.__FAST_SIN_MAGIC_NUMER * (ret * Float.Abs (ret) - ret) + ret;
		return ret;
	}
	/// <summary>
	/// Uses cos(a) = sin(a + 90); the angle is clipped here, so FastSin skips its own clip.
	/// </summary>
	public static Float FastCos (Float angles) {
		angles = ClipAngle (angles + 90);
		return FastSin (angles, false);
	}
	public static Float FastTan (Float angles) {
		return FastSin (angles, true) / FastCos (angles);
	}
	/// <summary>
	/// Degrees are clipped to [-180, 180] and converted to radians, so x lies in [-pi, pi]; the
	/// exact cases skip the series.
	/// </summary>
	public static Float Sin (Float angles, int times = 5) {
		angles = ClipAngle (angles);
		if (angles.__value == __fixed_angle_90) {
			return Float.unit;
		}
		if (angles.__value == -__fixed_angle_90) {
			return -Float.unit;
		}
		if (angles.__value == 0) {
			return Float.zero;
		}

		if (angles.__value == __fixed_angle_180) {
			return Float.zero;
		}
		if (angles.__value == -__fixed_angle_180) {
			return Float.zero;
		}
		Float x = Float.__RADS_PER_DEG * angles;
		Float __squ = x * x;
		Float fact = x;
		Float result = x;

		// Each Taylor term is the previous term times -x^2/((2k+1)(2k)), with `times` terms in
		// total including x.
		for (var it = 1; it < times; ++it) {
			var _val = it * 2 + 1;
			fact = -fact / (_val * (_val - 1)) * __squ;
			result += fact;
		}
		return result;
	}
	/// <summary>
	/// Same structure as Sin, using cosine exact values and the cosine Taylor series; the divisor
	/// pair here is (2k)(2k-1).
	/// </summary>
	public static Float Cos (Float angles, int times = 5) {
		angles = ClipAngle (angles);
		if (angles.__value == __fixed_angle_90) {
			return Float.zero;
		}
		if (angles.__value == -__fixed_angle_90) {
			return Float.zero;
		}
		if (angles.__value == 0) {
			return Float.unit;
		}

		if (angles.__value == __fixed_angle_180) {
			return -Float.unit;
		}
		if (angles.__value == -__fixed_angle_180) {
			return -Float.unit;
		}
		Float x = Float.__RADS_PER_DEG * angles;
		Float __squ = x * x;
		Float fact = Float.unit;
		Float result = Float.unit;

		for (var it = 1; it < times; ++it) {
			var _val = it * 2;
			fact = -fact / (_val * (_val - 1)) * __squ;
			result += fact;
		}
		return result;
	}
	public static Float Tan (Float angles, int times = 5) {
		return Sin (angles, times) / Cos (angles, times);
	}

	/// <summary>
	/// Inputs at or beyond ±1 return ±pi/2.
	/// </summary>
	public static Float Asin (Float sval, int times = 5) {
		if (sval.__value >= __fixed_unit_number) {
			return __Half_PI;
		}
		if (sval.__value <= -__fixed_unit_number) {
			return -__Half_PI;
		}
		if (sval.__value == __fixed_zero_number) {
			return zero;
		}
		if (sval == zero) {
			return zero;
		}
		Float fact = sval;
		Float result = sval;
		// The ratio between terms is x^2*(2t-1)^2/(2t(2t+1)); the 1/2 carried in __v_sqv supplies
		// the 2 in the denominator, since the loop divides by t rather than 2t.
		Float __v_sqv = sval * sval * inverse_1_2;

		for (var t = 1; t < times; ++t) {
			var _val = 2 * t - 1;
			var _val2 = 2 * t + 1;
			fact = fact * __v_sqv * (_val * _val) / (_val2 * t);
			result += fact;
		}
		return result;
	}
	public static Float Acos (Float cval, int times = 5) {
		return __Half_PI - Asin (cval, times);
	}
	/// <summary>
	/// Magnitudes below 1 use the series. Larger values interpolate linearly in __AtanTable, and
	/// odd symmetry handles negatives.
	/// </summary>
	public static Float Atan (Float tval, int times = 5) {
		if (Float.Abs (tval) < 1) {
			return __Atan (tval, times);
		}
		bool isNagitive = false;
		if (tval < 0) {
			isNagitive = true;
			tval = -tval;
		}
		Float __res;
		// Above 100, the weight m/(1+m) with m = t - 100 moves the result from atan(100) toward
		// pi/2 without reaching it.
		if (tval.__value > __fixed_unit_number * 100) {
			Float m;
			m.__value = tval.__value - __fixed_unit_number * 100;
			Float r = m / (unit + m);
			__res = Lerp (__AtanTable [10], __Half_PI, r);
		} else if (tval.__value <= __fixed_unit_number * 10) {
			int val = (int)(tval.__value / __fixed_unit_number);
			int nVal = val - 1;
			__res = Float.Lerp (__AtanTable [nVal], __AtanTable [val], tval % Float.unit);
		} else {
			// Between 10 and 100, a single linear span runs from atan(10) to atan(100).
			Float m = (tval - 10) / 90;
			__res = Lerp (__AtanTable [9], __AtanTable [10], m);
		}
		if (isNagitive) {
			return -__res;
		} else {
			return __res;
		}
	}
	/// <summary>
	/// Series in x/(1+x^2): the first term is x/(1+x^2), and each next term is the previous times
	/// t/(2t+1) times 2x^2/(1+x^2).
	/// </summary>
	static Float __Atan (Float tval, int times = 5) {
		Float squ = tval * tval;
		Float fact = tval / (squ + 1);

		Float ratio = 2 * fact * tval;
		Float result = fact;

		for (var t = 1; t < times; ++t) {
			fact = fact / (2 * t + 1) * t * ratio;
			result += fact;
		}
		return result;
	}

	public static Float Abs (Float f) {
		if (f.__value < 0) {
			f.__value = ~f.__value + 1;
		}
		return f;
	}

	/// <summary>
	/// Clearing the fraction bits rounds toward negative infinity, because negatives are two's
	/// complement; for example, -1.5 becomes -2.
	/// </summary>
	public static Float Floor (Float f) {
		f.__value &= __fixed_high_mask;
		return f;
	}
	/// <summary>
	/// Adds one unit when any fraction bit is set; for example, -1.5 gives high -2, plus 1, so -1.
	/// </summary>
	public static Float Ceil (Float f) {
		long low_mask = __fixed_low_mask & f.__value;
		long high = __fixed_high_mask & f.__value;
		f.__value = (low_mask > 0) ? high + __fixed_unit_number : high;
		return f;
	}

	/// <summary>
	/// Negative inputs take the fraction of the magnitude and negate it, so -1.25 gives -0.25 and
	/// the result keeps the input's sign.
	/// </summary>
	public static Float Frac (Float f) {
		Float ret;
		if (f < 0) {
			ret.__value = ((~f.__value + 1) & __fixed_low_mask);
		} else {
			ret.__value = (f.__value & __fixed_low_mask);
		}
		if (f < 0) {
			return -ret;
		}
		return ret;
	}

	/// <summary>
	/// Negative t returns from, while t above 1 extrapolates past to. The exact 0 and 1 cases skip
	/// the multiplications.
	/// </summary>
	public static Float Lerp (Float from, Float to, Float t) {
		if (t < 0) {
			return from;
		}
		if (t.__value == __fixed_unit_number) {
			return to;
		}
		if (t.__value == 0) {
			return from;
		}
		return (unit - t) * from + t * to;
	}

	/// <summary>
	/// The upper bound comes first; if high is below low, the low check runs last and returns low.
	/// </summary>
	public static Float Clamp (Float f, Float high, Float low) {
		if (f.__value > high.__value) {
			f.__value = high.__value;
		}
		if (f.__value < low.__value) {
			f.__value = low.__value;
		}
		return f;
	}

	/// <summary>
	/// Ties return rhs, in Max and Min alike.
	/// </summary>
	public static Float Max (Float lhs, Float rhs) {
		return lhs > rhs ? lhs : rhs;
	}
	public static Float Min (Float lhs, Float rhs) {
		return lhs < rhs ? lhs : rhs;
	}

	/// <summary>
	/// Writes the raw long as eight little-endian bytes and advances offset by 8; buf must have
	/// room from offset.
	/// </summary>
	public static void Serialize (Float f, byte[] buf, ref int offset) {
		buf [offset++] = (byte)(f.__value);
		buf [offset++] = (byte)(f.__value >> 8);
		buf [offset++] = (byte)(f.__value >> 16);
		buf [offset++] = (byte)(f.__value >> 24);
		buf [offset++] = (byte)(f.__value >> 32);
		buf [offset++] = (byte)(f.__value >> 40);
		buf [offset++] = (byte)(f.__value >> 48);
		buf [offset++] = (byte)(f.__value >> 56);
	}
	/// <summary>
	/// Reads back the layout Serialize writes; each byte is widened to long before shifting so high
	/// bytes are not lost.
	/// </summary>
	public static Float Deserialize (byte[] buf, ref int offset) {
		Float f;
		f.__value = buf [offset++] |
			    ((long)(buf [offset++]) << 8) |
			    ((long)(buf [offset++]) << 16) |
			    ((long)(buf [offset++]) << 24) |
			    ((long)(buf [offset++])<< 32) |
			    ((long)(buf [offset++])<< 40) |
			    ((long)(buf [offset++])<< 48) |
			    ((long)(buf [offset++]) << 56);
		return f;
	}

	public static int sizeInBytes {
		get {
			return 8;
		}
	}

	/// <summary>
	/// other must be a boxed Float, because the unboxing cast throws for any other type or for
	/// null.
	/// </summary>
	public override bool Equals (object other) {
		Float o = (Float)other;
		return __value == o.__value;
	}
	public override int GetHashCode () {
		return __value.GetHashCode ();
	}

	/// <summary>
	/// Converts through float division, so the text shows only float precision.
	/// </summary>
	public override string ToString () {
		return string.Format ("{0}", (float)__value / (float)__fixed_unit_number);
	}

	static float Fixed2Float (long value) {
		return (float)(value) / (float)__fixed_unit_number;
	}
	/// <summary>
	/// The cast truncates toward zero, and out-of-range inputs follow C#'s float-to-long conversion
	/// rules.
	/// </summary>
	static long Float2Fixed (float value) {
		return (long)(value * __fixed_unit_number);
	}
	static double Fixed2Double (long value) {
		return (double)(value) / (double)__fixed_unit_number;
	}
	static long Double2Fixed (double value) {
		return (long)(value * __fixed_unit_number);
	}

	public static Float zero;
	public static Float unit;
	public static Float minimum;
	public static Float maximum;
	public static Float inverse_1_2;
	public static Float inverse_1_3;
	public static Float inverse_1_4;
	public static Float inverse_1_5;
	public static Float inverse_1_6;
	public static Float inverse_1_7;
	public static Float inverse_1_8;
	public static Float inverse_1_9;
	public static Float DECIMAL_DOT_1;
	public static Float DECIMAL_DOT_2;
	public static Float DECIMAL_DOT_3;
	public static Float DECIMAL_DOT_4;
	public static Float __EPSILON;
	public static Float __E;
	public static Float __LOG_E_10;

	public static Float __DEGS_PER_RAD;
	public static Float __RADS_PER_DEG;
	public static Float __FAST_SIN_MAGIC_NUMER;
	public static Float __FAST_SIN_MAGIC_B;
	public static Float __FAST_SIN_MAGIC_C;

	public static Float __PI;
	public static Float __SQUARD_PI;
	public static Float __Half_PI;
	public static Float __Two_PI;
	public static Float __Inv_Two_Pi;

	static Float[] __AtanTable;	//=> Atan(1),Atan(2)...Atan(10),Atan(100)
	static Float[] __ExpTable;	// E^1, E^2, E^3 ... E^10
}
