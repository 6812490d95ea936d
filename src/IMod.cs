/// <summary>
/// Mod entry contract in which Init receives the mod's ModManifest, and OnEnable and OnDisable
/// switch the mod on and off.
/// </summary>
public interface IMod
{
    void Init(ModManifest manifest);
    void OnEnable();
    void OnDisable();
}
