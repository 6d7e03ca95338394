namespace Hotfix
{
    public enum CardType
    {
        Price = 1,              //降低租赁价格
        Work = 2,               //董事长工作
        LvUp = 3,               //提高客户装载人数
        Speed = 4,              //提高客户移动速度
        OutTime = 5,            //超时附加收入
        AdsMoney = 6,           //广告分成
        SpeedUpTime = 7,        //增加SP点恢复速度
        Activity = 8,           //触发活动
        /// <summary>
        /// CarSeat and Passenger appear after Sign but are the highest values in the enum.
        /// </summary>
        CarSeat = 9,            //重点
        Sign = 10,              //签到
        Passenger = 11,         //重点
        /// <summary>
        /// Max has the same value as Passenger, so any loop that stops below Max skips Passenger.
        /// </summary>
        Max = 11,
    }
}
