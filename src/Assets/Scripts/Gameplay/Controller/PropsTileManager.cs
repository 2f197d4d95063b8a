/*
 * Turns a level's connecting props into tile objects through calls made in order.
 * InitializeManager clears the last map and sets the theme. AddLevelProps collects cells.
 * PopulatePropsMatrix indexes them by type and grid cell. PopulatePropsData computes masks and
 * spawns tiles. Spawned tiles become children of this manager and are tracked, so ClearAllProps
 * can destroy them together with the collected data.
 */
using System.Collections.Generic;
using Helper.Singleton;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// One cell of a connecting prop (road, wattle, water pool, hole) whose shape depends on its same-type neighbours.
    public class LevelProps
    {
        public Vector3 Position { get; }
        public ObjectPropType PropType { get; }
        public Vector2Int Cell { get; }
        /// <summary>
        /// Written by PopulatePropsData, which also uses it to pick the tile.
        /// </summary>
        public int NeighbourMask { get; set; }

        public LevelProps(Vector3 position, ObjectPropType propType)
        {
            Position = position;
            PropType = propType;
            // World x and z are rounded to whole units and y is ignored; for example, (2.4, 0,
            // -0.6) gives cell (2, -1), so props about one unit apart are neighbours.
            Cell = new Vector2Int(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
        }
    }

    /// Builds a map's connecting prop tiles: records the cells MapController gives it, lays them on a grid, gives each
    /// the mask of its same-type neighbours (up 1, right 2, down 4, left 8) and places the theme's tile for that mask.
    public class PropsTileManager : Singleton<PropsTileManager>
    {
        const string PROP_TILE_PATH = "LevelProps/Tiles/{0}_{1}_{2}";

        private int themeId;
        private readonly List<LevelProps> levelProps = new List<LevelProps>();
        /// <summary>
        /// Keyed by type and cell, so only props of the same type connect, and two props of one
        /// type on the same cell leave only the last one in the index.
        /// </summary>
        private readonly Dictionary<(ObjectPropType, Vector2Int), LevelProps> propsMatrix = new Dictionary<(ObjectPropType, Vector2Int), LevelProps>();
        private readonly List<GameObject> tiles = new List<GameObject>();

        public void InitializeManager(int themeId)
        {
            ClearAllProps();
            this.themeId = themeId;
        }

        public void AddLevelProps(LevelProps props)
        {
            // Props added after PopulatePropsMatrix are not seen as neighbours until it runs
            // again.
            if (props != null) levelProps.Add(props);
        }

        public void PopulatePropsMatrix()
        {
            propsMatrix.Clear();
            foreach (var props in levelProps)
            {
                // Indexer assignment overwrites a duplicate key where Add would throw.
                propsMatrix[(props.PropType, props.Cell)] = props;
            }
        }

        public void PopulatePropsData()
        {
            foreach (var props in levelProps)
            {
                // Example: a cell with same-type cells above (z+1) and to the left (x-1) gets 1 |
                // 8 = 9; an isolated cell gets 0, and one with all four neighbours gets 15.
                props.NeighbourMask = (HasProps(props, 0, 1) ? 1 : 0) | (HasProps(props, 1, 0) ? 2 : 0)
                    | (HasProps(props, 0, -1) ? 4 : 0) | (HasProps(props, -1, 0) ? 8 : 0);

                // Theme id, type name and mask make the path; for example, theme 3 and mask 9 give
                // LevelProps/Tiles/3_<type name>_9.
                var path = string.Format(PROP_TILE_PATH, themeId, props.PropType, props.NeighbourMask);
                var prefab = LoadTileModel(path);
                // With no model, an empty GameObject named after the path is put at the cell, so
                // the gap shows in the hierarchy and is still tracked for clearing.
                var tile = prefab ? Instantiate(prefab, props.Position, Quaternion.identity, transform) : new GameObject(path);
                if (!prefab)
                {
                    tile.transform.SetParent(transform);
                    tile.transform.position = props.Position;
                }
                tiles.Add(tile);
            }
        }

        public void ClearAllProps()
        {
            foreach (var tile in tiles)
            {
                // Tiles destroyed elsewhere compare equal to null under Unity's rules and are
                // skipped.
                if (tile) Destroy(tile);
            }
            tiles.Clear();
            levelProps.Clear();
            propsMatrix.Clear();
        }

        private bool HasProps(LevelProps props, int dx, int dz)
        {
            return propsMatrix.ContainsKey((props.PropType, props.Cell + new Vector2Int(dx, dz)));
        }

        private static GameObject LoadTileModel(string path)
        {
            var loader = GraphicLoader.Instance;
            // Without a GraphicLoader or its map prop loader, every tile falls back to the empty
            // object.
            return loader != null && loader.MapPropModelLoaderHelper != null ? loader.LoadMapPropModel(path) : null;
        }
    }
}
