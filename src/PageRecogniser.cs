/*
 * Matches OCR text against a book's pages and raises PageRecognised with the id of the matching
 * page. The constructor copies the book's pages, builds a search order and lists the pages that
 * contain a duplicate line. RecognisePage then scores the text against each page's detection
 * strings and page text by longest common subsequence. Because a duplicated line fits several
 * pages, a shared counter, duplicatesCount, rotates through those pages on repeated matches so
 * that successive scans can land on different pages.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class PageRecogniser
{
    public delegate void OnPageRecognised(float page);
    public static event OnPageRecognised PageRecognised;

    const int MinDetectLength = 2;
    const int MaxErrors = 15;
    List <PageData> sortedPageData = new List<PageData>();
    List<PageData> pagesWithDuplicateText = new List<PageData>();
    List<string> detectionText = new List<string>();

    private int lastScannedPageID;

    private int duplicatesCount;
    private bool currentBookContainsDuplicates;

    List <PageData> pageData;
    BookContent bookData;

    public PageRecogniser(BookContent book)
    {
        bookData = book;
        pageData = new List<PageData>(bookData.pages);
        lastScannedPageID = 0;
        OrganisePagesByLastSelected();
        LookForPagesWithDuplicateText();
    }

    private void LookForPagesWithDuplicateText()
    {

        for (int p = 0; p < pageData.Count; p++)
        {
            PageData pageD = pageData[p];

            if(pageD.Contains_duplicate_line())
            {
                pagesWithDuplicateText.Add(pageD);
                currentBookContainsDuplicates = true;
            }
        }
    }

    /// <summary>
    /// Builds the search order starting after lastScannedPageID and wrapping around; with the start
    /// value 0 and three pages the order is 1, 2, 0. Each pass adds one page, so the loop ends once
    /// every page is in.
    /// </summary>
    void OrganisePagesByLastSelected()
    {
        sortedPageData.Clear();
        int index = lastScannedPageID;

        while (sortedPageData.Count < pageData.Count)
        {
            index = GetNextPageID(index);
            sortedPageData.Add(pageData[index]);
        }
    }


    /// <summary>
    /// Wraps from the last index back to 0, so a one-page book always returns 0.
    /// </summary>
    int GetNextPageID(int currentID)
    {
        if (currentID < pageData.Count-1)
        {
            currentID = currentID + 1;
        }
        else
        {
            currentID = 0;
        }
        return currentID;
    }

    public void RecognisePage(string text)
    {
        if (text.Length < MinDetectLength)
        {
            return;
        }

        if (!DetectBySentence(text))
        {
            DetectByPage();
        }

    }

    public bool DetectByPage()
    {
        return false;
    }

    public bool DetectBySentence(string scanText)
    {
        float highestLcsPercentage = float.MinValue;
        PageData bestPageMatch = null;

        for (int p = 0; p < sortedPageData.Count; p++)
        {
            PageData pageD = sortedPageData[p];

            List <string> detectList = new List<string>(pageD.DetectionText());
            detectList.Add(pageD.PageText());

            for (int i = 0; i < detectList.Count; i++)
            {
                string detString = detectList[i];

                // A candidate of 40 characters accepts scan text of up to 44 characters; longer
                // text is skipped for that candidate.
                if (scanText.Length > detString.Length*1.1 ) // this is a check just in case ocr detects some unecessary text from outside of the frame.
                {
                    continue;
                }

                float lcsCount = GetLCS(detString, scanText);

                // More than 85% of the candidate must be matched, so for 40 characters the LCS
                // must be at least 35. The score is then the matched fraction, and only a strictly
                // higher score replaces the best, so a tie keeps the page that comes earlier in
                // the search order.
                if (lcsCount > (detString.Length*0.85) ) // as a variation of detections this allows for some differntiation in text the engine can pickup
                {
                    lcsCount = lcsCount / detString.Length;

                    if (lcsCount > highestLcsPercentage)
                    {
                        bestPageMatch = pageD;
                        highestLcsPercentage = lcsCount;
                    }
                }
            }
        }

        if (bestPageMatch != null)
        {
            if (currentBookContainsDuplicates == true)
            {
                if (bestPageMatch.Contains_duplicate_line())
                {

                    // The index wraps to 0 before it is read, so it stays within the list. With
                    // two duplicate pages A and B, repeated matches give A, then B, then A again.
                    if(duplicatesCount >= pagesWithDuplicateText.Count)
                    {
                        duplicatesCount = 0;
                    }

                    bestPageMatch = pagesWithDuplicateText[duplicatesCount];
                    incrementDuplicatePagesCount();
                }

                else if (SubPagesContainsDuplicate(bestPageMatch))
                {
                    // The match is kept as found; sharing a whole page number (3 for ids 3.1 and
                    // 3.2) with a duplicate page only advances the rotation.
                    incrementDuplicatePagesCount();
                }

                else
                {
                    // Otherwise the counter becomes the number of duplicate pages up to and
                    // including the match in book order, so the rotation carries on from the
                    // reader's position; ids are compared as strings.
                    int pagesContainingDuplicatesInBook = 0;

                    for (int p = 0; p < pageData.Count; p++)
                    {
                        PageData bookPage = pageData[p];

                        if (bookPage.Contains_duplicate_line() == true)
                        {
                            pagesContainingDuplicatesInBook++;
                        }

                        float nextPageId = bookPage.ReturnPageId();
                        if (nextPageId.ToString() == bestPageMatch.ReturnPageId().ToString())
                        {
                            break;
                        }

                    }

                    duplicatesCount = pagesContainingDuplicatesInBook;

                }
            }

            // Returns true only when a page matched and PageRecognised has a subscriber; a match
            // with no listener returns false.
            if (PageRecognised != null)
            {
                PageRecognised(bestPageMatch.ReturnPageId());
                return true;
            }

        }

        return false;
    }

    private void incrementDuplicatePagesCount()
    {
        // At or past the list size the counter goes to 1; otherwise it moves up by one.
        if (duplicatesCount >= pagesWithDuplicateText.Count)
        {
            duplicatesCount = 1;
        }
        else
        {
            duplicatesCount++;
        }
    }

    bool SubPagesContainsDuplicate(PageData page)
    {
        for (int i = 0; i< pageData.Count; i++)
        {
            PageData nextPageInSequence = pageData[i];

            if((int)Math.Floor(nextPageInSequence.ReturnPageId()) == (int)Math.Floor(page.ReturnPageId()))
            {
                if (nextPageInSequence.Contains_duplicate_line())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Also rebuilds the duplicate-page list from the book's pages, so the turns start again.
    /// </summary>
    public void resetDuplicatesCount()
    {
        duplicatesCount = 0;
        pagesWithDuplicateText.Clear();
        LookForPagesWithDuplicateText();
    }
    // longest-common-subsequence algorithm
    public int GetLCS(String str1, String str2)
    {
        int[,] num;
        return GetLCSInternal(str1, str2, out num);
    }

    private int GetLCSInternal(String str1, String str2, out int[,] matrix)
    {
        matrix = null;

        if (String.IsNullOrEmpty(str1) || String.IsNullOrEmpty(str2))
        {
            return 0;
        }

        // num[i, j] holds the LCS length of the first i characters of str1 and the first j of
        // str2; the extra row and column hold the zeros for empty prefixes.
        int[,] num = new int[str1.Length + 1, str2.Length + 1];


        for (int i = 0; i < num.GetLength(0); i++)
        {
            num[i, 0] = 0;
        }

        for (int j = 0; j < num.GetLength(1); j++)
        {
            num[0, j] = 0;
        }

        for (int i = 1; i < num.GetLength(0); i++)
        {
            for (int j = 1; j < num.GetLength(1); j++)
            {
                // Characters are compared exactly, so case and punctuation count; for example abc
                // and axc give 2.
                if (str1[i - 1] == str2[j - 1])
                {
                    num[i, j] = num[i - 1, j - 1] + 1;
                }
                else if (num[i, j - 1] > num[i - 1, j])
                {
                    num[i, j] = num[i, j - 1];
                }
                else
                {
                    num[i, j] = num[i - 1, j];
                }
            }
        }

        matrix = num;
        return num[str1.Length, str2.Length];
    }


}
