using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Evnenix.Common.Social
{
	/// <summary>
	/// Facade class to handle operations related to the online and social features
	/// of the game, like GooglePlayServices, especifically behavior
	/// and persistence for Leaderboards
	/// </summary>
	public class SocialManager
	{
		/// <summary>
		/// These classes are for authentication operations that could be requested
		/// by the user while the SocialManager is busy
		/// </summary>
		/// <value>The future operations.</value>
		List<FutureOperation> futureOperations;
		
		public abstract class FutureOperation{
			public abstract void Perform();
		}
		
		
		// Support for authentication when SocialManager is busy during intialization
		public class InitializeOperation : FutureOperation{
			public override void Perform ()
			{
					SocialManager.Instance.Initialize();
			}	
		}
		
		// Support for Leaderboard UI when SocialManager is busy
		public class ShowLeaderboardUIOperation : FutureOperation{
			public ShowLeaderboardUIOperation (string leaderboardID)
			{
				this.LeaderboardID = leaderboardID;
			}
			
			public string LeaderboardID {get; private set; }
			
			public override void Perform ()
			{
				SocialManager.Instance.ShowLeaderboardUI (LeaderboardID);
			}	
		}
		
		// Support for loading Leaderboard when SocialManager is busy
		public class LoadLeaderboardOperation : FutureOperation{
			public LoadLeaderboardOperation (MonoBehaviour caller, string leaderboardID)
			{
				this.Caller = caller;
				this.LeaderboardID = leaderboardID;
			}
			
			public MonoBehaviour Caller {get; private set; }
			public string LeaderboardID {get; private set; }
			
			public override void Perform ()
			{
				SocialManager.Instance.LoadLeaderboard(Caller, LeaderboardID);
			}	
		}
	
		// Support for score reporting when SocialManager is busy
		public class ReportScoreOperation : FutureOperation{
			public ReportScoreOperation (long score, string leaderboardID)
			{
				this.Score = score;
				this.LeaderboardID = leaderboardID;
			}
			
			public long Score {get; private set; }
			public string LeaderboardID {get; private set; }
			public override void Perform ()
			{
				SocialManager.Instance.ReportScore(Score, LeaderboardID);
			}	
		}
		
		
		internal SocialManager()
		{
			IsBusy = false;
			userCancelledLogin = false;
			futureOperations = new List<FutureOperation>();
		}
		
		static SocialManager instance;

		/// <summary>
		/// Gets the instance.  Note: caller must call Init in the form of
		/// SocialManager.Instance.Initialize() to try to connect to GooglePlayServices
		/// </summary>
		/// <value>The instance.</value>
		public static SocialManager Instance{
			get{
				if (instance == null)
				{
					instance = new SocialManager();
					
					PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
					
					//Initialize PlayGamesPlatform
					PlayGamesPlatform.InitializeInstance (config);	
					
					// Enabled extensive debugging information in the Logcat adb output.
					PlayGamesPlatform.DebugLogEnabled = true;	
					PlayGamesPlatform.Activate();
					
					
					instance.Initialize();
				}
			
				return instance;
			}
		}	
	
		const string NotSentHigherScore = "[SOCIAL]NOT_SENT_HIGHER_SCORE";
		long notSentHigherScoreValue {
			get{
				return PlayerPrefs.HasKey(NotSentHigherScore) ? long.Parse(PlayerPrefs.GetString(NotSentHigherScore)) : 0;
			}set{
				PlayerPrefs.SetString(NotSentHigherScore, value.ToString());
			}
		}
		
		/// <summary>
		/// Determines if the user cancelled any login or authentication request, which needs to be set to true.
		/// </summary>
		/// <value><c>true</c> if user cancelled login; otherwise, <c>false</c>.</value>
		public bool userCancelledLogin{ get; private set; }
		
		/// <summary>
		/// Gets the server result containing the top scores for the Leaderboard if the request
		/// is completed successfully, or null if is still waiting for the result.
		/// Calling code is responsible of consuming this information and prepare for the next request
		/// </summary>
		/// <value>The server result.</value>
		public List<LeaderboardData> ServerResult{ get; private set; }
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="Evnenix.Common.Social.SocialManager"/> is busy, which means
		/// that the Social Manager is processing information with the server and it cannot perform any operations
		/// and therefore calls to public methods will not work.
		/// </summary>
		/// <value><c>true</c> if is busy; otherwise, <c>false</c>.</value>
		public bool IsBusy{ get; private set; }
		
		public ILocalUser localUser{
			get{
				return UnityEngine.Social.Active.localUser;
			}
		}
		
		/// <summary>
		/// Performs the SocialManager initialize. If connection is present and user is not
		/// authenticated, starts the authentication operation.
		/// </summary>
		public void Initialize()
		{
			// Check if in the middle of operation
			if (IsBusy)
			{
				// Enqueue
				futureOperations.Add(new InitializeOperation());
				return;
			}
			
			// Check if it reached this point because a Login was was not proper (user not logged in, or manual call)
			if (Application.internetReachability != NetworkReachability.NotReachable && !IsUserAuthenticated() && !userCancelledLogin)
			{
				IsBusy = true;
				localUser.Authenticate(ProcessAuthentication);
			}
		}
		
		void ProcessAuthentication(bool success) {
		    IsBusy = false;

		      if (success != true)
		      {
		          
		          userCancelledLogin = true;
		      }
		   
		    
		    if (OnAuthenticate != null)
		    	OnAuthenticate(success);
		    
		     GetNextFutureOperation ();
		}
		
		public bool IsUserAuthenticated()
		{	
			return localUser.authenticated;
		}
		
		
		/// <summary>
		/// Shows the leaderboard UI.
		/// </summary>
		/// <param name="leaderboardID">Leaderboard I.</param>
		public void ShowLeaderboardUI(string leaderboardID = "", bool forceLogin = false)
		{
			if (IsBusy)
			{
				// Enqueue
				futureOperations.Add(new ShowLeaderboardUIOperation(leaderboardID));
				return;
			}

			if (IsUserAuthenticated())
			{
				if (leaderboardID == string.Empty)
					UnityEngine.Social.ShowLeaderboardUI();
				else
					PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
			}
			else if (forceLogin)
			{
				futureOperations.Add(new ShowLeaderboardUIOperation(leaderboardID));
				Initialize();
			}
		}
		
		public void ForceLogin ()
		{
			userCancelledLogin = false;
			Initialize();
		}

		public void OpenAchievements()
		{

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"), null, null);            
                return;
            }


            if (!IsUserAuthenticated())
			{
				ForceLogin();
				OnAuthenticate -= CallAchievements;
				OnAuthenticate += CallAchievements;
			}
            else
            {

#if UNITY_ANDROID
                UnityEngine.Social.ShowAchievementsUI();
#endif
            }
	
		}
		
		void CallAchievements(bool response)
		{
			if (response) {

#if UNITY_ANDROID
                UnityEngine.Social.ShowAchievementsUI();
#endif
			}
			
			
			
			OnAuthenticate -= CallAchievements;
		}
		
		/// <summary>
		/// The delegate triggertes on load leaderboard successful call
		/// </summary>
		public System.Action<List<LeaderboardData>> OnLoadLeaderboard;
		
		/// <summary>
		/// The delegate: triggers on authenticated. 
		/// </summary>
		public System.Action<bool> OnAuthenticate;
		
		/// <summary>
		/// The delegate: triggers on score reported and returns the score sent
		/// </summary>
		public System.Action<bool, long> OnScoreReported;
		
				
		/// <summary>
		/// Loads Leaderboard Info.
		/// </summary>
		/// <param name="leaderboardID">Leaderboard I.</param>
		public void LoadLeaderboard(MonoBehaviour caller, string leaderboardID, bool forceLogin = false)
		{
			if (IsBusy)
			{
				// Enqueue
				futureOperations.Add(new LoadLeaderboardOperation(caller, leaderboardID));
				return;
			}
			
			if (!IsUserAuthenticated())
			{
				if (forceLogin)
				{
					futureOperations.Add(new LoadLeaderboardOperation(caller, leaderboardID));
					Initialize();
				}
				return;
			}

			IsBusy = true;
			
			ServerResult = null;
			PlayGamesPlatform.Instance.LoadScores(leaderboardID, LeaderboardStart.TopScores, 3, LeaderboardCollection.Public, 
			                                      LeaderboardTimeSpan.AllTime,
				(LeaderboardScoreData data) => {
					if (data.Valid)
					{
						//retrieve the metadata for each player
						CreateServerResultFor (data.Scores, data.PlayerScore);
					}
					else
					{
						ServerResult = new List<LeaderboardData> ();
                        
                        IsBusy = false;
					}
				});
			
				//wait for Callback
				caller.StartCoroutine (WaitForServerLeaderboardResponse());
		}
		
		
		IEnumerator WaitForServerLeaderboardResponse ()
		{
			while (ServerResult == null)
			{
				yield return new WaitForSeconds (0.5f);
			}
			
			// Just yield
			yield return 0;
			
			EndLoadLeaderboard ();
		}
		
		void EndLoadLeaderboard ()
		{
			IsBusy = false;
			if (OnLoadLeaderboard != null)
				OnLoadLeaderboard(ServerResult);
			
			// Execute next operation in the list
			GetNextFutureOperation ();
		}
		
		void CreateServerResultFor (IScore[] topScores, IScore playerScore = null)
		{
			List<string> userIDList = new List<string>();
			
			foreach (IScore score in topScores) {
				userIDList.Add(score.userID);
			}
			
			// request from Google Play Services (Social class is a thunk) the name of the users in the leaderboard
			UnityEngine.Social.LoadUsers(userIDList.ToArray(), (UnityEngine.SocialPlatforms.IUserProfile[] users) => {
					
					List<LeaderboardData> tmpServerResult = new List<LeaderboardData>();
					
					LeaderboardData data;

					bool existsPlayer = false;
					foreach (IScore score in topScores)
					{
						
						IUserProfile user = FindUser(users, score.userID);
					
                        if (user != null)
                            Debug.Log(user.userName);
                        if (user == null)
						{
							data = new LeaderboardData(score.value, score.rank);
						}
						else{
                    
							if (user.id == localUser.id)
							{
								existsPlayer = true;
								data = new LeaderboardData(user.userName, score.value, score.rank, true);
							}
							else
							{
								data = new LeaderboardData(user.userName, score.value, score.rank, false);
							}
						}
						
						tmpServerResult.Add(data);
                        
					}
					
					// we need to include player score if is not in the top3
					if (!existsPlayer && playerScore != null)
    					tmpServerResult.Add(new LeaderboardData(localUser.userName, playerScore.value, playerScore.rank, true));
					
					ServerResult = tmpServerResult;
					
					IsBusy = false;
					
				});
		}
		
		// Finds user in list of users by id
		IUserProfile FindUser(IUserProfile[] users, string userID)
		{
			for (int i = 0; i < users.Length; i++) {
				if (users[i].id == userID)
					return users[i];
			}
			return null;
		}
		
		
		/// <summary>
		/// Reports the score to indicated leaderboard.
		/// </summary>
		/// <param name="score">Score.</param>
		/// <param name="leaderBoardID">Leader board I.</param>
		public void ReportScore(long score, string leaderBoardID)
		{
            if (IsBusy)
			{
				// Enqueue
				futureOperations.Add(new ReportScoreOperation(score, leaderBoardID));
				return;
			}
			
			if (IsUserAuthenticated())
			{
				IsBusy = true;
			   
			    if (PlayerPrefs.HasKey(NotSentHigherScore))
			    {
			        long notReceivedScore = notSentHigherScoreValue;
			        if (notReceivedScore > score)
			            score = notReceivedScore;
			    }
			    
			    lastScore = score;
			    UnityEngine.Social.ReportScore(score, leaderBoardID, ReportScoreCallback);
                
			}
		}
		
		//store the score to report if it was not the higher one
		long lastScore;
		void ReportScoreCallback(bool success) {
		    
		    // lastScore not present in server.. store
		    if (!success && notSentHigherScoreValue < lastScore)
		    {
		        notSentHigherScoreValue = lastScore;
		    }
		    else if (success)
		        notSentHigherScoreValue = 0;
		    
		    IsBusy = false;
		    if (OnScoreReported != null)
		        OnScoreReported(success, lastScore);
		    
		     GetNextFutureOperation ();
		}
		
		
		// Helper methods
		void GetNextFutureOperation ()
		{
			while (futureOperations.Count > 0 && !IsBusy)
			{
					
				FutureOperation fo = futureOperations[0];
				futureOperations.RemoveAt(0);
				fo.Perform();
				
			}
		}
		
	}
	
}
