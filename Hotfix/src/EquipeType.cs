/*
 * Equipment ids in blocks of ten per slot: hats 0–9, clothes 10–19, trousers 20–29, shoes 30–39,
 * and the fishing rod at 40.
 */
namespace Hotfix
{
    public enum EquipeType
    {
        /// <summary>
        /// With this layout, value / 10 gives the slot and value % 10 the variant, so Shoes3 = 33
        /// gives slot 3, variant 3.
        /// </summary>
        Hat0 = 0,
        Hat1 = 1,
        Hat2 = 2,
        Hat3 = 3,
        Hat4 = 4,
        Hat5 = 5,
        Hat6 = 6,
        Hat7 = 7,
        Hat8 = 8,
        Hat9 = 9,
                  
        Clothes0 = 10,
        Clothes1 = 11,
        Clothes2 = 12,
        Clothes3 = 13,
        Clothes4 = 14,
        Clothes5 = 15,
        Clothes6 = 16,
        Clothes7 = 17,
        Clothes8 = 18,
        Clothes9 = 19,
        
        Trousers0 = 20,
        Trousers1 = 21,
        Trousers2 = 22,
        Trousers3 = 23,
        Trousers4 = 24,
        Trousers5 = 25,
        Trousers6 = 26,
        Trousers7 = 27,
        Trousers8 = 28,
        Trousers9 = 29,        
        
        Shoes0 = 30,      
        Shoes1 = 31,     
        Shoes2 = 32,       
        Shoes3 = 33,         
        Shoes4 = 34,        
        Shoes5 = 35,        
        Shoes6 = 36,        
        Shoes7 = 37,        
        Shoes8 = 38,        
        Shoes9 = 39,        

        /// <summary>
        /// Fishrod opens a fifth block of ten and is its only member.
        /// </summary>
        Fishrod = 40,

    }
}
