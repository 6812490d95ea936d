/// <summary>
/// Item directory whose initialization is delegated to ModHook, which receives this instance.
/// </summary>
public class ModItemDirectory : ItemDirectory
{
    protected override void InitDirectory()
    {
        // The base InitDirectory is not called here; only this hook runs.
        ModHook.FireOnModItemDirectoryInit(this);
    }
}
