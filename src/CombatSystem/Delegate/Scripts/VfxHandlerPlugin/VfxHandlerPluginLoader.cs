/*
 * Maps a plugin name from effect data to a new plugin instance. A null, empty or whitespace name
 * gives null, which means no plugin. Any other name without a case throws NotImplementedException,
 * so each new plugin needs a case here.
 */
using CombatSystem.Scripts;
using System;
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    public static class VfxHandlerPluginLoader
    {
        public static IVfxHandlerPlugin LoadVfxHandlerPlugin(string name)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
                return null;
            return CreateVfxHandlerPlugin(name);
        }

        private static IVfxHandlerPlugin CreateVfxHandlerPlugin(string name)
        {
            // Every call returns a fresh instance, so handlers never share a plugin object.
            switch (name)
            {
                case "BuckSkill2FlashVfxPlugin":
                    return new BuckSkill2FlashVfxPlugin();
                case "BurnVfxPlugin":
                    return new BurnVfxPlugin();
                case "FreezeVfxPlugin":
                    return new FreezeVfxPlugin();
                case "CharacterLevelUpHighlightPlugin":
                    return new CharacterLevelUpHighlightPlugin();
                default:
                    throw new NotImplementedException("Not implement Vfx handler plugin " + name);
            }
        }
    }
}
