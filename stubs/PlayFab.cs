// Stand-in for the PlayFab Unity SDK and its service: in memory, every call answered at once.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
	public enum PlayFabErrorCode { AccountNotFound, NotAuthenticated }

	public class PlayFabError { public PlayFabErrorCode Error; public string ErrorMessage; }

	public class PlayFabAuthenticationContext { public string PlayFabId, EntityId; }

	public class PlayFabRequestCommon { public PlayFabAuthenticationContext AuthenticationContext; }

	public static class PlayFabClientAPI {
		/// <summary>
		/// Has no PlayFab SDK counterpart: it records each answered request for tests to inspect.
		/// </summary>
		public static readonly List<PlayFabRequestCommon> Requests = new();

		private static readonly Dictionary<string, PlayFabAuthenticationContext> _players = new();

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) {
			if (!_players.TryGetValue(request.CustomId, out var player) && request.CreateAccount) {
				player = new PlayFabAuthenticationContext { PlayFabId = (_players.Count + 1).ToString("X16"), EntityId = Guid.NewGuid().ToString("N") };
				_players[request.CustomId] = player;
			}

			if (player == null) {
				errorCallback(new PlayFabError { Error = PlayFabErrorCode.AccountNotFound, ErrorMessage = "Account not found" });
			} else {
				resultCallback(new LoginResult { PlayFabId = player.PlayFabId, AuthenticationContext = player });
			}
		}

		public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback) {
			// Here the token is the application ID and PlayFab ID joined by a dot; the real
			// service issues its own token.
			Answer(request, new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = request.PhotonApplicationId + "." + request.AuthenticationContext?.PlayFabId }, resultCallback, errorCallback);
		}

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback) {
			Answer(request, new UpdateUserTitleDisplayNameResult(), resultCallback, errorCallback);
		}

		public static void ReportPlayer(ReportPlayerClientRequest request, Action<ReportPlayerClientResult> resultCallback, Action<PlayFabError> errorCallback) {
			Answer(request, new ReportPlayerClientResult(), resultCallback, errorCallback);
		}

		// Keeps and answers a request with an auth context.
		private static void Answer<TResult>(PlayFabRequestCommon request, TResult result, Action<TResult> resultCallback, Action<PlayFabError> errorCallback) {
			// Without an AuthenticationContext this stub fails; the PlayFab SDK instead falls back
			// to the context of the last login.
			if (request.AuthenticationContext == null) {
				errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Not authenticated" });
				return;
			}

			Requests.Add(request);
			resultCallback?.Invoke(result);
		}
	}
}

namespace PlayFab.ClientModels
{
	public class LoginWithCustomIDRequest { public string CustomId; public bool CreateAccount; }
	public class LoginResult { public string PlayFabId; public PlayFabAuthenticationContext AuthenticationContext; }
	public class GetPhotonAuthenticationTokenRequest : PlayFabRequestCommon { public string PhotonApplicationId; }
	public class GetPhotonAuthenticationTokenResult { public string PhotonCustomAuthenticationToken; }
	public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult { }
	public class ReportPlayerClientRequest : PlayFabRequestCommon { public string ReporteeId, Comment; public Dictionary<string, string> CustomTags; }
	public class ReportPlayerClientResult { }
}
