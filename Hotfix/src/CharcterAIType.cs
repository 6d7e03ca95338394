namespace Hotfix
{
    /// <summary>
    /// 角色ai类型
    /// </summary>
    public enum CharcterAIType
    {
        /// <summary>
        /// Max counts the AI types, of which there is only one.
        /// </summary>
        Comming = 0,
        Max = 1
    }
}
