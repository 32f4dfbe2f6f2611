using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace BellaRio.DataModel
{
	/// <summary>
	/// Shared by every game server answer: code 1 is success, 0 a failure told by message.
	/// </summary>
	[Serializable]
	public class BaseModel {
		public int code;
		public string message;
	}

	[Serializable]
	public class UserAccountModel : BaseModel {
		public UserInfo me;
		public List<UserSongs> songs = new List<UserSongs>();
		public List<UserCharacter> characters = new List<UserCharacter>();
		public string needUpdate;
	}

	/// <summary>
	/// login is the 14-character transfer code; level is a number in text.
	/// </summary>
	[Serializable]
	public class UserInfo {
		public string id;
		public string name;
		public string login;
		public string level;
		public string access_token;
	}

	/// <summary>
	/// A song the user owns, also the answer of getSongPattern (only the asked pattern filled).
	/// Scores and levels are numbers in text; freeTimeAfterWatchAd is kept by the game only.
	/// </summary>
	[Serializable]
	public class UserSongs : BaseModel {
		public string id;
		public string name;
		public string composer;
		public string description;
		public string level_easy;
		public string level_normal;
		public string level_hard;
		public string score_easy;
		public string score_normal;
		public string score_hard;
		public string assetbundle_file;
		public string resource_name;
		public string itunes_id;
		public bool needWatchAd;
		public float watch_ad_free_time;
		public float freeTimeAfterWatchAd;
		public string pattern_easy;
		public string pattern_normal;
		public string pattern_hard;
	}

	/// <summary>
	/// type is the one-based character type; level, exp and expLevelUp are numbers in text
	/// (expLevelUp "0" at the top level).
	/// </summary>
	[Serializable]
	public class UserCharacter {
		public string id;
		public string type;
		public string level;
		public string exp;
		public string expLevelUp;
	}

	[Serializable]
	public class RestoreCodeModel : BaseModel {
		public string restoreCode;
	}

	[Serializable]
	public class GameNewsModel : BaseModel {
		public List<GameNews> news = new List<GameNews>();
	}

	/// <summary>
	/// titleTC holds the news URL and titleSC "0" when the news was already shown.
	/// </summary>
	[Serializable]
	public class GameNews {
		public string titleTC;
		public string titleSC;
	}

	[Serializable]
	public class ResultSubmitModel : BaseModel {
		public string Rank;
		public string HighScore;
		public bool isNewRecord;
		public List<UserCharacter> characters = new List<UserCharacter>();
	}

	[Serializable]
	public class ShopPackageModel : BaseModel {
		public List<PackageInfo> packages = new List<PackageInfo>();
	}

	/// <summary>
	/// status "0" is coming soon, "-1" not for sale; characters are one-based types;
	/// release_date is Unix seconds; product is attached by the store, never serialized.
	/// </summary>
	[Serializable]
	public class PackageInfo {
		public string packageId;
		public string packageName;
		public string androidItemID;
		public string status;
		public string isPurchased;
		public long release_date;
		public int characterCount;
		public List<int> characters = new List<int>();
		public List<SongInfo> songs = new List<SongInfo>();
		[NonSerialized]
		public Product product;
	}

	[Serializable]
	public class SongInfo {
		public string name;
		public string assetbundle_file;
		public string resource_preview;
	}

	[Serializable]
	public class ShopPurchaseResultModel : BaseModel {
		public List<UserSongs> songs = new List<UserSongs>();
		public List<UserCharacter> characters = new List<UserCharacter>();
	}

	[Serializable]
	public class RankingModel : BaseModel {
		public List<RankingList> Ranks = new List<RankingList>();
		public RankingMe Me;
	}

	/// <summary>
	/// type is the zero-based character profile index.
	/// </summary>
	[Serializable]
	public class RankingList {
		public string name;
		public string score;
		public string type;
	}

	/// <summary>
	/// The player's own entry: scores "0" when unranked; character types are zero-based.
	/// </summary>
	[Serializable]
	public class RankingMe {
		public string rank;
		public string score_easy;
		public string score_normal;
		public string score_hard;
		public int character_type_easy;
		public int character_type_normal;
		public int character_type_hard;
	}

	/// <summary>
	/// The iTunes lookup answer (not a game server answer).
	/// </summary>
	[Serializable]
	public class AppleMusicGetSongModel {
		public List<AppleMusicSong> results = new List<AppleMusicSong>();
	}

	[Serializable]
	public class AppleMusicSong {
		public string trackName;
		public string artistName;
		public string previewUrl;
		public string artworkUrl100;
		public string trackViewUrl;
	}
}
