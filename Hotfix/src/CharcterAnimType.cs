namespace Hotfix
{
    /// <summary>
    /// 角色动作
    /// </summary>
    public enum CharcterAnimType
    {
        Null = 0,
        Walk = 1,
        Idle = 2,
        Spin = 3,
        Bike = 4,

        Strew = 5,      //播種

        /// <summary>
        /// Animations are grouped in blocks of ten, with one block for each activity.
        /// </summary>
        Fishing =20,      //钓鱼
        
        /// <summary>
        /// The three barbecue poses share the block that starts at 30.
        /// </summary>
        Barbecue0 = 30,    //睜眼翻烤
        Barbecue1 = 31,    //閉眼翻烤
        Barbecue2 = 32,    //轉身睜眼
                
        Tea = 40,           //喝茶
        Picking = 50,       //采摘
        Spring = 60,        //泡温泉
        Archery = 70,       //射箭
        Skiing = 80,        //滑雪
        Motor = 90,         //摩托车

        Region_11 = 100,    //其他11
        Region_12 = 110,    //其他12
        Region_13 = 120,    //其他13
        Region_14 = 130,    //其他14 

        /// <summary>
        /// Max is one above the last animation value, Region_14 at 130.
        /// </summary>
        Max = 131    
    }
}
