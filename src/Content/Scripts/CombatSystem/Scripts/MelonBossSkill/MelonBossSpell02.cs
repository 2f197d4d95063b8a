/*
 * Three-hit channelled boss attack. LoadAdditionalData reads when each hit lands and when each
 * slash vfx plays, plus the box size, offset and vfx id of the third slash. OnSpellChanneling
 * compares the current channel time against these thresholds and fires each hit and each vfx once.
 * The first two hits use the regular AOE around the caster, while the third uses a custom oriented
 * box. The once-only flags are cleared in OnSpellPreChannel and FinishChannel so that every
 * channel replays all three.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{

    public class MelonBossSpell02 : Spell
    {
        private float hit1CastTime;
        private float hit2CastTime;
        private float hit3CastTime;
        private float slash3rdRectSizeX;
        private float slash3rdRectSizeY;
        private float slash3rdRectSizeZ;

        private float slash3rdRectOffsetX;
        private float slash3rdRectOffsetY;
        private float slash3rdRectOffsetZ;
        private int slash3rdVfxId;

        /// <summary>
        /// Per-channel guards so that each hit fires only once.
        /// </summary>
        private bool isHit1Casted = false;
        protected bool isHit2Casted = false;
        private bool isHit3Casted = false;

        private float hit1PlayEffectTime;
        private float hit2PlayEffectTime;
        private float hit3PlayEffectTime;

        /// <summary>
        /// The same guards for the slash vfx, tracked apart from the hits because vfx and damage
        /// have separate timings.
        /// </summary>
        private bool isPlayedEffect1;
        private bool isPlayedEffect2;
        private bool isPlayedEffect3;

        public MelonBossSpell02(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            // Every value is stored as an integer scaled by 1000, so a hit_cast_time_1 of 400
            // becomes 0.4 and a size of 3000 becomes 3.
            this.hit1CastTime = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("hit_cast_time_1", data.AdditionalDatas)) / 1000f;
            this.hit2CastTime = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("hit_cast_time_2", data.AdditionalDatas)) / 1000f;
            this.hit3CastTime = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("hit_cast_time_3", data.AdditionalDatas)) / 1000f;
            this.hit1PlayEffectTime = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_vfx_1", data.AdditionalDatas)) / 1000f;
            this.hit2PlayEffectTime = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_vfx_2", data.AdditionalDatas)) / 1000f;
            this.hit3PlayEffectTime = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_vfx_3", data.AdditionalDatas)) / 1000f;
            this.slash3rdRectSizeX = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_3_aoe_size_x", data.AdditionalDatas)) / 1000f;
            this.slash3rdRectSizeY = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_3_aoe_size_y", data.AdditionalDatas)) / 1000f;
            this.slash3rdRectSizeZ = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_3_aoe_size_z", data.AdditionalDatas)) / 1000f;
            this.slash3rdRectOffsetX = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_3_pos_offset_x", data.AdditionalDatas)) / 1000f;
            this.slash3rdRectOffsetY = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_3_pos_offset_y", data.AdditionalDatas)) / 1000f;
            this.slash3rdRectOffsetZ = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_3_pos_offset_z", data.AdditionalDatas)) / 1000f;
            this.slash3rdVfxId = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("slash_3_vfx_id", data.AdditionalDatas));
        }

        /// <summary>
        /// The cast point is always the caster's own position, so vfx, sfx and AOE all centre on
        /// the boss.
        /// </summary>
        protected override Vector3 GetCastPosition(ICastInfo castInfo)
        {
            return castInfo.From.Position;
        }

        public override void OnSpellChanneling()
        {
            foreach (var script in this.SpellScripts)
            {
                script.OnSpellChanneling();
            }
            // Thresholds are checked from the last hit down in an else-if chain, so at most one
            // hit fires per update. If an update jumps past two thresholds, the later hit fires
            // first: with times 0.3, 0.6 and 0.9, a first check at 0.65 fires hit 2 and the next
            // check fires hit 1.
            if (CurrentChannelTime >= hit3CastTime && !isHit3Casted)
            {
                isHit3Casted = true;
                CastHitAoe(2);
            }
            else if (CurrentChannelTime >= hit2CastTime && !isHit2Casted)
            {
                isHit2Casted = true;
                CastHitAoe(1);
            }
            else if (CurrentChannelTime >= hit1CastTime && !isHit1Casted)
            {
                isHit1Casted = true;
                CastHitAoe(0);
            }
            // The vfx follow the same one-per-update chain, independent of the hits, so a slash
            // vfx can play before or after its hit depending on the configured times.
            if (CurrentChannelTime >= hit3PlayEffectTime && !isPlayedEffect3)
            {
                PlayEffect(2);
                isPlayedEffect3 = true;
            }
            else if (CurrentChannelTime >= hit2PlayEffectTime && !isPlayedEffect2)
            {
                PlayEffect(1);
                isPlayedEffect2 = true;
            }
            else if (CurrentChannelTime >= hit1PlayEffectTime && !isPlayedEffect1)
            {
                PlayEffect(0);
                isPlayedEffect1 = true;
            }
        }

        /// <summary>
        /// index 0 to 2 picks one entry of AoeVfxIds, so three entries are needed whenever aoe vfx
        /// are present.
        /// </summary>
        private void PlayEffect(int index)
        {
            if (SpellHelper.HasAoeVfx(this))
            {
                this.PlayVfxs(new int[] { AoeVfxIds[index] }, GetCastPosition(castInfo), GameHelper.RotationFromDirection(this.castInfo.CastDirection), this.Owner, null, castInfo.Target);
            }
        }

        private void CastHitAoe(int index)
        {
            // The aoe sound plays on every hit, at the caster position.
            if (SpellHelper.HasAoeSfx(this.SpellData))
            {
                this.PlaySfx(this.SpellData.AoeSfxID, GetCastPosition(castInfo), castInfo.Target);
            }
            if (this.SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
            {
                // Only the third hit (index 2) uses the configured box; hits one and two use the
                // spell's standard AOE shape.
                if (index == 2)
                {
                    Apply3rdSlashAoe(GetCastPosition(castInfo), this.castInfo.CastDirection,
                    new Vector3(slash3rdRectOffsetX, slash3rdRectOffsetY, slash3rdRectOffsetZ), new Vector3(slash3rdRectSizeX, slash3rdRectSizeY, slash3rdRectSizeZ), (target) =>
                    {
                        this.ApplyEffect(castInfo, target, null, GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnCast | ApplyEffectType.OnAOE));
                    });
                }
                else
                {
                    this.ApplyAoe(GetCastPosition(castInfo), this.castInfo.CastDirection, (targets) =>
                     {
                         this.ApplyAoeEffect(castInfo, targets, null, ApplyEffectType.OnCast | ApplyEffectType.OnAOE);
                     });
                }
            }
        }

        void Apply3rdSlashAoe(Vector3 position, Vector3 direction, Vector3 offset, Vector3 rectSize, System.Action<IAttackableUnit> callback = null)
        {
            RaycastHit[] hits = null;
            // The cross product of direction and up gives the horizontal side axis. In Unity's
            // left-handed space, forward (0,0,1) crossed with up gives (-1,0,0), so a positive
            // offset.x moves the box to the caster's left. offset.z moves it along direction and
            // offset.y moves it straight up.
            var cross = Vector3.Cross(direction, Vector3.up);
            var relativePos = offset.x * cross.normalized + offset.z * direction.normalized + offset.y * Vector3.up;
            // Half of rectSize is passed as half extents, and the box is turned to face direction.
            hits = Physics.BoxCastAll(position + relativePos, rectSize / 2f, Vector3.up, Quaternion.LookRotation(direction, Vector3.up),
                LayerMask.GetMask("ColliderDetector"));
            // The vfx is placed rectSize.z ahead along direction, rather than offset.z, with the
            // same side and height offsets as the box.
            var vfxPos = offset.x * cross.normalized + rectSize.z * direction.normalized + offset.y * Vector3.up;
            this.PlayVfx(this.slash3rdVfxId, position + vfxPos, Quaternion.identity, this.Owner);
            // IsAoeMiss starts true and is cleared by the first hit that yields a valid unit.
            IsAoeMiss = true;
            if (hits == null) return;
            foreach (var hit in hits)
            {
                // Only colliders carrying an ICollisionDetector whose ColliderCallback is an
                // attackable unit that passes ValidateTarget reach the callback.
                if (hit.collider.TryGetComponent<ICollisionDetector>(out var collider))
                {
                    var target = collider.ColliderCallback as IAttackableUnit;
                    if (target != null && this.ValidateTarget(target))
                    {
                        callback?.Invoke(target);
                        IsAoeMiss = false;
                    }
                }
            }
        }
        public override void OnSpellPreChannel()
        {
            base.OnSpellPreChannel();
            // Reset before each channel so a new channel replays every hit and vfx.
            isHit1Casted = isHit2Casted = isHit3Casted = false;
            isPlayedEffect1 = isPlayedEffect2 = isPlayedEffect3 = false;
        }

        protected override void FinishChannel()
        {
            // Cleared again when the channel ends, so the flags do not carry over past a channel.
            base.FinishChannel();
            isHit1Casted = isHit2Casted = isHit3Casted = false;
            isPlayedEffect1 = isPlayedEffect2 = isPlayedEffect3 = false;
        }
    }
}
