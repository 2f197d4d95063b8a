/*
 * Finds a MonoBehaviour of type T by GameObject name, inactive objects included, and returns null
 * when none matches.
 */
using System.Linq;
using UnityEngine;

namespace Game.UI {
    public static class ControllerUI {
        public static T GetObjectByName<T> (string name) where T : MonoBehaviour {
            T obj = MonoBehaviour.FindObjectsOfType<T> (true).Where (x => x.name == name).FirstOrDefault ();
            return (T) obj;
        }

    }

}
