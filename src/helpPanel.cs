/*
 * Help menu panel. HowToHandler opens the tutorial. The community, FAQ and strategy handlers each
 * log a metric, then open a URL taken from settings in a web view when a network is reachable.
 * Otherwise they show a one-button confirmation panel whose yes callback returns to the previous
 * panel.
 */
using UnityEngine;
using System;

public class helpPanel : MonoBehaviourEx {

	void OnBeforeShow() {
		headerScript.inst.SetTitle("HELP");
	}

	void HowToHandler(){ 
		panelScript.Panels["tutorialOnePanel"].Show(false, false);
	}

	void AskOthersHandler(){
		Metrics.CustomEvent("help panel","ask community",0);
		// internetReachability only reports whether a network type is available, not whether the
		// page will actually load.
		if(Application.internetReachability != NetworkReachability.NotReachable){
			var url = Settings.GetVal<string>("facebookPageUrl");
			EtceteraAndroid.showWebView(url);
		} else {
			// The callback, message and one-button mode are all set before the confirmation panel
			// is shown.
			confirmationPanel.yesCallback = () => {
				panelScript.currentPanel.GoBack();	
			};
			confirmationPanel.message = "Internet connection is not available.";
			confirmationPanel.TwoButtonMode = false;
			panelScript.Panels["confirmationPanel"].Show(false, false);
		}
	}

	void ShowFAQHandler(){
		Metrics.CustomEvent("info panel","view faq",0);
		if(Application.internetReachability != NetworkReachability.NotReachable){
			var url = Settings.GetVal<string>("faqUrl");
			print("url: " + url);
			EtceteraAndroid.showWebView(url);
		} else {
			confirmationPanel.yesCallback = () => {
				panelScript.currentPanel.GoBack();	
			};
			confirmationPanel.message = "Internet connection is not available.";
			confirmationPanel.TwoButtonMode = false;
	
			panelScript.Panels["confirmationPanel"].Show(false, false);
		}
	}
	
	void ShowStrategyHandler(){
		
		Metrics.CustomEvent("info panel","view strategy",0);
		if(Application.internetReachability != NetworkReachability.NotReachable){
			var url = Settings.GetVal<string>("strategyUrl");
			url = url + "?" + UnityEngine.Random.Range(10000, 99999).ToString(); //have to do this, or failed load requests are cached
			print("url: " + url);
				
			EtceteraAndroid.showWebView(url);
		} else {
			confirmationPanel.yesCallback = () => {
				panelScript.currentPanel.GoBack();	
			};
			confirmationPanel.message = "Internet connection is not available.";
			confirmationPanel.TwoButtonMode = false;
			panelScript.Panels["confirmationPanel"].Show(false, false);
		}
	}



	

	void ReturnToStartMenuAfterDelay() {
		// Uses Show(false, true), the same arguments the credits panel uses to return to the start
		// screen.
		ExecuteAfter(1f, () => {
			panelScript.Panels["startPanel"].Show(false, true);
		});
	}

}
