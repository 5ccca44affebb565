/*
 * Decides whether a content locker still blocks something and records explicit unlocks. A locker
 * opens in three ways: it was unlocked directly, its def level is reached, or its mission's level
 * state is passed at stage 0. The banner perk can also open the coach customization locker.
 * Explicit unlocks go into state once each and raise a callback. The debug path unlocks every
 * locker referenced by menu, customization, weapon, style group, club slot and banner defs.
 */
using DraviBex.SharedLogic.Defs;
using System;
using System.Linq;

namespace DraviBex.SharedLogic.Modules
{
    public class LockerModule
    {
        SharedLogicCore _sharedLogicCore;
        private PerkModule _perkModule;

        public Action<string> OnLockerUnlocked = s => { };

        public LockerModule(SharedLogicCore sharedLogicCore, PerkModule perkModule)
        {
            _sharedLogicCore = sharedLogicCore;
            _perkModule = perkModule;
        }

        /// <summary>
        /// Checks run in this order: empty id, explicit unlock, level rule, mission rule, then the
        /// perk and special ids. An id not in the defs throws, wrapping the lookup error.
        /// </summary>
        public bool IsLocked(string lockerId)
        {
            if (string.IsNullOrEmpty(lockerId))
            {
                return false;
            }

            if (_sharedLogicCore.State.UnlockedLockers.Contains(lockerId))
            {
                return false;
            }

            LockerDef lockerDef;
            try
            {
                lockerDef = _sharedLogicCore.Defs.LockerDefs.First(x => x.Id == lockerId);
            }
            catch (InvalidOperationException e)
            {
                throw new Exception("Problem with locker: " + lockerId, e);
            }

            // A positive level makes the locker purely level-based, so the mission and special-id
            // checks are never reached.
            if (lockerDef.Level > 0)
            {
                return _sharedLogicCore.Context.ExperienceModule.Level < lockerDef.Level;
            }

            var requirementsMet = false;
            // Only the first level state with the mission id counts. Its level def must exist or
            // First throws, and it counts only if the stage is 0 and it was passed.
            for (int i = 0; i < _sharedLogicCore.State.Levels.Count; i++)
            {
                var levelState = _sharedLogicCore.State.Levels[i];
                if (levelState.Id == lockerDef.MissionId)
                {
                    var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == levelState.Id);
                    requirementsMet = levelDef.Stage == 0 && levelState.Passed;

                    break;
                }
            }
            
            // Comes after the mission check but before the special-id rule, so the perk opens this
            // locker whatever its mission state.
            if (_perkModule.GetPercCoeff(S.PerkType.CoachCustomizationUnlocked).HasValue && lockerId == "coach_customization")
                return false;

            // The special id stays locked on this path even with its mission passed; only an
            // explicit unlock or a positive def level opens it.
            return lockerDef.Id == "Never_Unlock" || !requirementsMet;
        }

        /// <summary>
        /// Ids not in the defs throw; a repeat unlock changes nothing and raises no callback.
        /// </summary>
        internal void Unlock(string lockerId)
        {
            if (_sharedLogicCore.Defs.LockerDefs.All(x => x.Id != lockerId))
                throw new Exception($"Locker {lockerId} doesn't exist in defs!");
            
            if (!_sharedLogicCore.State.UnlockedLockers.Contains(lockerId))
            {
                _sharedLogicCore.State.UnlockedLockers.Add(lockerId);
                OnLockerUnlocked.Invoke(lockerId);
            }
        }

        /// <summary>
        /// Ids shared by several defs do no harm, since Unlock ignores repeats. Any referenced id
        /// missing from the locker defs throws partway, leaving earlier unlocks in place.
        /// </summary>
        internal void DebugUnlockAll()
        {
            foreach (var menuButtonDef in _sharedLogicCore.Defs.MenuButtons)
                if (!string.IsNullOrEmpty(menuButtonDef.LockerId))
                    Unlock(menuButtonDef.LockerId);
            
            foreach (var customizationDef in _sharedLogicCore.Defs.CustomizationDefs)
                if (!string.IsNullOrEmpty(customizationDef.LockerId))
                    Unlock(customizationDef.LockerId);
            
            foreach (var weaponDef in _sharedLogicCore.Defs.WeaponDefs)
                if (!string.IsNullOrEmpty(weaponDef.LockerId))
                    Unlock(weaponDef.LockerId);
            
            foreach (var styleGroupDef in _sharedLogicCore.Defs.StyleGroups)
                if (!string.IsNullOrEmpty(styleGroupDef.LockerId))
                    Unlock(styleGroupDef.LockerId);
            
            foreach (var clubMissionSlot in _sharedLogicCore.Defs.ClubMissionSlots)
                if (!string.IsNullOrEmpty(clubMissionSlot.LockerId))
                    Unlock(clubMissionSlot.LockerId);

            foreach (var bannerDef in _sharedLogicCore.Defs.Banners)
                if (!string.IsNullOrEmpty(bannerDef.LockerId))
                    Unlock(bannerDef.LockerId);
        }
    }
}
