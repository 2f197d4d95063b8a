/*
 * Concrete session that keeps its adventure config in an auto-property, replaced wholesale by each
 * SetAdventureConfig call.
 */
using CombatSystem.Core;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class NormalAdventureSession : AAdventureSession
    {
        public override IAdventureConfig AdventureConfig { get; protected set; }

        public override void SetAdventureConfig(IAdventureConfig config)
        {
            // Stores the given reference as is, with no check, so null simply becomes the current
            // config.
            AdventureConfig = config;
        }
    }
}
