namespace Hotfix
{
    public enum UIMsgType
    {
        ChangeMoney = 0,        //资金变动
        ChangeDiamond = 1,      //钻石变动
        ChangeAllOutput = 2,    //总產出變動
        ChangeQueue = 3,        //排隊列表發生變化
        ChecinChangeQueue = 4,  //登入櫃檯隊列發生變化
        /// <summary>
        /// Members without explicit values count on from 4, so ChangeSeat is 5 and the two Buff
        /// messages are 6 and 7.
        /// </summary>
        ChangeSeat,             //座位數量發生變化

        Buff_Efficiency,        //Buff效率功德產生變化
        Buff_Passenger,         //Buff乘客功德產生變化
    }
}
