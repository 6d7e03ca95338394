/*
 * Suffix units for showing large money amounts, with G as the base unit.
 */
using System;
namespace Hotfix
{
    [Serializable]
    public enum MoneyUnitType
    {
        None = -1,  //未显示过; 不是存档里的单位, G 仍是 0
        /// <summary>
        /// Members count up by one from G = 0, so K = 1, M = 2, T = 4 and Aa = 5.
        /// </summary>
        G,
        K,
        M,
        B,
        T,
        Aa,
        Ab,
        Ac,
        Ad,
        Ae,
        Af,
        Ag,
        Ah,
        Ai,
        Aj,
        Ak,
        Al,
        Am,
        An,
        Ao,
        Ap,
        Aq,
        Ar,
        As,
        At,
        Au,
        Av,
        Aw,
		Ax,
		Ay,
		Az,
		Bb,
		Bc,
		Bd,
		Be,
		Bf,
		Bg,
		Bh,
		Bi,
		Bj,
		Bk,
		Bl,
		Bm,
		Bn,
		Bo,
		Bp,
		Bq,
		Br,
		Bs,
		Bt,
		Bu,
		Bv,
		Bw,
		Bx,
		By,
		Bz,
        /// <summary>
        /// Max follows Bz and marks the end of the unit range.
        /// </summary>
        Max
    }
}
