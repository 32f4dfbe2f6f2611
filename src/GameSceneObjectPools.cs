/*
 * Builds pools of inactive note, hold-fragment and rating objects before play and rebuilds them on
 * restart. Start keeps this transform, creates the four static containers and fills them with
 * instances parented under NoteController's containers. reset destroys every pooled object and
 * repeats both steps. Other classes reach the pools through the static fields and hand objects
 * back with returnObject. NoteController.I has to exist whenever Start or reset runs.
 */
using UnityEngine;
using BellaRio;

public class GameSceneObjectPools : Singleton<GameSceneObjectPools>
{

	public GameObject fragmentPrefab;
	public GameObject tapNotePrefab;
	public GameObject holdNotePrefab;
	public GameObject greatnessPrefab;


	[HideInInspector]
	public static ComponentContainer <HoldNoteMeshAdjustment> fragmentPool;
	public static ComponentContainer <TapNote> tapNotePool;
	public static ComponentContainer <HoldNote> holdNotePool;
    public static ComponentContainer<Greatness> greatnessPool;

    /// <summary>
    /// Static so that returnObject, a static method, can reparent objects here.
    /// </summary>
    public static Transform thisTransform;
	GameObject tempGameObject;


	// Use this for initialization
	void Start ()
	{
		thisTransform = gameObject.transform;
		initPools ();
        fillPools();

        GameSceneManager.onGameRestart += reset;
	}

    void OnDestroy()
    {
        GameSceneManager.onGameRestart -= reset;
    }

    /// <summary>
    /// Runs on each game restart. Destroy takes effect at the end of the frame while the new
    /// instances are created at once, so old and new objects exist side by side for that frame.
    /// </summary>
    public void reset()
    {
        Debug.Log("reset Pool");
        if (fragmentPool != null)
        {
            foreach (var item in fragmentPool)
            {
                Destroy(item.gameObject);
            }
            fragmentPool.Clear();
        }

        if (holdNotePool != null)
        {
            foreach (var item in holdNotePool)
            {
                Destroy(item.gameObject);
            }
            holdNotePool.Clear();
        }

        if (tapNotePool != null)
        {
            foreach (var item in tapNotePool)
            {
                Destroy(item.gameObject);
            }
            tapNotePool.Clear();
        }

        if(greatnessPool != null)
        {
            foreach (var item in greatnessPool)
            {
                Destroy(item.gameObject);
            }
            greatnessPool.Clear();
        }
        
        initPools();
        fillPools();

    }

    void initPools()
	{
		fragmentPool = new ComponentContainer<HoldNoteMeshAdjustment>();
		holdNotePool = new ComponentContainer<HoldNote>();
		tapNotePool = new ComponentContainer<TapNote>();
        greatnessPool = new ComponentContainer<Greatness>();
    }

	void fillPools()
	{
		//Fill Pools
		int maxFragNumber = GlobalDataContainer.I.maxFragmentNumber;
		// Each count from GlobalDataContainer is raised to at least maxGreatnessNumber, 20: a
		// tapNoteNumber of 12 still creates 20 tap notes, while 35 creates 35.
		if(maxFragNumber<GameSceneConstants.maxGreatnessNumber){
			maxFragNumber = GameSceneConstants.maxGreatnessNumber;
		}
		for(int i=0;i<maxFragNumber;i++)
		{
			tempGameObject = Instantiate (fragmentPrefab);
			// Fragments share the hold-note container with hold notes.
			tempGameObject.transform.parent = NoteController.I.holdNoteContainer.transform;
			tempGameObject.SetActive (false);
			fragmentPool.Add (tempGameObject.GetComponent<HoldNoteMeshAdjustment>());
		}

		int tapNoteNumber = GlobalDataContainer.I.tapNoteNumber;
		if(tapNoteNumber < GameSceneConstants.maxGreatnessNumber){
			tapNoteNumber = GameSceneConstants.maxGreatnessNumber;
		}
		for(int i=0;i<tapNoteNumber;i++)
		{
			tempGameObject = Instantiate (tapNotePrefab);
			tempGameObject.name = "TapNote (unused)";
			tempGameObject.transform.parent = NoteController.I.tapNoteContainer.transform;
			tempGameObject.SetActive (false);
			tapNotePool.Add (tempGameObject.GetComponent<TapNote>());

		}

		int holdNoteNumber = GlobalDataContainer.I.holdNoteNumber;
		
		if(holdNoteNumber < GameSceneConstants.maxGreatnessNumber){
			holdNoteNumber = GameSceneConstants.maxGreatnessNumber;
		}

		for(int i=0;i<holdNoteNumber;i++)
		{
			tempGameObject = Instantiate (holdNotePrefab);
			tempGameObject.name = "HoldNote (unused)";
			tempGameObject.transform.parent = NoteController.I.holdNoteContainer.transform;
			tempGameObject.SetActive (false);
			holdNotePool.Add (tempGameObject.GetComponent<HoldNote>());
		}

        // The rating pool has no configured count and always holds exactly maxGreatnessNumber
        // objects.
        for (int i = 0; i < GameSceneConstants.maxGreatnessNumber; i++)
        {
            tempGameObject = Instantiate(greatnessPrefab);
            tempGameObject.name = "Greatness (unused)";
            tempGameObject.transform.parent = NoteController.I.greatnessContainer.transform;
            tempGameObject.SetActive(false);
            greatnessPool.Add(tempGameObject.GetComponent<Greatness>());
        }
    }


	/// <summary>
	/// Returned objects are parented to this pool object, not to the container they were created
	/// under, and deactivated; the containers are not touched here.
	/// </summary>
	public static void returnObject(MonoBehaviour theFragment)
	{
		theFragment.gameObject.transform.parent = thisTransform;
		theFragment.gameObject.SetActive(false);
	}




}
