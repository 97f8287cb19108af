/*
 * Implements static card-game rules over sbyte codes, where code/4 is the rank and code%4 the
 * suit. Comparing raw codes therefore orders by rank first, then suit. Classify maps a played set
 * to one of the kind constants, or -1. CanBeat compares that set against the previous play, and
 * for special beats it also writes LastScore (derived from BaseScore) and LastPatternName as side
 * outputs. IsWinningHand tests a dealt hand for instant-win shapes. All checks compare
 * neighbouring entries, so inputs must already be in ascending order, as SortCards produces.
 */
using App.Localization;
using Core;
using System;

namespace Network
{
    public class HandRules
	{
        /// <summary>
        /// Reset to 0 at the start of every CanBeat call and set only by scoring beats.
        /// </summary>
        public static int LastScore;
		public static int BaseScore;
		public static string LastPatternName;//description of selected combination
		public static string[] CardNames=new string[] {StringResources.GetString56(), StringResources.oup(), StringResources.ouq(), StringResources.our(), StringResources.ous(), StringResources.ouu(), StringResources.ouv(), StringResources.ouw(), StringResources.oux(), StringResources.ouy(), StringResources.ouz(), StringResources.GetString68(), StringResources.ova()};
		/// <summary>
		/// Classify and CanBeat use these same values as literals.
		/// </summary>
		public const sbyte Single=(sbyte)0;
		public const sbyte Sequence=(sbyte)1;
		public const sbyte Pair=(sbyte)2;
		public const sbyte Triple=(sbyte)3;
		public const sbyte ConsecutivePairs3=(sbyte)4;
		public const sbyte ConsecutivePairs4=(sbyte)5;
		public const sbyte Quad=(sbyte)6;
		/// <summary>
		/// Reads indices 0 through 12, so the hand needs at least 13 tiles.
		/// </summary>
		public static bool IsWinningHand(ObjectList hand, bool lowQuadWins)
		{
			sbyte[] cards=new sbyte[hand.GetCount()];
			for (int k=0; k<cards.Length; k++) cards[k]=((Tile)hand.GetAt(k)).code;
			int i=9;
			// A win if the top four positions all hold rank 12.
			for (; i<13; i++) if (cards[i]/4!=12) break;
			if (i==13) return true;
			i=0;
			for (; i<4; i++) if (cards[i]/4!=0) break;
			// Four rank-0 cards at the bottom win only when lowQuadWins is set.
			if ((i==4 & lowQuadWins)) return true;
			int count=0;
			i=0;
			// Counts +1 rank steps that do not land on rank 12. Equal neighbours are passed over
			// and any other gap stops the count. Eleven steps means ranks 0 through 11 are all
			// present.
			for (; i<12; i++) {
				if ((cards[i]/4==cards[i+1]/4-1 && cards[i+1]/4!=12))
					count++;
				else if (cards[i]/4!=cards[i+1]/4) break;
			}
			if (count>=11) return true;
			count=0;
			i=0;
			// On a match the extra i++ skips the pair's second card, so three equal cards count as
			// one pair. Six pairs win.
			for (; i<12; i++) {
				if (cards[i]/4==cards[i+1]/4) {
					count++;
					i++;
				}
			}
			if (count>=6) return true;
			if (LongestPairRun(cards)>=5) return true;
			return false;
		}
		private static int LongestPairRun(sbyte[] cards)
		{
			int best=0;
			int run=0;
			for (int i=0; i<cards.Length-1; i++) {
				// Arrays of 48 or more entries stop at once and yield 0.
				if (cards.Length>=8*6) break;
				// An odd run has just completed a pair and expects the next rank up. A third equal
				// card leaves it unchanged. A nonzero even run expects an equal rank to complete
				// the next pair. For example, ranks 2,2,3,3,4,4 reach run 5, giving (5+1)/2 = 3
				// pairs.
				if (run==0 && cards[i]/4==cards[i+1]/4)
					run=1;
				else if (run%2==1) {
					if (cards[i]/4==cards[i+1]/4-1)
						run++;
					else if (cards[i]/4!=cards[i+1]/4) {
						if (run>best) best=run;
						run=0;
					}
				} else if (cards[i]/4==cards[i+1]/4)
					run++;
				else {
					if (run>best) best=run;
					run=0;
				}
			}
			if (run>best)
				best=run;
			return (best+1)/2;
		}
		/// <summary>
		/// An in-place ascending exchange sort on full codes, so cards of the same rank end up
		/// ordered by suit.
		/// </summary>
		public static void SortCards(sbyte[] cards)
		{
			for (int i=0; i<cards.Length-1; i++) {
				for (int j=i+1; j<cards.Length; j++) {
					if (cards[i]>cards[j]) {
						sbyte swap=cards[i];
						cards[i]=cards[j];
						cards[j]=swap;
					}
				}
			}
		}
		/// <summary>
		/// An empty or unmatched set falls through every test and returns -1.
		/// </summary>
		public static sbyte Classify(sbyte[] cards)
		{
			if (IsSingle(cards)) return (sbyte)0;
			else if (IsPair(cards)) return (sbyte)2;
			else if (IsTriple(cards)) return (sbyte)3;
			else if (IsConsecutivePairs3(cards)) return (sbyte)4;
			else if (IsConsecutivePairs4(cards)) return (sbyte)5;
			else if (IsQuad(cards)) return (sbyte)6;
			else if (IsSequence(cards)) return (sbyte)1;
			return -1;
		}
		public static bool IsSingle(sbyte[] cards)
		{
			return cards.Length==1;
		}
		public static bool IsSequence(sbyte[] cards)
		{
			// Needs three or more cards, each one rank above the previous, and the top card may
			// not be rank 12.
			if (cards.Length<3) return false;
			for (int i=1; i<cards.Length; i++) {
				if (cards[i-1]/4!=cards[i]/4-1) return false;
			}
			if (cards[cards.Length-1]/4==12) return false;
			return true;
		}
		public static bool IsPair(sbyte[] cards)
		{
			if ((cards.Length==2 && cards[0]/4==cards[1]/4)) return true;
			return false;
		}
		public static bool IsTriple(sbyte[] cards)
		{
			if ((cards.Length==3 && cards[0]/4==cards[1]/4 && cards[1]/4==cards[2]/4)) return true;
			return false;
		}
		public static bool IsQuad(sbyte[] cards)
		{
			if ((cards.Length==4 && cards[0]/4==cards[1]/4 && cards[1]/4==cards[2]/4 && cards[2]/4==cards[3]/4)) return true;
			return false;
		}
		public static bool IsConsecutivePairs3(sbyte[] cards)
		{
			if (cards.Length!=6) return false;
			for (int i=1; i<cards.Length; i++) {
				// Odd positions must repeat the previous rank and even positions must step up one.
				// For example, ranks 4,4,5,5,6,6 pass.
				if (i%2==1 && cards[i-1]/4!=cards[i]/4) return false;
				if (i%2==0 && cards[i-1]/4!=cards[i]/4-1) return false;
			}
			return true;
		}
		public static bool IsConsecutivePairs4(sbyte[] cards)
		{
			if (cards.Length!=8) return false;
			for (int i=1; i<cards.Length; i++) {
				if (i%2==1 && cards[i-1]/4!=cards[i]/4) return false;
				if (i%2==0 && cards[i-1]/4!=cards[i]/4-1) return false;
			}
			return true;
		}
		public static bool CanBeat(sbyte[] played, sbyte playedKind, sbyte[] previous, sbyte previousKind)
		{
			LastScore=0;
			switch(previousKind) {
			// With nothing to beat, any classified play wins.
			case (sbyte)-1:
				if (playedKind!=-1) return true;
				break;
			case (sbyte)0:
				if (playedKind==(sbyte)0 && played[0]>previous[0]) return true;
				// A rank-12 single can also be beaten by three or four consecutive pairs or a
				// quad. Suits below 2 score half of BaseScore.
				if (previous[0]/4==12) {
					if (playedKind==(sbyte)4 || playedKind==(sbyte)5 || playedKind==(sbyte)6) {
						if (previous[0]%4<2) {
							LastScore=BaseScore/2;
							LastPatternName=StringTable.ValueSetK[0];
						} else {
							LastScore=BaseScore;
							LastPatternName=StringTable.ValueSetK[1];
						}
						return true;
					}
				}
				break;
			case (sbyte)2:
				// Pairs compare their higher, second card.
				if (playedKind==(sbyte)2 && played[1]>previous[1]) return true;
				// A rank-12 pair can be beaten by a quad or four consecutive pairs. With BaseScore
				// 10, two low suits score 10, two high suits score 20, and mixed suits score 15.
				if (previous[0]/4==12) {
					if (playedKind==(sbyte)6 || playedKind==(sbyte)5) {
						if (previous[1]%4<2) {
							LastScore=BaseScore;
							LastPatternName=StringTable.ValueSetK[2];
						} else if (previous[0]%4>=2) {
							LastScore=2*BaseScore;
							LastPatternName=StringTable.ValueSetK[3];
						} else {
							LastScore=BaseScore+BaseScore/2;
							LastPatternName=StringTable.ValueSetK[4];
						}
						return true;
					}
				}
				break;
			case (sbyte)3:
				if (playedKind==(sbyte)3 && played[2]>previous[2]) return true;
				break;
			case (sbyte)1:
				if (playedKind==(sbyte)1 && played.Length==previous.Length && played[played.Length-1]>previous[previous.Length-1]) return true;
				break;
			case (sbyte)4:
				// Every accepted beat here scores BaseScore, including a higher three-pair run
				// compared by its top card.
				if ((playedKind==(sbyte)4 && played[5]>previous[5]) || playedKind==(sbyte)6 || playedKind==(sbyte)5) {
					LastScore=BaseScore;
					LastPatternName=StringTable.ValueSetK[5];
					return true;
				}
				break;
			case (sbyte)6:
				if ((playedKind==(sbyte)6 && played[3]>previous[3]) || playedKind==(sbyte)5) {
					LastScore=BaseScore+BaseScore/2;
					LastPatternName=StringTable.ValueSetK[6];
					return true;
				}
				break;
			case (sbyte)5:
				if ((playedKind==(sbyte)5 && played[7]>previous[7])) {
					LastScore=2*BaseScore;
					LastPatternName=StringTable.ValueSetK[7];
					return true;
				}
				break;
			}
			return false;
		}
	}
}
