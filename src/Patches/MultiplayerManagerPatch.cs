/*
 * In streamer mode, writes the joined Photon room's name to RoomName.txt in the mod folder after
 * joining. After leaving, it writes a fixed not-in-a-room message instead. Each write replaces the
 * file's previous contents.
 */
using HarmonyLib;
using System.IO;
using UnityEngine.SceneManagement;

namespace XLMod.Patches
{
	public class MultiplayerManagerPatch
	{
		[HarmonyPatch(typeof(MultiplayerManager), "OnJoinedRoom")]
		public static class OnJoinedRoomPatch
		{
			static void Postfix()
			{
				if (Main.Settings.StreamerMode)
				{
					using (StreamWriter outputFile = new StreamWriter(Path.Combine(Main.ModFolder, "RoomName.txt")))
					{
						outputFile.WriteLine(Photon.Pun.PhotonNetwork.CurrentRoom.Name);
						outputFile.Close();
					}
				}
			}
		}

		[HarmonyPatch(typeof(MultiplayerManager), "OnLeftRoom")]
		public static class OnLeftRoomPatch
		{
			static void Postfix()
			{
				if (Main.Settings.StreamerMode)
				{
					using (StreamWriter outputFile = new StreamWriter(Path.Combine(Main.ModFolder, "RoomName.txt")))
					{
						outputFile.WriteLine("Currently not in a Room.");
						outputFile.Close();
					}
				}
			}
		}
	}
}
