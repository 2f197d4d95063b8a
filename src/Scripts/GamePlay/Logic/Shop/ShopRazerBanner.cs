/*
 * Shop banner that loops a shine sweep while it is enabled and, on button click, posts an event
 * asking for the Razer shop window to open. The tween and click listener are made in OnEnable and
 * removed in OnDisable, so each enable starts fresh without stacking listeners.
 */
using BestHTTP.SecureProtocol.Org.BouncyCastle.Asn1.X509.Qualified;
using Coffee.UIExtensions;
using DG.Tweening;
using Mirai.Codebase.Module;
using UnityEngine;
using UnityEngine.UI;

public class ShopRazerBanner : AShopItem
{
    [SerializeField] private Button ButtonOpen;
    [SerializeField] private ShinyEffectForUGUI ShinyEffect;
    [SerializeField] private ParticleSystem PsAppear;

    private Sequence _sequence;
    private bool _isAppeared;

    private void OnEnable()
    {
        _sequence = DOTween.Sequence();
        _sequence.Append(DOVirtual.Float(0f, 1f, 2f, value => ShinyEffect.location = value));
        // This tween updates nothing, so it works as a 1-second pause after each 2-second sweep,
        // giving a 3-second cycle.
        _sequence.Append(DOVirtual.Float(0f, 1f, 1f, value => { }));
        // -1 loops forever; only the Kill in OnDisable stops it.
        _sequence.SetLoops(-1);
        ButtonOpen.onClick.AddListener(OnOpenClick);
    }

    private void OnDisable()
    {
        _sequence.Kill();
        ButtonOpen.onClick.RemoveListener(OnOpenClick);
    }

    /// <summary>
    /// Left empty: the banner shows no item data.
    /// </summary>
    public override void SetData(IShopItemData shopItemData, System.Func<IShopItemData, string> getLocalItemPrice,
        System.Predicate<IShopItemData> isPurchased)
    {
    }

    private void OnOpenClick()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(UINameType.ShopRazerWindow, null));
    }
}
