/**
 * Permission state of pushes for this app for the current user.
 */
public enum OSNotificationPermission {
   /// <summary>
   /// Explicit values keep each state's number fixed if members are reordered.
   /// </summary>
   NotDetermined = 0,
   Authorized = 1,
   Denied = 2,
}
