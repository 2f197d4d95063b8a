using System.Collections.Generic;

namespace Game.UI {

    /// Hands data from one arena screen to the next: the last payload emitted for each action.
    public static class EventManager {

        private static readonly Dictionary<ArenaAction, object> data = new Dictionary<ArenaAction, object> ();

        public static void EmitEvent (ArenaAction action, object payload) {
            data[action] = payload;
        }

        public static T GetData<T> (ArenaAction action) {
            return data.TryGetValue (action, out var payload) && payload is T typed ? typed : default;
        }
    }
}
