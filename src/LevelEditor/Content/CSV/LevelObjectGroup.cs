/*
 * Serializable group of object IDs under one group ID, with a note.
 */
using LevelEditor.Core;
using System;

namespace LevelEditor.Content.CSV
{
    [Serializable]
    public class LevelObjectGroup : ILevelObjectGroup
    {
        public int GroupID { get; set; }
        public string Note { get; set; }
        public int[] ObjectIDs { get; set; }
    }
}
