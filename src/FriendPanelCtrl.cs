/*
 * Runs a friends panel that slides in from the left and shows pending friend requests above the
 * friend list in one scroll view, reusing hidden row objects from per-kind caches. Network events
 * for a friend list flush, a friend state change or an incoming message ask for a refresh. A
 * coroutine delays and merges these requests, then rebuilds the invite rows, then the friend rows,
 * then closes the chat panel if its partner is gone. Selecting a friend row opens a single shared
 * chat panel beside this one. Opening the panel turns camera dragging off, and closing it restores
 * the saved setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Event = KBEngine.Event;

public class FriendPanelCtrl : MonoBehaviour
{
	/// <summary>
	/// Set in OnEnable when the room info panel allows invites; rows then show the view button
	/// instead of auto-opening a pending chat.
	/// </summary>
	private bool inviteFriendGame;

	private RectTransform rectTrans;

	private ScrollRect scrollRect;

	private Image scoreImage;

	private Text nameText;

	private Button delFriendBtn;

	private GameObject inviteTitleGO;

	private GameObject friendTitleGO;

	/// <summary>
	/// Delete mode, toggled by the delete button and applied to every visible row and to each row
	/// filled later.
	/// </summary>
	private bool bDelFriend;

	/// <summary>
	/// Camera drag mode saved in OnEnable and restored in OnDisable.
	/// </summary>
	private bool gameDragMode;

	/// <summary>
	/// True while a delayed refresh is pending; further refresh requests are dropped until it runs.
	/// OnDisable clears it because Unity stops coroutines when the object is deactivated, which
	/// would otherwise leave it stuck at true.
	/// </summary>
	private bool waitting;

	private float moveTime = 0.2f;

	private FriendInfoItem curSelectedItem;

	/// <summary>
	/// Hidden rows kept for reuse; the matching list holds the rows currently shown.
	/// </summary>
	private Queue<FriendInviteItem> cacheFriendInviteItemQueue = new Queue<FriendInviteItem>();

	private List<FriendInviteItem> curFriendInviteItemList = new List<FriendInviteItem>();

	private Queue<FriendInfoItem> cacheFriendInfoItemQueue = new Queue<FriendInfoItem>();

	private List<FriendInfoItem> curFriendInfoItemList = new List<FriendInfoItem>();

	private Transform inviteParent;

	private Transform friendParent;

	private FriendTipsCtrl friendTipsCtrl;

	private float waitTime = 0.2f;

	/// <summary>
	/// Score whose icon was last requested; starting at -1 makes any other first score load an
	/// icon.
	/// </summary>
	private int backupScore = -1;

	public FriendChatCtrl friendChatCtrl { get; private set; }

	/// <summary>
	/// Friend whose chat should open as soon as their row is filled by updateFriendInfoItem; 0
	/// means none.
	/// </summary>
	private ulong chatWithID;

	private void Awake()
	{
		gameObject.AddComponent<DisableEasytouch>();
		rectTrans = transform as RectTransform;
		// Killing any running tween first stops the slide-in from fighting the slide-out; the
		// panel deactivates only when it reaches -500.
		TransformUtil.findChild<Button>(transform, "CloseBG").onClick.AddListener((UnityEngine.Events.UnityAction)delegate
		{
			hideChatPanel();
			rectTrans.DOKill();
			rectTrans.DOLocalMoveX(-500f, moveTime).OnComplete(delegate
			{
				gameObject.SetActive(false);
			});
		});
		Transform titleTrans = base.transform.FindChild("bg_player_name_title");
		scoreImage = TransformUtil.findChild<Image>(titleTrans, "bg_player_score");
		nameText = TransformUtil.findChild<Text>(titleTrans, "bg_name/txt_player_name");
		// Reuses an add-friend panel already in the tip layer, otherwise loads its prefab there.
		TransformUtil.findChild<Button>(base.transform, "bt_add_friend").onClick.AddListener((UnityEngine.Events.UnityAction)delegate
		{
			AddFriendCtrl addFriendPanel = UIManager.instance.getPanelInTip<AddFriendCtrl>();
			if (addFriendPanel != null)
			{
				addFriendPanel.gameObject.SetActive(true);
			}
			else
			{
				ResourceManager.instance.loadResource("Prefabs/UI/AddFriendPanel.prefab", typeof(GameObject), delegate(object go)
				{
					Transform transform = (go as GameObject).transform;
					transform.SetParent(UIManager.instance.getTipUIRoot());
					transform.localPosition = Vector3.zero;
					transform.localScale = Vector3.one;
				});
			}
		});
		delFriendBtn = TransformUtil.findChild<Button>(base.transform, "bt_del_friend");
		delFriendBtn.onClick.AddListener((UnityEngine.Events.UnityAction)delegate
		{
			bDelFriend = !bDelFriend;
			updateDeleteFriendState();
		});
		scrollRect = TransformUtil.findChild<ScrollRect>(base.transform, "ScrollView");
		inviteParent = scrollRect.content.FindChild("Invite");
		friendParent = scrollRect.content.FindChild("Friend");
		// Handlers are given by method name, so renaming onRefresFriendInfoList or
		// onReciveMsgUpdate breaks these registrations.
		Event.registerOut("friendInfoFlush", this, "onRefresFriendInfoList");
		Event.registerOut("eventReciveMsg", this, "onReciveMsgUpdate");
		Event.registerOut("friendStateChange", this, "onRefresFriendInfoList");
		updateName();
	}

	private void OnEnable()
	{
		// Starts at the same offscreen x of -500 that the close animation ends at, then slides to
		// 0.
		rectTrans.anchoredPosition = new Vector2(-500f, 0f);
		rectTrans.DOLocalMoveX(0f, moveTime);
		if (CameraController.instance != null)
		{
			gameDragMode = CameraController.instance.dragMode;
			CameraController.instance.dragMode = false;
		}
		updateScore();
		inviteFriendGame = false;
		RoomInfoPanelCtrl roomInfoPanel = UIManager.instance.getPanelInBase<RoomInfoPanelCtrl>();
		if (roomInfoPanel != null && roomInfoPanel.enableInviteFriend())
		{
			inviteFriendGame = true;
		}
		// Outside invite mode, the sender of the last unviewed message becomes the pending chat,
		// opened during the refresh below.
		if (!inviteFriendGame)
		{
			ulong lastUnviewMsg = ChatFriendManager.instance.getLastUnviewMsg();
			if (lastUnviewMsg > 0)
			{
				chatWithID = lastUnviewMsg;
			}
		}
		onRefresFriendInfoList();
	}

	private void OnDisable()
	{
		if (CameraController.instance != null)
		{
			CameraController.instance.dragMode = gameDragMode;
		}
		if (bDelFriend)
		{
			bDelFriend = false;
			updateDeleteFriendState();
		}
		waitting = false;
		// The tips panel lives in the main UI at Start and in the base UI while Gaming; it is
		// cached once found and refreshed so it reflects what was viewed here.
		if (GameStateManager.instance.currentState == GameState.Start)
		{
			if (!friendTipsCtrl)
			{
				friendTipsCtrl = UIManager.instance.getPanelInMain<FriendTipsCtrl>();
			}
		}
		else if (GameStateManager.instance.currentState == GameState.Gaming && !friendTipsCtrl)
		{
			friendTipsCtrl = UIManager.instance.getPanelInBase<FriendTipsCtrl>();
		}
		if (friendTipsCtrl)
		{
			friendTipsCtrl.onRefresFriendInfoList();
		}
		hideChatPanel();
	}

	private void OnDestroy()
	{
		Event.deregisterOut(this);
	}

	private void updateName()
	{
		KBEngine.Entity entity = KBEngineApp.app.player();
		if (entity != null)
		{
			// Entities of class Player use "name"; any other class uses "nameC".
			string propertyName = ((!(entity.className == "Player")) ? "nameC" : "name");
			nameText.text = (string)entity.getDefinedPropterty(propertyName);
		}
	}

	private void updateScore()
	{
		if (KBEngineApp.app.player() != null)
		{
			int score = 0;
			// "score" is read as an int; failing that, "playerScore" is read as a uint. If neither
			// exists, the icon is left as it was.
			object scoreValue = KBEngineApp.app.player().getDefinedPropterty("score");
			if (scoreValue == null)
			{
				scoreValue = KBEngineApp.app.player().getDefinedPropterty("playerScore");
				if (scoreValue == null)
				{
					return;
				}
				score = (int)(uint)scoreValue;
			}
			else
			{
				score = (int)scoreValue;
			}
			// Only a changed score loads an icon: reopening the panel with the same score skips
			// the load.
			if (score != backupScore)
			{
				backupScore = score;
				ResourceHelper.instance.getScoreIcon(score, delegate(Sprite sprite)
				{
					scoreImage.sprite = sprite;
				});
			}
		}
	}

	private void updateChatPanel()
	{
		if (friendChatCtrl)
		{
			ulong chatPlayer = friendChatCtrl.friendID;
			List<friendDataInfo> friendInfo = ChatFriendManager.instance.getFriendInfo();
			// Closes the chat when its partner is no longer in the friend list, as after a
			// deletion.
			if (!friendInfo.Exists((friendDataInfo friend) => friend.friendID == chatPlayer))
			{
				friendChatCtrl.gameObject.SetActive(false);
			}
		}
	}

	private void onFriendClick(FriendInfoItem item)
	{
		// A null item clears the selection and closes the chat; clicking the row that is already
		// selected does nothing.
		if (!item)
		{
			if (friendChatCtrl)
			{
				friendChatCtrl.gameObject.SetActive(false);
			}
			setCurSelectedItem(null);
		}
		else if (!curSelectedItem || curSelectedItem.id != item.id)
		{
			chatWithFriend(item);
		}
	}

	/// <summary>
	/// Keeps at most one row highlighted by deselecting the previous one before selecting the new
	/// one.
	/// </summary>
	private void setCurSelectedItem(FriendInfoItem item)
	{
		if (curSelectedItem)
		{
			curSelectedItem.deselected();
		}
		if (item)
		{
			item.selected();
		}
		curSelectedItem = item;
	}

	private void updateFriendInvite()
	{
		// Every shown row goes back to the cache before the list is rebuilt from friend entries
		// that are still requests, newest first.
		curFriendInviteItemList.ForEach(delegate(FriendInviteItem a)
		{
			a.gameObject.SetActive(false);
			cacheFriendInviteItemQueue.Enqueue(a);
		});
		curFriendInviteItemList.Clear();
		List<friendDataInfo> inviteList = (from a in ChatFriendManager.instance.getFriendInfo()
			where a.isApply
			orderby a.applyTime descending
			select a).ToList();
		int inviteCount = inviteList.Count;
		if (inviteCount > 0)
		{
			if (inviteTitleGO)
			{
				inviteTitleGO.SetActive(true);
				updateInviteCount(inviteCount);
			}
			else
			{
				// The title is loaded once and made the first sibling so it stays above the
				// request rows.
				ResourceLoader.loadUIResource("FirendGroupTitleItem", delegate(GameObject go)
				{
					inviteTitleGO = go;
					inviteTitleGO.transform.SetParent(inviteParent);
					inviteTitleGO.transform.localScale = Vector3.one;
					inviteTitleGO.transform.SetAsFirstSibling();
					updateInviteCount(inviteCount);
				});
			}
			for (int i = 0; i < inviteList.Count; i++)
			{
				friendDataInfo info = inviteList[i];
				if (cacheFriendInviteItemQueue.Count > 0)
				{
					FriendInviteItem friendInviteItem = cacheFriendInviteItemQueue.Dequeue();
					friendInviteItem.gameObject.SetActive(true);
					updateFriendInviteItem(friendInviteItem, info);
					curFriendInviteItemList.Add(friendInviteItem);
					friendInviteItem.transform.SetAsLastSibling();
				}
				else
				{
					ResourceLoader.loadUIResource("friend_inviteitem", delegate(GameObject go)
					{
						FriendInviteItem newInviteItem = go.AddComponent<FriendInviteItem>();
						newInviteItem.transform.SetParent(inviteParent);
						newInviteItem.transform.SetAsLastSibling();
						newInviteItem.transform.localScale = Vector3.one;
						updateFriendInviteItem(newInviteItem, info);
						// Agree and refuse send replyAddFriend with 1 or 0. These handlers are
						// attached only when a row is created, and reused rows keep them.
						newInviteItem.agreeEvent += delegate(ulong id)
						{
							Event.fireIn("replyAddFriend", id, 1u);
						};
						newInviteItem.refuseEvent += delegate(ulong id)
						{
							Event.fireIn("replyAddFriend", id, 0u);
						};
						curFriendInviteItemList.Add(newInviteItem);
					});
				}
			}
		}
		else if (inviteTitleGO)
		{
			inviteTitleGO.SetActive(false);
		}
	}

	public void updateFriendList()
	{
		// Read before the rows are rebuilt, to select the chat partner's row again afterwards.
		ulong curChatID = getCurChatID();
		setCurSelectedItem(null);
		foreach (FriendInfoItem curFriendInfoItem in curFriendInfoItemList)
		{
			curFriendInfoItem.gameObject.SetActive(false);
			cacheFriendInfoItemQueue.Enqueue(curFriendInfoItem);
		}
		curFriendInfoItemList.Clear();
		List<friendDataInfo> infoList = (from a in ChatFriendManager.instance.getFriendInfo()
			where !a.isApply
			select a).ToList();
		// Counts any friend whose state is not off as online.
		int onlineCount = infoList.Count((friendDataInfo a) => a.state != EnumFriendState.EnumFriendState_off);
		if (friendTitleGO)
		{
			friendTitleGO.SetActive(true);
			updateFriendCount(onlineCount, infoList.Count);
		}
		else
		{
			ResourceLoader.loadUIResource("FirendGroupTitleItem", delegate(GameObject go)
			{
				friendTitleGO = go;
				friendTitleGO.transform.SetParent(friendParent);
				friendTitleGO.transform.SetAsFirstSibling();
				friendTitleGO.transform.localScale = Vector3.one;
				updateFriendCount(onlineCount, infoList.Count);
			});
		}
		List<chatDataInfo> unviewMsg = ChatFriendManager.instance.getUnviewMsg(EnumChatType.EnumChatType_p2p);
		// Each OrderBy call re-sorts the whole list, and LINQ sorting is stable, so the last key
		// decides first: online before offline, then friends with p2p history, then friends with
		// unread messages. An offline friend with unread messages still sorts after an online
		// friend with none.
		List<friendDataInfo> sortedList = ChatFriendManager.instance.getFriendInfo()
			.Where((friendDataInfo a) => !a.isApply)
			.OrderByDescending((friendDataInfo a) => unviewMsg.Any((chatDataInfo b) => b.sendDBID == a.friendID))
			.OrderByDescending((friendDataInfo a) => ChatFriendManager.instance.getP2PMsgPlayers().Any((ulong c) => c == a.friendID))
			.OrderBy((friendDataInfo a) => a.state == EnumFriendState.EnumFriendState_off)
			.ToList();
		for (int j = 0; j < sortedList.Count; j++)
		{
			friendDataInfo info = sortedList[j];
			if (cacheFriendInfoItemQueue.Count > 0)
			{
				FriendInfoItem friendInfoItem = cacheFriendInfoItemQueue.Dequeue();
				friendInfoItem.gameObject.SetActive(true);
				updateFriendInfoItem(friendInfoItem, info);
				curFriendInfoItemList.Add(friendInfoItem);
				friendInfoItem.transform.SetAsLastSibling();
			}
			else
			{
				ResourceLoader.loadUIResource("friend_infoitem", delegate(GameObject go)
				{
					FriendInfoItem newFriendItem = go.AddComponent<FriendInfoItem>();
					newFriendItem.transform.SetParent(friendParent);
					newFriendItem.transform.SetAsLastSibling();
					newFriendItem.transform.localScale = Vector3.one;
					updateFriendInfoItem(newFriendItem, info);
					newFriendItem.chatEvent += delegate(FriendInfoItem selectedItem)
					{
						onFriendClick(selectedItem);
					};
					newFriendItem.deleteEvent += delegate(FriendInfoItem deleteItem)
					{
						onBtnDelFriend(deleteItem);
					};
					newFriendItem.inviteEvent += delegate(ulong friendID)
					{
						onBtnInviteFriendGame(friendID);
					};
					newFriendItem.viewEvent += delegate(ulong friendID)
					{
						onBtnViewFriend(friendID);
					};
					curFriendInfoItemList.Add(newFriendItem);
				});
			}
		}
		// Only rows already added to curFriendInfoItemList can match here.
		if (curChatID > 0)
		{
			setCurSelectedItem(curFriendInfoItemList.FirstOrDefault((FriendInfoItem a) => a.id == curChatID));
		}
	}

	private void updateInviteCount(int count)
	{
		inviteTitleGO.GetComponentInChildren<Text>().text = LocalUtil.getText("Firend.FriendApply", count);
	}

	private void updateFriendCount(int online, int total)
	{
		friendTitleGO.GetComponentInChildren<Text>().text = LocalUtil.getText("Firend.OnlineCount", online, total);
	}

	private void updateFriendInviteItem(FriendInviteItem item, friendDataInfo info)
	{
		if (item != null)
		{
			item.updateInfo(info.friendID, info.name, info.applyTime);
		}
	}

	private void updateFriendInfoItem(FriendInfoItem item, friendDataInfo info)
	{
		if (item == null)
		{
			return;
		}
		Debug.Log(info.state);
		item.updateInfo(info.friendID, info.name, info.state);
		// The unread marker is shown unless that friend's chat is the one currently open.
		item.setHasUnreadMsg(ChatFriendManager.instance.hasUnviewMsg(EnumChatType.EnumChatType_p2p, info.friendID) && info.friendID != getCurChatID());
		if (bDelFriend)
		{
			item.showDeleteBtn();
		}
		else
		{
			item.hideDeleteBtn();
		}
		if (inviteFriendGame)
		{
			// In invite mode the view button appears only for friends in the hall state whom
			// RoomInfoMgr allows inviting.
			if (info.state == EnumFriendState.EnumFriendState_hall && RoomInfoMgr.Instance.enableInvite(info.friendID))
			{
				item.showViewBtn();
			}
			else
			{
				item.hideViewBtn();
			}
		}
		else
		{
			// A pending chat is cleared before it opens, so it opens only once.
			if (info.friendID == chatWithID)
			{
				chatWithID = 0uL;
				chatWithFriend(item);
			}
			item.hideViewBtn();
		}
	}

	/// <summary>
	/// Builds an id order in three groups: unread senders, walked from the last message back;
	/// players with p2p history; then the remaining accepted friends. Within each group online ids
	/// come before the rest, so for example an online unread sender precedes an offline one. An id
	/// already placed in the online part of a group is skipped in later groups.
	/// </summary>
	private List<ulong> getFriendSort()
	{
		List<chatDataInfo> unviewMsg = ChatFriendManager.instance.getUnviewMsg(EnumChatType.EnumChatType_p2p);
		List<friendDataInfo> friendInfo = ChatFriendManager.instance.getFriendInfo();
		List<ulong> sortedIDs = new List<ulong>();
		List<ulong> laterIDs = new List<ulong>();
		for (int i = unviewMsg.Count - 1; i >= 0; i--)
		{
			if (sortedIDs.Exists((ulong id) => id == unviewMsg[i].sendDBID))
			{
				continue;
			}
			if (friendInfo.Exists((friendDataInfo friend) => friend.friendID == unviewMsg[i].sendDBID && friend.state != EnumFriendState.EnumFriendState_off))
			{
				sortedIDs.Add(unviewMsg[i].sendDBID);
			}
			else
			{
				laterIDs.Add(unviewMsg[i].sendDBID);
			}
		}
		sortedIDs.AddRange(laterIDs);
		laterIDs.Clear();
		List<ulong> p2PMsgPlayers = ChatFriendManager.instance.getP2PMsgPlayers();
		foreach (ulong playerID in p2PMsgPlayers)
		{
			if (sortedIDs.Exists((ulong id) => id == playerID))
			{
				continue;
			}
			if (friendInfo.Exists((friendDataInfo friend) => friend.friendID == playerID && !friend.isApply && friend.state != EnumFriendState.EnumFriendState_off))
			{
				sortedIDs.Add(playerID);
			}
			else
			{
				laterIDs.Add(playerID);
			}
		}
		sortedIDs.AddRange(laterIDs);
		laterIDs.Clear();
		foreach (friendDataInfo friend in friendInfo)
		{
			if (!friend.isApply)
			{
				if (!sortedIDs.Exists((ulong id) => id == friend.friendID))
				{
					if (friend.state == EnumFriendState.EnumFriendState_off)
					{
						laterIDs.Add(friend.friendID);
					}
					else
					{
						sortedIDs.Add(friend.friendID);
					}
				}
			}
		}
		sortedIDs.AddRange(laterIDs);
		laterIDs.Clear();
		return sortedIDs;
	}

	/// <summary>
	/// Waits waitTime (0.2s) so that events arriving close together cause one rebuild.
	/// </summary>
	private IEnumerator onRefresFriendInfoListDelay()
	{
		yield return new WaitForSeconds(waitTime);
		waitting = false;
		onRefresFriendInfoListInternal();
	}

	private void onRefresFriendInfoListInternal()
	{
		// Invites are rebuilt before friends, and the chat check runs last against the new friend
		// list.
		StopAllCoroutines();
		updateFriendInvite();
		updateFriendList();
		updateChatPanel();
	}

	private ulong getCurChatID()
	{
		// 0 unless the chat panel is showing; read from the chat, not the selection, which a refresh
		// clears before the rows are filled.
		return (!friendChatCtrl || !friendChatCtrl.gameObject.activeInHierarchy) ? 0 : friendChatCtrl.friendID;
	}

	private void updateDeleteFriendState()
	{
		// Inactive children are searched too, since OnDisable calls this once the panel is inactive.
		delFriendBtn.GetComponentInChildren<Text>(true).text = LocalUtil.getText((!bDelFriend) ? "Firend.DeleteFriend" : "Firend.CancelDelete");
		curFriendInfoItemList.ForEach(delegate(FriendInfoItem a)
		{
			if (bDelFriend)
			{
				a.showDeleteBtn();
			}
			else
			{
				a.hideDeleteBtn();
			}
		});
	}

	private void hideChatPanel()
	{
		if (friendChatCtrl)
		{
			friendChatCtrl.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The row is selected before any loading. The chat panel is created once as a sibling of this
	/// panel and put last so it draws on top. An offsetMin of 494 leaves the left 494 units for
	/// this panel. Closing the chat clears the selection.
	/// </summary>
	public void chatWithFriend(FriendInfoItem item)
	{
		setCurSelectedItem(item);
		if (!item)
		{
			return;
		}
		if (friendChatCtrl == null)
		{
			ResourceLoader.loadUIResource("FriendChatPanel", delegate(GameObject go)
			{
				go.transform.SetParent(base.transform.parent);
				go.transform.SetAsLastSibling();
				go.transform.localScale = Vector3.one;
				RectTransform rectTransform = go.transform as RectTransform;
				rectTransform.offsetMax = new Vector2(0f, 0f);
				rectTransform.offsetMin = new Vector2(494f, 0f);
				friendChatCtrl = go.GetComponent<FriendChatCtrl>();
				friendChatCtrl.closeEvent += delegate
				{
					setCurSelectedItem(null);
				};
				friendChatCtrl.onChatWith(item.id);
			});
		}
		else
		{
			friendChatCtrl.gameObject.SetActive(true);
			friendChatCtrl.transform.SetAsLastSibling();
			friendChatCtrl.onChatWith(item.id);
		}
	}

	/// <summary>
	/// If no row exists yet for this player, the id is remembered and the chat opens when a refresh
	/// fills that row.
	/// </summary>
	public void chatWithFriend(ulong playerID)
	{
		FriendInfoItem friendInfoItem = curFriendInfoItemList.FirstOrDefault((FriendInfoItem a) => a.id == playerID);
		if (friendInfoItem == null)
		{
			chatWithID = playerID;
		}
		else
		{
			chatWithID = 0uL;
			chatWithFriend(friendInfoItem);
		}
	}

	/// <summary>
	/// Requests are ignored while the panel is inactive or destroyed, because a coroutine cannot
	/// start then; OnEnable refreshes on its own.
	/// </summary>
	public void onRefresFriendInfoList()
	{
		if (this == null || base.gameObject == null || !base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (waitting)
		{
			return;
		}
		waitting = true;
		StartCoroutine(onRefresFriendInfoListDelay());
	}

	/// <summary>
	/// Asks for confirmation first. On confirm the row is hidden and returned to the cache at once,
	/// without a full refresh, and delFriend is fired.
	/// </summary>
	public void onBtnDelFriend(FriendInfoItem item)
	{
		ulong playerID = item.id;
		// friendDataInfo is a struct, so the matches are cast to nullable for FirstOrDefault to
		// return null when no friend matches.
		friendDataInfo? friendInfo = ChatFriendManager.instance.getFriendInfo().Where((friendDataInfo a) => a.friendID == playerID).Cast<friendDataInfo?>().FirstOrDefault();
		if (!friendInfo.HasValue)
		{
			return;
		}
		MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"), LocalUtil.getText("Common.Alert"), LocalUtil.getText("Firend.ConfirmDeleteFriend", friendInfo.Value.name), delegate
		{
			ChatFriendManager.instance.deleteFriend(playerID);
			item.gameObject.SetActive(false);
			curFriendInfoItemList.Remove(item);
			cacheFriendInfoItemQueue.Enqueue(item);
			Event.fireIn("delFriend", playerID);
		});
	}

	public void onBtnViewFriend(ulong playerID)
	{
		List<friendDataInfo> friendInfo = ChatFriendManager.instance.getFriendInfo();
		if (friendInfo.Exists((friendDataInfo friend) => friend.friendID == playerID && friend.state == EnumFriendState.EnumFriendState_Game))
		{
		}
	}

	/// <summary>
	/// Sends the invite only for a friend in the hall state.
	/// </summary>
	public void onBtnInviteFriendGame(ulong playerID)
	{
		List<friendDataInfo> friendInfo = ChatFriendManager.instance.getFriendInfo();
		if (friendInfo.Exists((friendDataInfo friend) => friend.friendID == playerID && friend.state == EnumFriendState.EnumFriendState_hall))
		{
			Event.fireIn("inviteFriendJoin", playerID);
		}
	}

	/// <summary>
	/// Marks the sender's row as unread unless that row is the one selected.
	/// </summary>
	public void onReciveMsgUpdate(EnumChatType chatType, uint sendID, ulong sendDBID, string sender, string content, string audioStr)
	{
		FriendInfoItem friendInfoItem = curFriendInfoItemList.FirstOrDefault((FriendInfoItem a) => a.id == sendDBID);
		if (friendInfoItem && curSelectedItem != friendInfoItem)
		{
			friendInfoItem.setHasUnreadMsg(true);
		}
	}
}
