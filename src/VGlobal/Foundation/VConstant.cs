namespace VGlobal.Foundation
{
    /// <summary>H.264 NAL 单元类型</summary>
    public static class VConstant
    {
        /// <summary>
        /// These are nal_unit_type values, taken from the low five bits of an H.264 NAL header
        /// byte.
        /// </summary>
        public const int NAL_SPS = 7;
        public const int NAL_PPS = 8;
    }
}
