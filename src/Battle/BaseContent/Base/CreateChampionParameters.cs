/*
 * A mutable set of settings for creating a champion: a character ID, an optional skin ID, a level,
 * and six string keys named after equipment slots.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class CreateChampionParameters : ICreateChampionParameters {
        public int CharacterID { get; set; }
        /// <summary>
        /// Nullable, so a skin can be left unset.
        /// </summary>
        public int? SkinID { get; set; }
        public int Level { get; set; }
        public string WeaponIDKey { get; set; }
        public string GloverIDKey { get; set; }
        public string UpperArmorIDKey { get; set; }
        public string LowerArmorIDKey { get; set; }
        public string RingIDKey { get; set; }
        public string NecklaceIDKey { get; set; }
    }
}
