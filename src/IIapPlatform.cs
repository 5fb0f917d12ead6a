/*
 * Contract for an in-app purchase backend: Init starts it, Purchase requests a bundle, and callers
 * read the boolean status properties and ErrorMessage to learn the outcome.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


public interface IIapPlatform {
	bool InitializationCompleted {get;}
	bool InitializationFailed {get;}
	bool PurchaseCompleted {get;}
    bool PurchaseFailed { get; }
	string ErrorMessage {get;}
	List<IapBundle> IapBundles {get;}
    bool ItemRestoreCompleted { get; set; }
	void Init();
	void Purchase(IapBundle bundle);
	void OnDestroy();
}
