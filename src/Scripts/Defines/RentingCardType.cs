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
    }
    public enum RentingCardState {
        Available,
        Listing,
        Offer,
        Rented,
        Cancel,
    }
}
