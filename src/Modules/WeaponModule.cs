/*
 * Exposes the equipped weapon id and lets internal code change it only to a weapon the player
 * owns, storing the new id before raising OnChangeActiveWeapon.
 */
using System;
using System.Linq;

namespace DraviBex.SharedLogic.Modules
{
	public class WeaponModule
	{
		private SharedLogicCore _sharedLogicCore;
		public Action OnChangeActiveWeapon = () => { };

		public WeaponModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		public string ActiveWeapon
		{
			get { return _sharedLogicCore.State.EquippedWeapon; }
			internal set
			{
				// First throws if the id is not in WeaponDefs, and ownership is checked through
				// the weapon's PropertyId.
				var weaponDef = _sharedLogicCore.Defs.WeaponDefs.First(x => x.Id == value);
				if (!_sharedLogicCore.Context.PropertyModule.IsPropertyOwned(weaponDef.PropertyId))
				{
					throw new Exception("Can't set weapon " + value + " as active - you must buy it before");
				}
                
				_sharedLogicCore.State.EquippedWeapon = value;
                
				OnChangeActiveWeapon();
			}
		}
	}
}
