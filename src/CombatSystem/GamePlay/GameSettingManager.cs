/*
 * Keeps a single persistent settings component: the first instance to wake becomes Instance and
 * survives scene loads, and any later copy destroys its own GameObject.
 */
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class GameSettingManager : MonoBehaviour
    {
        [SerializeField] private ScriptableGameSettings gameSettings;

        public static GameSettingManager Instance { get; private set; }
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
