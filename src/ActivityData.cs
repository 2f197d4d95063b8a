/*
 * Serializable shape of a paged guild activity leaderboard response: total counts entries across
 * all pages, data holds the current page's rows, and player holds the caller's own row, which may
 * be absent.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

[Serializable]
public class ActivityData
{
    public int total;
    public List<ActivityUserData> data;
    public ActivityUserData player;

    [Serializable]
    public class ActivityUserData
    {
        public int id;
        public int rank;
        public int trophy;
        public GuildData guild;
        public UserData user;

        [Serializable]
        public class GuildData
        {
            public string name;
            public string id;
        }
    }

    [Serializable]
    public class UserData
    {
        public int id;
        [CanBeNull] public string name;
        public string mirai_id;
        public DataMyInfo.ExtraData extra_data;
    }
}
