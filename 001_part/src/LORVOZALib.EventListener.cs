/*
 * Turns one-string method calls, the shape Unity's SendMessage-style messages need, into static C#
 * events that other code subscribes to. Product details arriving as one delimited string are split
 * into a shared static dictionary before being handed on.
 */
using UnityEngine;
using System.Collections.Generic;

public class LORVOZALibEventListener : MonoBehaviour {
  private GameObject sceneManager;

  /// <summary>
  /// Awake sets this, so it refers to whichever listener woke last.
  /// </summary>
  public static LORVOZALibEventListener Instance = null;
  public static event System.Action badObjectAlertCancelledEvent;
  public static event System.Action badObjectAlertSuccessEvent;
  public static event System.Action badObjectAlertTurnOffEvent;
  public static event System.Action purchaseSuccessful;
  public static event System.Action<string> purchaseFailure;
  public static event System.Action<Dictionary<string, string>> productInformationCallback;
  public static Dictionary<string, string> productInformation;

  void Awake()
  {
    Instance = this;
  }

  // Use this for initialization
  void Start () {
    // Searching by name in Start runs after every Awake; if no object is named SceneManager the
    // field stays null.
    if (sceneManager == null) {
      sceneManager = GameObject.Find("SceneManager");
    }
  }

  public void PromoDashboardMainMenuEvent(string empty){
    // DontRequireReceiver means a SceneManager with no GoToMainMenu method gets no error.
    sceneManager.SendMessage("GoToMainMenu", SendMessageOptions.DontRequireReceiver);
  }

  public void BadObjectAlertCancel(string empty){
    Debug.Log("Bad Object Alert Cancel");
    if (badObjectAlertCancelledEvent != null) {
      badObjectAlertCancelledEvent();
    }
  }

  public void BadObjectAlertSuccess(string empty){
    Debug.Log("Bad Object Alert Success");
    if (badObjectAlertSuccessEvent != null) {
      badObjectAlertSuccessEvent();
    }
  }

  public void BadObjectAlertTurnOff(string empty){
    Debug.Log("Turned Bad Object Messaging off");
    if (badObjectAlertTurnOffEvent != null) {
      badObjectAlertTurnOffEvent();
    }
  }

  public void PurchaseSuccess(string empty){
    Debug.Log("In App Purchase Success");
    if (purchaseSuccessful != null) {
      purchaseSuccessful();
    }
  }

  public void PurchaseFailed(string empty){
    Debug.Log("In App Purchase Failed");
    if (purchaseFailure != null) {
      // Unlike the other handlers, the string argument is passed on to subscribers.
      purchaseFailure(empty);
    }
  }

  public void ProductInformationCallback(string productInformation) {
    Debug.Log("productInformation: " + productInformation);
    // Expects at least three ';'-separated fields, e.g. "A;B;$1" gives description "A", title "B",
    // price "$1"; fewer than three throws IndexOutOfRangeException, and extra fields are ignored.
    string[] info = productInformation.Split(';');
    // A fresh dictionary each call replaces earlier results rather than merging with them.
    LORVOZALibEventListener.productInformation = new Dictionary<string, string>();
    LORVOZALibEventListener.productInformation["description"] = info[0];
    LORVOZALibEventListener.productInformation["title"] = info[1];
    LORVOZALibEventListener.productInformation["price"] = info[2];
    if (productInformationCallback != null) {
      productInformationCallback(LORVOZALibEventListener.productInformation);
    }
  }
}
