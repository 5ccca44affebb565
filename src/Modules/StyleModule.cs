/*
 * Tracks the current fighting style and the experience of each style group, and moves the player
 * to the highest style that the group's experience reaches. AddExpToCurrentStyleGroup scales the
 * gain by a perk and stores it, then TrySetLastUnlockedStyleInGroup picks the style through
 * CurrentStyleInGroup and applies it with SetCurrentStyle. SetCurrentStyle rebuilds the opened
 * actions, and the module raises events for a style change, a level-up and reaching the last
 * style.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogicBase;
using DraviBex.FencingSerialization;
using S;

namespace DraviBex.SharedLogic.Modules
{
	public class StyleModule
	{
		private SharedLogicCore _sharedLogicCore;
		public Action OnStyleChanged = () => { };
		public Action OnStyleLeveledUp = () => { };
		public Action OnStyleReachMaxLevel = () => { };

		public StyleModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		/// <summary>
		/// Does nothing when the style is already current, and throws for an unknown or locked
		/// style. Otherwise it replaces every opened action with the style's actions, all
		/// activated, before storing the id and firing OnStyleChanged.
		/// </summary>
		internal void SetCurrentStyle(string styleId)
		{
			if (CurrentStyle == styleId)
				return;

			var styleDef = _sharedLogicCore.Defs.Styles.FirstOrDefault(x => x.Id == styleId);
			if (styleDef == null)
			{
				throw new Exception("Style " + styleId + " doesn't exist in defs");
			}

			if (_sharedLogicCore.Context.LockerModule.IsLocked(styleDef.LockerId))
			{
				throw new Exception("Can't set style " + styleId + " as current - it is locked");
			}
			

			_sharedLogicCore.State.OpenedActions.Clear();
			foreach (var action in styleDef.Actions)
			{
				_sharedLogicCore.State.OpenedActions.Add(new BattleActionState() {IsActivated = true, Type = action});
			}

			this._sharedLogicCore.State.CurrentActionsSetId = styleId;
            
			OnStyleChanged();
		}

		/// <summary>
		/// Creates the group entry on first use, stores the new total, and then re-evaluates the
		/// style for the current group.
		/// </summary>
		private void SetStyleGroupExp(string styleGroupId, int exp)
		{
			var state = _sharedLogicCore.State.StyleGroupState.FirstOrDefault(x => x.StyleGroupId == styleGroupId);
			if (state == null)
			{
				state = new StyleGroupState() {StyleGroupId = styleGroupId};
				_sharedLogicCore.State.StyleGroupState.Add(state);
			}

			state.Exp = exp;
			TrySetLastUnlockedStyleInGroup(CurrentStyleGroup);
		}

		public int GetStyleGroupExp(string styleGroupId)
		{
			return GetStyleGroupState(styleGroupId).Exp;
		}

		/// <summary>
		/// When a perk multiplier exists, the gain is scaled and rounded to a whole number, so 10
		/// experience at a multiplier of 1.2 gives 12.
		/// </summary>
		internal void AddExpToCurrentStyleGroup(int amount)
		{
			var expMult = _sharedLogicCore.Context.PerkModule.GetPercCoeff(PerkType.StyleExp);
			if (expMult != null)
			{
				amount = LordaraMathf.RoundToInt(amount * expMult.Value);
			}
			var exp = GetStyleGroupExp(CurrentStyleGroup);
			SetStyleGroupExp(CurrentStyleGroup, exp + amount);
		}

		/// <summary>
		/// Returns a clone, so editing the result never changes the saved state. A missing group
		/// gives a fresh entry that is not added to the state.
		/// </summary>
		public StyleGroupState GetStyleGroupState(string styleGroupId)
		{
			var res = _sharedLogicCore.State.StyleGroupState.FirstOrDefault(x => x.StyleGroupId == styleGroupId);
			if (res == null)
			{
				res = new StyleGroupState() {StyleGroupId = styleGroupId};
			}

			return FencingSerializer.Clone(res);
		}

		/// <summary>
		/// The level-up event fires only when the chosen style differs from the previous one. The
		/// last style is the group's style with the highest MinExp.
		/// </summary>
		private void TrySetLastUnlockedStyleInGroup(string styleGroupId)
		{
			var prevStyle = CurrentStyle;

			SetCurrentStyle(CurrentStyleInGroup(styleGroupId).Id);

			if (prevStyle != CurrentStyle)
			{
				OnStyleLeveledUp();

				//максимальный уровень наконец то достигнут! Пока что только обработка про ачивки
				var currentStyleDef = _sharedLogicCore.Defs.Styles.First(x => x.Id == CurrentStyle);
				var realLastStyle = _sharedLogicCore.Defs.Styles.Where(x => x.GroupId == currentStyleDef.GroupId).OrderByDescending(x => x.MinExp).First();
				if (currentStyleDef.Id == realLastStyle.Id)
				{
					OnStyleReachMaxLevel();
				}
			}
		}

		/// <summary>
		/// Returns the last style, in definition order, of the group whose MinExp is at or below
		/// the group's experience. With MinExp 0, 300 and 600 and experience 450, it returns the
		/// second style. It throws when no style matches.
		/// </summary>
		public StyleDef CurrentStyleInGroup(string styleGroupId)
		{
			return _sharedLogicCore.Defs.Styles
				.Last(x => x.GroupId == styleGroupId && x.MinExp <= GetStyleGroupExp(styleGroupId));
		}

		public string CurrentStyleGroup
		{
			get
			{
				var styleDef = _sharedLogicCore.Defs.Styles.FirstOrDefault(x => x.Id == CurrentStyle);
				return styleDef.GroupId;
			}
		}

		public string CurrentStyle
		{
			get { return _sharedLogicCore.State.CurrentActionsSetId; }
		}
	}
}
