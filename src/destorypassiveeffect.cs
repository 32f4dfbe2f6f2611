/*
 * Destroys its own game object destroyAfterSeconds seconds after Start, which runs as a coroutine.
 */
using UnityEngine;
using System.Collections;

public class destorypassiveeffect : MonoBehaviour {

    public int destroyAfterSeconds = 3;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(destroyAfterSeconds);
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update () {
	
	}
}
