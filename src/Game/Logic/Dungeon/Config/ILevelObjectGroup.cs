/*
 * Describes a numbered group of level objects, listed by ID, with a note.
 */
namespace LevelEditor.Core
{
    public interface ILevelObjectGroup
    {
        int GroupID { get; set; }
        string Note { get; set; }
        int[] ObjectIDs { get; set; }
    }
}
