/*
 * Converts a soft-currency amount into a count of red gems using a rebuilt price ladder. The
 * ladder is walked in the dictionary's enumeration order: for each price, up to its limit, one gem
 * is counted and the price subtracted while any amount remains. For 100, the 35 tier gives 100,
 * 65, 30, then -5, so 3 gems. For 200, it takes four at 35 to reach 60, then two at 40, so 6 gems.
 * Zero or negative input gives 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class EconomicsManager : MonoBehaviour {
	
	static Dictionary<int,int> gemsToCoinsLadder = new Dictionary<int, int>();
	
	public static int hcCost(int softcurrency){
		/**
		 * puts in soft currency,
		 * spits out red gems.
		 **/
		
		gemsToCoinsLadder = new Dictionary<int, int>();
		
		gemsToCoinsLadder.Add(35, 4);
		gemsToCoinsLadder.Add(40, 10);
		gemsToCoinsLadder.Add(45, 19);
		gemsToCoinsLadder.Add(50, 35);
		gemsToCoinsLadder.Add(55, 65);
		
		int totsc = softcurrency;
		int rgr = 0;
		
		foreach (KeyValuePair<int, int> entry in gemsToCoinsLadder){
			
			int sc = entry.Key;
			for (int j = entry.Value; j>0; j--){
				if (totsc>0){
					totsc -= sc;
					rgr ++;
				}
			}
		}
		
		return rgr;
	}
	
}
