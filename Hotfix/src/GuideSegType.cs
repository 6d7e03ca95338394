/*
 * Tutorial segment kinds; 3–5 and 8–9 have no named member, and Max is 10.
 */
namespace Hotfix
{
    /// <summary>
    /// 新手引导類別
    /// </summary>
    public enum GuideSegType
    {
        Normal0 = 0,
        AdvertI = 1,
        AdvertII = 2,


        FirstBuilding = 6,      //第一座建筑
        FirstMap = 7,           //开启猪猪村地图

        Max = 10,  
    }
}
