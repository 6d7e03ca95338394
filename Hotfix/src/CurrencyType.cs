/*
 * Currency kinds, money and diamonds; Max equals their count, two.
 */
namespace Hotfix
{
    /// <summary>
    /// 货币类型
    /// </summary>
    public enum CurrencyType
    {
        Money = 0,
        Diamond = 1,
        Max = 2      
    }
}
