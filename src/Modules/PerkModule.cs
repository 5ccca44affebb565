/*
 * Answers perk lookups from the banner selected in state; each banner def carries one perk type
 * and coefficient.
 */
using DraviBex.SharedLogic.Defs;
using System.Linq;

namespace DraviBex.SharedLogic.Modules
{
    public class PerkModule
    {
        private readonly SharedLogicCore _sharedLogicCore;

        public PerkModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }
        
        /// <summary>
        /// Returns the coefficient only for the selected banner's perk type, else null; First
        /// throws if the selected banner has no def.
        /// </summary>
        public float? GetPercCoeff(S.PerkType perk)
        {
            var bannerDef = _sharedLogicCore.Defs.Banners.First(x => x.Id == _sharedLogicCore.State.Banner);
            if (bannerDef.PerkType == perk)
            {
                return bannerDef.PerkCoeff;
            }
            return null;
        }
    }
}
