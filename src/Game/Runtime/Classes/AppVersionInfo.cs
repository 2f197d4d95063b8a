/*
 * Holds a three-integer version and parses one from a dotted string.
 */
using System.Linq;

namespace Game.Runtime
{
    public struct AppVersionInfo
    {
        public int major;
        public int minor;
        public int patch;

        public AppVersionInfo(int major, int minor, int patch)
        {
            this.major = major;
            this.minor = minor;
            this.patch = patch;
        }

        public static AppVersionInfo GetAppVersionFromString(string version)
        {
            // E.g. "2.10.3" gives 2, 10 and 3; a fourth piece is ignored, and a non-numeric piece
            // throws.
            var result = version.Split('.').Select(ch => System.Convert.ToInt32(ch)).ToArray();
            return new AppVersionInfo(result[0], result[1], result[2]);
        }
    }
}
