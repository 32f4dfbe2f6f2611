/*
 * Connects the shop packages sent by the game server to Unity IAP and turns store purchases into
 * server-checked unlocks. Start subscribes to the scene manager's package-fetch events. On
 * success, each package whose status is not "-1" is registered by its androidItemID, and Unity
 * Purchasing is started with this object as listener. OnInitialized keeps the store controller,
 * prunes the package list and links each package to its store product. purchaseProduct begins a
 * purchase. ProcessPurchase passes the receipt to shopPurchaseCoroutine, which posts it to the
 * server and confirms the pending transaction. curInfo, purchasedItem and isLoading carry state
 * between these steps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Purchasing;
using BellaRio;
using BellaRio.DataModel;
using System;

public class IAPManager : Singleton<IAPManager>,IStoreListener {
    public delegate void onPackageInitialized(ShopPackageModel packageModel);
    public delegate void onPackageInitializeFailed(ShopPackageModel packageModel,InitializationFailureReason reason);

    public delegate void onPurchaseSuccess(string packageId);
    public delegate void onPurchaseFail(string packageId,string reason,bool retryable);

    public delegate void onRestoreSuccess();
    public delegate void onRestoreFail();


    public event onPackageInitialized _onPackageInitialized;
    public event onPackageInitializeFailed _onPackageInitializeFailed;
    public event onPurchaseSuccess _onPurchaseSuccess;
    public event onPurchaseFail _onPurchaseFail;
    public event onRestoreSuccess _onRestoreSuccess;
    public event onRestoreFail _onRestoreFail;

    /// <summary>
    /// Static fields, shared by all instances. OnInitialized sets them and OnInitializeFailed
    /// clears them, and IsInitialized needs both to be non-null.
    /// </summary>
    static IStoreController storeController;
    static IExtensionProvider storeExtensionProvider;

    /// <summary>
    /// Package list from the last successful fetch. OnInitialized prunes it and links its products,
    /// and the purchase callbacks look packages up in it by androidItemID.
    /// </summary>
    private ShopPackageModel packageModel;

    /// <summary>
    /// Store arguments of the purchase awaiting the server's answer. shopPurchaseCoroutine uses
    /// them to confirm the pending transaction.
    /// </summary>
    private PurchaseEventArgs purchasedItem;
    /// <summary>
    /// Package of the purchase in progress. shopPurchaseCoroutine reads its packageId for the
    /// request and for the events.
    /// </summary>
    private PackageInfo curInfo;
    /// <summary>
    /// Guard that turns away a new purchaseProduct call while one is running. It is cleared by each
    /// early return, by OnPurchaseFailed, by the no-receipt branch and by the coroutine's finally
    /// block.
    /// </summary>
    bool isLoading;

	// Use this for initialization
	void Awake () {
        isLoading = false;
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

	void Start(){
		// Both fetch outcomes arrive through these events, and each handler clears panelChanging.
		SongSelectionSceneManager.I._getShopPackagesDone   += onEnquiryIAPProductDone;
		SongSelectionSceneManager.I._getShopPackagesError += onEnquiryIAPProductFail;

	}

	private void onEnquiryIAPProductFail () {

		if (_onPackageInitializeFailed != null) {
			// No package list exists on this path, so the event gets a null model and AppNotKnown.
			_onPackageInitializeFailed(null,InitializationFailureReason.AppNotKnown);
		}

		SongSelectionSceneManager.I.panelChanging = false;

	}

    /// <summary>
    /// Looks up the package by packageName and stops at the first match. If its linked product can
    /// be bought, it starts the store purchase and returns with isLoading still true, because the
    /// store callbacks finish the flow. Every failure here raises _onPurchaseFail with retryable
    /// false and clears isLoading.
    /// </summary>
    public void purchaseProduct(string packageName)
    {
        
        if (isLoading)
            return;
        isLoading = true;

        if (IsInitialized())
        {
            foreach (PackageInfo a in packageModel.packages)
            {
                if( a.packageName.Equals(packageName))
                {
                    // product is null when OnInitialized found no store product with the package's
                    // androidItemID.
                    if (a.product == null || (!a.product.availableToPurchase))
                    {
                        Debug.Log("package " + packageName +" is not available to purchase");
                        if( _onPurchaseFail != null )
                        {
                            _onPurchaseFail(packageName, "Item Not Avaiable: " + packageName,false);
                        }
                        isLoading = false;
                        return;
                    }
                    curInfo = a;
                    Debug.Log("purchasing product:  package id: " + a.packageId+ ", package Name: "+a.packageName );
                    storeController.InitiatePurchase(a.product);
                    return;
                }
            }
            // Reached only when no package has the given name.
            if( _onPurchaseFail != null )
            {
                _onPurchaseFail(packageName, "Item Not Avaiable: " + packageName,false);
            }
            isLoading = false;
        }
        else
        {
            if( _onPurchaseFail != null )
            {
                _onPurchaseFail(packageName, "IAP Not Initialized",false);
            }
            isLoading = false;
        }
    }


    /// <summary>
    /// Stores the fetched model and registers each package whose status is not "-1" as a
    /// non-consumable product, keyed by androidItemID. It then starts Unity Purchasing, which
    /// reports back through OnInitialized or OnInitializeFailed.
    /// </summary>
    private void onEnquiryIAPProductDone (ShopPackageModel packageModel){

		Debug.Log ("alex onEnquiryIAPProductDone: " + packageModel);

        var defaultBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        this.packageModel = packageModel;

        foreach (PackageInfo a in packageModel.packages)
        {
            { 
				if (a.status != "-1") {
					Debug.Log ("alex adding Non-Consumable product: "+ a.androidItemID);
					defaultBuilder.AddProduct (a.androidItemID, ProductType.NonConsumable);
				}
            }

        }

        UnityPurchasing.Initialize(this, defaultBuilder);


		// panelChanging is cleared as soon as initialization starts, without waiting for its
		// result.
		SongSelectionSceneManager.I.panelChanging = false;

    }

    bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }



    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log ("alex OnInitialized");
        storeController = controller;
        storeExtensionProvider = extensions;


        // Drops the same "-1" packages that were never added to the builder, so the list matches
        // the registered products.
        packageModel.packages.RemoveAll( x=> x.status == "-1");
        
        foreach (PackageInfo a in packageModel.packages)
        {
			// Reset before matching so a product linked by an earlier initialization is not kept.
			// The inner loop does not break, so the last store product with a matching id wins.
			a.product = null;
            foreach (Product b in storeController.products.all)
            {
				if(a.androidItemID.Equals(b.definition.id))
                {
					Debug.Log ("alex android items match cms item: " + b.definition.id + ": " + b.metadata.isoCurrencyCode+b.metadata.localizedPriceString);
                    a.product = b;
                }
            }
			if (a.product == null) {
				Debug.Log ("alex cannot match any store product: Package "+a.packageName);
			}
        }

        // Listeners receive the pruned list, in which each package's product is either linked or
        // null.
        if (_onPackageInitialized != null)
        {
            _onPackageInitialized(packageModel);
        }
		Debug.Log ("alex OnInitialized Done");
    }


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log ("alex OnInitializeFailed: " + error.ToString ());
        // Clearing both fields makes IsInitialized false, so purchaseProduct then reports "IAP Not
        // Initialized".
        storeController = null;
        storeExtensionProvider = null;

        if (_onPackageInitializeFailed != null)
        {
            _onPackageInitializeFailed(packageModel,error);
        }



    }


	/// <summary>
	/// Finds the package by the failed product's id and reports its packageId. The reason is the
	/// enum value's name, and retryable is always false.
	/// </summary>
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
        Debug.Log("Cyrilor IAP: OnPurchaseFailed " + p.ToString ());

        isLoading = false;

        if( _onPurchaseFail != null )
        {
            _onPurchaseFail(packageModel.packages.Find(x => x.androidItemID == i.definition.id).packageId, p.ToString(),false);
        }
    }


    /// <summary>
    /// A product with a receipt goes to the game server to be checked and stays pending until the
    /// server's answer confirms it. One without a receipt fails at once and is completed, using the
    /// package of the purchased product's id.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{

		Debug.Log("Cyrilor IAP: ProcessPurchase  " + e.purchasedProduct.definition.id  +" "+e.purchasedProduct.definition.type.ToString()+" "+e.purchasedProduct.hasReceipt+" "+ e.purchasedProduct.receipt);

        // The package is found by the purchased product's id, since a pending purchase can arrive
        // without purchaseProduct having run in this session.
        curInfo = packageModel.packages.Find(x => x.androidItemID == e.purchasedProduct.definition.id);
        bool handledNormally= false;

        if (handledNormally)
        {
            purchasedItem = e;
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", e.purchasedProduct.definition.id));
            if (e.purchasedProduct.receipt != null && e.purchasedProduct.hasReceipt)
            {
                Debug.Log("Cyrilor IAP: Purchase success. Sending data to server");
                StartCoroutine(shopPurchaseCoroutine(e.purchasedProduct.receipt));
            }
            else
            {
                Debug.Log("Cyrilor IAP: receipt is empty string");
            }
        }
        else
        {
            // With a receipt, purchasedItem is kept for the later ConfirmPendingPurchase, and the
            // receipt goes to the server.
            if (e.purchasedProduct.hasReceipt)
            {
                purchasedItem = e;
                Debug.Log("Cyrilor IAP: Purchase success with receipt. Sending data to server");
                if (e.purchasedProduct.receipt != null && e.purchasedProduct.hasReceipt)
                {
                    StartCoroutine(shopPurchaseCoroutine(purchasedItem.purchasedProduct.receipt));
                }
                else{
                    Debug.Log("Cyrilor IAP: receipt is empty string");
                }
            }
            else
            {
                // Without a receipt the flow ends here, and curInfo.packageId is reported as
                // failed.
                isLoading = false;
                Debug.Log("Cyrilor IAP: omg, no receipt");
                if( _onPurchaseFail != null )
                {
                    _onPurchaseFail(curInfo.packageId, "HasNoReceipt",false);
                }
            }
        }

        // Pending keeps the store transaction open until shopPurchaseCoroutine calls
        // ConfirmPendingPurchase. Complete closes it at once.
        return e.purchasedProduct.hasReceipt ? PurchaseProcessingResult.Pending : PurchaseProcessingResult.Complete;        
    }

    /// <summary>
    /// Posts packageId and receipt to "shopPurchase" and waits for that nested coroutine to end. It
    /// then reads the outcome from _HTTP.code, _HTTP.result and _HTTP.status.
    /// </summary>
    IEnumerator shopPurchaseCoroutine(string receipt){
		if (receipt == null) {
			Debug.Log ("Cyrilor IAP: shopPurchaseCoroutine receipt is null");
			// A null receipt only logs and yields once.
			yield return 0;
		} else {
			Debug.Log ("Cyrilor IAP: shopPurchaseCoroutine package id: "+curInfo.packageId);
			ShopPurchaseSendParam		request = new ShopPurchaseSendParam ();
			request.packageId = curInfo.packageId;
			request.receipt = receipt;

			yield return StartCoroutine (_HTTP.I.Post<ShopPurchaseResultModel> ("shopPurchase", request));
		
			try {
				// A _HTTP.code of 1 takes the result path. Any other code raises _onPurchaseFail
				// with _HTTP.status as the reason.
				if (_HTTP.code == 1) {

					Debug.Log ("Cyrilor IAP: shopPurchaseCoroutine done success");
					ShopPurchaseResultModel ret = (ShopPurchaseResultModel)_HTTP.result;
					// On a server code of 1, the user's characters and songs are replaced by the
					// server's lists. The store transaction is then confirmed, and only after that
					// is _onPurchaseSuccess raised.
					if (ret.code == 1) {
						GameManager.I.user.characters = ret.characters;
						GameManager.I.user.songs = ret.songs;
						storeController.ConfirmPendingPurchase(purchasedItem.purchasedProduct);
						Debug.Log ("Cyrilor IAP: ConfirmPendingPurchase: " + purchasedItem.purchasedProduct);

                        if( _onPurchaseSuccess != null )
                        {
                            _onPurchaseSuccess(curInfo.packageId);
                        }
                    } else {
						// A "Duplicated Purchase!" message also confirms the transaction so it no
						// longer stays pending. No event is raised for it, and the error log below
						// still runs.
						if (ret.message == "Duplicated Purchase!") {
							storeController.ConfirmPendingPurchase (purchasedItem.purchasedProduct);
							Debug.Log ("Cyrilor IAP: ConfirmPendingPurchase (Duplicated Purchase): " + purchasedItem.purchasedProduct);
						} else {
                        
                            if( _onPurchaseFail != null )
                            {
                                _onPurchaseFail(request.packageId, ret.message,false);
                            }
                        }
						Debug.LogError ("Cyrilor IAP: Request Fail (t.code == 0):" + ret.message);
					}
				} else {
                    if( _onPurchaseFail != null )
                    {
                        _onPurchaseFail(request.packageId, _HTTP.status,false);
                    }
					Debug.LogError ("Cyrilor IAP: Request Fail:" + _HTTP.status);

				}
			} catch (System.Exception e) {
                // Any exception thrown while handling the result, such as a failed cast of
                // _HTTP.result, is reported with its message.
                if( _onPurchaseFail != null )
                {
                    _onPurchaseFail(curInfo.packageId, e.Message,false);
                }
			}
			finally{
				// Runs on every path after the post, so isLoading is cleared whatever the server
				// answered.
				isLoading = false;
			}

		}



	}



    /// <summary>
    /// Restores only on iPhone and OSX, through the Apple extension. If not initialized, or on
    /// other platforms, it only logs and raises no event.
    /// </summary>
    public void OnRestorePurchases()
	{
		if (!IsInitialized()) {
			Debug.Log ("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer) {
			Debug.Log ("RestorePurchases started ...");
			
			var apple = storeExtensionProvider.GetExtension<IAppleExtensions> ();

			// The callback's bool chooses between _onRestoreSuccess and _onRestoreFail.
			apple.RestoreTransactions ((result) => {
				if(result){
					Debug.Log("sam restoration process succeeded");
                    if( _onRestoreSuccess != null )
                    {
                        _onRestoreSuccess();
                    }
				}else{
					Debug.Log("sam restoration process failed");
                    if (_onRestoreFail != null)
                    {
                        _onRestoreFail();
                    }
                }
			});
		} else {
			Debug.Log ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
}
