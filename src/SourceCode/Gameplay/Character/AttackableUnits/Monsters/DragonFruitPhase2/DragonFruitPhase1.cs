/*
 * Monster unit that stays hidden, without head UI or colliders, after Initialize. It listens for
 * CharacterDie from Awake until OnDestroy. On each event it counts monster-team objects, and when
 * exactly one remains it calls Die, naming itself as both parties.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using System;
using System.Linq;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class DragonFruitPhase1 : AttackableUnit
    {
        public override void Awake()
        {
            base.Awake();
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, this.OnDie);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, this.OnDie);
        }

        public override void Initialize()
        {
            base.Initialize();
            ((UnityEngine.Component)(object)this.GraphicHolder).gameObject.SetActive(false);
            (this.HeadUI as CharacterHeadUI).gameObject.SetActive(false);
            this.ColliderController.SetAllColliderActive(false);
        }

        private void OnDie(object obj)
        {
            // The payload is cast to ICharacterDieParameter, and a null payload is ignored.
            if ((ICharacterDieParameter)obj == null) return;
            if (GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster).Count() == 1)
            {
                this.Die(new CharacterDieParameters(this, this));
            }
        }
    }
}
