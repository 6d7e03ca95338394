/*
 * Formats a number compactly: below 1000 it prints a rounded whole number. Above that, it divides
 * by 1000 per step and appends the matching GoldUnit suffix with two decimals, stopping at ZZ.
 */
using UnityEngine;

public class GoldNumTool
{
    public enum GoldUnit
    {
        K, M, B, T, AA, BB, CC, DD, EE, FF, GG, HH, II, JJ, KK, LL, MM, NN, OO, PP, QQ, RR, SS, TT, UU, VV, WW, XX, YY, ZZ,
    }

    public static string NumUnit(double num)
    {
        double value = num;

        if (value < 1000)
        {
            return num.ToString("0");
        }
  
        int index = 0;

        // Example: 1500 skips the loop and gives 1.50K; 2,500,000 passes once, leaving 2500 at
        // index 1, which gives 2.50M.
        while ((value / 1000 / 1000.0f) >= 1)
        {
            if (index >= (int)GoldUnit.ZZ)
            {
                break;
            }

            value /= 1000;
            index += 1;
        }

        return (value/1000.0f).ToString("0.00") + ((GoldUnit)index).ToString();
    }
}
