using System;
using UnityEngine;

namespace BellaRio.DataModel
{
	/// <summary>
	/// Every request carries the access token, filled in when the param is made.
	/// </summary>
	[Serializable]
	public class BaseSendParam {
		public string token = GlobalDataContainer.I.gUserToken;
	}

	[Serializable]
	public class UserSignupSendParam : BaseSendParam {
		public string name;
		public int charater;
	}

	[Serializable]
	public class UserLoginSendParam : BaseSendParam {
		public string lang;
	}

	[Serializable]
	public class UserRestoreSendParam : BaseSendParam {
		public string restoreCode;
	}

	[Serializable]
	public class GetNewsSendParam : BaseSendParam {
	}

	/// <summary>
	/// difficulty is the Difficulty name ("Easy", "Normal", "Hard").
	/// </summary>
	[Serializable]
	public class GetSongPatternSendParam : BaseSendParam {
		public string song_id;
		public string difficulty;
	}

	[Serializable]
	public class GetRankingSendParam : BaseSendParam {
		public string song_id;
		public string difficulty;
	}

	/// <summary>
	/// characterId is the character type minus one.
	/// </summary>
	[Serializable]
	public class ResultSubmitSendParam : BaseSendParam {
		public string song_id;
		public string difficulty;
		public int score;
		public int maxScore;
		public string characterId;
		public int level;
		public int missCnt;
		public int goodCnt;
		public int greatCnt;
		public int perfectCnt;
	}

	[Serializable]
	public class ShopPurchaseSendParam : BaseSendParam {
		public string packageId;
		public string receipt;
	}
}
