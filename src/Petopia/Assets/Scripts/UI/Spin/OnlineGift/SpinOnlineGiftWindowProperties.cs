/*
 * Carries an OnlineGiftData value as the properties passed to a window.
 */
using deVoid.UIFramework;


[System.Serializable]
public class SpinOnlineGiftWindowProperties : WindowProperties
{
  public OnlineGiftData onlineGiftData;
}
