/*
 * Acts as a central publish-subscribe hub attached to a Unity object. Each kind of game
 * notification has a public event that listeners subscribe to, and a matching Send method that
 * other code calls to raise it. Every Send method forwards the sender and arguments unchanged and
 * does nothing when no handler is attached. Handlers run synchronously, in subscription order, so
 * a Send call returns only after all of them finish. An exception thrown in one handler stops the
 * later handlers and propagates to the caller of Send.
 */
using System;
using Game.Application.Event;
using UnityEngine;

namespace Game.Application
{
	public class EventManager : MonoBehaviour
	{
		/// <summary>
		/// Uses the plain EventHandler, so listeners receive only whatever EventArgs the caller
		/// passes and no typed data.
		/// </summary>
		public event EventHandler OnAttackInputEvent;
		public event EventHandler<OnBokosukaEventArgs> OnBokosukaEvent;
		public event EventHandler<OnActiveSkillEventArgs> OnActiveSkillEvent;
		public event EventHandler<BonusSkillArgs> OnBonusSkillEvent;
		public event EventHandler<OnPassiveSkillEventArgs> OnPassiveSkillEvent;
		public event EventHandler<EnemyStatusArgs> OnUpdateEnemyStatus;
		public event EventHandler<StageArgs> OnUpdateStage;
		public event EventHandler OnUpdateArea;
		public event EventHandler<GoldStatusArgs> OnUpdateGold;
		public event EventHandler<FairyArgs> OnFairy;
		public event EventHandler OnStartBattle;
		public event EventHandler OnStartBossBattle;
		/// <summary>
		/// Subscribers must use this exact event name, although the method that raises it is called
		/// SendRestartBossBattle.
		/// </summary>
		public event EventHandler OnRestertBossBattle;
		public event EventHandler OnEscapeBossBattle;
		public event EventHandler OnSuccessfulBossBattle;
		public event EventHandler OnFailedBossBattle;
		public event EventHandler<OnLevelUpEventArgs> OnLevelUp;
		public event EventHandler<SupportStatusArgs> OnUpdateSupportStatus;
		public event EventHandler<BattleStatusArgs> OnFixUpdateBattleStatus;
		public event EventHandler<DeckArgs> OnUpdateDeck;
		public event EventHandler<EvolutionArgs> OnUpdateEvolution;
		public event EventHandler<LevelUpArtifactArgs> OnLevelUpArtifact;
		/// <summary>
		/// This is a separate event from OnLevelUpArtifact, raised only by SendAfterLevelUpArtifact
		/// and carrying no artifact data of its own.
		/// </summary>
		public event EventHandler OnAfterLevelUpArtifact;
		public event EventHandler<LockArgs> OnUpdateLock;
		public event EventHandler OnPrestige;
		public event EventHandler<PrestigeChestArgs> OnPrestigeChest;
		public event EventHandler<ScenarioOpenArgs> OnOpenMainScenario;
		public event EventHandler<ScenarioArgs> OnScenario;
		public event EventHandler<OnNetworkEventArgs> OnNetwork;
		public event EventHandler<ItemArgs> OnUseItem;
        public event EventHandler<StopSkillTimerArgs> OnStopSkillTimer;

		public void SendAttackInputEvent (object sender, EventArgs e)
		{
			// The null check skips raising when nobody has subscribed, because invoking a null
			// delegate would throw a NullReferenceException.
			if (OnAttackInputEvent != null) {
				OnAttackInputEvent (sender, e);
			}
		}
		
		/// <summary>
		/// Every handler receives the caller's own OnBokosukaEventArgs instance, not a copy. A
		/// handler that changes value, value2 or fixDamage therefore changes them for later
		/// handlers and for the caller.
		/// </summary>
		public void SendBokosukaEvent (object sender, OnBokosukaEventArgs e)
		{
			if (OnBokosukaEvent != null) {
				OnBokosukaEvent (sender, e);
			}
		}
		
		/// <summary>
		/// OnStartBattle and OnStartBossBattle are separate events, so a listener that needs both
		/// kinds of battle start must subscribe to each.
		/// </summary>
		public void SendStartBattle (object sender, EventArgs e)
		{
			if (OnStartBattle != null) {
				OnStartBattle (sender, e);
			}
		}
		
		public void SendStartBossBattle (object sender, EventArgs e)
		{
			if (OnStartBossBattle != null) {
				OnStartBossBattle (sender, e);
			}
		}
		
		public void SendRestartBossBattle (object sender, EventArgs e)
		{
			if (OnRestertBossBattle != null) {
				OnRestertBossBattle (sender, e);
			}
		}
		
		public void SendEscapeBossBattle (object sender, EventArgs e)
		{
			if (OnEscapeBossBattle != null) {
				OnEscapeBossBattle (sender, e);
			}
		}
		
		public void SendSuccessfulBossBattle (object sender, EventArgs e)
		{
			if (OnSuccessfulBossBattle != null) {
				OnSuccessfulBossBattle (sender, e);
			}
		}
		
