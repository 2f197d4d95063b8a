namespace Game.Defines
{
    public enum RentingCardType {
        Rent,
        Rented,
        Offer,
        Lease,
        Leased,
        LeaseForInvididual,
        LeaseOnMarket,
        Market = Rent, // another player's hero on the market: rent it
        Mine = LeaseOnMarket, // the player's own hero on the market: cancel the listing
    }
    public enum RentingCardState {
        Available,
        Listing,
        Offer,
        Rented,
        Cancel,
    }
}
