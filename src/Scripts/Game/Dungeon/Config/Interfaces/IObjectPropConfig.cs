/*
 * Describes a prop config row: object type name, skill ID and theme.
 */
namespace LevelEditor.Core
{
    public interface IObjectPropConfig
    {
        int ID { get; set; }
        string ObjectType { get; set; }
        int SkillID { get; set; }
        int ThemeID { get; set; }
    }
}
