/*
 * Holds the content storage passed in at construction and tracks whether setup has run. Initialize
 * awaits the spell-data step and then sets Initialized, so callers should await it before relying
 * on that flag.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content
{
    public class BaseDataProvider : IContentDataProvider
    {
        public IContentDataStorage Storage { get; protected set; }
        public bool Initialized { get; protected set; }

        public BaseDataProvider(IContentDataStorage storage)
        {
            Storage = storage;
            Initialized = false;
        }

        /// <summary>
        /// Virtual so subclasses can add steps; an override that does not call this base method
        /// must set Initialized itself.
        /// </summary>
        public virtual async Task Initialize()
        {
            await InitializeSpellJsonAdditionalData();

            Initialized = true;
        }

        protected async Task InitializeSpellJsonAdditionalData ()
        {
        }
    }
}
