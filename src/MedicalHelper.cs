/*
 * Prepares pill items: pill audio, an optional MEDICAL item type, and the medical tag, which is
 * always enabled.
 */
using Newtonsoft.Json;

public class MedicalHelper
{
    public static void InitPillItem(GameItem item, bool enableMedical = true)
    {
        AudioHelper.InitPillAudio(item);
        if (enableMedical)
        {
            item.SetGameItemType("MEDICAL");
        }
        item.EnableTag("ITEM_MEDICAL_TAG");
    }
}
