using System;
namespace Hotfix
{
    /// <summary>
    /// 功德ID
    /// </summary>
    [Serializable]
    public enum BuffType
    {
        /// <summary>
        /// The values start at 1, so a zero BuffType is not a valid buff.
        /// </summary>
        Efficiency = 1,         //累及
        Touziren = 2,           //成本&乘客和汽車
        Passenger = 3,          //乘客和汽車
        Money = 4,              //資金總和
    }
}
