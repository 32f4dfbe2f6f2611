/*
 * Sends a message to the Facebook SDK as an app event.
 */
using UnityEngine;



public class LogManager : Singleton<LogManager> {

	public static void Log( string msg){
		Facebook.Unity.FB.LogAppEvent (msg);
	}
}
