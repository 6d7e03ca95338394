/*
 * Character kinds numbered from zero; Max equals their count, four.
 */
namespace Hotfix
{
    /// <summary>
    /// 角色类型
    /// </summary>
    public enum CharcterType
    {
        Bike = 0,
        Car = 1,
        Human = 2,
        Mam = 3,
        Max = 4      
    }
}
