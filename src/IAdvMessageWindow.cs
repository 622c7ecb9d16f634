/*
 * Declares the callbacks a message window receives from an AdvMessageWindowManager: setup, reset,
 * current and active changes, and text changes.
 */
using UnityEngine;
using Utage;

public interface IAdvMessageWindow
{
	GameObject gameObject { get; }
	void OnInit(AdvMessageWindowManager windowManager);
	void OnReset();
	void OnChangeCurrent(bool isCurrent);
	void OnChangeActive(bool isActive);
	void OnTextChanged(AdvMessageWindow window);
}
