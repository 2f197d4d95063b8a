/*
 * Final-phase boss action that works through three spell groups in random order and succeeds once
 * all are done. Group 0 casts the three spell-3 variants in rotation until three casts succeed;
 * groups 1 and 2 each cast one spell once. Each update either starts a cast when none is in
 * progress, or waits until that spell's cancel point has passed and then retires the group if it
 * is finished. A cast that fails leaves its group in the list, so it is tried again on a later
 * update.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("PineTreeBoss")]
    public class PineTreeLastPhaseNew : BaseBotAction
    {
        private ISpell spell3_1;
        private ISpell spell3_2;
        private ISpell spell3_3;
        private ISpell spell4;
        private ISpell spell5;
        
        private bool isCastingSpell;
        private float startTime;
        private float waitTime;
        private int countSpell3;

        private ISpell[] spell3s;
        private List<int> idRandoms;
        private int curId;
        
        public override void OnStart()
        {
            base.OnStart();
            spell3_1 = BotCharacter.GetSpellByID(87);
            spell3_2 = BotCharacter.GetSpellByID(97);
            spell3_3 = BotCharacter.GetSpellByID(98);
            spell4 = BotCharacter.GetSpellByID(88);
            spell5 = BotCharacter.GetSpellByID(89);
            // Order sets the rotation used by group 0: spell3s[0], then [1], then [2].
            spell3s = new[] {spell3_1, spell3_2, spell3_3};
            
            // Groups still to run: 0 is the spell-3 rotation, 1 casts spell4 and 2 casts spell5;
            // each is removed once finished.
            idRandoms = new List<int>{0,1,2};
            curId = -1;
            countSpell3 = 0;
        }

        public override TaskStatus OnUpdate()
        {
            if (!isCastingSpell)
            {
                if (idRandoms.Count <= 0)
                {
                    return TaskStatus.Success;
                }

                // Once group 0 is chosen, curId stays 0 until three casts finish, so the spell-3
                // casts run back to back with no other group between them.
                if (curId != 0)
                {
                    curId = idRandoms[Random.Range(0, idRandoms.Count)];
                }
                
                switch (curId)
                {
                    case 0:
                        // countSpell3 counts only successful casts, so a failed cast repeats the
                        // same variant instead of skipping ahead.
                        var randomSpell = spell3s[countSpell3 % spell3s.Length];
                        CastSpell3(randomSpell);
                        break;
                    case 1:
                        CastSpell(spell4);
                        break;
                    case 2:
                        CastSpell(spell5);
                        break;
                }
            }
            else
            {
                // Strict comparison: Running continues until a frame strictly after startTime plus
                // waitTime.
                if (startTime + waitTime < Time.time)
                {
                    isCastingSpell = false;
                    if (curId == 0)
                    {
                        // Below three, curId stays 0 and the next update casts the next variant.
                        if (countSpell3 >= 3)
                        {
                            idRandoms.Remove(curId);
                            curId = -1;
                            countSpell3 = 0;
                        }
                    }
                    else
                    {
                        idRandoms.Remove(curId);
                        curId = -1;
                    }

                    // Checked here so the task ends on the same frame the last group finishes,
                    // instead of one update later.
                    if (idRandoms.Count <= 0)
                    {
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Running;
        }

        private void CastSpell(ISpell spell)
        {
            // Cleared first, so when no local character exists or CanCast refuses, no cast is in
            // progress and the next update chooses again.
            isCastingSpell = false;
            startTime = Time.time;
            var blendSource = BotCharacter.FindLocalCharacter();
            if (blendSource != null && BotCharacter.ControllingUnit.CanCast(spell))
            {
                BotCharacter.ControllingUnit.StopMovement();
                BotCharacter.ControllingUnit.StopDashing();
                waitTime = spell.GetAnimationCastCancelPoint();
                BotCharacter.ControllingUnit.Cast(spell, blendSource, (
                    blendSource.Position - BotCharacter.ControllingUnit.Position).normalized);
                isCastingSpell = true;
            }
        }

        private void CastSpell3(ISpell spell)
        {
            isCastingSpell = false;
            startTime = Time.time;
            var blendSource = BotCharacter.FindLocalCharacter();
            if (blendSource != null && BotCharacter.ControllingUnit.CanCast(spell))
            {
                BotCharacter.ControllingUnit.StopMovement();
                BotCharacter.ControllingUnit.StopDashing();
                waitTime = spell.GetAnimationCastCancelPoint();
                BotCharacter.ControllingUnit.Cast(spell, blendSource, (
                    blendSource.Position - BotCharacter.ControllingUnit.Position).normalized);
                isCastingSpell = true;
                // Counted only after a cast actually starts, which drives both the rotation and
                // the three-cast limit.
                countSpell3++;
            }
        }
    }
}
