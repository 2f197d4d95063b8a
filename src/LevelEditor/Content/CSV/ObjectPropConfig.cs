/*
 * Serializable prop record whose prefab name is built from its theme and ID.
 */
using LevelEditor.Core;
using System;

namespace LevelEditor.Content.CSV
{
    [Serializable]
    public class ObjectPropConfig : IObjectPropConfig
    {
        public int ID { get; set; }
        public string ObjectType { get; set; }
        public int SkillID { get; set; }
        public int ThemeID { get; set; }

        public virtual string GetPrefabName()
        {
            // Example: ThemeID 3 and ID 12 give "LevelProps/3/12".
            return $"LevelProps/{ThemeID}/{ID}";
        }
    }
}
