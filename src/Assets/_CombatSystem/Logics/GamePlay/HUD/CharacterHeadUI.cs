/*
 * Head-mounted HUD for one character. It listens on the global event dispatcher for HP, ammo,
 * death, damage and heal events, and handles only the events whose unit is its own Actor. It turns
 * these into bar fills on the HeadUIBarFiller and BlockProcessBar children, or posts
 * TriggerFloatText events carrying damage or heal text. Listeners are added in Awake and removed
 * in OnDestroy. LateUpdate keeps the holder turned toward the game camera.
 */
using CombatSystem.Core;
using Helper.Singleton;
using Helper.Math;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CharacterHeadUI : MonoBehaviour, ICharacterHeadUI
    {
        public IAttackableUnit Actor => inGameCharacter;

        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private RectTransform holder;

        [SerializeField]
        private GameObject hpBarHolder;

        [SerializeField]
        private HeadUIBarFiller hpBarFill;

        [SerializeField]
        private HeadUIBarFiller bulletBarFill;

        [SerializeField]
        private BlockProcessBar reloadBulletBar;

        [SerializeField]
        private Color allyColor = Color.green;

        [SerializeField]
        private Color enemyColor = Color.red;

        [SerializeField]
        private Color takePhysicDamageColor = Color.white;

        [SerializeField]
        private Color takeMagicDamageColor = Color.magenta;

        [SerializeField]
        private Color takeHealColor = Color.green;

        /// <summary>
        /// Backing unit for Actor; every event handler compares the event's unit against this
        /// reference, so it must be assigned in the inspector.
        /// </summary>
        [SerializeField]
        private AttackableUnit inGameCharacter;

        public Color AllyColor => allyColor;
        public Color EnemyColor => enemyColor;
        public Color TakePhysicDamageColor => takePhysicDamageColor;
        public Color TakeMagicDamageColor => takeMagicDamageColor;
        public Color TakeHealColor => takeHealColor;

        private void Awake()
        {
            // Each registration here has a matching RemoveListener in OnDestroy; adding a handler
            // without its removal would leave the dispatcher holding a destroyed component.
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterHpChange, OnCharacterHpChange);
            APIEventManager.Dispatcher.RegisterListener(EventID.MainWeaponSpellAmmoChange, OnMainWeaponAmmoChange);
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
            APIEventManager.Dispatcher.RegisterListener(EventID.TakeDamageEvent, OnCharacterTakeDamage);
            APIEventManager.Dispatcher.RegisterListener(EventID.TakeHealEvent, OnCharacterTakeHeal);
        }

        private void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterHpChange, OnCharacterHpChange);
            APIEventManager.Dispatcher.RemoveListener(EventID.MainWeaponSpellAmmoChange, OnMainWeaponAmmoChange);
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
            APIEventManager.Dispatcher.RemoveListener(EventID.TakeDamageEvent, OnCharacterTakeDamage);
            APIEventManager.Dispatcher.RemoveListener(EventID.TakeHealEvent, OnCharacterTakeHeal);
        }

        /// <summary>
        /// The colour comes from Actor.Team and not from the team argument: TeamA gets AllyColor,
        /// and every other team gets EnemyColor.
        /// </summary>
        public void SetTeamTag(TeamId team)
        {
            if (Actor.Team == TeamId.TeamA)
            {
                this.hpBarFill.SetBarColor(AllyColor);
            }
            else
            {
                this.hpBarFill.SetBarColor(EnemyColor);
            }
        }

        private void LateUpdate()
        {
            Camera camera = CameraMgr.Instance.GetCamera(CameraMgr.CameraType.GameCamera);
            // Copying the camera's rotation makes the bars face the screen however the character
            // turns. Doing it in LateUpdate runs it after the camera has moved this frame.
            holder.transform.rotation = camera.transform.rotation;
        }

        private void OnCharacterTakeDamage(object e)
        {
            IDamageInfo takeDamageData = (IDamageInfo) e;
            // Only the physical component is shown, floored, so 12.7 becomes 12.
            float damage = Mathf.FloorToInt(takeDamageData.PhysicDamage);
            if (takeDamageData.TargetUnit != this.Actor)
                return;

            // Priority is missed, then blocked, then the amount. For 12.7 with a crit the text is
            // "12 Crit". A hit under 1 that is neither missed nor blocked still posts a float
            // text, with an empty string.
            string data = "";
            if (takeDamageData.IsMissed)
            {
                data = "missed";
            }
            else if (takeDamageData.IsBlocked)
            {
                data = "blocked";
            }
            else if (damage >= 1)
            {
                data += $"{damage}";
                if (takeDamageData.IsCrit)
                    data += " Crit";
            }

            APIEventManager.Dispatcher.PostEvent(EventID.TriggerFloatText,
                new FloatTextTriggerData(Actor.Position, data, TakePhysicDamageColor));
        }

        private void OnCharacterTakeHeal(object e)
        {
            IHealInfo takeHealData = (IHealInfo) e;
            if (takeHealData.TargetUnit != this.Actor)
                return;
            // Heals under 1 would floor to 0, so they post nothing.
            if (takeHealData.HealAmount < 1)
                return;
            float damage = Mathf.FloorToInt(takeHealData.HealAmount);
            string data = $"{damage}";
            APIEventManager.Dispatcher.PostEvent(EventID.TriggerFloatText,
                new FloatTextTriggerData(Actor.Position, data, TakeHealColor));
        }

        private void OnCharacterHpChange(object e)
        {
            CharacterHpChangeEventData info = (CharacterHpChangeEventData) e;
            if (info.character != this.Actor)
                return;

            float newHp = info.newHp;
            float maxHp = info.maxHp;
            // Virtual HP is a second pool shown alongside real HP; both current and max values are
            // passed to the bar.
            float newVirtualHp = info.newVirtualHP;
            float maxHpVirtual = info.maxVirtualHP;
            OnHPChange(newHp, newVirtualHp, maxHp, maxHpVirtual);
        }

        private void OnMainWeaponAmmoChange(object e)
        {
            SpellAmmoChangeEventData info = (SpellAmmoChangeEventData) e;
            // Ammo events count only when the spell belongs to this Actor and is its normal attack
            // spell; other weapons' ammo is ignored.
            if (info.spell.Owner != this.Actor || Actor.NormalAttackSpell != info.spell)
                return;

            OnBulletChange(info.newAmmo, info.maxAmmo, info.isReloading);
        }

        private void OnCharacterDie(object e)
        {
            ICharacterDieParameter info = (ICharacterDieParameter) e;
            if (info.Victim != this.Actor)
                return;

            // Hiding disables the whole canvas; Show is the only way back.
            Hide();
        }

        public void OnHPChange(float currentHp, float curVirtualHp, float maxHp, float maxHpVirtual)
        {
            this.hpBarFill.SetPercent(currentHp, curVirtualHp, maxHp, maxHpVirtual);
        }

        /// <summary>
        /// While reloading, only the reload bar moves, and it tweens toward current/max, for
        /// example 3 of 10 gives 0.3. Otherwise the reload bar is hidden and snapped, and the
        /// bullet bar gets the same fraction with maxBullet for its text.
        /// </summary>
        public void OnBulletChange(float currentBullet, float maxBullet, bool isReloading)
        {
            reloadBulletBar.gameObject.SetActive(isReloading);
            if (isReloading)
            {
                this.reloadBulletBar.SetPercent(currentBullet / maxBullet, false);
            }
            else
            {
                this.reloadBulletBar.SetPercent(currentBullet / maxBullet, true);
                this.bulletBarFill.SetPercent(currentBullet / maxBullet, maxBullet);
            }
        }

        public void ShowBulletBar(bool active)
        {
            // The reload bar is turned off whether the bullet bar is shown or hidden.
            this.reloadBulletBar.gameObject.SetActive(false);
            this.bulletBarFill.gameObject.SetActive(active);
        }

        public void LoadConfig(IHudConfig config)
        {
            this.holder.transform.localPosition =
                new Vector3(config.PositionX, config.PositionY, config.PositionZ);
            this.holder.transform.localRotation = Quaternion.Euler(config.RotationX, config.RotationY, config.RotationZ);
            // When the config uses a boss HP bar, this head HP bar is hidden.
            this.hpBarHolder.gameObject.SetActive(!config.UseBossHpBar);
        }

        public void Show()
        {
            this.canvas.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.canvas.gameObject.SetActive(false);
        }
    }
}
