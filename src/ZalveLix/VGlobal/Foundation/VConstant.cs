namespace VGlobal.Foundation
{
    /// <summary>H.264 NAL unit types.</summary>
    public static class VConstant
    {
        public const int NAL_SPS = 7;
        public const int NAL_PPS = 8;
    }
}
