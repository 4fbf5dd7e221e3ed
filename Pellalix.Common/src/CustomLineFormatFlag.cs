/*
 * Bit values for line formatting. Each is a distinct power of two, so flags combine with | and are
 * tested with &; for example, UnderlineThin | OverlineThick gives 1 + 16 = 17.
 */
namespace Pellalix.Common
{
    public static class CustomLineFormatFlag
    {
        public static int UnderlineThin = 1;
        public static int UnderlineThick = 2;
        public static int UnderlineDouble = 4;

        public static int OverlineThin = 8;
        public static int OverlineThick = 16;
        public static int OverlineDouble = 32;

        public static int StrikethroughThin = 64;
        public static int StrikethroughThick = 128;
        public static int StrikethroughDouble = 256;

        public static int ExtraHeight = 512;
        public static int HeaderFormat = 1024;
        public static int xxx_Italic = 2048;
    }
}
