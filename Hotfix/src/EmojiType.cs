/*
 * Emoji kinds happy and angry; Max equals their count, two.
 */
namespace Hotfix
{
    public enum EmojiType
    {
        Happy = 0,          //笑脸
        Angry = 1,
        Max = 2,

    }
}
