/*
 * Exercises the integration against the in-memory PlayFab stub, judging what it sent by the last
 * entry in PlayFabClientAPI.Requests. Each test logs in through LogIn under its own custom ID,
 * since stub accounts outlive a test.
 */
using System;
using System.Threading.Tasks;
using Example;
using PlatformAbstractionLayer;
using PlayFab;
using PlayFab.ClientModels;
using Xunit;

namespace Tests
{
	// One class, as the tests share static state.
	public class PALPlayFabIntegrationTests {
		/// <summary>
		/// Initialize replaces the static integration; a failed login still returns it, with
		/// LoginCompleted false.
		/// </summary>
		private static async Task<PALPlayFabIntegration> LogIn(string customID, bool createAccount) {
			PALPlayFabIntegration.Initialize(new CustomIDIntegration(customID));
			await PALPlayFabIntegration.Integration.Login("title", createAccount);
			return PALPlayFabIntegration.Integration;
		}

		[Fact]
		public async Task LoginStoresThePlayerOrTheError() {
			var integration = await LogIn("login", true);
			// The test expects login to end with a display-name update that names the player after
			// its PlayFab ID.
			var request = (UpdateUserTitleDisplayNameRequest)PlayFabClientAPI.Requests[^1];
			Assert.True(integration.LoginCompleted);
			Assert.Equal(request.AuthenticationContext.PlayFabId, integration.PlayFabID);
			Assert.Equal(request.AuthenticationContext.EntityId, integration.EntityID);
			Assert.Equal(integration.PlayFabID, request.DisplayName);

			var unknown = await LogIn("unknown", false);
			Assert.False(unknown.LoginCompleted);
			Assert.Equal(PlayFabErrorCode.AccountNotFound, unknown.LoginErrorCode);
		}

		[Fact]
		public async Task PhotonTokenIsSharedAndRetriedAfterAFailure() {
			var integration = await LogIn("photon", false);
			// 'photon' has no account yet, so the token call throws until a login with
			// createAccount true succeeds.
			await Assert.ThrowsAsync<NullReferenceException>(() => integration.GetPhotonToken("app"));
			await integration.Login("title", true);
			var token = await integration.GetPhotonToken("app");
			Assert.Equal("app." + integration.PlayFabID, token.PhotonCustomAuthenticationToken);
			// The first token is handed back again, even for another application ID.
			Assert.Same(token, await integration.GetPhotonToken("other-app"));
		}

		[Fact]
		public async Task ReportJoinsReasonAndCommentAndTagsOnlyASession() {
			var integration = await LogIn("reporter", true);
			integration.ReportPlayer("reportee", "Spam", "flooding chat", "session-1");
			var request = (ReportPlayerClientRequest)PlayFabClientAPI.Requests[^1];
			// Reason and comment are joined as "reason: comment", so Spam and flooding chat give
			// "Spam: flooding chat".
			Assert.Equal("Spam: flooding chat", request.Comment);
			Assert.Equal("session-1", request.CustomTags["SessionID"]);

			// An empty session ID leaves CustomTags null rather than adding an empty SessionID
			// tag.
			integration.ReportPlayer("reportee", "Spam", "flooding chat", "");
			Assert.Null(((ReportPlayerClientRequest)PlayFabClientAPI.Requests[^1]).CustomTags);
		}
	}
}
