/*
 * Drives one popup whose mode decides which controls show and what the confirm button does.
 * ShowPopup activates the object, sets the message, shows the buttons or the loading icon for the
 * current mode and sets the confirm label's LocalizeText key, then raises _didShow. hidePopup
 * deactivates the object and raises _didHide. Set mode before calling ShowPopup; ShowLoadingPopup
 * does both.
 */
using UnityEngine;
using UnityEngine.UI;


public class PopupController : MonoBehaviour {

	public enum PopupMode
	{
		retryOnly = 0,
		retryCancel = 1,
		confirmCancel = 2,
		confirmOnly = 3,
		Loading = 4,
	}

	public Text		popupMessageText;
	public GameObject loadingIcon;
	public Button 	confirmButton;
	public Button	cancelButton;
	/// <summary>
	/// An unset mode is 0, which is retryOnly.
	/// </summary>
	public PopupMode mode{get;set;}

	public delegate void PopupDelegate();
	public event PopupDelegate _didConfirm;
	public event PopupDelegate _didCancel;
	public event PopupDelegate _didShow;
	public event PopupDelegate _didHide;
	public event PopupDelegate _didRetry;

	/// <summary>
	/// Reads activeInHierarchy, which is false while the popup itself is inactive, even if the
	/// icon's own flag is on.
	/// </summary>
	private bool showingLoadingIcon
	{
		get{
			return this.loadingIcon.activeInHierarchy;
		}

		set{
			this.loadingIcon.SetActive(value);
		}
	}
	private bool showingConfirmButton{
		get{
			return this.confirmButton.gameObject.activeInHierarchy;
		}
		
		set{
			this.confirmButton.gameObject.SetActive (value);
		}
	}
	
	private bool showingCancelButton{
		get{
			return this.cancelButton.gameObject.activeInHierarchy;
		}
		
		set{
			this.cancelButton.gameObject.SetActive (value);
		}
	}

	public bool isShowing {
		get{
			return this.gameObject.activeInHierarchy;
		}
	}
	
	public void ShowPopup (string message)
	{
		this.gameObject.SetActive (true);
		this.popupMessageText.text = message;
		switch (mode) {
		case PopupMode.Loading:
				this.showingConfirmButton = this.showingCancelButton = false;
				this.showingLoadingIcon= true;
				break;
		case PopupMode.confirmCancel:
		case PopupMode.confirmOnly:
				// Inactive children are searched because the confirm button may still be hidden
				// from an earlier Loading popup when its label is set.
				this.confirmButton.GetComponentInChildren<LocalizeText>(true).key = "Confirm";
				this.showingCancelButton = mode == PopupMode.confirmCancel;
				this.showingConfirmButton = true;
				this.showingLoadingIcon = false;
				break;
		case PopupMode.retryOnly:
		case PopupMode.retryCancel:
				this.showingCancelButton = mode == PopupMode.retryCancel;
				this.showingConfirmButton = true;
				this.showingLoadingIcon = false;

				this.confirmButton.GetComponentInChildren<LocalizeText>().key = "retry";
				
				break;
		}
		Debug.Log("_didShow");
		if (_didShow != null) {
			_didShow();
		}
	}

	public void ShowLoadingPopup(){
		this.mode = PopupMode.Loading;
		ShowPopup (LocalizationManager.I.getVal ("loading"));
	}

	public void hidePopup(){
		this.gameObject.SetActive (false);
		Debug.Log("_didHide");
		if (_didHide != null) {
			_didHide();
		}
	}
	
	public void ConfirmButtonDidPressed()
	{
		switch (mode) {
		case PopupMode.confirmCancel:
		case PopupMode.confirmOnly:
			Debug.Log("_didConfirm");
			if (_didConfirm != null) {
				_didConfirm();
			}
			hidePopup();
			break;
		// Retry raises _didRetry but leaves the popup open; the listener decides whether to hide
		// it.
		case PopupMode.retryOnly:
		case PopupMode.retryCancel:
			Debug.Log("_didretry");
				if (_didRetry != null) {
					_didRetry();
				}
				break;
		}

	}

	
	public void CancelButtonDidPressed()
	{
		if (_didCancel != null) {
			_didCancel();
		}	
		hidePopup();
	}
	
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// Escape confirms in confirmOnly and cancels in confirmCancel and retryCancel; Loading
			// and retryOnly ignore it.
			switch (mode) {
			case PopupMode.confirmOnly:
				ConfirmButtonDidPressed();
				break;
			case PopupMode.confirmCancel:
			case PopupMode.retryCancel:
				CancelButtonDidPressed();
				break;
			}
		}
	}

}
