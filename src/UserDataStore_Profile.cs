using System.Collections.Generic;
using UnityEngine;

namespace Rewired.Data
{
	/// <summary>
	/// Keeps control mappings by profile name instead of by player, so a profile can be loaded into
	/// whichever slot picks it. Sits on the Rewired input manager object, which makes it
	/// ReInput.userDataStore. Each controller type's maps are saved to PlayerPrefs as one entry per
	/// profile, e.g. "ControlProfile.Bob.Keyboard".
	/// </summary>
	public class UserDataStore_Profile : UserDataStore
	{
		private const string KEY_PREFIX = "ControlProfile.";

		/// <summary>
		/// The controller types a profile keeps maps for.
		/// </summary>
		private static readonly ControllerType[] savedTypes = new ControllerType[] { ControllerType.Keyboard, ControllerType.Joystick };

		/// <summary>
		/// Loads the profile's saved maps into the player. A type the profile has nothing saved for
		/// (a brand new profile) goes back to the default maps, so nothing carries over from the
		/// last profile this player used.
		/// </summary>
		public void LoadPlayer(int playerId, string profile)
		{
			Player player = ReInput.players.GetPlayer(playerId);
			if (player == null || string.IsNullOrEmpty(profile))
			{
				return;
			}

			foreach (ControllerType type in savedTypes)
			{
				string key = GetKey(profile, type);
				if (!PlayerPrefs.HasKey(key))
				{
					player.controllers.maps.LoadDefaultMaps(type);
					continue;
				}

				string[] maps = PlayerPrefs.GetString(key).Split('\n');
				foreach (int controllerId in GetControllerIds(player, type))
				{
					foreach (string xml in maps)
					{
						player.controllers.maps.AddMapFromXml(type, controllerId, xml);
					}
				}
			}
		}

		/// <summary>
		/// Saves the player's keyboard maps, and the maps of its first joystick if it holds one (every
		/// joystick is given the same maps on load).
		/// </summary>
		public void SavePlayer(int playerId, string profile)
		{
			Player player = ReInput.players.GetPlayer(playerId);
			if (player == null || string.IsNullOrEmpty(profile))
			{
				return;
			}

			foreach (ControllerType type in savedTypes)
			{
				List<int> ids = GetControllerIds(player, type);
				if (ids.Count == 0)
				{
					continue;
				}

				List<string> maps = new List<string>();
				foreach (ControllerMap map in player.controllers.maps.GetMaps(type, ids[0]))
				{
					maps.Add(map.ToXmlString());
				}
				PlayerPrefs.SetString(GetKey(profile, type), string.Join("\n", maps.ToArray()));
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Removes everything saved under the profile. The player's current maps are left alone.
		/// </summary>
		public void DeletePlayer(int playerId, string profile)
		{
			foreach (ControllerType type in savedTypes)
			{
				PlayerPrefs.DeleteKey(GetKey(profile, type));
			}
			PlayerPrefs.Save();
		}

		private static string GetKey(string profile, ControllerType type)
		{
			return KEY_PREFIX + profile + "." + type.ToString();
		}

		/// <summary>
		/// The keyboard always has id 0 and keeps its maps even while another player holds it;
		/// joysticks are the ones the player holds.
		/// </summary>
		private static List<int> GetControllerIds(Player player, ControllerType type)
		{
			List<int> ids = new List<int>();
			if (type == ControllerType.Keyboard)
			{
				ids.Add(0);
				return ids;
			}

			foreach (Joystick j in player.controllers.Joysticks)
			{
				ids.Add(j.id);
			}
			return ids;
		}
	}
}
