/*
 * Shows one book at a time, where each book is a GameObject whose children are its pages. OpenUI
 * hides every book through Reset, then shows the chosen book at page 0. The flip handlers move
 * currentPage only within bounds. ShowPage then activates just that child and writes a one-based
 * page indicator, and UpdateButtons hides the arrow at either end.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public class MultiPageUIManager : MonoBehaviour
{
  public static MultiPageUIManager Instance { get; private set; }

  public GameObject panel;
  /// <summary>
  /// Zero-based index of a child of the current book.
  /// </summary>
  int currentPage = 0;

  public List<GameObject> books;
  int currentBookIndex = 0;

  public GameObject buttonLeft;
  public GameObject buttonRight;

  public TextMeshProUGUI pageNumberText;

  void Awake()
  {
    if (Instance != null && Instance != this)
    {
      Destroy(this);
    }
    else
    {
      Instance = this;
    }
  }

  private void Start()
  {
    Reset();
  }

  public void OpenUI(int bookIndex)
  {
    Reset();
    currentBookIndex = bookIndex;
    panel.SetActive(true);
    currentPage = 0;
    books[bookIndex].SetActive(true);
    ShowPage(currentPage);
    UpdateButtons();
    PaperUIManager.Instance.audioSourcePickup.Play();
  }

  public void CloseUI()
  {
    panel.SetActive(false);
    Reset();
    PaperUIManager.Instance.audioSourceDrop.Play();
  }

  public void FlipLeftClicked()
  {
    if (currentPage > 0)
    {
      EmporiumAudioPlayer.Instance.flip1.Play();
      --currentPage;
      ShowPage(currentPage);
      UpdateButtons();
    }
  }

  public void FlipRightClicked()
  {
    // The last page index is childCount - 1, so a book with 5 pages stops at index 4.
    if (currentPage < books[currentBookIndex].transform.childCount - 1)
    {
      EmporiumAudioPlayer.Instance.flip1.Play();
      ++currentPage;
      ShowPage(currentPage);
      UpdateButtons();
    }
  }

  private void ShowPage(int page)
  {
    Transform bookTransform = books[currentBookIndex].transform;

    for (int i = 0; i < bookTransform.childCount; i++)
    {
      bookTransform.GetChild(i).gameObject.SetActive(false);
    }

    bookTransform.GetChild(page).gameObject.SetActive(true);

    // For example, page 0 of a 5-child book shows as 1 of 5.
    int pageOneBased = page + 1;
    int totalPages = bookTransform.childCount;
    pageNumberText.text = LocHelper.GetLocalizedUI("ui_page_indicator", pageOneBased, totalPages);
  }

  private void UpdateButtons()
  {
    buttonLeft.SetActive(currentPage > 0);
    buttonRight.SetActive(currentPage < books[currentBookIndex].transform.childCount - 1);
  }

  /// <summary>
  /// Only hides books and keeps both indices, so OpenUI sets them after calling this.
  /// </summary>
  public void Reset()
  {
    foreach (GameObject obj in books)
    {
      obj.SetActive(false);
    }
  }
}
