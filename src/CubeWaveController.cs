/*
 * Scales each child cube's height every frame, either from the audio listener's spectrum or from a
 * random walk. Start collects the children in order. In spectrum mode, child i reads spectrum bin
 * i, normalised by the largest square-root power seen so far. In the other mode, each cube's
 * target drifts by a random factor from 0.70 to 1.29. Heights ease toward their target, are scaled
 * by multiplier and are capped at maxScale.
 */
using UnityEngine;

public class CubeWaveController : MonoBehaviour
{
    private GameObject[] cubes;
    private float[] randVal;
    /// <summary>
    /// Running peak of square-root spectrum power; it only grows, so heights are relative to the
    /// loudest bin seen so far.
    /// </summary>
    float maxValue = float.MinValue;
    public float multiplier = 1f;
    public float maxScale = 1f;

    public bool getFromSpectrum = false;

    // Use this for initialization
    void Start()
    {
        cubes = new GameObject[transform.childCount];

        for (int c = 0; c < transform.childCount; c++)
        {
            cubes[c] = transform.GetChild(c).gameObject;
        }

        randVal = new float[cubes.Length];
        for (int i = 0; i < cubes.Length; i++)
        {
            randVal[i] = Random.Range(1f, maxValue) / maxValue;
        }
    }

    // Update is called once per frame
    void Update()
    {
        float[] spectrumData = null;

        if(getFromSpectrum)
        {
            spectrumData = AudioListener.GetSpectrumData(256, 0, FFTWindow.Hamming);
        }

        for (int i = 0; i < cubes.Length; i++)
        {
            Vector3 cubeTemp = cubes[i].transform.localScale;
            if (getFromSpectrum)
            {
                float power = Mathf.Sqrt(spectrumData[i]);
                if (power > maxValue)
                {
                    maxValue = power;
                }
                // The lerp factor deltaTime * 15 closes most of the gap within a few frames;
                // multiplier is applied after easing, so the multiplied height is what the next
                // frame eases from.
                cubeTemp.y = Mathf.Lerp(cubeTemp.y, (maxValue > 0 ? power / maxValue : 0), Time.deltaTime * 15) * multiplier;
            }
            else
            {
                float tempVal = Random.Range(70, 130) / 100f;
                // Clamped between 1 and maxScale after the random factor, e.g. 1.2 * 0.9 = 1.08.
                randVal[i] = Mathf.Min(Mathf.Max(1, randVal[i] * tempVal), maxScale);
                cubeTemp.y = Mathf.Lerp(cubeTemp.y, randVal[i], Time.deltaTime * 15) * multiplier;
            }
            if (cubeTemp.y > maxScale)
            {
                cubeTemp.y = maxScale;
            }
            cubes[i].transform.localScale = cubeTemp;
        }
    }
}
