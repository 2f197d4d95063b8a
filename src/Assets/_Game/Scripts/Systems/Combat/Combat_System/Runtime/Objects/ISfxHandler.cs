/*
 * A poolable, updated sound player that plays sfx data directly or async, tracks its current time,
 * and stops or removes itself.
 */
namespace CombatSystem.Core
{
    public interface ISfxHandler : IUpdate, IPoolableObject
    {
        ISfxData Data { get; }

        float CurrentTime { get; }

        void PlaySfx(ISfxData sfxData, ISfxPlayParameters parameters);

        void PlaySfxAsync(ISfxData sfxData, ISfxPlayParameters parameters);

        void StopSfx();

        void Remove();
    }
}
