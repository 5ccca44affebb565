/*
 * Records passed tutorial steps and learned actions as bits in two integers of the state, raising
 * an event each time one is set, and answers queries by testing those bits. Bits are only ever
 * OR-ed in here, so nothing is cleared, and setting a flag again still raises its event.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Modules
{
	public class TutorialModule
	{
		public Action<TutorialFlags> OnTutorialFlagSet = flag => { };
		public Action<TutorialActionFlags> OnActionLearned = action => { };
		/// <summary>
		/// The low six bits, 63; IsAllActionLearned holds only when all six of them are set.
		/// </summary>
		private const int AllActionsMask = (int) (TutorialActionFlags.LungeLearned | TutorialActionFlags.RecoveryLearned |
			TutorialActionFlags.AimedBlowLowHitLearned | TutorialActionFlags.AimedBlowHighHitLearned |
			TutorialActionFlags.DirectAttackLowHitLearned | TutorialActionFlags.DirectAttackHighHitLearned);
		private readonly SharedLogicCore _sharedLogicCore;

		public TutorialModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		internal void SetTutorialInfoPassed(TutorialFlags flag)
		{
			_sharedLogicCore.State.TutorialSteps |= (int) flag;
			OnTutorialFlagSet(flag);
		}

		internal void SetActionLearned(TutorialActionFlags flag)
		{
			_sharedLogicCore.State.LearnedActions |= (int) flag;
			OnActionLearned(flag);
		}

		/// <summary>
		/// Maps six action types to their learned flags; every other action type counts as learned.
		/// </summary>
		public bool IsActionLearned(BattleActionType action)
		{
			switch (action)
			{
				case BattleActionType.Lunge:
					return IsActionLearned(TutorialActionFlags.LungeLearned);
				case BattleActionType.Recovery:
					return IsActionLearned(TutorialActionFlags.RecoveryLearned);
				case BattleActionType.AimedBlowLH:
					return IsActionLearned(TutorialActionFlags.AimedBlowLowHitLearned);
				case BattleActionType.AimedBlowHH:
					return IsActionLearned(TutorialActionFlags.AimedBlowHighHitLearned);
				case BattleActionType.DirectAttackLH:
					return IsActionLearned(TutorialActionFlags.DirectAttackLowHitLearned);
				case BattleActionType.DirectAttackHH:
					return IsActionLearned(TutorialActionFlags.DirectAttackHighHitLearned);
				default:
					return true; // Действие доступно по умолчанию
			}
		}

		public bool IsAllActionLearned
		{
			get { return (_sharedLogicCore.State.LearnedActions & AllActionsMask) == AllActionsMask; }
		}
		
		/// <summary>
		/// For a flag with several bits, every one of those bits must be set.
		/// </summary>
		public bool IsActionLearned(TutorialActionFlags flag)
		{
			return (_sharedLogicCore.State.LearnedActions & (int) flag) == (int) flag;
		}

		public bool IsStepPassed(TutorialFlags flag)
		{
			return (_sharedLogicCore.State.TutorialSteps & (int) flag) == (int) flag;
		}
	}
}
