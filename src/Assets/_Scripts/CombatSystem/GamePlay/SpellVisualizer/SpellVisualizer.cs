/*
 * Drives four scene-assigned indicators (skill shot, location, range and cone) from the casting
 * type of one spell of inGameCharacter. ActiveVisualizer must run first: it looks up the spell by
 * slot, stores it and sizes the indicators that the spell's casting type uses. VisualizeSpell with
 * a direction then shows those indicators and aims or places them each time it is called,
 * returning early while no spell is stored. DisableVisualizer forgets the spell and hides all four
 * indicators.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class SpellVisualizer : ASpellVisualizer
    {
        private ISpell currentVisualizeSpell;
        /// <summary>
        /// Holds the stick direction moved onto the ground plane: x stays x, the 2D y goes to z,
        /// and y stays 0.
        /// </summary>
        private Vector3 currentSelectDirect = Vector3.zero;

        [SerializeField]
        private BaseSpellIndicator skillShotIndicator;
        [SerializeField]
        private BaseSpellIndicator skillLocationIndicator;
        [SerializeField]
        private BaseSpellIndicator skillRangeIndicator;
        [SerializeField]
        private BaseSpellIndicator skillConeIndicator;

        [SerializeField]
        private AttackableUnit inGameCharacter;

        #region variables for visualize spell
        private float visualizeAngle;
        private Vector3 visualizePosition;
        private Vector3 visualizeDirection;
        #endregion

        public override IAttackableUnit Actor => inGameCharacter;

        public ISpellIndicator SkillShotIndicator => skillShotIndicator;
        public ISpellIndicator SkillLocationIndicator => skillLocationIndicator;
        public ISpellIndicator SkillRangeIndicator => skillRangeIndicator;
        public ISpellIndicator SkillConeIndicator => skillConeIndicator;

        private void LateUpdate()
        {
            // Resets the world rotation every late frame so the indicators under this object are
            // not turned along with its parent.
            transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// Takes no action; this class works from the spell stored by ActiveVisualizer and uses the
        /// one-argument overload.
        /// </summary>
        public override void VisualizeSpell(byte spellSlot, Vector2 direction)
        {
            
        }

        public override void VisualizeSpell(Vector2 direction)
        {
            if (currentVisualizeSpell == null)
                return;
            currentSelectDirect.x = direction.x;
            currentSelectDirect.z = direction.y;
            // Cases match the whole flag value exactly, so a combination that is not listed, such
            // as Target | AOE, falls to default and shows nothing.
            switch (currentVisualizeSpell.SpellData.CastingTypeFlags)
            {
                case CastingType.Self:
                    break;
                case CastingType.Target:
                    SkillRangeIndicator.Show();
                    break;
                case CastingType.Location:
                    SkillRangeIndicator.Show();
                    SkillLocationIndicator.Show();
                    visualizeDirection = GameHelper.ModifyDirectByCurrentView(this.currentSelectDirect);
                    // Places the target spot along the view-adjusted direction, scaled by stick
                    // magnitude and CastRange. A magnitude of 0.5 with a CastRange of 8 puts it 4
                    // times the adjusted direction away from this object.
                    visualizePosition = transform.position + visualizeDirection * direction.magnitude * currentVisualizeSpell.SpellData.CastRange;
                    visualizeAngle = GameHelper.Angle(GameHelper.ModifyDirectByCurrentView(this.currentSelectDirect));

                    SkillLocationIndicator.SetPosition(visualizePosition);
                    break;
                case CastingType.SelfDirection:
                    SkillShotIndicator.Show();
                    // The angle of the view-adjusted direction turns the rectangle sized in
                    // ActiveVisualizer toward the aim.
                    visualizeAngle = GameHelper.Angle(GameHelper.ModifyDirectByCurrentView(this.currentSelectDirect));
                    SkillShotIndicator.SetRotation(visualizeAngle);
                    break;
                case CastingType.Self | CastingType.Target:
                    break;
                case CastingType.Self | CastingType.Location | CastingType.AOE:
                    SkillRangeIndicator.Show();
                    break;
                case CastingType.SelfDirection | CastingType.AOE:
                    SkillConeIndicator.Show();
                    visualizeAngle = GameHelper.Angle(GameHelper.ModifyDirectByCurrentView(this.currentSelectDirect));
                    SkillConeIndicator.SetRotation(visualizeAngle);
                    break;
                default:
                    break;
            }
        }

        public override void ActiveVisualizer(byte spellSlot)
        {
            if (Actor == null)
            {
                currentVisualizeSpell = null;
                return;
            }
            currentVisualizeSpell = Actor.GetSpellBySlot(spellSlot);
            if (currentVisualizeSpell == null)
            {
                return;
            }
            // Only sizes the indicators here; showing and aiming happen in VisualizeSpell under
            // the same casting type.
            switch (currentVisualizeSpell.SpellData.CastingTypeFlags)
            {
                case CastingType.Self:
                    break;
                case CastingType.Target:
                    SkillRangeIndicator.SetRadius(currentVisualizeSpell.SpellData.CastRange);
                    break;
                case CastingType.Location:
                    SkillRangeIndicator.SetRadius(currentVisualizeSpell.SpellData.CastRange);
                    if (currentVisualizeSpell.SpellData.AoeType == SpellAoeType.AoeCircle)
                        SkillLocationIndicator.SetRadius(currentVisualizeSpell.SpellData.AoeCircleRadius);
                    else if (currentVisualizeSpell.SpellData.AoeType == SpellAoeType.AoeCone)
                    {
                        SkillLocationIndicator.SetRadius(currentVisualizeSpell.SpellData.AoeCircleRadius);
                        SkillRangeIndicator.SetAngleOfCone(currentVisualizeSpell.SpellData.AoeConeAngle);
                    }
                    break;
                case CastingType.SelfDirection:
                    // Makes a rectangle with a fixed width of 0.5 and a length equal to the cast
                    // range.
                    SkillShotIndicator.SetSizeRect(0.5f, currentVisualizeSpell.SpellData.CastRange);
                    break;
                case CastingType.Self | CastingType.Target:
                    break;
                case CastingType.Self | CastingType.Location | CastingType.AOE:
                    ActiveAoeIndicator(currentVisualizeSpell);
                    break;
                case CastingType.SelfDirection | CastingType.AOE:
                    ActiveAoeIndicator(currentVisualizeSpell);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Used by both AOE combinations. A circle AOE sets the range indicator to the cast range,
        /// and a cone AOE sets the cone's radius to the cast range and its angle to AoeConeAngle.
        /// Any other AoeType sets nothing.
        /// </summary>
        private void ActiveAoeIndicator(ISpell spell)
        {
            if (spell.SpellData.AoeType == SpellAoeType.AoeCircle)
                SkillRangeIndicator.SetRadius(spell.SpellData.CastRange);
            else if (spell.SpellData.AoeType == SpellAoeType.AoeCone)
            {
                SkillConeIndicator.SetRadius(spell.SpellData.CastRange);
                SkillConeIndicator.SetAngleOfCone(spell.SpellData.AoeConeAngle);
            }
        }

        public override void DisableVisualizer()
        {
            // Clearing the spell makes later VisualizeSpell calls return early until
            // ActiveVisualizer runs again.
            currentVisualizeSpell = null;
            SkillShotIndicator.Hide();
            SkillLocationIndicator.Hide();
            SkillConeIndicator.Hide();
            SkillRangeIndicator.Hide();
        }

        private void OnDrawGizmos()
        {
            if (currentVisualizeSpell == null)
                return;
            // Draws an editor aid: a wire sphere with a radius of the cast range around this
            // object while a spell is stored.
            Gizmos.DrawWireSphere(transform.position, currentVisualizeSpell.SpellData.CastRange);
        }

        /// <summary>
        /// Takes no action; the four indicators are serialized fields, so there is no cache to
        /// empty.
        /// </summary>
        public override void Clear()
        {
            
        }
    }
}
