/*
 * Converts between non-negative longs and base-36 strings, using digits 0-9 and then A-Z.
 */
using System;

namespace Swift
{
	public class Radix36Util
	{
		   private const string X36 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

           public static int ChangeDec(byte ch)
           {
               int ret = 0;
               // Letters of either case map to 10-35; any other byte is treated as a decimal digit
               // with no range check, so '#' gives -13.
               if (ch >= 'A' && ch <= 'Z')
               {
                   ret = ch - 'A' + 10;
               }
               else if (ch >= 'a' && ch <= 'z')
               {
                   ret = ch - 'a' + 10;
               }
               else
               {
                   ret = ch - '0';
               }
               return ret;
           }

		   public static string ConvertTo36(long val)
		   {
		   		string named = "";
		   		// Remainders are prepended from the least significant digit: 1295 gives "ZZ", 36
		   		// gives "10", 0 gives "0", and a negative value skips both steps and gives "".
		   		for(; val >= 36; val /= 36)
		   		{
		   			named = X36[(int)(val % 36)] + named;		
		   		}

		   		if(val >= 0)
		   		{
		   			named = X36[(int)val] + named;
		   		}
		   		return named;
		   }
		
		   public static long ConvertTo10(string ThirtySixStr)
		   {
		   	long factor = 0;
		   	
		   	// Only uppercase letters and digits are accepted, and lowercase throws; "ZZ" gives
		   	// 35×36+35 = 1295, and an empty string gives 0.
		   	foreach (char c in ThirtySixStr)
		   	{
		   		int t;
		   		if (c >= 'A' && c <= 'Z')
		   		{
		   			t = c - 'A' + 10;
		   		}
		   		else if (c >= '0' && c <= '9')
		   		{
		   			t = c - '0';
		   		}
		   		else
		   		{
		   			throw new Exception(string.Format("存在不合法字符:{0}",c));
		   		}
		   		
		   		factor = factor * 36 + t;
		   	}
		   	
		   	return factor;
		   }
        
	}
}
