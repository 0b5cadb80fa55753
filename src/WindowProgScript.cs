/*
 * Shows a modal popup. Start translates the label texts, using each label's current text as both
 * the lookup key and the fallback, removes the confirm button unless isConfirmWindow is set, and
 * stretches the background to the camera resolution. Callbacks are stored as a receiver object and
 * method names that are called through SendMessage. Cancel, confirm and the Escape key each fire
 * at most one callback, clear SWGM.shared.progWindow and destroy the window. The static isShowing
 * flag is true from Start until OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WindowProgScript : MonoBehaviour
{
	public Text textWindow;
	public tk2dSlicedSprite background;
	private GameObject _goReceiver;
	private string _methodReceiver;
	private string _methodReceiverConfirm;
	private bool backKeyPressed;
	public static bool isShowing = false;

	public Text textButtonCancel;
	public GameObject goButtonConfirm;

	public bool isConfirmWindow;
	public bool backkeyIsConfirm;

	public tk2dUIToggleControl toggleDontShow;
	private Action<bool> toggleCallback;

	void Start ()
	{
		isShowing = true;
		textWindow.text = Lang.GetText(SWGM.shared.defaultLocDict, textWindow.text, textWindow.text);

		if (textButtonCancel != null) {
			textButtonCancel.text = Lang.GetText(SWGM.shared.defaultLocDict, textButtonCancel.text, textButtonCancel.text);
		}

		if (!isConfirmWindow) {
			// After DestroyImmediate the reference compares equal to null, so SetButtonTitles then
			// skips the confirm label.
			DestroyImmediate (goButtonConfirm);
		} else {
			Text confirmButtonText = goButtonConfirm.GetComponentInChildren<Text> ();
			if (confirmButtonText != null) {
				confirmButtonText.text = Lang.GetText(SWGM.shared.defaultLocDict, confirmButtonText.text, confirmButtonText.text);
			}
		}

		//backgroundPopUp
		if (background != null) {
			tk2dCamera cam = FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
			background.dimensions = cam.TargetResolution;
		}
	}

	public void SetButtonTitles (string cancel, string confirm)
	{
		if (textButtonCancel != null && cancel != null) {
			textButtonCancel.text = cancel;
		}

		if (goButtonConfirm != null) {
			Text confirmButtonText = goButtonConfirm.GetComponentInChildren<Text> ();
			if (confirmButtonText != null && confirm != null) {
				confirmButtonText.text = confirm;
			}
		}
	}

	void Update ()
	{
		// The flag blocks a second Escape press while the object waits for its deferred
		// destruction.
		if (!backKeyPressed && Input.GetKeyUp (KeyCode.Escape)) {
			backKeyPressed = true;
			// backkeyIsConfirm decides whether Escape acts as confirm or as cancel.
			if (backkeyIsConfirm) {
				if (_goReceiver != null && _methodReceiverConfirm != null) {
					_goReceiver.SendMessage (_methodReceiverConfirm);
				}
			} else {
				if (_goReceiver != null && _methodReceiver != null) {
					_goReceiver.SendMessage (_methodReceiver);
				}
			}
			SWGM.shared.progWindow = null;
			DestroyObject (gameObject);
		}
	}

	void ButtonCancelPressed ()
	{
		if (_goReceiver != null && _methodReceiver != null) {
			_goReceiver.SendMessage (_methodReceiver);
		}
		SWGM.shared.progWindow = null;
		DestroyObject (gameObject);
	}
	
	void ButtonConfirmPressed ()
	{
		if (_goReceiver != null && _methodReceiverConfirm != null) {
			_goReceiver.SendMessage (_methodReceiverConfirm);
		}
		SWGM.shared.progWindow = null;
		DestroyObject (gameObject);
	}

	void ToggleDontShow ()
	{
		if (toggleCallback != null) {
			// Passes the toggle's state as it is when the toggle fires.
			toggleCallback (toggleDontShow.IsOn);
		}
	}

	public void SetCallback (GameObject receiver, string method)
	{
		// SetCallback and SetConfirmCallback share one receiver, so whichever is called last sets
		// the object that gets both messages.
		_goReceiver = receiver;
		_methodReceiver = method;
	}

	public void SetConfirmCallback (GameObject receiver, string method)
	{
		_goReceiver = receiver;
		_methodReceiverConfirm = method;
	}

	public void SetDontShowCallback (Action<bool> callback)
	{
		toggleCallback = callback;
	}

	void OnDestroy ()
	{
		isShowing = false;
	}
}
