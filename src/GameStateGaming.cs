using UnityEngine;

/// <summary>
/// Battle stage (GameInit). Hides the lobby behind the loading cover on entry and returns to the
/// lobby when the battle is left (onExitGame). Leaving removes the battle's map, tanks and panels.
/// </summary>
public class GameStateGaming : GameStateBase
{
    public GameStateGaming(GameStateManager manager, GameState state) : base(manager, state)
    {
    }

    public override void onEnter()
    {
        KBEngine.Event.registerOut("onExitGame", this, "onExitGame");
        UIManager.instance.hideUIWhenEnterGame();
        // The battle panels go under base and tips under tip, so the layers are shown again
        // behind the loading cover.
        showUIRoots();
        // The skill prefab cache lives across battles; RoomManager and CastSkill use it.
        if (SkillCache.instance == null)
        {
            GameObject skillCacheObj = new GameObject("SkillCache");
            Object.DontDestroyOnLoad(skillCacheObj);
            skillCacheObj.AddComponent<SkillCache>();
        }
        enterScene<GameInit>();
    }

    public override void onLeave()
    {
        KBEngine.Event.deregisterOut(this);
        destroySceneObjects();
        leaveScene();
        // The guide battle turns raycasting off.
        UIManager.instance.enableGraphicRaycater();
    }

    public void onExitGame(uint id)
    {
        manager.changeState(GameState.Start);
    }
}
