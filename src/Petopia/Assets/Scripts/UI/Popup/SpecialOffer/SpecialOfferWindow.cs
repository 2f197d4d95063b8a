/*
 * Controls a special offer window with first-purchase, daily pack and weekly pack tabs. Each tab
 * entry links a tab id, its tab button and an optional content object, and AddListeners wires
 * every button to OpenTab. Setting properties deactivates the three panels and opens the
 * first-purchase tab. Opening a tab marks its button Selected, shows its content and calls the
 * matching panel's Init, while the other tabs are reset to Normal and hidden.
 */
using System;
using UnityEngine;
using deVoid.UIFramework;
using UnityEngine.UI;


[System.Serializable]
public class SpeicalProperties : WindowProperties {
 
}
public class SpeicalOfferWindow : AWindowController<SpeicalProperties>
{
  [SerializeField] private Button btnClose;
  [SerializeField] private SpeicalOfferTabInfo[] tabs;
  [SerializeField] FirstPruchasePanel firstPurchase;
  [SerializeField] DailyPackPanel dailyPack;
  [SerializeField] WeeklyPackPanel weeklyPack;
  
  [Serializable]
  
  private class SpeicalOfferTabInfo {
    public Tab tab;
    public QuestWindowTab tabButton;
    public GameObject tabContent;
  }
  public enum Tab {
    FirstPurchase,
    DailyPack,
    WeeklyPack,
  }

  protected override void AddListeners() {
    base.AddListeners();
    this.btnClose.onClick.AddListener(this.UI_Close);
    for (int i = 0; i < tabs.Length; i++) {
      // Copies the loop index so each lambda captures its own value rather than the final one.
      int index = i;
      tabs[index].tabButton.onCLick.AddListener(()=> { OpenTab(tabs[index]); });
    }
  }
  protected override void RemoveListeners() {
    base.RemoveListeners();
    this.btnClose.onClick.RemoveAllListeners();
    for (int i = 0; i < tabs.Length; i++) {
      int index = i;
      tabs[index].tabButton.onCLick.RemoveAllListeners();
    }
  }
  protected override void OnPropertiesSet() {
    base.OnPropertiesSet();
    firstPurchase.gameObject.SetActive(false);
    dailyPack.gameObject.SetActive(false);
    weeklyPack.gameObject.SetActive(false);
    OpenTab(Tab.FirstPurchase);
  }
  
  private void OpenTab(Tab tab) {
    
    foreach (SpeicalOfferTabInfo tabInfo in tabs) {
      // Only the first entry with a matching tab is opened; if none matches, nothing changes.
      if (tabInfo.tab == tab)
      {
        OpenTab(tabInfo);
        return;
      }
    }
  }

  private void OpenTab(SpeicalOfferTabInfo tabInfo) {
    
    foreach (SpeicalOfferTabInfo tabBottom in tabs) {
      if (tabBottom == tabInfo) {
        tabBottom.tabButton.SetState(QuestWindowTab.State.Selected);
        if (tabBottom.tabContent != null) {
          tabBottom.tabContent.SetActive(true);
         
        }
        // Init runs on every selection, so reopening a tab refreshes its panel.
        ShowTab(tabInfo);
      } else {
        tabBottom.tabButton.SetState(QuestWindowTab.State.Normal);
        if (tabBottom.tabContent != null) {
          tabBottom.tabContent.SetActive(false);
        
        }
      }
    }
  }

  private void ShowTab(SpeicalOfferTabInfo questTabInfo)
  {
    switch (questTabInfo.tab)
    {
      case Tab.FirstPurchase:
        firstPurchase.Init();
        break;
      case Tab.DailyPack:
        dailyPack.Init();
        break;
      case Tab.WeeklyPack:
        weeklyPack.Init();
        break;
      default: 
        return;
    }
  }

  /// <summary>
  /// Hides only the button of the first entry with this tab id, leaving its content and selection
  /// state unchanged.
  /// </summary>
  private void HideTab(Tab tab) {
    
    foreach (SpeicalOfferTabInfo tabInfo in tabs) {
      if (tabInfo.tab == tab) {
        tabInfo.tabButton.Hide();
        
        return;
      }
    }
  }
  
}
