/// <summary>
/// Marks an item as a document and book by storing a book id and a page index that starts at -1. It
/// reports whether that index can move left or right, taking the upper bound from the book's
/// pageCount in StoreBookData. The guide initialisers only attach audio setup.
/// </summary>
public class BookHelper
{

    public const string CURRENT_BOOK_PAGE = "CURRENT_BOOK_PAGE";
    public const string BOOK_ID = "BOOK_ID";
    public const string BOOK_TAG = "BOOK_TAG";

    public static void InitBookItem(GameItem gameItem, string bookID) 
    { 
        gameItem.EnableTag("DOCUMENT", false);

        gameItem.EnableTag(BOOK_TAG, false);

        gameItem.ModifyTag(BOOK_ID, (state) => state.Enable().SetString(bookID), false);
        gameItem.ModifyTag(CURRENT_BOOK_PAGE, (state) => state.Enable().SetInt(-1), false);
    }

    public static bool CanFlipLeft(GameItem gameItem) { 
        if (gameItem.GetTagReadonly(CURRENT_BOOK_PAGE).GetInt() == -1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Right is allowed while page + 1 &lt; pageCount. For pageCount 3, pages -1, 0 and 1 can move
    /// right, but page 2 cannot.
    /// </summary>
    public static bool CanFlipRight(GameItem gameItem)
    {

        string bookID = gameItem.GetTagReadonly(BOOK_ID).GetString();

        if (gameItem.GetTagReadonly(CURRENT_BOOK_PAGE).GetInt() + 1 < StoreBookData.GetBookById(bookID).pageCount)
        {
            return true;
        }

        return false;
    }

    public static void InitGuide(GameItem gameItem)
    {

        AudioHelper.InitBook(gameItem);
    }

    public static void InitPaperGuide(GameItem gameItem)
    {

        AudioHelper.InitPaperSheet(gameItem);
    }

}
