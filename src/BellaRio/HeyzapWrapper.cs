/*
 * Runs rewarded video ads through Heyzap from one singleton. Start initializes the SDK, registers
 * a display listener and preloads an ad. ShowVideo mutes the background music, shows a loaded ad
 * and preloads the next one. The listener unmutes the music on a complete or incomplete result and
 * refreshes the next-button text.
 */
using UnityEngine;
using Heyzap;
using BellaRio;
using UnityEngine.UI;
using System;


namespace BellaRio
{
	public class HeyzapWrapper : Singleton<HeyzapWrapper> {


		bool isInit;

		void Start () {
			Init();
		}

		void Init(){
			// The flag stops ShowMediationTestSuite, which also calls Init, from starting the SDK
			// and adding the listener a second time.
			if (!isInit){
				this.isInit = true;
				HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);

				HZIncentivizedAd.AdDisplayListener listener = (adState, adTag) =>
				{
					if (adState.Equals("incentivized_result_complete"))
					{
						// A completed view copies the selected song's watch_ad_free_time into its
						// freeTimeAfterWatchAd.
						GameManager.I.user.songs[GlobalDataContainer.I.SelectedSongIndex].freeTimeAfterWatchAd = GameManager.I.user.songs[GlobalDataContainer.I.SelectedSongIndex].watch_ad_free_time;

						AudioController.I.bgSoundSource.mute = false; 
						GameManager.I.UpdateNextButtonText();
						StartCoroutine(SongSelectionSceneManager.I.setNextButtonText(LocalizationManager.I.getVal("Play"))); 
					}
					if (adState.Equals("incentivized_result_incomplete")){ 
						AudioController.I.bgSoundSource.mute = false; 
						GameManager.I.UpdateNextButtonText(); 
					}
				};
				HZIncentivizedAd.SetDisplayListener(listener);
				HZIncentivizedAd.Fetch();
			}

		}

		public void ShowVideo()
		{
			if (HZIncentivizedAd.IsAvailable())
			{
				Debug.Log("ShowVideo");
				AudioController.I.bgSoundSource.mute = true; 
				HZIncentivizedAd.Show();
				HZIncentivizedAd.Fetch();
			}
			else
			{
				Debug.Log("Video is not available");
			}
		}


		//Is Video ready
		public bool IsAvailable()
		{
			return HZIncentivizedAd.IsAvailable();
		}
	
		public void ShowMediationTestSuite()
		{
			Init();
			HeyzapAds.ShowMediationTestSuite();
		}
	}
}
