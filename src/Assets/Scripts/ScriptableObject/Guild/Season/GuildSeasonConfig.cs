/*
 * An empty ScriptableObject asset type that can be created from the editor asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GuildSeasonConfig", menuName = "ScriptableContent/GuildSeasonConfig")]
public class ScriptableGuildSeasonConfig : ScriptableObject { }
