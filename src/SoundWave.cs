/*
 * Start spawns numberOfObjects prefab copies on a circle, then gathers every object tagged cubes;
 * Update sets the height of copy i from spectrum bin i each frame.
 */
using UnityEngine;
// Puts a ring of cubes around this GameObject that they dance to the music
public class Soundwave : MonoBehaviour
{
    public GameObject prefab;
    public GameObject[] cubes;
    public int numberOfObjects = 20;
    public float radius = 0.01f;
    void Start()
    {
        for (int i = 0; i < numberOfObjects; i++)
        {
            // With 20 objects, copies sit 18 degrees apart.
            float angle = i * Mathf.PI * 2 / numberOfObjects;
            Vector3 pos = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius;
            var temp = GameObject.Instantiate(prefab, pos, Quaternion.identity);
            temp.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
            // pos is a world position; setting the parent afterwards keeps that world position.
            temp.transform.parent = (this.gameObject.transform);
        }
        // Collects every tagged object in the scene, in no set order; at least numberOfObjects
        // must exist or Update indexes past the array.
        cubes = GameObject.FindGameObjectsWithTag("cubes");
        this.transform.localPosition = new Vector3(0, -3.08f, 3.97f);
        this.transform.localScale = new Vector3(2f, 0.47f, 1f);
    }
    void Update()
    {
        float[] spectrum = AudioListener.GetSpectrumData(1024, 0, FFTWindow.BlackmanHarris);
        for (int i = 0; i < numberOfObjects; i++)
        {
            if (cubes[i] != null)
            {
                Vector3 previousScale = cubes[i].transform.localScale;
                // At 60 fps the factor is 300/60 = 5, which Lerp clamps to 1, so the height jumps
                // straight to the bin value times 100.
                previousScale.y = Mathf.Lerp(previousScale.y, spectrum[i] * 100, Time.deltaTime * 300);
                cubes[i].transform.localScale = previousScale;
            }
        }
    }
}
