/*
 * Builds and shows a scrolling credits window from a prefab supplied by CustomUIManager, filling
 * its content area at runtime with section titles, separator rules, two-column role/name rows and
 * wrapped paragraphs. Open creates the window once and reuses it while it is alive. The static
 * window and frame fields are the state every builder helper reads, so BuildSections and its
 * helpers can run only after Open has set frame. Closing clears both fields through
 * OnWindowClosed, so the next Open builds a fresh window. Role and group labels are localized
 * through LocHelper when a window is built, with English fallbacks where the data gives one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class CreditsUI
{
    /// <summary>
    /// Identifier passed to CreateWindow for this window.
    /// </summary>
    public const string WINDOW_ID = "credits";

    /// <summary>
    /// Null before the first Open and after a close; IsAlive separates a destroyed window from a
    /// live one that is still referenced.
    /// </summary>
    private static CustomUIWindow window;
    /// <summary>
    /// CreditsFrame on the window root; the helpers below dereference it and its content without
    /// null checks.
    /// </summary>
    private static CreditsFrame frame;

    public static bool IsOpen
    {
        // All three conditions must hold, so a window that is alive but hidden reports as not
        // open.
        get { return window != null && window.IsAlive && window.IsVisible; }
    }

    public static void Open()
    {
        // A live window is only shown again and its sections are not rebuilt, so localized text is
        // read only when a new window is built.
        if (window != null && window.IsAlive)
        {
            window.Show();
            return;
        }
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[CreditsUI] No CustomUIManager in the scene, cannot open the credits");
            return;
        }
        if (CustomUIManager.Instance.creditsPrefab == null)
        {
            Debug.LogError("[CreditsUI] CustomUIManager.creditsPrefab is not assigned. Run Build > Generate Credits UI Prefab in the menu scene.");
            return;
        }

        // Escape closes the window, and OnWindowClosed is registered so that close path also
        // resets the static fields.
        window = CustomUIManager.Instance
            .CreateWindow(WINDOW_ID, null, "menu", CustomUIManager.Instance.creditsPrefab, CustomUIManager.Style.Auto)
            .SetCloseOnEscape(true)
            .OnClose(OnWindowClosed)
            .GetWindow();
        frame = window.root != null ? window.root.GetComponent<CreditsFrame>() : null;
        // Without the component nothing can be built, so the new window is closed at once.
        if (frame == null)
        {
            Debug.LogError("[CreditsUI] creditsPrefab has no CreditsFrame on its root; regenerate it");
            window.Close();
            return;
        }

        frame.headerTitle.text = LocHelper.GetLocalizedMainMenu("credit");
        // This runs only on the creation path, so reopening a live window does not add the
        // listener a second time.
        frame.backButton.onClick.AddListener(NewGameUIElements.PlayClick);

        BuildSections();
        window.Show();

        // A vertical normalized position of 1 is the top of a ScrollRect; it is set again after
        // ForceUpdateCanvases because the layout pass sizes the content just built and can move
        // the scroll position.
        if (frame.scroll != null)
        {
            frame.scroll.verticalNormalizedPosition = 1f;
        }
        Canvas.ForceUpdateCanvases();
        if (frame.scroll != null)
        {
            frame.scroll.verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// A live window is closed through its own Close, and the fields are left for OnWindowClosed to
    /// clear; otherwise any stale references are dropped directly.
    /// </summary>
    public static void Close()
    {
        if (window != null && window.IsAlive)
        {
            window.Close();
            return;
        }
        window = null;
        frame = null;
    }

    private static void OnWindowClosed()
    {
        window = null;
        frame = null;
    }

    /// <summary>
    /// Rows appear in this order; an optional third argument gives the English text used when the
    /// role key has no localization.
    /// </summary>
    private static readonly TeamRow[] TEAM = new TeamRow[]
    {
        new TeamRow("credit_lead", "Orrin Calloway"),
        new TeamRow("lead_art", "Maren Holt"),
        new TeamRow("character_artist", "GlassWillow"),
        new TeamRow("credit_artist", "Teo \"Quarkling\" Barrow"),
        new TeamRow("credit_artist", "Pebblecat"),
        new TeamRow("composer", "K.E.S.T.R.E.L"),
        new TeamRow("composer", "R. Quill Tamsin"),
        new TeamRow("sound_designer", "Dorian \"Fernhopper\" Lisk"),
        new TeamRow("sound_designer", "Jude \"Hushwire\" Penrose"),
        new TeamRow("ui_designer", "Halvard Pim", "UI Designer"),
    };

    /// <summary>
    /// Each key is localized and the results are joined with newlines into one paragraph, in this
    /// order.
    /// </summary>
    private static readonly string[] ACKNOWLEDGEMENT_KEYS = new string[]
    {
        "credit_inspo", "credit_zapsplat",
        "thanks_marlow",
    };

    /// <summary>
    /// Each group becomes a block of rows, one per name, with the label shown only on the first
    /// row.
    /// </summary>
    private static readonly CreditGroup[] PUBLISHING = new CreditGroup[]
    {
        new CreditGroup("credit_pub_ceo", "CEO", "Darren Vollmer"),
        new CreditGroup("credit_pub_cfo", "Chief Financial Officer", "Piero Lanzetti"),
        new CreditGroup("credit_pub_exec_assistant", "Executive Assistant", "Corinne Ashby"),
        new CreditGroup("credit_pub_bizdev_director", "Director of Business Development and Partner Licensing", "Warren Teague"),
        new CreditGroup("credit_pub_sales_director", "Sales Director", "Gregor Velin"),
        new CreditGroup("credit_pub_head_publishing", "Head of Publishing", "Stepan Korvin"),
        new CreditGroup("credit_pub_exec_producer", "Executive Producer", "Niall Brevik", "Roman Ostrov", "Kirill Zemtsov"),
        new CreditGroup("credit_pub_producer", "Producer", "Yegor Lantsov", "Timur Belkin", "Oleg Varsin"),
        new CreditGroup("credit_pub_associate_producer", "Associate Producer", "Lera Sokol"),
        new CreditGroup("credit_pub_senior_marketing_manager", "Senior Marketing Manager", "Felix Marrow"),
        new CreditGroup("credit_pub_marketing_manager", "Marketing Manager", "Pavel Drozin", "Lucien Baptiste"),
        new CreditGroup("credit_pub_head_influencer", "Head of Influencer Management", "Joris Vandel"),
        new CreditGroup("credit_pub_senior_influencer_manager", "Senior Influencer Manager", "Ilse Brakman"),
        new CreditGroup("credit_pub_senior_community_manager", "Senior Community Manager", "Nestor Vilko", "Owen Hartley"),
        new CreditGroup("credit_community_manager", "Community Manager", "Celine Marchal"),
        new CreditGroup("credit_pub_social_media_manager", "Social Media Marketing Manager", "Dana Prewitt", "Giulia Moretta", "Lena Varga", "Zofia Krupka"),
        new CreditGroup("credit_pub_user_acquisition_manager", "User Acquisition Manager", "Ruslan Tikhov"),
        new CreditGroup("credit_pub_porting_producer", "Porting Producer", "Darya Melnova"),
        new CreditGroup("credit_pub_liveops_producer", "LiveOps Producer", "Radu Vintila"),
        new CreditGroup("credit_pub_head_dev_services", "Head of Development Services", "Gleb Sarnov"),
        new CreditGroup("credit_pub_release_manager", "Release Manager", "Maksim Tarlov", "Calvin Brooke"),
        new CreditGroup("credit_pub_localization_manager", "Localization Manager", "Nina Kovrova", "Vesna Ruslanova"),
        new CreditGroup("credit_pub_discord_manager", "Discord Manager", "Remy Castel"),
        new CreditGroup("credit_pub_support_manager", "Customer Support Manager", "Nikos Tavrelis", "Bohdan Yaremko"),
        new CreditGroup("credit_pub_qa_manager", "QA Manager", "Sorin Matei", "Vlad Ionescu"),
        new CreditGroup("credit_pub_head_media", "Head of Media Production", "Lev Dubrin"),
        new CreditGroup("credit_pub_media_project_manager", "Media Project Manager", "Yana Petrenko"),
        new CreditGroup("credit_pub_trailer_producer", "Trailer Producer", "Fyodor Lomov", "Ilya Sarkisov"),
        new CreditGroup("credit_pub_video_editor", "Video Editor", "Arseny Volkin"),
        new CreditGroup("credit_pub_graphic_designer", "Graphic Designer", "Milena Ostrova"),
        new CreditGroup("credit_pub_head_hr", "Head of HR", "Inna Delorme"),
        new CreditGroup("credit_pub_sysadmin_devops", "System Administrator / DevOps Engineer", "Anatoly Brusin"),
    };

    /// <summary>
    /// A null label key skips the lookup, so the label is shown exactly as written.
    /// </summary>
    private static readonly CreditGroup[] LOCALIZATION = new CreditGroup[]
    {
        new CreditGroup("credit_loc_director", "Director & Project Manager", "Henri Valcourt-Brun"),
        new CreditGroup(null, "Simplified Chinese", "Zhou Yichen \"Lantern\"", "Gao Ruixi \"Grey Heron\""),
        new CreditGroup(null, "Japanese", "Haruka Nomura", "Emi Takasaki"),
        new CreditGroup(null, "Russian", "Svyatoslav Lukin", "Rin Tal"),
        new CreditGroup(null, "German", "Heike Brandauer", "Lotte Ramsauer", "Matthias Eckert", "Birgit Sommerfeld", "Katrin Wolfahrt"),
        new CreditGroup(null, "French", "Manon Castagne", "Elodie Ferrand", "Solène Marquet"),
        new CreditGroup(null, "Polish", "Tomasz Wierzbicki", "Paweł Sokołowski", "Agnieszka Rudnicka"),
        new CreditGroup(null, "Spanish", "Lucía Romero Vidal", "Iker Salvadó Ruiz", "Nerea Montalbán"),
        new CreditGroup("credit_community_manager", "Community Manager", "Amandine Roux-Perret"),
        new CreditGroup("credit_team_mascot", "Team Mascot", "Biscuit"),
    };

    /// <summary>
    /// Shown as the company line under the publishing heading.
    /// </summary>
    private const string PUBLISHER = "veltaTo";
    private const string LOC_AGENCY = "Northlight Language Works";
    /// <summary>
    /// Shown as written in one wrapped paragraph, without localization.
    /// </summary>
    private const string COMMUNITY =
        "Tarnwick, Ossa Venn, PrimeCounter, bergholt77, Lirio Dasta, " +
        "Veyrelith, Qu1llb0t, Mossgreen, N O R A, GxRunner, Saffrine, " +
        "Tumble, Lindenbloom12, Waxcomb, Finch, Orvel Dantry, Mothking, " +
        "s1lv3rf0x42, Brenmark, SirPixelBrook, Rovan314, Quillet, Zed, " +
        "Quiet_Observer, Brisk, KLM742, OTTER_NW";

    private struct TeamRow
    {
        public string roleKey;
        public string name;
        public string roleEnglish;

        public TeamRow(string roleKey, string name, string roleEnglish = null)
        {
            this.roleKey = roleKey;
            this.name = name;
            this.roleEnglish = roleEnglish;
        }

        /// <summary>
        /// With roleEnglish set, the lookup falls back to that text; otherwise the key alone is
        /// passed to GetLocalizedMainMenu.
        /// </summary>
        public string Role
        {
            get
            {
                return roleEnglish != null
                    ? LocHelper.GetLocalizedOrDefault("MainMenu", roleKey, roleEnglish)
                    : LocHelper.GetLocalizedMainMenu(roleKey);
            }
        }
    }

    private struct CreditGroup
    {
        public string labelKey;
        public string label;
        public string[] names;

        /// <summary>
        /// Because names is params, a group can hold any number of names, including none.
        /// </summary>
        public CreditGroup(string labelKey, string label, params string[] names)
        {
            this.labelKey = labelKey;
            this.label = label;
            this.names = names;
        }

        public string Label
        {
            // Localizes with the English label as fallback when a key is given; with a null key
            // the label is returned as is.
            get { return labelKey != null ? LocHelper.GetLocalizedOrDefault("MainMenu", labelKey, label) : label; }
        }
    }

    /// <summary>
    /// Each helper appends a child to frame.content, so the order of calls here is the order on
    /// screen; the existing children are cleared first.
    /// </summary>
    private static void BuildSections()
    {
        NewGameUIElements.ClearChildren(frame.content);

        SectionTitle(LocHelper.GetLocalizedMainMenu("dev_team"));
        Rule();
        RectTransform team = Rows("TeamRows");
        foreach (TeamRow m in TEAM)
        {
            TeamRowElement(team, m.Role, m.name);
        }

        SectionTitle(LocHelper.GetLocalizedMainMenu("credit_ack"));
        Rule();
        string[] acknowledgement = new string[ACKNOWLEDGEMENT_KEYS.Length];
        for (int i = 0; i < ACKNOWLEDGEMENT_KEYS.Length; i++)
        {
            acknowledgement[i] = LocHelper.GetLocalizedMainMenu(ACKNOWLEDGEMENT_KEYS[i]);
        }
        // Acknowledgements use 22-point top-left text, the same style as the community list below.
        Paragraph("Acknowledgement", string.Join("\n", acknowledgement), 22f,
            TextAlignmentOptions.TopLeft);

        SectionTitle(LocHelper.GetLocalizedMainMenu("credit_community"));
        Rule();
        Paragraph("Community", COMMUNITY, 22f, TextAlignmentOptions.TopLeft);
        // The community note uses 24-point text centred at the top, set apart from the name list
        // above it.
        Paragraph("CommunityNote", LocHelper.GetLocalizedMainMenu("credit_community_note"), 24f,
            TextAlignmentOptions.Top);

        // Both company sections take a localized title with an English fallback, followed by the
        // company name and its groups.
        CompanySection(LocHelper.GetLocalizedOrDefault("MainMenu", "credit_publishing", "Publishing"),
            PUBLISHER, PUBLISHING);
        CompanySection(LocHelper.GetLocalizedOrDefault("MainMenu", "credit_localization", "Localization"),
            LOC_AGENCY, LOCALIZATION);
    }

    private static void CompanySection(string title, string company, CreditGroup[] groups)
    {
        SectionTitle(title);
        Rule();
        Paragraph("Company", company, 24f, TextAlignmentOptions.Top);
        // A new Rows container is made for every group, even one with no names, in which case it
        // stays empty.
        foreach (CreditGroup g in groups)
        {
            RectTransform rows = Rows("GroupRows");
            for (int i = 0; i < g.names.Length; i++)
            {
                // For a group with three names this gives three rows: the label beside the first
                // name, then two rows with an empty role cell.
                TeamRowElement(rows, i == 0 ? g.Label : "", g.names[i]);
            }
        }
    }

    private static void SectionTitle(string label)
    {
        // The preferred height of 38 matches the rect height so the parent layout keeps the title
        // at that size.
        TextMeshProUGUI t = NewGameUIElements.NewText(frame, frame.content, "SectionTitle",
            0f, 0f, 900f, 38f, FontLoader.FontRole.Noto_Sans_Normal, 28,
            NewGameStyle.CREDITS_SECTION_TITLE, TextAlignmentOptions.Center, false);
        // Titles are displayed in upper case whatever casing the localized string has.
        t.fontStyle = FontStyles.UpperCase;
        t.text = label;
        t.gameObject.AddComponent<LayoutElement>().preferredHeight = 38f;
    }

    private static void Rule()
    {
        // A 2-unit-high separator across the full 900 width, with a LayoutElement so layout keeps
        // that height.
        NewGameUIElements.NewImage(frame.content, "Rule",
            0f, 0f, 900f, 2f, null, NewGameStyle.SEPARATOR, false)
            .gameObject.AddComponent<LayoutElement>().preferredHeight = 2f;
    }

    private static RectTransform Rows(string name)
    {
        // Created with zero height, because the VerticalLayoutGroup sizes its children: three
        // 33-high rows with spacing 8 give 3*33 + 2*8 = 115.
        RectTransform rows = NewGameUIElements.NewRect(frame.content, name, 0f, 0f, 900f, 0f);
        VerticalLayoutGroup g = rows.gameObject.AddComponent<VerticalLayoutGroup>();
        g.spacing = 8f;
        g.childAlignment = TextAnchor.UpperLeft;
        g.childControlWidth = true;
        g.childControlHeight = true;
        g.childForceExpandWidth = true;
        g.childForceExpandHeight = false;
        return rows;
    }

    private static void TeamRowElement(RectTransform rows, string role, string name)
    {
        // Each row is 900 wide and split into two 450-wide cells, with the role at x 0 and the
        // name at x 450.
        RectTransform row = NewGameUIElements.NewRect(rows, "Row", 0f, 0f, 900f, 33f);
        row.gameObject.AddComponent<LayoutElement>().preferredHeight = 33f;

        TextMeshProUGUI r = NewGameUIElements.NewText(frame, row, "Role", 0f, 0f, 450f, 33f,
            FontLoader.FontRole.Noto_Sans_Normal, 24, NewGameStyle.CREDITS_TEXT,
            TextAlignmentOptions.MidlineLeft, false);
        r.text = role;
        // Role and name cells each go through WildNetworkUI.AutoSize with 12 as its second
        // argument.
        WildNetworkUI.AutoSize(r, 12f);

        TextMeshProUGUI n = NewGameUIElements.NewText(frame, row, "Name", 450f, 0f, 450f, 33f,
            FontLoader.FontRole.Noto_Sans_Normal, 24, NewGameStyle.CREDITS_TEXT,
            TextAlignmentOptions.MidlineLeft, false);
        n.text = name;
        WildNetworkUI.AutoSize(n, 12f);
    }

    private static void Paragraph(string name, string body, float size, TextAlignmentOptions alignment)
    {
        // Unlike titles and rows, this passes a height of 0 and true as the last NewText argument,
        // and adds no LayoutElement.
        TextMeshProUGUI t = NewGameUIElements.NewText(frame, frame.content, name,
            0f, 0f, 900f, 0f, FontLoader.FontRole.Noto_Sans_Normal, size,
            NewGameStyle.CREDITS_TEXT, alignment, true);
        t.text = body;
    }
}
