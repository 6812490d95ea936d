/// <summary>
/// Records a water test on a testing strip. The strip is tagged spent, then stores the target's
/// purity from WaterHelper.GetWaterPurity and the target's unique ID, each as an enabled int tag.
/// </summary>
public class WaterTestHelper
{
	public const string IS_SPENT = "IS_SPENT";
	public const string LABELED_WATER_QUALITY = "LABELED_WATER_QUALITY";
	public const string TEST_WATER_QUALITY = "TEST_WATER_QUALITY";
	public const string ASSOCIATED_ITEM_ID = "ASSOCIATED_ITEM_ID";

	public static void HandleWaterCheckTestingStrip(GameItem targetGameItem, GameItem testingStrip)
	{
		testingStrip.EnableTag(IS_SPENT, false);

		testingStrip.ModifyTag(TEST_WATER_QUALITY, state =>
		{
			state.Enable().SetInt(WaterHelper.GetWaterPurity(targetGameItem));
		});

		testingStrip.ModifyTag(ASSOCIATED_ITEM_ID, state =>
		{
			state.Enable().SetInt(targetGameItem.GetUniqueID());
		});
	}
}
