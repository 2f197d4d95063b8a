/*
 * Accumulates the local player's dealt damage and elapsed time while the game state is Running.
 * Awake subscribes to damage events and OnDestroy unsubscribes; each hit from the local player
 * that is neither missed nor blocked adds its physical plus magic damage. Update adds frame time
 * and posts the total as an in-game time event whenever it differs from the previous frame's
 * value.
 */
using Med.SafeValue;
using CombatSystem.Core;
using UnityEngine;
namespace CombatSystem.GamePlay
{
	public class NormalGameRecordController : AGameRecordController
	{
		[SerializeField] private AGameControllerStates gameControllerStates;

		private SafeFloat characterDamageDeal;
        private SafeFloat timeFinish;
		public override float CharacterDamageDeal
		{
			get => characterDamageDeal.Value;
            protected set => characterDamageDeal.Value = value;
		}
		public override float TimeFinish
		{
			get => timeFinish.Value;
			protected set => timeFinish.Value = value;
		}

		private void Awake()
		{
			APIEventManager.Dispatcher.RegisterListener(EventID.TakeDamageEvent, OnDamageEvent);
		}
		private void OnDestroy()
		{
			APIEventManager.Dispatcher.RemoveListener(EventID.TakeDamageEvent,OnDamageEvent);
		}
		private void OnDamageEvent(object e)
		{
			if (gameControllerStates.CurrentStates != GameStates.Running)
				return;
			var info = (IDamageInfo)e;
			if (info.FromUnit != gameControllerStates.LocalPlayer)
				return;
			if (info.IsMissed || info.IsBlocked)
				return;
			CharacterDamageDeal += (info.PhysicDamage + info.MagicDamage);
		}

		/// <summary>
		/// Starts at -1 so the first Update posts the time even while it is still 0.
		/// </summary>
		private SafeFloat currentTimePlay = new SafeFloat(-1);

		private void Update()
		{
			if (gameControllerStates.CurrentStates == GameStates.Running)
			{
				TimeFinish += UnityEngine.Time.deltaTime;
			}
			float timePlay = TimeFinish;
			if (currentTimePlay.Value != timePlay)
			{
				APIEventManager.Dispatcher.PostEvent(EventID.IngameTimeUpdate,timePlay);
			}
			currentTimePlay.Value = timePlay;
		}
	}
}
