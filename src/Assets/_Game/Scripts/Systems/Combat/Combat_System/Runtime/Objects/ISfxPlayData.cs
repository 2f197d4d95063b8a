/*
 * Play settings for one sound entry: the sfx id, whether it attaches to an object, volume, pitch,
 * duration, delay and looping.
 */
namespace CombatSystem.Core
{
    public interface ISfxPlayData
    {
        int ID { get; set; }

        string Description { get; set; }

        int SfxID { get; set; }

        bool AttachToObject { get; set; }

        float Volume { get; set; }

        float Pitch { get; set; }

        float Duration { get; set; }

        float Delay { get; set; }

        bool Loop { get; set; }
    }
}
