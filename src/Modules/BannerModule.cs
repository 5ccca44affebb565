/*
 * Changes the player's banner in the shared state after ownership and country checks, and reports
 * each change through OnChangeBanner.
 */
using System.Linq;
using DraviBex.SharedLogic.Defs;

namespace DraviBex.SharedLogic.Modules
{
    public class BannerModule
    {
        private SharedLogicCore _sl;
        /// <summary>
        /// Starts as an empty handler, so it can be invoked without a null check.
        /// </summary>
        public System.Action<string> OnChangeBanner = s => { };

        public BannerModule(SharedLogicCore sharedLogicCore)
        {
            _sl = sharedLogicCore;
        }

        /// <summary>
        /// Logs and returns with state unchanged and no event raised when the banner is not owned,
        /// or is a country flag whose Id differs from State.Country; an unknown id makes First
        /// throw.
        /// </summary>
        internal void SetBanner(string bannerId)
        {
            var defs = _sl.Defs;
            
            var def = defs.Banners.First(x => x.Id == bannerId);
            var propertyId = def.PropertyId;
            if (!_sl.Context.PropertyModule.IsPropertyOwned(propertyId))
            {
                _sl.Log("Can't set banner - you must own it before");
                return;
            }

            if (def.IsCountryFlag)
            {
                
                if (def.Id != _sl.State.Country)
                {
                    _sl.Log("Can't set banner - 'state.country' incompatible with 'state.banner'");
                    return;
                }
            }
            
            _sl.State.Banner = bannerId;
            OnChangeBanner(bannerId);

            
        }
    }
}
