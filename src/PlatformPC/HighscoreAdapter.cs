/*
 * Stands in for an online highscore service on PC. The network, age-rating and connection flags
 * stay true, each submission reports rank -1 straight to its callback, and profiles cannot be
 * shown. Each retrieval call sets which test user rank applies and returns the coroutine from
 * GetHighscoreTestdata, which waits one second, builds a generated batch and passes it to the
 * callback. Callbacks only fire if the caller runs the returned coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MovementEffects;

namespace PlatformPC{
	public class HighscoreAdapter {
		private static HighscoreAdapter Instance = null;

		private static bool _networkCheckDone = true;
		public static bool AllChecksDone {
			get	{
				return _networkCheckDone;
			}
		}

		private static bool mAgeRatingSuccessful = true;
		public static bool AgeRatingSuccessful {
			get {
				return mAgeRatingSuccessful;
			}
		}

		private static bool mConnectionSuccessful = true;
		public static bool ConnectionSuccessful {
			get {
				return mConnectionSuccessful;
			}
		}

		public static void CheckNetworkAvailability() {
		}

		public static IEnumerator Init() {
			yield break;
		}

		public static IEnumerator<float> SendCampaignHighscore(int score, int difficulty, bool coop, UnityAction<int> NewRankCallback) {
			NewRankCallback(-1);
			yield break;
		}

		public static IEnumerator<float> SendLevelHighscore(int score, int level, int difficulty, bool coop, UnityAction<int> NewRankCallback) {
			NewRankCallback(-1);
			yield break;
		}

		public static IEnumerator<float> SendEndlessHighscore(int score, bool coop, UnityAction<int> NewRankCallback) {
			NewRankCallback(-1);
			yield break;
		}

		/// <summary>
		/// Read inside GetHighscoreTestdata only after its one-second wait; when true, the user's
		/// base rank is 52 instead of 107.
		/// </summary>
		private static bool endlessModeTestData = false;
		public static IEnumerator<float> GetLevelHighscores(
			HighscoreRetrievalMode retrievalMode,
			int level, int difficulty, bool coop,
			int start, int end,
			UnityAction<HighscoreRetrievalData> GotHighscoresCallback) {

			endlessModeTestData = false;
			return GetHighscoreTestdata(retrievalMode, difficulty, coop, start, end, GotHighscoresCallback);
		}

		public static IEnumerator<float> GetCampaignHighscores(
			HighscoreRetrievalMode retrievalMode, int difficulty, bool coop,
			int start, int end,
			UnityAction<HighscoreRetrievalData> GotHighscoresCallback) {

			endlessModeTestData = false;
			return GetHighscoreTestdata(retrievalMode, difficulty, coop, start, end, GotHighscoresCallback);
		}

		public static IEnumerator<float> GetHighscoresEndlessMode(HighscoreRetrievalMode retrievalMode, bool coop,
			int start, int end,
			UnityAction<HighscoreRetrievalData> GotHighscoresCallback) {

			endlessModeTestData = true;
			// Endless lists pass difficulty 0, so the user's row sits at rank 52.
			return GetHighscoreTestdata(retrievalMode, 0, coop, start, end, GotHighscoresCallback);
		}

		public static bool CanShowUserProfiles() {
			return false;
		}

		public static IEnumerator<float> ShowUserProfile(string username, UnityAction backFromProfile) {
			backFromProfile();
			yield break;
		}

		private static IEnumerator<float> GetHighscoreTestdata(
			HighscoreRetrievalMode retrievalMode, int difficulty, bool coop,
			int start, int end,
			UnityAction<HighscoreRetrievalData> GotHighscoresCallback) {

			yield return Timing.WaitForSeconds(1);

			// Negative bounds become 0, and end is capped at 25 for FriendsOnly or at 547
			// otherwise. Start is then pulled down to end, so 0 <= start <= end holds from here
			// on.
			if( start < 0 ) {
				start = 0;
			}
			if( end < 0 ) {
				end = 0;
			}
			const int maximumKey = 547;
			const int maximumKeyFriends = 25;
			if( end > ((int)retrievalMode == (int)HighscoreRetrievalMode.FriendsOnly ? maximumKeyFriends : maximumKey) ) {
				end = (int)retrievalMode == (int)HighscoreRetrievalMode.FriendsOnly ? maximumKeyFriends : maximumKey;
			}
			if( start > end ) {
				start = end;
			}

			HighscoreRetrievalData retrievalData = new HighscoreRetrievalData();
			// Outside AroundUser the range is inclusive: start 10 and end 20 give 11 entries
			// ranked 10 to 20. AroundUser gives end-start entries, so equal bounds give none.
			retrievalData.NumberOfEntriesInBatch = end - start;
			retrievalData.TotalNumberOfEntries = 999;
			if ((int) retrievalMode != (int) HighscoreRetrievalMode.AroundUser) {
				retrievalData.NumberOfEntriesInBatch+=1;
			}
			retrievalData.Entries = new HighscoreEntry[retrievalData.NumberOfEntriesInBatch];

			int startRank = start;
			if( (int)retrievalMode == (int)HighscoreRetrievalMode.AroundUser ) {
				// Centres the batch on the user's rank: difficulty 1, start 0 and end 10 give
				// 107+100-5 = 202, so ranks run 202 to 211 with the user at 207.
				startRank = (endlessModeTestData ? 52 : 107) + difficulty*100 - (end-start)/2;
			}

			for(int i=0; i<retrievalData.NumberOfEntriesInBatch; i++ ) {
				retrievalData.Entries[i] = new HighscoreEntry();
				// Only the rank equal to the base rank plus difficulty*100 gets the "Me!" name.
				// Other modes also hit it when their range covers that rank.
				if( startRank+i == (endlessModeTestData ? 52 : 107) + difficulty*100 ) {
					retrievalData.Entries[i].Name = "Me! Number " + (startRank + i);
				} else {
					if( (int) retrievalMode == (int) HighscoreRetrievalMode.FriendsOnly ) {
						retrievalData.Entries[i].Name = "Friend " + (startRank + i);
					} else {
						retrievalData.Entries[i].Name = "Testname " + (startRank + i);
					}
				}
				retrievalData.Entries[i].Rank = startRank+i;
				retrievalData.Entries[i].Score = "123";
			}

			// Runs once after the wait, with TotalNumberOfEntries fixed at 999 and every score set
			// to "123".
			GotHighscoresCallback( retrievalData );
		}

	}
}
