/*
 * A sound effect entry: id, name, description and asset path.
 */
namespace CombatSystem.Core
{
    public interface ISfxData
    {
        int SfxID { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        string Path { get; set; }
    }


}
