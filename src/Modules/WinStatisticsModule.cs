/*
 * Counts wins by PvP, PvE, tournament and style group in the state's WinStatistics, which the
 * constructor creates when it is absent. The register methods only increment, and the style-group
 * method raises events so that other code can track progress.
 */
using System;
using System.Linq;
using S;

namespace DraviBex.SharedLogic.Modules
{
    
	public class WinStatisticsModule
	{
		private SharedLogicCore _sharedLogicCore;
		public Action OnWinWithNewStyle = () => { };
		public Action<int, int> OnWinWithStyleGroup = (current, total) => { };

		public WinStatisticsModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
            
			//обработка старых сейвов
			if (_sharedLogicCore.State.WinStatistics == null)
			{
				_sharedLogicCore.State.WinStatistics = new WinStatistics();
			}
		}

		internal void RegisterWinPVP()
		{
			_sharedLogicCore.State.WinStatistics.WinsInPVP++;
		}

		internal void RegisterWinPVE()
		{
			_sharedLogicCore.State.WinStatistics.WinsInPVE++;
		}

		internal void RegisterWinInTournament()
		{
			_sharedLogicCore.State.WinStatistics.WinsInTournament++;
		}

		/// <summary>
		/// The first win with a group adds its entry and fires OnWinWithNewStyle before the count
		/// goes up. OnWinWithStyleGroup then reports the number of groups with wins against the
		/// total number of groups in the definitions, for example 2 and 5.
		/// </summary>
		internal void RegisterWinWithStyleGroup(string styleGroupId)
		{
			var styleGr = _sharedLogicCore.State.WinStatistics.WinsWithStyleGroup.FirstOrDefault(x => x.StyleGroupId == styleGroupId);
			if (styleGr == null)
			{
				styleGr = new WinWithStyleGroup() {StyleGroupId = styleGroupId};
				_sharedLogicCore.State.WinStatistics.WinsWithStyleGroup.Add(styleGr);
				OnWinWithNewStyle();
			}
			styleGr.Amount++;
                
			OnWinWithStyleGroup(_sharedLogicCore.State.WinStatistics.WinsWithStyleGroup.Count, _sharedLogicCore.Defs.StyleGroups.Count);
		}
	}
}
