/*
 * Item directory subclass with an empty initialization hook, so nothing is registered.
 */
using static GeneralHelper;
using static DirectoryUtils;

public class RuinedMachineDirectory : ItemDirectory
{
    protected override void InitDirectory()
    {
    }
    
}
