using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Game.Defines;
using Game.UI;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Model
{
    /// An NFT hero as the renting server describes it.
    public class ModelApiRentingHero
    {
        public int id;
        public int ingame_id;
        public int nft_id;
        public int level;
        public NftData nft_data = new NftData();

        public class NftData
        {
            public int nft_rarity;
            public List<Stat> stats = new List<Stat>();
            public List<int> passive_skill_ids = new List<int>();
        }

        public class Stat
        {
            public int id;
            public float value;
        }
    }

    public class ModelApiRentingUser
    {
        public int id;
        public string name;
        public string mirai_id;
        public string avatar_code;
    }

    public class ModelApiRentingGuild
    {
        public int id;
        public string name;
        public string guild_symbol;
    }

    /// One hero contract: a hero free to lease, listed on the market, offered to one player, or rented out.
    public class ModelApiRentingCard
    {
        public int id;
        public ModelApiRentingHero hero;
        public RentingCardState state;
        public int? period_time;
        public int profit_hero_owner;
        public int profit_hero_renter;
        public ModelApiRentingUser lessor;
        public ModelApiRentingGuild lessor_guild;
        public ModelApiRentingUser renter;
        public long expired_at;
        public long end_at;

        [JsonIgnore]
        public bool IsMine
        {
            get
            {
                var me = APIManager.Data.VmMyInfo?.MyInfo;
                return me != null && lessor != null && lessor.id == me.id;
            }
        }

        public string GetLessorName() => lessor?.name ?? "";
        public Task<Sprite> GetLessorAvatar() => LoadAvatar(lessor);
        public string GetOfferReceiverName() => renter?.name ?? "";
        public Task<Sprite> GetOfferReceiverAvatar() => LoadAvatar(renter);

        // Seconds left before an unanswered listing or offer expires.
        public long GetExpireTime() => SecondsUntil(expired_at);

        // Seconds left of a running lease.
        public long GetLeaseTime() => SecondsUntil(end_at);

        public async Task<Sprite> GetGuildIcon()
        {
            if (lessor_guild == null || string.IsNullOrEmpty(lessor_guild.guild_symbol) || GraphicLoader.Instance == null) return null;
            return await GraphicLoader.Instance.LoadSpriteAsync(SdkGuildHelper.GetGuildIconPath(lessor_guild.guild_symbol));
        }

        private static long SecondsUntil(long unixTime) => Math.Max(0, unixTime - new DateTimeOffset(ServiceTime.UtcNow).ToUnixTimeSeconds());

        private static async Task<Sprite> LoadAvatar(ModelApiRentingUser user)
        {
            if (user == null || !int.TryParse(user.avatar_code, out var heroId) || ContentManager.Instance == null || GraphicLoader.Instance == null) return null;
            var character = ContentManager.Instance.GetCharacterData(heroId);
            return character == null ? null : await GraphicLoader.Instance.LoadSpriteAsync(character.IconPath);
        }
    }

    /// The player's own heroes: those free to lease, and those listed, offered or rented out.
    public class ModelApiRentingLease
    {
        public static event Action<ModelApiRentingLease> OnChanged;

        public List<ModelApiRentingCard> lease_nfts = new List<ModelApiRentingCard>();
        public List<ModelApiRentingCard> rented_or_listing_nfts = new List<ModelApiRentingCard>();

        // A listing was cancelled or a hero recalled: the hero is free to lease again.
        public void AddToLease(ModelApiRentingCard card)
        {
            rented_or_listing_nfts.RemoveAll(x => x.id == card.id || x.hero?.id == card.hero?.id);
            lease_nfts.RemoveAll(x => x.hero?.id == card.hero?.id);
            lease_nfts.Add(card);
            OnChanged?.Invoke(this);
        }

        // A hero was listed on the market (isMarket) or offered to one player.
        public void AddToListing(ModelApiRentingCard card, bool isMarket)
        {
            if (card.state == RentingCardState.Available)
            {
                card.state = isMarket ? RentingCardState.Listing : RentingCardState.Offer;
            }

            lease_nfts.RemoveAll(x => x.hero?.id == card.hero?.id);
            rented_or_listing_nfts.RemoveAll(x => x.id == card.id);
            rented_or_listing_nfts.Add(card);
            OnChanged?.Invoke(this);
        }
    }

    /// The market: the player's own listings (lessor_list) and the other players' (market_list).
    public class ModelApiRentingMarket
    {
        public static event Action<ModelApiRentingMarket> OnChanged;

        public List<ModelApiRentingCard> lessor_list = new List<ModelApiRentingCard>();
        public List<ModelApiRentingCard> market_list = new List<ModelApiRentingCard>();

        public void RemoveFromLease(ModelApiRentingCard card)
        {
            lessor_list.RemoveAll(x => x.id == card.id);
            OnChanged?.Invoke(this);
        }

        public void RemoveFromMarket(ModelApiRentingCard card)
        {
            market_list.RemoveAll(x => x.id == card.id);
            OnChanged?.Invoke(this);
        }
    }

    /// Heroes the player rents, and the offers made to the player.
    public class ModelApiRentingRent
    {
        public static event Action<ModelApiRentingRent> OnChanged;

        public List<ModelApiRentingCard> data = new List<ModelApiRentingCard>();

        // An offer was accepted: the card is now a rented hero.
        public void AddToRenting(ModelApiRentingCard card)
        {
            data.RemoveAll(x => x.id == card.id);
            data.Add(card);
            OnChanged?.Invoke(this);
        }

        public void RemoveFromOffer(ModelApiRentingCard card)
        {
            data.RemoveAll(x => x.id == card.id);
            OnChanged?.Invoke(this);
        }

        public void RemoveFromRent(ModelApiRentingCard card, bool isNotify)
        {
            data.RemoveAll(x => x.id == card.id);
            if (isNotify)
            {
                OnChanged?.Invoke(this);
            }
        }
    }

    /// A card as one tab shows it: how it is drawn and which actions it offers.
    public class ModelRentingCard
    {
        public RentingCardType Type;
        public ModelApiRentingCard Card;
    }

    /// One row of a renting tab: a header or up to three cards.
    public abstract class ModelRentingCellView : IESCellType<RentingCellViewType>
    {
        public abstract RentingCellViewType CellViewType { get; }
    }

    public class ModelRentingCellViewHeader : ModelRentingCellView
    {
        public string Title;
        public override RentingCellViewType CellViewType => RentingCellViewType.Header;
    }

    public class ModelRentingCellViewContent : ModelRentingCellView
    {
        private readonly RentingCellViewType _cellViewType;
        public List<ModelRentingCard> Cards = new List<ModelRentingCard>();

        public ModelRentingCellViewContent(RentingCellViewType cellViewType)
        {
            _cellViewType = cellViewType;
        }

        public override RentingCellViewType CellViewType => _cellViewType;
    }

    public class ModelRentingFilter
    {
        public List<int> Heroes;
        public List<int> Rarities;
        public ModelRentingFilterMinMax Profit;
        public ModelRentingFilterMinMax Level;
        public ModelRentingFilterMinMax PeriodTime;
    }

    public class ModelRentingFilterMinMax
    {
        public int Min;
        public int Max;
    }
}
