/*
 * Runs the tutorial version of the hall screen. Awake caches the room list; Start schedules
 * loadRoomPanel after half a second, hooks the create-room button, adds a practice-room row when
 * GuideSectionManager.showPracticeRoom is set, and starts a one-second coroutine that hides the
 * loading object and fires a guide event. The create-room and room-info panels are looked up first
 * and instantiated only if absent, then cached in fields so later calls reuse them. Clicking the
 * practice row hands fixed map and mode ids to RoomInfoMgr.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.UI;
using System.Collections.Generic;

public class GuideHallCtrl : MonoBehaviour
{
    public GameObject createRoomPerfab;
    public GameObject roomPanelPerfab;
    public GameObject roomItemPerfab;

    GameObject createRoomObj;
    GameObject roomInfoObj;
    GameObject roomListObj;
    Button createRoomBtn = null;

    void Awake()
    {
        // Cached in Awake because addGuideTable, called from Start, parents the practice row under
        // it.
        roomListObj = transform.Find("bg_room/room_list").gameObject;
    }
    void Start()
    {
        // Invoke calls loadRoomPanel by name, so the method name must stay as written.
        Invoke("loadRoomPanel", 0.5f);
        createRoomBtn = transform.Find("bg_room/bt_createroom").GetComponent<Button>();
        createRoomBtn.onClick.AddListener(createGuideRoom);
        if (GuideSectionManager.instance.showPracticeRoom)
        {
            addGuideTable();
        }

        StartCoroutine(delayHideLoading());
    }
    IEnumerator delayHideLoading()
    {
        yield return new WaitForSeconds(1.0f);
        GameObject loading = GameObject.Find("loading");
        if (loading != null)
        {
            loading.SetActive(false);
        }
        string eventName = "guide_event_load_guide_hall_succeed";
        GuideSectionManager.instance.fireOutGuideEvent(eventName);
    }
    void OnEnable()
    {
        // Start adds the listener on the first enable; a later enable adds back what OnDisable
        // removed.
        if (createRoomBtn != null)
            createRoomBtn.onClick.AddListener(createGuideRoom);
    }
    void OnDisable()
    {
        // RemoveAllListeners also clears listeners that other code added to this button, and
        // OnEnable adds only createGuideRoom back.
        createRoomBtn.onClick.RemoveAllListeners();
    }
    void createGuideRoom()
    {
        print("createGuideRoom");
        if(createRoomObj==null)
        {
            var root = UIManager.instance.getBaseUIRoot();
            Transform panel = root.Find("CreateRoomPanel");
            if(panel!=null)
            {
                createRoomObj = panel.gameObject;
            }
            else
            {
                // With no existing panel, the prefab copy goes under this hall's parent with
                // zeroed local position and unit scale, and gets the guide-specific
                // CreateGuideRoomPanelCtrl.
                createRoomObj = Instantiate(createRoomPerfab);
                // Renaming drops the "(Clone)" suffix Unity adds to instances.
                createRoomObj.name = createRoomPerfab.name;
                createRoomObj.transform.SetParent(transform.parent);
                createRoomObj.transform.localPosition = Vector3.zero;
                createRoomObj.transform.localScale = Vector3.one;
                createRoomObj.AddComponent<CreateGuideRoomPanelCtrl>();
            }
        }
        createRoomObj.SetActive(true);
    }
    void addGuideTable()
    {
        GameObject go = Instantiate(roomItemPerfab);
        // Setting localScale to one after parenting cancels any scale change SetParent applied to
        // keep the world scale.
        go.transform.SetParent(roomListObj.transform);
        string title = "Practice Room";
        // The object keeps the English name even when the displayed text is Chinese.
        go.transform.name = title;
        go.transform.localScale = new Vector3(1, 1, 1);
        if (GlobalConfig.instance != null&&GlobalConfig.instance.Language == LanguageType.zh_CN)
        {
            title = "练习房间";
        }
        // Titles over 30 characters are cut to 30; both titles here are shorter and shown whole.
        go.transform.FindChild("txt_name").GetComponent<Text>().text = title.Length > 30 ? title.Substring(0, 30) : title;
        go.transform.FindChild("txt_bg").gameObject.SetActive(false);
        go.transform.FindChild("txt_condition").gameObject.SetActive(false);
        go.transform.FindChild("txt_num").gameObject.SetActive(false);
        go.transform.FindChild("img_lock").gameObject.SetActive(false);
        go.transform.FindChild("img_scorelow").gameObject.SetActive(false);
        go.transform.FindChild("img_scorehigh").gameObject.SetActive(false);
        go.transform.FindChild("img_to").gameObject.SetActive(false);

        Button roomBtn = go.GetComponent<Button>();
        // Clearing first leaves joining the guide room as the row's only click action.
        roomBtn.onClick.RemoveAllListeners();
        roomBtn.onClick.AddListener(() => { onJoinGuideRoom(); });
        StartCoroutine(delayCreatePracticeEvent());
    }
    IEnumerator delayCreatePracticeEvent()
    {
        yield return new WaitForSeconds(0.5f);
        string eventName = "guide_event_create_practice_room_succeed";
        GuideSectionManager.instance.fireOutGuideEvent(eventName);
    }
    void loadRoomPanel()
    {
        if (roomInfoObj != null)
        {
            return;
        }
        var roomInfoPanel = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();
        // An existing RoomInfoPanelCtrl in the base UI is reused; the Unity object test also
        // treats a destroyed one as missing.
        if (roomInfoPanel)
        {
            roomInfoObj = roomInfoPanel.gameObject;
            return;
        }
        roomInfoObj = Instantiate(roomPanelPerfab);
        roomInfoObj.name = roomPanelPerfab.name;
        roomInfoObj.transform.SetParent(transform.parent);
        roomInfoObj.SetActive(false);
        RectTransform rect = roomInfoObj.transform as RectTransform;
        // Zero offsets put the panel's edges exactly on its anchors, so with stretched anchors it
        // fills the parent; it stays hidden until shown elsewhere.
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;
    }
    void onJoinGuideRoom()
    {
        int map_uid = 5;
        int mode_id = 1;
        RoomInfoMgr.Instance.simulateGuidePlayerData(map_uid, mode_id);

    }
}
