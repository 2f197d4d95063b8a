/*
 * Cell layouts for renting lists: header, content, and content with profit.
 */
namespace Game.Defines
{
    public enum RentingCellViewType
    {
        Header,
        Content,
        ContentWithProfit
    }    
}
