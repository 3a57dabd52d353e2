using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// A player's profile, the file Profiles/NAME.xml under persistentDataPath: the difficulty, and for
/// each difficulty (0 easy, 1 hard) each world's levels, locked or done.
/// </summary>
public class ProfileData
{
	public class InfosLevel
	{
		public bool isLocked;
		public bool isDone;
	}

	public class WorldData
	{
		public string worldName;
		public List<InfosLevel> infosLevels = new List<InfosLevel>();
	}

	public class DifficultyData
	{
		public List<WorldData> worldData = new List<WorldData>();
	}

	public bool isEasy;
	public List<DifficultyData> difficultyData = new List<DifficultyData>();

	// A new profile: every level locked as its defaultLocked says, in both difficulties.
	public static ProfileData Create(WorldManager.WorldInfos[] worlds, bool isEasy)
	{
		ProfileData profile = new ProfileData();
		profile.isEasy = isEasy;
		for (int d = 0; d < 2; d++)
		{
			DifficultyData difficulty = new DifficultyData();
			foreach (WorldManager.WorldInfos world in worlds)
			{
				WorldData data = new WorldData();
				data.worldName = world.worldName;
				foreach (WorldManager.LevelsInfos level in world.levelsInfos)
				{
					data.infosLevels.Add(new InfosLevel { isLocked = level.defaultLocked });
				}
				difficulty.worldData.Add(data);
			}
			profile.difficultyData.Add(difficulty);
		}
		return profile;
	}

	public static ProfileData Load(string path)
	{
		using (FileStream stream = File.OpenRead(path))
		{
			return (ProfileData)new XmlSerializer(typeof(ProfileData)).Deserialize(stream);
		}
	}

	public void Save(string path)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (FileStream stream = File.Create(path))
		{
			new XmlSerializer(typeof(ProfileData)).Serialize(stream, this);
		}
	}
}
