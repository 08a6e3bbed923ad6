/*
 * Singleton set of commands that each post one BroadcastInformation message through GameSystem's
 * broadcast service. They cover game start and exit, and changing the weapon or element on either
 * side. Every method dereferences the service directly, so GameSystem.Instance.Initialize must
 * have run first.
 */
using SeldaDex.Services.Broadcast;

public class LuaFunctions {

    public static readonly LuaFunctions instance = new LuaFunctions();

    private LuaFunctions() { }

    public void InitializeGame()
    {
        GameSystem.Instance.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameInit"));
    }

    public void ExitGame()
    {
        GameSystem.Instance.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GameExit"));
    }

    public void ChangeLeftWeapon(int type)
    {
        // The left and right variants share the channel and extra key and differ only in the
        // message type, ChangeLeft or ChangeRight; the element methods follow the same pattern.
        BroadcastInformation info = BroadcastInformation.CreateInformation("WeaponChange", "ChangeLeft");
        info.PutIntegerExtra("WeaponType", type);
        GameSystem.Instance.broadcastService.BroadcastInformation(info);
    }

    public void ChangeLeftElement(int index)
    {
        BroadcastInformation info = BroadcastInformation.CreateInformation("ElementChange", "ChangeLeft");
        info.PutIntegerExtra("ElementIndex", index);
        GameSystem.Instance.broadcastService.BroadcastInformation(info);
    }

    public void ChangeRightWeapon(int type)
    {
        BroadcastInformation info = BroadcastInformation.CreateInformation("WeaponChange", "ChangeRight");
        info.PutIntegerExtra("WeaponType", type);
        GameSystem.Instance.broadcastService.BroadcastInformation(info);
    }

    public void ChangeRightElement(int index)
    {
        BroadcastInformation info = BroadcastInformation.CreateInformation("ElementChange", "ChangeRight");
        info.PutIntegerExtra("ElementIndex", index);
        GameSystem.Instance.broadcastService.BroadcastInformation(info);
    }
}
