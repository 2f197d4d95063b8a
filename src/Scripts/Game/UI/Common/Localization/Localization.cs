/*
 * Builds an I2 translation key from a TextId. The id's name is split at underscores, parts 0 and 1
 * each go through PascalToSnake and upper-casing, and the two are joined with a slash.
 */
using Game.Defines;
using Game.Runtime;
using I2.Loc;

namespace Game.UI {
    public class Localization {
        public static string Get (TextId id) {
            var idString = id.ToString ().Split ('_');
            return LocalizationManager.GetTranslation (idString[0].PascalToSnake ().ToUpper () + "/" + idString[1].PascalToSnake().ToUpper());
        }

    }
}
