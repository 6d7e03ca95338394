namespace Hotfix
{
    public enum RegionType
    {
        Other = 0,
        Parking = 1,
        Checkin = 2,

        Fishing = 3,        //釣魚
        Barbecue = 4,       //烧烤
        Drink = 5,          //喝茶
        Picking = 6,        //采摘
        Spring = 7,         //温泉
        Archery = 8,        //射箭
        Skiing = 9,         //滑雪
        Motor = 10,         //摩托车

        Region_11 = 11,     //其他11
        Region_12 = 12,     //其他12
        Region_13 = 13,     //其他13
        Region_14 = 14,     //其他14

        /// <summary>
        /// Sign is set to 100 so that it lies outside the ordinary region range.
        /// </summary>
        Sign = 100,//临时使用

        /// <summary>
        /// Max equals Region_14, the last ordinary region, so it does not include Sign.
        /// </summary>
        Max = 14,
    }
}
