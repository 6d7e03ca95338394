/*
 * Card identifiers, with Sign at 37 as the highest value.
 */
namespace Hotfix
{
    public enum CardIdType
    {
        CarSeat = 0,          //停車位
        Passenger = 1,      //乘客
        /// <summary>
        /// Values jump from Passenger at 1 straight to 32.
        /// </summary>
        Other33 = 32,        
        Other34 = 33,         
        Other35 = 34,        
        Other36 = 35,        
        Other37 = 36,        

        Sign = 37,            //签到
    }
}
