using LevelEditor.Core;
using UnityEngine;

/// <summary>
/// User Guild Join Request Status.
/// </summary>
public class UserGuildJoinRequestStatus
{
    /// <summary>
    /// The status arrives nested under "state". It is null if the key is absent.
    /// </summary>
    public UserJoinGuildStatus state;
}

public class UserJoinGuildStatus
{
    public string status;
    public int user_id;
    public long created_at;
    public long updated_at;
    public long remain_time;
}
