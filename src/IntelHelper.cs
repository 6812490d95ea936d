/*
 * Builds readable paper items for the intel system. Most factory methods follow one path: fetch a
 * localized title, body and signature, create a "tutorial_page" item through DirectoryMaster,
 * store the three strings as tags through InitTutorialPage, and then name the item after the
 * title. They differ only in localization keys, with three exceptions. The appraisal note uses its
 * own signature key, the contraband note formats PlayerStore markup values into its body, and
 * CreateRevCodeword builds plain paper through PreBuiltItemHelper instead. Nothing is stored
 * between calls.
 */
using QFSW.QC;
using UnityEngine;
using UnityEngine.Events;

public class IntelHelper
{
    /// <summary>
    /// Tag keys for slip items, kept separate from the tutorial page keys below.
    /// </summary>
    public const string SLIP_TITLE = "SLIP_TITLE";
    public const string SLIP_BODY = "SLIP_BODY";
    public const string SLIP_DATA = "SLIP_DATA";




    /// <summary>
    /// Tag keys carried by tutorial pages; InitTutorialPage fills all three with strings.
    /// </summary>
    public const string TUTORIAL_PAGE_TITLE = "TUTORIAL_PAGE_TITLE";
    public const string TUTORIAL_PAGE_BODY = "TUTORIAL_PAGE_BODY";
	public const string TUTORIAL_PAGE_SIGNATURE = "TUTORIAL_PAGE_SIGNATURE";
	

    /// <summary>
    /// Enables each of the three page tags and stores its string, passing false as the third
    /// ModifyTag argument, unlike the two-argument calls in the stamp helper. No argument is
    /// checked before it is stored.
    /// </summary>
    public static void InitTutorialPage(GameItem gameItem,string title, string body, string signature)
    {
        gameItem.ModifyTag(TUTORIAL_PAGE_TITLE, state =>
        {
            state.Enable().SetString(title);
        }, false);

        gameItem.ModifyTag(TUTORIAL_PAGE_BODY, state =>
        {
            state.Enable().SetString(body);
        }, false);

        gameItem.ModifyTag(TUTORIAL_PAGE_SIGNATURE, state =>
        {
            state.Enable().SetString(signature);
        }, false);
    }

    /// <summary>
    /// Basic trading note; the same title text goes into the title tag and into gameItem.name, so
    /// both hold identical text.
    /// </summary>
    public static GameItem CreateMentorNoteBasicTrading()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_basic_trading_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_basic_trading_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");


		// Every note built this way starts from the same "tutorial_page" id, so the notes differ
		// only in the tag text written by InitTutorialPage.
		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }
   
    /// <summary>
    /// Food note, built the same way from the intel_mentor_note_food keys.
    /// </summary>
    public static GameItem CreateMentorNoteFood()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_food_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_food_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// After-hours note, from the afterhours title and body keys with the shared mentor signature.
    /// </summary>
    public static GameItem CreateMentorNoteAfterhours()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_afterhours_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_afterhours_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }
    /// <summary>
    /// Despite its numeric name, this builds the wholesale note from the wholesale keys.
    /// </summary>
    public static GameItem CreateMentorNote13()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_wholesale_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_wholesale_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Contraband note, the only factory here that passes arguments into its body string.
    /// </summary>
    public static GameItem CreateMentorNoteContraband()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_contraband_title");
        // Formats the body with four markup values read from PlayerStore at call time, in the
        // order low, mid, high and critical. The text therefore reflects the values current when
        // the note is created, and later changes do not update it.
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_contraband_body", PlayerStore.Instance.contrabandMarkupLow, PlayerStore.Instance.contrabandMarkupMid, PlayerStore.Instance.contrabandMarkupHigh, PlayerStore.Instance.contrabandMarkupCritial);
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }
    /// <summary>
    /// Stolen item note, from the stolen title and body keys.
    /// </summary>
    public static GameItem CreateMentorNoteStolenItem()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_stolen_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_stolen_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }
    /// <summary>
    /// Inspection note, from the inspection keys with the shared signature.
    /// </summary>
    public static GameItem CreateMentorNoteInspection()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_inspection_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_inspection_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Appraisal note; it is the only one here whose signature comes from its own key instead of
    /// the shared intel_mentor_signature.
    /// </summary>
    public static GameItem CreateMentorNoteAppraisal()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_appraisal_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_appraisal_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_note_appraisal_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }
    /// <summary>
    /// Builds the events note from the events keys.
    /// </summary>
    public static GameItem CreateMentorNote2()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_events_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_events_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Builds the barter note from the barter keys.
    /// </summary>
    public static GameItem CreateMentorNote21()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_barter_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_barter_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Display case note, from the display_case keys.
    /// </summary>
    public static GameItem CreateMentorNoteDisplayCase()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_display_case_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_display_case_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Upgrades note; the keys use the plural upgrades, while the method name is singular.
    /// </summary>
    public static GameItem CreateMentorNoteUpgrade()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_upgrades_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_upgrades_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Visual inspection note, from the visual_inspection keys.
    /// </summary>
    public static GameItem CreateMentorNoteVisualInspection()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_visual_inspection_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_visual_inspection_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Stamp note, from the stamp title and body keys with the shared signature.
    /// </summary>
    public static GameItem CreateMentorNoteStamp()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_stamp_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_stamp_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }
    /// <summary>
    /// Commissary note, from the commissary keys.
    /// </summary>
    public static GameItem CreateMentorNoteCommissary()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_commissary_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_commissary_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Labels note; it uses the intel_mentor_note key family and the shared mentor signature,
    /// although the method is named after a labeler.
    /// </summary>
    public static GameItem CreateLabelerNote()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_labels_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_labels_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }

    /// <summary>
    /// Builds the note from the scd title and body keys, signed with the shared mentor signature.
    /// </summary>
    public static GameItem CreateSentinel()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_scd_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_scd_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }






    /// <summary>
    /// Unlike the other factories, this builds plain paper through
    /// PreBuiltItemHelper.CreatePaperWithText from the body and title. It sets no tutorial page
    /// tags, uses no signature, and gives the item a localized short description.
    /// </summary>
    public static GameItem CreateRevCodeword()
    {
        string title = LocHelper.GetLocalizedUI("intel_rev_codeword_title");
        GameItem gameItem = PreBuiltItemHelper.CreatePaperWithText(LocHelper.GetLocalizedUI("intel_rev_codeword_body"), title);
        gameItem.shortDescription = LocHelper.GetLocalizedUI("intel_rev_codeword_short_desc");
        return gameItem;
    }
    /// <summary>
    /// Shotgun note, from the shotgun keys, following the same tutorial page path as the others.
    /// </summary>
    public static GameItem CreateMentorNoteShotgun()
    {
        string title = LocHelper.GetLocalizedUI("intel_mentor_note_shotgun_title");
        string body = LocHelper.GetLocalizedUI("intel_mentor_note_shotgun_body");
		string signature = LocHelper.GetLocalizedUI("intel_mentor_signature");

		GameItem gameItem = DirectoryMaster.Item("tutorial_page", true);
        InitTutorialPage(gameItem, title, body, signature);
        gameItem.name = title;
        return gameItem;
    }
}
