/*
 * Shows the map chooser. On first enable it loads one map_item, waits a frame, and fills that item
 * as the random-map entry with scene id 0. It then clones the item for every scene in ScenesTable.
 * Each item reports clicks to onEventSelect. Choosing a different map fires changeSceneid and
 * moves the selection mark, and any choice or a click on the panel hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using KBEngine;

public class SelectMapCtrl : MonoBehaviour
{
	private Dictionary<int, object> 	sceneDataDict;
	private List<MapItem> 				itemList;
	
	private ScrollRect 					scrollRect;
	private MapItem 					selectedItem;

	void Awake ()
	{
		sceneDataDict = TableDataManager.instance.getTableData ("ScenesTable");

		GetComponent<Button> ().onClick.AddListener (() => {
			gameObject.SetActive(false);
		});

		scrollRect = GetComponentInChildren<ScrollRect> ();
	}

	void OnEnable()
	{
		updateSceneMap ();
	}

	void updateSceneMap()
	{
		// Items are built only on the first enable; later enables, even before the load has ended,
		// reuse the list.
		if( itemList == null)
		{
			itemList = new List<MapItem> ();
			ResourceLoader.loadUIResource ("map_item", (GameObject go) => {

				MapItem mapItem = go.AddComponent<MapItem>();

				mapItem.transform.SetParent(scrollRect.content);
				mapItem.transform.localScale = Vector3.one;

				StartCoroutine(setDataInfo(mapItem));
			});
		}
	}

	IEnumerator setDataInfo(MapItem mapItem)
	{
		if (mapItem == null)
			yield break;

		yield return null;

		// 当前地图id
		int curSceneID = RoomInfoMgr.Instance.curRoomInfo.sceneID;
		
		// 随机
		SceneDataInfo randomInfo = new SceneDataInfo ();

		randomInfo.sceneID = 0;
		randomInfo.icon = LocalImgUtil.getText ("Map.randomMap");

		updateItemInfo (mapItem, randomInfo, curSceneID);

		foreach(KeyValuePair<int, object> info in sceneDataDict)
		{
			updateItemInfo(Instantiate(mapItem), (SceneDataInfo)info.Value, curSceneID);
		}
	}

	void updateItemInfo(MapItem mapItem, SceneDataInfo sceneInfo, int curSceneID)
	{
		mapItem.transform.SetParent(scrollRect.content);
		mapItem.transform.localScale = Vector3.one;
		
		mapItem.updateInfo(sceneInfo);
		
		// 注册按钮点击回调
		mapItem.seletedEvent += onEventSelect;
		
		// The item whose scene matches the room's current scene starts marked, and becomes the
		// selection that onEventSelect compares against.
		if( curSceneID == sceneInfo.sceneID)
		{
			mapItem.selected();
			selectedItem = mapItem;
		}
		else
		{
			mapItem.unselected();
		}
		
		itemList.Add(mapItem);	
			
		// Content grows by 140 for every second item; for example, 4 items add 280 to the height.
		if(itemList.Count % 2 == 0)
		{
			scrollRect.content.sizeDelta += new Vector2(0, 140);
		}
	}

	
	public void onEventSelect(MapItem item)
	{
		// With nothing selected, any choice fires changeSceneid. Otherwise only a different id
		// does, so picking the current map again just closes the panel.
		if( selectedItem)
		{
			if( selectedItem.id != item.id)
			{
				KBEngine.Event.fireIn ("changeSceneid", item.id);
				selectedItem.unselected();
			}
		}
		else
		{
			KBEngine.Event.fireIn ("changeSceneid", item.id);
		}
		
		selectedItem = item;
		gameObject.SetActive (false);
    }
}
