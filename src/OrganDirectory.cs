/*
 * Item directory subclass whose initialization hook registers no items at all.
 */
using UnityEngine;
using static GeneralHelper;
using static DirectoryUtils;

public class OrganDirectory : ItemDirectory
{
    protected override void InitDirectory()
    {
    }
}
