/*
 * Creates a script object by its class name within the CombatSystem.Scripts namespace of the
 * running assembly.
 */
using System;
using System.Reflection;

namespace CombatSystem.Scripts
{
    public static class ScriptLoader
    {
        private static string scriptNameSpace = "CombatSystem.Scripts";
        
        public static object LoadScript(string scriptName, params object[] args)
        {
            // An unknown name gives a null type, which Activator rejects with an exception. The
            // args must match a constructor, for example one ISpellProjectile for projectile
            // scripts.
            return Activator.CreateInstance(Assembly.GetExecutingAssembly().GetType($"{scriptNameSpace}.{scriptName}", false),
                    args);
        }
    }
}
