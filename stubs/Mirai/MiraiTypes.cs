// Stand-in for the Mirai SDK's data types (the game maker's own web3 / guild / ID SDK is not available here).
using System;
using System.Collections.Generic;

namespace Mirai
{
    public class DappException : Exception
    {
        public DappException(string message) : base(message) { }
    }

    public enum LoginSocialType { Google, Apple, Facebook, Twitter, Discord, Telegram }

    public enum SortType { High2Low, Low2High }

    public class TokenData
    {
        public string access_token;
        public string refresh_token;
        public string id_token;
        public long expires_in;
        public long refresh_expires_in;
        public string type;
    }

    public class UserProfile
    {
        public string userId;
        public string givenName;
        public string familyName;
        public string address;
    }

    public class GuildTechUser
    {
        public string userId;
        public string address;
    }

    // A user as other records refer to it (history entries, chat messages, referral children).
    public class MiraiUserRef
    {
        public string _id;
        public string userId;
        public string address;
    }

    public class ProfitPercentConfig
    {
        public ProfitPercentConfig(double guildOwnerPercent, double sharesOwnerPercent)
        {
            GuildOwnerPercent = guildOwnerPercent;
            SharesOwnerPercent = sharesOwnerPercent;
        }

        public double GuildOwnerPercent { get; }
        public double SharesOwnerPercent { get; }
        public double SlotsOwnerPercent => 1d - GuildOwnerPercent - SharesOwnerPercent;
    }

    public class GuildData
    {
        public class VerifiedSocial
        {
            public string id;
            public string socialId;
            public string givenName;
            public string familyName;
            public string provider;
            public string username;
            public string picture;
        }

        public class GuildOwner
        {
            public string userId;
            public VerifiedSocial verifiedSocial;
        }

        public string _id;
        public string address;
        public string name;
        public double slotPrice;
        public int UserCount;
        public int maxMembers;
        public object metadata;
        public int numberAllowUpdate;
        public long startAllowUpdateTimestamp;
        public long endAllowUpdateTimestamp;
        public GuildOwner owner;
        public ProfitPercentConfig ProfitPercentConfig;
    }

    public class MyGuildData : GuildData { }

    public class GuildScoreData
    {
        public GuildData guild;
        public double score;
    }

    public class GuildScoresDTO
    {
        public int count;
        public List<GuildScoreData> data;
    }

    public class LeaderboardData
    {
        public string _id;
        public string name;
    }

    public class GuildHistory
    {
        public string type;
        public string guild;
        public MiraiUserRef user;
        public long amount;
        public double price;
        public object metadata;
        public DateTime createdAt;
    }

    public class UserHistory
    {
        public string type;
        public GuildData guild;
        public string user;
        public long amount;
        public double price;
        public object metadata;
        public DateTime createdAt;
    }

    public class SellSlotData
    {
        public GuildData guild;
        public string user;
        public double price;
    }

    public class MyShareOfGuildData
    {
        public GuildData guild;
        public long amount;
    }

    public class SharePriceData
    {
        public double price;
        public long index;
    }

    public class Message
    {
        public string _id;
        public MiraiUserRef user;
        public string message;
        public DateTime createdAt;
    }

    public class RequestJoinGuild
    {
        public string _id;
        public string guild;
        public string user;
        public string status;
        public DateTime createdAt;
    }

    public class ReferralCodeDTO
    {
        public string referralCode;
        public string miraiId;
        public int commission;
        public bool status;
    }

    public class TypeReferralCodeDTO
    {
        public bool status;
    }

    public class ReferralUser
    {
        public string name;
        public string address;
        public string country;
        public string miraiId;
    }

    public class ChildReferralData
    {
        public MiraiUserRef user;
        public double totalReferralPrice;
    }
}

// Namespaces of the SDK that the game imports without using anything from them.
namespace Mirai.AWallet { }
namespace Mirai.Codebase.Module { }
namespace Mirai.Core { }
namespace Mirai.Data { }
namespace Mirai.Exceptions { }
namespace Mirai.Runtime { }
namespace Mirai.Runtime.SignalR { }
namespace Mirai.Scripts.Data.GameData { }
namespace Mirai.SuperMiraiLand { }
namespace Mirai.Utilities { }
namespace MiraiClientSDK { }
