/*
 * Opens the login panel through UIManager when this object starts.
 */
using UnityEngine;

public class LoginInit : MonoBehaviour 
{
	void Start () 
	{
		UIManager.instance.showUI("LoginPanel.prefab", null);

	}

}
