/*
 * Contract for showing, giving and checking awards, each keyed by a uint id.
 */
using UnityEngine;

namespace com.norronor
{
	public interface IAwardsService
	{
		void ShowAward(uint awardId);
		
		void GiveAward(uint awardId);
		
		void HasAward(uint awardId);
		
	}
}
