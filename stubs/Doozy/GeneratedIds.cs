// Stand-in for the id classes Doozy generates from the project's own database (UIPopup names, signal streams, view ids),
// holding exactly the ids the game refers to.
namespace Doozy.Runtime.Signals
{
    public partial class StreamId
    {
        public enum Window { OpenPvpWindow, OpenRentingHeroWindow, WindowRentingHome, WindowRentingMatchMaking }
    }

    public partial class Signal
    {
        public static bool Send(StreamId.Window id, string message = "") => Send(nameof(StreamId.Window), id.ToString(), message);
    }
}

namespace Doozy.Runtime.UIManager.Containers
{
    public partial class UIId
    {
        public enum UIPopupName
        {
            ConfirmPopup, IAPConfirmPopup, ApiLoadingPopup, LoadingProcessBar, RentingPopupLease, RentingPopupHeroes, RentingPopupFilter
        }
    }

    public partial class UIViewId
    {
        public enum Window { TestBasicVerticalNavigation }
    }
}
