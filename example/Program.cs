/*
 * Runs the integration from the command line: installs a custom-ID platform login, logs in with
 * account creation on, prints the player's PlayFab and entity IDs and a Photon token, then reports
 * another player.
 */
using System;
using System.Threading.Tasks;
using PlatformAbstractionLayer;
using PlayFab;
using PlayFab.ClientModels;

namespace Example
{
	// The game's platform: logs in with a custom ID.
	public class CustomIDIntegration(string customID) : PALPlayFabIntegration {
		protected override Task LoginWithPlatform(string titleID, bool createAccount) {
			// Returns a completed task at once; the login outcome reaches the base class only
			// through the two callbacks passed here.
			PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = customID, CreateAccount = createAccount }, OnLoginWithPlatformCompleted, OnLoginWithPlatformFailed);
			return Task.CompletedTask;
		}
	}

	public static class Program {
		// Args: CUSTOM_ID PHOTON_APP_ID REPORTEE_ID REASON COMMENT [SESSION_ID]
		public static async Task Main(string[] args) {
			PALPlayFabIntegration.Initialize(new CustomIDIntegration(args[0]));
			var integration = PALPlayFabIntegration.Integration;
			await integration.Login("title", true);
			Console.WriteLine("PlayFab ID: " + integration.PlayFabID + ", entity ID: " + integration.EntityID);

			Console.WriteLine("Photon token: " + (await integration.GetPhotonToken(args[1])).PhotonCustomAuthenticationToken);

			// With only five arguments the session ID is null.
			integration.ReportPlayer(args[2], args[3], args[4], args.Length > 5 ? args[5] : null);
		}
	}
}
