using UnityEngine;

/// <summary>
/// This class is used to help determine what page of the log book to go to. Since the log book will have a
/// consistant layout across all platforms, it is safe to use as is.
/// 
/// This is implemented with an array system, which is semi-easy to follow. if the index is a valid value
/// its corresponding value is returned. All arrays hold a placeholder value at index 0, and
/// if an invalid index is accessed, page one is loaded
/// </summary>
public class LogBookPageIndexing 
{

    /// <summary>
    /// Indexed by entry number. Several entries share a page and the order is not monotonic: entry
    /// 6 maps to page 6 and entry 7 to page 5.
    /// </summary>
    static int[] entryPageNumbers = new int[]
    {
        0,      // default value
        1,      // page 1
        2,  //2
        2,  //3
        3,
        4,
        6,
        5,
        6,
        8,
        7,
        8,
        10,
        9,
        10,
        10,
        11,     //16
        11,
        13,
        14,
        14,
        15,
        16,
        16,
        17,
        18,
        18,
        19,
        19,
        20,
        20,
        21,
        22,
        23,
        24,
        25,
        26,
        27,
        27,
        28,
        29,
        30,
        31,
        32,
        33,
        34,
        35,
        36,
        37,
        37,
        38,
        39,
        40,
        41,
        42,
        42,
        43,
        44,
        45,
        45,
        46,
        47,
        48,
        48,
        49,
        50,
        51,
        51,
        52,
        53,
        54,
        56,
        55,
        55,
        57,
        58,
        59,
        60,
        60,
        61,
        62,
        63,
        64,
        65,
        66,
        67,
        68,
        68,
        69,
        70,
        71,
        72,
        73,
        74,
        75,
        76,
        77,
        78,
        79,
        79,
        80,
        80, 
        81,
        82,
    };
    /// <summary>
    /// Objective numbers map only to page 1 or page 2.
    /// </summary>
    static int[] objectivePageNumbers = new int[]
    {
        0,      // default value
        1,      
        1,      
        1,      
        1,      
        1,  
        2,  
        2,  
        2,  
        2,  
        2,  
        2,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        2,  
        2,  
        2,  
        2,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
        1,  
    };
    /// <summary>
    /// Every character index maps to page 1.
    /// </summary>
    static int[] characterPageNumbers = new int[]
    {
        0,      // default value
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
    };
    /// <summary>
    /// Both newspaper indices map to page 1.
    /// </summary>
    static int[] newspaperPageNumbers = new int[] 
    {
        0,
        1,
        1,
    };

    /// <summary>
    /// Gets the page number given a specific tab and index. Returns page one in the event of invalid
    /// data
    /// </summary>
    public static int GetPageNumber(PersistentLogBook.Tab tab, int index)
    {
        int[] array = GetArrayFor(tab);

        // Index 0 holds only the placeholder and is never returned. Zero, negative or too-large
        // indices all fall back to page 1.
        if (index > 0 && index < array.Length)
        {
            return array[index];
        }

        return 1;
    }

    /// <summary>
    /// Gets the reference for the tab requested
    /// </summary>
    static int[] GetArrayFor(PersistentLogBook.Tab tab)
    {
        if (tab == PersistentLogBook.Tab.Character)
        {
            return characterPageNumbers;
        }

        if (tab == PersistentLogBook.Tab.Entry)
        {
            return entryPageNumbers;
        }

        if(tab == PersistentLogBook.Tab.Newspaper)
        {
            return newspaperPageNumbers;
        }

        if(tab == PersistentLogBook.Tab.Objectives)
        {
            return objectivePageNumbers;
        }

        // Any other tab returns null, so GetPageNumber must only be given one of the four tabs
        // above.
        return null;
    }
}
