/*
 * Interactive object kinds, with gaps between buildings and the ticket-buyer group.
 */
namespace Hotfix
{
    public enum InteractiveObjSort
    {
        Building = 0,
        Automat = 1,

        Mam = 10,           //买票人
        Mamred = 11,        //提示红点

        Clearance = 12,     //通关奖励
    }
}
