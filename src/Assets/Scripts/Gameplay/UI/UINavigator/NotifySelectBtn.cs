/*
 * Badge shown while the inherited CanUpgradeHero check returns true.
 */
using UnityEngine;

public class NotifySelectBtn : NotifyHeroIcon
{
    protected override bool isNotify => CanUpgradeHero();
}