		public void SendFailedBossBattle (object sender, EventArgs e)
		{
			if (OnFailedBossBattle != null) {
				OnFailedBossBattle (sender, e);
			}
		}

		/// <summary>
		/// Handlers share one OnLevelUpEventArgs object and see it as it stands when each one runs.
		/// </summary>
		public void SendLevelUpEvent (object sender, OnLevelUpEventArgs e)
		{
			if (OnLevelUp != null) {
				OnLevelUp (sender, e);
			}
		}

		public void SendUpdateSupportStatus (object sender, SupportStatusArgs e)
		{
			if (OnUpdateSupportStatus != null) {
				OnUpdateSupportStatus (sender, e);
			}
		}

		public void SendFixUpdateBattleStatus (object sender, BattleStatusArgs e)
		{
			if (OnFixUpdateBattleStatus != null) {
				OnFixUpdateBattleStatus (sender, e);
			}
		}

		public void SendUpdateDeck (object sender, DeckArgs e)
		{
			if (OnUpdateDeck != null) {
				OnUpdateDeck (sender, e);
			}
		}

		public void SendUpdateEvolution (object sender, EvolutionArgs e)
		{
			if (OnUpdateEvolution != null) {
				OnUpdateEvolution (sender, e);
			}
		}

		public void SendLevelUpArtifact (object sender, LevelUpArtifactArgs e)
		{
			if (OnLevelUpArtifact != null) {
				OnLevelUpArtifact (sender, e);
			}
		}

		public void SendAfterLevelUpArtifact (object sender, EventArgs e)
		{
			if (OnAfterLevelUpArtifact != null) {
				OnAfterLevelUpArtifact (sender, e);
			}
		}

		public void SendUpdateLock (object sender, LockArgs e)
		{
			if (OnUpdateLock != null) {
				OnUpdateLock (sender, e);
			}
		}

		public void SendPrestige (object sender, EventArgs e)
		{
			if (OnPrestige != null) {
				OnPrestige (sender, e);
			}
		}

		public void SendPrestigeChest (object sender, PrestigeChestArgs e)
		{
			if (OnPrestigeChest != null) {
				OnPrestigeChest (sender, e);
			}
		}

		public void SendOpenMainScenario(object sender, ScenarioOpenArgs e) {
			if (OnOpenMainScenario != null) {
				OnOpenMainScenario (sender, e);
			}
		}

		public void SendScenario (object sender, ScenarioArgs e)
		{
			if (OnScenario != null) {
				OnScenario (sender, e);
			}
		}

		/// <summary>
		/// Handlers receive the caller's OnActiveSkillEventArgs object itself. Its Set methods are
		/// public, so a handler that calls one changes the kind, slot and UID seen by every later
		/// handler.
		/// </summary>
		public void SendActiveSkillEvent (object sender, OnActiveSkillEventArgs e) {
			if (OnActiveSkillEvent != null) {
				OnActiveSkillEvent(sender, e);
			}
		}

		public void SendBonusSkillEvent (object sender, BonusSkillArgs e) {
			if (OnBonusSkillEvent != null) {
				OnBonusSkillEvent (sender, e);
			}
		}
		
		public void SendPassiveSkillEvent (object sender, OnPassiveSkillEventArgs e) {
			if (OnPassiveSkillEvent != null) {
				OnPassiveSkillEvent(sender, e);
			}
		}
		
		public void SendUpdateEnemyStatus (object sender, EnemyStatusArgs e)
		{
			if (OnUpdateEnemyStatus != null) {
				OnUpdateEnemyStatus (sender, e);
			}
		}

		public void SendUpdateStage (object sender,
		                             StageArgs e)
		{
			if (OnUpdateStage != null) {
				OnUpdateStage (sender, e);
			}
		}

		/// <summary>
		/// Area updates carry only a plain EventArgs, with no typed data describing the new area.
		/// </summary>
		public void SendUpdateArea (object sender, EventArgs e)
		{
			if (OnUpdateArea != null) {
				OnUpdateArea (sender, e);
			}
		}
		
		public void SendUpdateGold (object sender, GoldStatusArgs e)
		{
			if (OnUpdateGold != null) {
				OnUpdateGold (sender, e);
			}
		}
		
		public void SendFairy (object sender, FairyArgs e)
		{
			if (OnFairy != null) {
				OnFairy (sender, e);
			}
		}
		
		public void SendNetworkEvent (object sender, OnNetworkEventArgs e)
		{
			if (OnNetwork != null) {
				OnNetwork (sender, e);
			}
		}
		
		public void SendUseItem(object sender, ItemArgs e)
		{
			if(OnUseItem != null)
			{
				OnUseItem(sender, e);
			}
		}

		public void SendStopSkillTimer(object sender, StopSkillTimerArgs e)
		{
			if (OnStopSkillTimer != null)
			{
				OnStopSkillTimer(sender, e);
			}
		}
	}//class
}//namespace
