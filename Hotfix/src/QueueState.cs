namespace Hotfix
{
    /// <summary>
    /// Values of Charcter.queueState. GotoBuilding resets it to 0, which is none of these.
    /// </summary>
    public static class QueueState
    {
        //前台 CheckinBuilding
        public const int Pending = 1;       //排到队头, 等待服务
        public const int Serving = 2;       //服务中
        public const int Leaving = 3;       //离开队伍

        //射箭 ArcheryBuilding, 按先后顺序比较大小; Idle 是 CommonBuilding 给入座游客的值
        public const int Idle = 3;          //已入座
        public const int QueueEquip = 4;    //等待射箭
        public const int EquipIng = 5;      //射箭中
        public const int StandBy = 6;       //服务结束, 等待离座
    }
}
