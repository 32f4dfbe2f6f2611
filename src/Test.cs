/*
 * Test screen for iCloud key-value storage. It loads an integer stored under "number" and a string
 * under "string" into labels, saves the input fields' values, and synchronizes on Start and after
 * each write. Reset clears the store and both labels.
 */
using UnityEngine;
using UnityEngine.UI;


public class Test : MonoBehaviour
{

    public Text num;
    public InputField numInput;
    public Text str;
    public InputField strInput;

    void Start()
    {
        iCloudKeyValue.iCloudKV_Synchronize();
    }

    public void LoadNum()
    {
        num.text = iCloudKeyValue.iCloudKV_GetInt("number").ToString();
    }

    public void SaveNum()
    {
        // int.Parse throws on non-numeric input, so nothing is stored or synchronized.
        iCloudKeyValue.iCloudKV_SetInt("number", int.Parse(numInput.text));
        iCloudKeyValue.iCloudKV_Synchronize();
    }

    public void LoadString()
    {
        str.text = iCloudKeyValue.iCloudKV_GetString("string");
    }

    public void SaveString()
    {
        iCloudKeyValue.iCloudKV_SetString("string", strInput.text);
        iCloudKeyValue.iCloudKV_Synchronize();
    }

    public void Reset()
    {
        iCloudKeyValue.iCloudKV_Reset();
        num.text = string.Empty;
        str.text = string.Empty;
    }
}
