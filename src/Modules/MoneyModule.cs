/*
 * Keeps the player's two currencies. Each balance has a plain part and an in-app part that was
 * bought with a bank card; readers see their sum. Spending takes the plain part first, so a drop
 * of the in-app part tells a caller that bought money paid for the purchase.
 */
using System.Linq;

namespace DraviBex.SharedLogic.Modules
{
	public class MoneyModule
	{
		private readonly SharedLogicCore _sharedLogicCore;

		public MoneyModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		public int Ingame => _sharedLogicCore.State.Ingame + _sharedLogicCore.State.IngameInapp;

		public int Real => _sharedLogicCore.State.Real + _sharedLogicCore.State.RealInapp;

		internal void AddIngame(int amount)
		{
			_sharedLogicCore.State.Ingame += amount;
		}

		internal void AddReal(int amount)
		{
			_sharedLogicCore.State.Real += amount;
		}

		/// <summary>
		/// Callers check the balance first.
		/// </summary>
		internal void SpendIngame(int amount)
		{
			var state = _sharedLogicCore.State;
			var fromPlain = System.Math.Min(amount, state.Ingame);
			state.Ingame -= fromPlain;
			state.IngameInapp -= amount - fromPlain;
		}

		internal void SpendReal(int amount)
		{
			var state = _sharedLogicCore.State;
			var fromPlain = System.Math.Min(amount, state.Real);
			state.Real -= fromPlain;
			state.RealInapp -= amount - fromPlain;
		}

		/// <summary>
		/// Adds the bank card's amount to the in-app part of its currency; an unknown id throws.
		/// </summary>
		internal void BuyMoneyPacket(string packetId)
		{
			var packet = _sharedLogicCore.Defs.BankCards.First(x => x.Id == packetId);
			if (packet.MoneyType == S.MoneyType.Real)
				_sharedLogicCore.State.RealInapp += packet.Amount;
			else
				_sharedLogicCore.State.IngameInapp += packet.Amount;
		}
	}
}
