/*
 * Chooses AI opponent behavior from the player's skill points. The current PvE and PvP skill defs
 * are the last entries in their lists whose activation threshold the player's points reach. PvE
 * skill and the current campaign tier then form the id of a behavior def, unless the AI settings
 * name a preset.
 */
using System.Linq;
using DraviBex.SharedLogic.Defs;

namespace DraviBex.SharedLogic.Modules
{
	public class PlayerSkillModule
	{
		private SharedLogicCore _sharedLogicCore;

		public PlayerSkillModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		public int CurrentPveSkillLevel
		{
			get { return CurrentPveSkillDef.Difficulty; }
		}

		public int MinPvpSkillLevel
		{
			get { return CurrentPvpSkillDef.MinDifficulty; }
		}

		public int MaxPvpSkillLevel
		{
			get { return CurrentPvpSkillDef.MaxDifficulty; }
		}


		public AIBehaviorDef GetPveAiBehavior(AISettingsDef aiSettingsDef, int skill)
		{
			var behaviorId = aiSettingsDef.BehaviorPreset;
			var tier = _sharedLogicCore.Context.CampaignModule.GetCurrentTierDef().Tier;

			if (string.IsNullOrEmpty(behaviorId))
			{
				// Without a preset, the id joins the tier enum name and the skill, so Tier_0 with
				// skill 0 gives "Tier_0_0". FirstOrDefault returns null when no def matches.
				behaviorId = tier + "_" + skill;
			}

			return _sharedLogicCore.Defs.AiBehaviorDefs.FirstOrDefault(x => x.Id == behaviorId);
		}

		public AIBehaviorDef GetPveAiBehaviorBySkill(AISettingsDef aiSettingsDef)
		{
			var currentTier = _sharedLogicCore.Context.CampaignModule.GetCurrentTierDef().Tier;
			int skill = 0;

			if (currentTier == S.CampaignTier.Tier_0)
			{
				skill = 0;
			}
			else
			{
				skill = CurrentPveSkillLevel;
			}

			return GetPveAiBehavior(aiSettingsDef, skill);
		}

		internal PvpSkillSettingsDef CurrentPvpSkillDef
		{
			get
			{
				// Scans from the end, so with thresholds 0, 100 and 250 and 120 points it returns
				// the 100 entry. Points below every threshold give null, and the level properties
				// then throw.
				for (var i = _sharedLogicCore.Defs.PvpSkillSettings.Count - 1; i >= 0; i--)
				{
					var pvpSkillDef = _sharedLogicCore.Defs.PvpSkillSettings[i];
					if (_sharedLogicCore.State.PvpSkillPoints >= pvpSkillDef.MinPointsToActivate) return pvpSkillDef;
				}

				return null;
			}
		}

		internal PlayerSkillSettingsDef CurrentPveSkillDef
		{
			get
			{
				for (var i = _sharedLogicCore.Defs.PlayerSkillSettings.Count - 1; i >= 0; i--)
				{
					var pveSkillDef = _sharedLogicCore.Defs.PlayerSkillSettings[i];
					if (_sharedLogicCore.State.DifficultySkillPoints >= pveSkillDef.MinPointsToActivate) return pveSkillDef;
				}

				return null;
			}
		}
	}
}
