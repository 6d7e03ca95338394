/*
 * Effect kinds happy and angry; Max equals their count, two.
 */
namespace Hotfix
{
    public enum EffectType
    {
        Happy = 0,
        Angry = 1,
        Max = 2 
    }
}
