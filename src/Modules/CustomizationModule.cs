/*
 * Stores one chosen item and color per body part and pays a one-time prize when a third item from
 * the same set is worn. SetCustomization measures the largest set before and after each change,
 * and a rise from 2 to 3 pays the new item's group prize, once per group and never for default
 * items. The counting is anchored on the hand-and-nose, mask and jacket color parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
    public class CustomizationModule
    {
        public Action<S.CustomizationPart, string, string> OnCustomizationChanged = (part, s, colorHex) => { };
        public Action<string> OnCollectionCompleted = (string s) => { };
        private readonly S.SportsmanState _state;
        private readonly Definitions _defs;
        private readonly SharedLogicCore _sharedLogicCore;

        public CustomizationModule(SharedLogicCore sharedLogicCore)
        {
            _defs = sharedLogicCore.Defs;
            _state = sharedLogicCore.State;
            _sharedLogicCore = sharedLogicCore;
        }

        public List<S.CustomizationPartState> StateClone => FencingSerializer.Clone(_state.Customization);

        /// <summary>
        /// With no stored choice, returns the id of the part's default definition.
        /// </summary>
        public string CustomizationByPart(S.CustomizationPart part)
        {
            S.CustomizationPartState state = _state.Customization.FirstOrDefault(x => x.Part == part);
            if (state != null)
            {
                return state.Id;
            }
            else
            {
                return _defs.CustomizationDefs.First(x => x.Part == part && x.Default).Id;
            }
        }
        
        /// <summary>
        /// This has no default: First throws when the part has never been set.
        /// </summary>
        public string CustomizationColorByPart(S.CustomizationPart part)
        {
            return _state.Customization.First(x => x.Part == part).Color;
        }

        /// <summary>
        /// Updates the part's entry in place or appends one, so each part has at most one entry.
        /// Example: if the jacket and mask already come from group G, setting the hand to a G item
        /// raises the count from 2 to 3 and pays G's prize.
        /// </summary>
        internal void SetCustomization(S.CustomizationPart part, string id, string colorId, DateTime dateTime)
        {
            int lastGroup = SameGroupCustomization;
            S.CustomizationPartState state = _state.Customization.FirstOrDefault(x => x.Part == part);
            if (state != null)
            {
                state.Id = id;
                state.Color = colorId;
            }
            else
            {
                _state.Customization.Add(new S.CustomizationPartState { Part = part, Id = id, Color = colorId });
            }

            OnCustomizationChanged(part, id, colorId);
            int newGroup = SameGroupCustomization;

            if (lastGroup == 2 && newGroup == 3)
            {
                CustomizationDef def = _sharedLogicCore.Defs.CustomizationDefs.First(x => x.Id == id);
                if (IsRevenueAvailable(def))
                {
                    RevenueUtils.GiveRevenue(_sharedLogicCore, 
                        _sharedLogicCore.Defs.Revenues.First(x => x.Id == def.RevenueId), dateTime);
                    _sharedLogicCore.State.UsedCustomizationGroup.Add(def.GroupId);
                    OnCollectionCompleted(def.RevenueId);
                }
            }
        }

        /// <summary>
        /// True while the item's group has not yet paid out and the item is not a default.
        /// </summary>
        public bool IsRevenueAvailable(CustomizationDef customizationDef)
        {
            return !_sharedLogicCore.State.UsedCustomizationGroup.Contains(customizationDef.GroupId) &&
                   !customizationDef.Default;
        }

        /// <summary>
        /// The largest set count among the three anchor parts.
        /// </summary>
        internal int SameGroupCustomization
        {
            get
            {
                int left = CountCustomizationWithSameGroup(S.CustomizationPart.HandAndNoseColor);
                int center = CountCustomizationWithSameGroup(S.CustomizationPart.MaskColor);
                int right = CountCustomizationWithSameGroup(S.CustomizationPart.JacketColor);

                return LordaraMathf.Max(left, center, right);
            }
        }

        /// <summary>
        /// Counts the stored items that share the anchor part's group and carry a set bonus, either
        /// FocusThresholdBonusFullSet or RevenueSetBonus above 0. It returns 0 when the anchor part
        /// is unset, and the anchor is counted only if its own item has a bonus.
        /// </summary>
        private int CountCustomizationWithSameGroup(S.CustomizationPart part)
        {
            S.CustomizationPartState firstCustomization =
                _sharedLogicCore.State.Customization.FirstOrDefault(x => x.Part == part);
            if (firstCustomization == null)
            {
                return 0;
            }

            CustomizationDef defFirst =
                _sharedLogicCore.Defs.CustomizationDefs.First(x => x.Id == firstCustomization.Id);

            int count = 0;
            for (int i = 0; i < _sharedLogicCore.State.Customization.Count; i++)
            {
                string customizationId = _sharedLogicCore.State.Customization[i].Id;
                CustomizationDef def = _sharedLogicCore.Defs.CustomizationDefs.First(x => x.Id == customizationId);
                if(def.FocusThresholdBonusFullSet > 0 || def.RevenueSetBonus > 0) {
                    if (def.GroupId == defFirst.GroupId)
                    {
                        count++;
                    }    
                }
                
            }

            return count;
        }
    }
}
