/*
 * Holds an additive modifier, a ratio in ten-thousandths and a multiplicative modifier, which
 * combine by + and apply to a value as (val + Plus) × (1 + Ratio/10000) × Multiply. Tag is carried
 * along but takes no part in the math.
 */
using System;
using System.Linq;

public struct DeltaData
{
    public int Plus, Ratio;
    public float Multiply;
    public int Tag;

    public static DeltaData Empty
    {
        get
        {
            // Multiply 1 makes this neutral, whereas default(DeltaData) has Multiply 0 and zeroes
            // any value it is applied to.
            return new DeltaData(0, 0, 1);
        }
    }

    public DeltaData(int valPlus, int valRatio, float valMultiply = 1f)
    {
        Plus = valPlus;
        Ratio = valRatio;
        Multiply = valMultiply;
        Tag = 0;
    }

    public bool HasVal()
    {
        return Plus != 0 || Ratio != 0 || Multiply != 1;
    }

    public void PlusNew(int val)
    {
        Plus += val;
    }

    public void RatioNew(int val)
    {
        Ratio += val;
    }

    public void MultiplyNew(float val)
    {
        Multiply *= val;
    }

    public int ApplyToVal_Int(float val, bool abovezero = true)
    {
        // Math.Round rounds halves to even, so 2.5 gives 2.
        return (int)Math.Round(ApplyToVal(val, abovezero));
    }

    public float ApplyToVal(float val, bool abovezero = true)
    {
        // For example, val 100, Plus 20, Ratio 500 and Multiply 1 give 120 × 10500 / 10000 = 126.
        // Negative results clamp to 0 unless abovezero is false.
        var result = (val + Plus) * (Ratio + 10000) / 10000f * Multiply;
        return abovezero ? Math.Max(result, 0) : result;
    }

    #region 重载运算符
    public override bool Equals(object obj)
    {
        if (!(obj is DeltaData))
            return false;

        DeltaData eq = (DeltaData)obj;

        return Plus == eq.Plus && Ratio == eq.Ratio && Multiply == eq.Multiply;
    }

    public override int GetHashCode()
    {
        var hashCode = -1402712254;
        hashCode = hashCode * -1521134295 + Plus.GetHashCode();
        hashCode = hashCode * -1521134295 + Ratio.GetHashCode();
        hashCode = hashCode * -1521134295 + Multiply.GetHashCode();
        hashCode = hashCode * -1521134295 + Tag.GetHashCode();
        return hashCode;
    }

    public static DeltaData operator +(DeltaData ls, DeltaData lr)
    {
        DeltaData result = new DeltaData();
        result.Plus = ls.Plus + lr.Plus;
        result.Ratio = ls.Ratio + lr.Ratio;
        result.Multiply = ls.Multiply * lr.Multiply;
        // A positive Tag on the right wins over the left's; otherwise Tag stays 0.
        if (ls.Tag > 0)
            result.Tag = ls.Tag;
        if (lr.Tag > 0)
            result.Tag = lr.Tag;

        return result;
    }
    #endregion
}
