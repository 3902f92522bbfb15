/*
 * Counts down three seconds on the child text "txt_tip", then shows the reconnect attempt count
 * that setTryTimes stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

public class ReConnectPanelCtrl:MonoBehaviour
{
	
	private int times;

	public ReConnectPanelCtrl ()
	{
	}
	
	public void setTryTimes(int times)
	{
		this.times = times;

		StartCoroutine(delayUpdateTip());
	}
	
	private IEnumerator delayUpdateTip()
	{
		Text txtTip = transform.Find("txt_tip").GetComponent<Text>();
		// Shows "wait 3 sec", "wait 2 sec" and "wait 1 sec", one second apart.
		for (int i = 0; i < 3; i++) 
		{
			if (txtTip != null) 
			{	
				txtTip.text = "wait " + (3 - i) + " sec";
			} 
			
			yield return new WaitForSeconds(1);
		}

		if (txtTip != null) 
		{	
			// Reads times after the wait, so a later setTryTimes call's value appears.
			txtTip.text = "reconnecting " + times + " times";
		} 
	}
}
