/*
 * Keeps the player's water amount and plant states in one static struct, stored as JSON in
 * Reward.dat under the persistent data path. The static constructor loads the file on first use;
 * each setter clamps its input, raises OnRewardUpdated, then rewrites the file. ClearRewards acts
 * only when the file exists.
 */
using UnityEngine;

using System.IO;
using System;

public static class DataPlayerRewardModel
{
	public delegate void OnRewardUpdatedEvent();
	public static event OnRewardUpdatedEvent OnRewardUpdated;

	[Serializable]
	public struct GardenPlant
	{
		public float growth;
		public int clothing;
	}

	[Serializable]
	public struct PlayerReward
	{
		public float water;
		public GardenPlant[] plants;
	}

	private static PlayerReward playerReward;

	public static PlayerReward GetPlayerRewards
	{
		get
		{
			return playerReward;
		}
	}

	static DataPlayerRewardModel()
	{
		LoadRewards ();
	}

	public static void SetWaterAmount(float water)
	{
		// Negatives become 0, for example -3 is stored as 0; there is no real upper limit.
		playerReward.water = Mathf.Clamp (water, 0f, float.MaxValue);

		if(OnRewardUpdated != null)
		{
			OnRewardUpdated ();
		}
		SaveRewards ();
	}

	public static void SetPlantsProgress(GardenPlant[] values)
	{
		for (int i = 0; i < values.Length; i++)
		{
			// Clamped in place, and the array itself is stored, so later caller edits change the
			// held state.
			values [i].growth = Mathf.Clamp01 (values [i].growth);
		}

		playerReward.plants = values;

		if(OnRewardUpdated != null)
		{
			OnRewardUpdated ();
		}
		SaveRewards ();
	}

	public static void SaveRewards()
	{
		string json = JsonUtility.ToJson (playerReward);
		File.WriteAllText (Application.persistentDataPath + "/Reward.dat", json);
	}

	public static void LoadRewards()
	{
		if (File.Exists (Application.persistentDataPath + "/Reward.dat")) 
		{
			PlayerReward model;
			try
			{
				model = JsonUtility.FromJson<PlayerReward> (File.ReadAllText (Application.persistentDataPath + "/Reward.dat"));
			}
			catch (ArgumentException)
			{
				// Unparsable JSON keeps the current state and raises no event.
				return;
			}

			playerReward = model;

			if(OnRewardUpdated != null)
			{
				OnRewardUpdated ();
			}
		}
	}

	public static void ClearRewards()
	{
		if (File.Exists (Application.persistentDataPath + "/Reward.dat")) 
		{
			File.Delete (Application.persistentDataPath + "/Reward.dat");
			playerReward = new PlayerReward ();

			if(OnRewardUpdated != null)
			{
				OnRewardUpdated ();
			}
		}
	}
}
