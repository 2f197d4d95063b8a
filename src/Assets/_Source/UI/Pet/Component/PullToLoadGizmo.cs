/*
 * Moves an indicator between anchor transforms as pull power changes, using end anchors for
 * negative pulls and start anchors otherwise. The indicator graphic's visibility follows IsShown,
 * and its IPullToRefreshGraphic component, fetched in Awake, receives the pull sign on each
 * OnPull.
 */
using Com.TheFallenGames.OSA.Util.PullToRefresh;
using UnityEngine;

public class PullToLoadGizmo : PullToRefreshGizmo
{
    [SerializeField] private RectTransform pullStartInitial;
    [SerializeField] private RectTransform pullStartTarget;
    [SerializeField] private RectTransform pullEndInitial;
    [SerializeField] private RectTransform pullEndTarget;
    [SerializeField] private Transform indicator;
    [SerializeField] private GameObject indicatorGraphic;
    private IPullToRefreshGraphic pullToRefreshGraphic;

    public override void Awake()
    {
        base.Awake();
        pullToRefreshGraphic = indicatorGraphic.GetComponent<IPullToRefreshGraphic>();
    }

    public override bool IsShown
    {
        get => base.IsShown;
        set
        {
            _IsShown = value;
            indicatorGraphic.SetActive(_IsShown);
        }
    }

    public override void OnPull(double power)
    {
        base.OnPull(power);
        double powerAbs = System.Math.Abs(power);
        int powerSign = System.Math.Sign(power);
        float powerAbsF = Mathf.Clamp01((float)powerAbs);

        pullToRefreshGraphic?.OnPull(powerSign);

        Vector3 from, to;
        // Negative power picks the end anchors only when both are assigned; otherwise it falls
        // back to the start anchors, so those must be set.
        if (powerSign < 0 && (pullEndInitial && pullEndTarget))
        {
            from = pullEndInitial.position;
            to = pullEndTarget.position;
        }
        else
        {
            from = pullStartInitial.position;
            to = pullStartTarget.position;
        }

        // Eases toward the target: power 0 gives 0, power 0.5 gives about 0.667, and power 1 (the
        // clamp limit) gives exactly 1.
        float interpolator = 2f - (2f / (1 + powerAbsF));
        indicator.position = LerpUnclamped(from, to, interpolator);
    }

    private Vector3 LerpUnclamped(Vector3 from, Vector3 to, float t)
    {
        return (1f - t) * from + t * to;
    }
}
