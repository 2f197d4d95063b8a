/*
 * Holds animation names for idle, run, die and stun; GetModelName returns an empty string unless a
 * subclass overrides it.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class ObjectData : IObjectData {
        public string IdleAnimation { get; set; }
        public string RunAnimation { get; set; }
        public string DieAnimation { get; set; }
        public string StunAnimation { get; set; }
        public virtual string GetModelName() {
            return "";
        }
    }
}
