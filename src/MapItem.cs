/*
 * Shows one selectable map entry. updateInfo stores the scene id and fills in the icon and name. A
 * click marks the entry selected and raises seletedEvent with the item, so a listener can clear
 * the previous selection.
 */
using System;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class MapItem : MonoBehaviour
{
	public event Action<MapItem> seletedEvent;

	private Image 	icon;
	private Text 	nameText;
	private GameObject 	selectedFlag;

	public int id { get; private set;}

	void Awake()
	{
		icon 			= TransformUtil.findChild<Image>(transform, "img_mapicon");
		nameText 		= TransformUtil.findChild<Text>(transform, "txt_mapname");
		selectedFlag	= transform.FindChild("img_cur").gameObject;

		GetComponent<Button>().onClick.AddListener(() => {
			selected();
			seletedEvent(this);
		});
    }

	void updateIcon(string icon)
	{
		// The sprite arrives through a callback, so the icon can change after updateInfo has
		// returned.
		ResourceHelper.instance.getSceneIcon (icon, (Sprite sprite) => {
			this.icon.sprite = sprite;
		});
    }

	void updateName(string name)
	{
		nameText.text = name;
    }

	public void updateInfo(SceneDataInfo info)
	{
		id = info.sceneID;

		updateIcon(info.icon);
		updateName(info.name);
    }

	public void selected()
	{
		selectedFlag.SetActive(true);
    }

	public void unselected()
	{
		selectedFlag.SetActive(false);
    }
}
