/*
 * Holds the text of in-game store books, plus a static registry that maps book id constants to
 * their content. InitBookDatas must run before GetBookById, because the dictionary is only created
 * there, and each call rebuilds it from scratch. Each book stores a title and parallel subtitle
 * and body arrays indexed by page, with pageCount set separately.
 */
using System.Collections.Generic;


public class StoreBookData
{
    public string title;
    public string[] subtitle; // should be one per page
    public string[] body; // should be one per page
    public int pageCount;

    // Book id

    public static Dictionary<string, StoreBookData> bookDatas;
    /// <summary>
    /// These are the registry keys. Only WATER_BOOK is registered by InitBookDatas, so looking up
    /// INGOT_BOOK throws KeyNotFoundException from the dictionary indexer.
    /// </summary>
    public const string WATER_BOOK = "WATER_BOOK";
    public const string INGOT_BOOK = "INGOT_BOOK"; // future

    public static void InitBookDatas()
    {
        // Book list
        bookDatas = new Dictionary<string, StoreBookData>();
        bookDatas[WATER_BOOK] = StoreBookData.CreateWaterBook();
    }

    /// <summary>
    /// Uses the indexer, so an unknown id throws instead of returning null, and a call made before
    /// InitBookDatas fails on the null dictionary.
    /// </summary>
    public static StoreBookData GetBookById(string id)
    {
        return bookDatas[id];
    }

    /// <summary>
    /// Each call builds a new instance. Page i pairs subtitle[i] with body[i], so adding a page
    /// means extending both arrays at the same position and raising pageCount.
    /// </summary>
    public static StoreBookData CreateWaterBook()
    {
        StoreBookData book = new StoreBookData();

        // ★ Change here the title
        book.title = "Water Trading Guide";

        // ★Page title 
        book.subtitle = new string[]
        {
            "Introduction",
            "Water Types",
            "Testings Water Purity",
            "Purification Methods",
        };

        // ★Change here the page body
        string page0 = "Water is one of the most vital resources on the station, but its quality varies dramatically " +
                    "depending on where you are. Due to aging infrastructure and missing systems, particularly on the" +
                    " lower levels, access to clean water is severely limited. The station relies heavily on water trade" +
                    " to supply the needs of its residents, but with so many different types of water in circulation, " +
                    "it's crucial to understand their uses and risks. This guide provides essential information for " +
                    "traders and residents alike, from identifying different water types to testing and purifying what" +
                    " you have.";

        // Each entry begins with a newline plus four spaces so the water types appear as indented
        // lines, and the closing newline adds trailing space under the list.
        string page1 = "Water on the station is categorized based on its purity, and each type serves different purposes. Here's a quick breakdown:\n " +

                    "\n    " + "Pure Water: " + "The most refined and scarce, even the elite have limited access to it. It's " +
                    "incredibly expensive and used primarily in sensitive environments like hospitals or laboratories." +

                    "\n    " + "High Quality Water: " + "The standard on the upper levels. Safe for drinking, cooking, and most" +
                    " household uses, it's more accessible but still costly." +

                    "\n    " + "Basewater: " + "The standard for lower levels. Mostly safe for short-term use, but prolonged exposure" +
                    " can lead to health issues." +

                    "\n    " + "Ghostwater: " + "Similar in appearance to other highers quality water but not safe to drink." +
                    " It's often used in farming and industrial applications." +

                    "\n    " + "Rustwater: " + "Poor quality water, unsuitable for long-term farming and dangerous for drinking." +
                    " Can only be used in specific applications like waste processing. Can be visually identified with a flashlight." +

                    "\n    " + "Gutterflow: " + "Heavily contaminated and toxic. Drinking it requires immediate medical attention." +
                    " It's often found in the lower levels, a sign of the worst degradation. Can be visually identified with a flashlight." +

                    "\n ";

        string page2 = "Given the range of water qualities available, testing is vital before use, especially for traders and those on the" +
                    " lower levels. There are two main ways to test water purity:\n " +

                    "\n    " + "Water Testing Strip: " + "These strips allow for rapid on-site testing. They check for contaminants " +
                    "and determine the water purity. Ideal for traders assessing water before making a deal." +

                    "\n    " + "Flashlight Check: " + "Gutterflow and Rustwater have a high concentration of contaminants and " +
                    "can be visually identified with a flashlight.";

        // Only one method is listed here, followed by the same newline-and-space ending that page1
        // uses.
        string page3 = "Purifying water can be expensive, but it's a necessity for those on the lower levels who can't afford access to " +
                    "High Quality or Pure Water. Several methods are in use on the station:\n " +

                    "\n    " + "Chemical Purification Tablets: " + "Common and easy to use, these tablets can eliminate microbial and" +
                    " some chemical contaminants but leave behind heavy metals and organic waste.\n ";

        // This order must match the subtitle array, since both are indexed by page number.
        book.body = new[]
        {
            page0,
            page1,
            page2,
            page3,
        };

        // The count is hard-coded rather than read from body.Length, so it has to be changed by
        // hand whenever pages are added or removed.
        book.pageCount = 4;

        return book;
    }

    public void CheckBookCreation(StoreBookData storeBookData)
    {
        int titleCount = storeBookData.subtitle.Length;
        int bodyCount = storeBookData.body.Length;
    }
}
