/*
 * Minimal contract for a data collection that needs an Init call; it shares its name with
 * System.Collections.ICollection, so files importing both namespaces must qualify it.
 */
namespace Game.Core {
    public interface ICollection { 
        public void Init();
    }
}
