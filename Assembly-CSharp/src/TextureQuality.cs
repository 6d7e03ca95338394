namespace Coldfix
{
    /// <summary>
    /// QualitySettings.masterTextureLimit: each step halves the texture resolution.
    /// </summary>
    public enum TextureQuality
    {
        FullRes = 0,
        HalfRes = 1,
        QuarterRes = 2,
        EighthRes = 3,
    }
}
