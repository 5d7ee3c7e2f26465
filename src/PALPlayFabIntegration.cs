/*
 * Holds one process-wide PlayFab session. A platform subclass performs the login and reports back
 * through the protected callbacks, which store the PlayFab ID and authentication context that
 * later requests reuse. Callers can then request a Photon authentication token, whose pending
 * result is shared among concurrent callers, and file player reports. EntityID reads the stored
 * context, so it needs a completed login.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlatformAbstractionLayer
{
	public abstract class PALPlayFabIntegration {
		/// <summary>
		/// Set only by Initialize and null until then; a second call replaces the earlier instance.
		/// </summary>
		private static PALPlayFabIntegration _integration;

		public static PALPlayFabIntegration Integration {
			get {
				return _integration;
			}
		}

		public static void Initialize(PALPlayFabIntegration integration) {
			_integration = integration;
		}

		// PlayFab fields
		private PlayFabAuthenticationContext _authCxt;

		// These are used to "cache" the promises for getting tokens
		// in case the function is called multiple times.
		private TaskCompletionSource<GetPhotonAuthenticationTokenResult> _photonToken;

		private string _titleID;

		private string _photonAppID;

		private string _playfabID;

		public string EntityID => _authCxt.EntityId;

		public string PlayFabID => _playfabID;

		public bool LoginCompleted { get; private set; }

		public PlayFabErrorCode? LoginErrorCode { get; private set; }

		public async Task<GetPhotonAuthenticationTokenResult> GetPhotonToken(string photonAppID) {
			// Only the first caller starts a request, and later callers await the same task. While
			// that task is cached, the photonAppID passed by later calls is ignored.
			if (_photonToken == null) {
				_photonToken = new TaskCompletionSource<GetPhotonAuthenticationTokenResult>();
				_photonAppID = photonAppID;

				await Task.Run(() => {
					PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest {
						PhotonApplicationId = _photonAppID,
						AuthenticationContext = _authCxt
					}, OnGetPhotonTokenCompleted, OnGetPhotonTokenFailed);
				});
			}

			// Completes when one of the two token callbacks sets a result or an exception, not
			// when Task.Run returns.
			return await _photonToken.Task;
		}

		protected void OnLoginWithPlatformCompleted(LoginResult result) {
			// Store player data
			_playfabID = result.PlayFabId;
			_authCxt = result.AuthenticationContext;
			LoginCompleted = true;

			// Uses the PlayFab ID as the display name; the outcome is not observed because both
			// callbacks are null.
			PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest {
				DisplayName = _playfabID,
				AuthenticationContext = _authCxt
			}, null, null);
		}

		protected void OnLoginWithPlatformFailed(PlayFabError error) {
			Debug.LogError("Error logging in with platform: " + error.ErrorMessage);
			// LoginCompleted stays false, so a non-null code is how callers detect the failure.
			LoginErrorCode = error.Error;
		}

		private void OnGetPhotonTokenCompleted(GetPhotonAuthenticationTokenResult result) {
			Debug.Log("Got photon token.");

			// Store token
			_photonToken.SetResult(result);
		}

		private void OnGetPhotonTokenFailed(PlayFabError error) {
			Debug.LogError("Error getting photon token: " + error.ErrorMessage);

			// Clear and fail promise
			var promise = _photonToken;
			// Cleared before the task fails, so any later call starts a new request instead of
			// reusing the failed one.
			_photonToken = null;
			promise.SetException(new Exception(error.ErrorMessage));
		}

		public void ReportPlayer(string playFabID, string reason, string playerComment, string sessionID) {
			// The reason and comment are joined with ": ", so "Cheating" and "aimbot" become
			// "Cheating: aimbot".
			var request = new ReportPlayerClientRequest { ReporteeId = playFabID, Comment = reason + ": " + playerComment, AuthenticationContext = _authCxt };

			// The session tag is added only when an ID is given; null or empty sends no tags.
			if (!string.IsNullOrEmpty(sessionID)) {
				request.CustomTags = new Dictionary<string, string> { { "SessionID", sessionID } };
			}

			PlayFabClientAPI.ReportPlayer(request, OnReportPlayerSucceeded, OnReportPlayerFailed);
		}

		private void OnReportPlayerSucceeded(ReportPlayerClientResult result) {
			Debug.Log("Successfully reported player.");
		}

		private void OnReportPlayerFailed(PlayFabError error) {
			Debug.LogError("Failed to report player: " + error.ErrorMessage);
		}

		// Starts the platform's login, keeping the title ID.
		public Task Login(string titleID, bool createAccount) {
			_titleID = titleID;
			// The outcome is recorded by the protected callbacks, not by this task's result.
			return LoginWithPlatform(titleID, createAccount);
		}

		// Platform implementations should implement this function
		// and then call OnLoginWithPlatformCompleted / Failed.
		protected abstract Task LoginWithPlatform(string titleID, bool createAccount);
	}
}
