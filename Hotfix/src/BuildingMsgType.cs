/*
 * Message kinds for building actions: construct, add seats, level up, buff, add parking seats.
 */
namespace Hotfix
{
    public enum BuildingMsgType
    {
        Create = 0,                 //建造
        AddSeat = 1,                //增加車位
        LvUp = 2,                   //升級
        Buff = 3,                   //BUFF
        AddParkingSeat = 4,         //增加停車位
    } 
}
