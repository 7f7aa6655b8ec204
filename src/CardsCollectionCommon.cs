using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MelmeVio.Data;
using MelmeVio.UI;

/// <summary>
/// Serializable so it can be wired in the Inspector.
/// </summary>
[System.Serializable]
public class UnityEventWithCardAsset : UnityEvent<CardAsset> { };

/// <summary>
/// This component abstracts the Cards Common Collection pattern for cards types collection that shares the same behavior: Fighters, Badges, Tactics and Weapons
/// Contains a Cards Common Page object element that it's in charge of showing the current Class Bookmark selected (Fighters, Tactics, Badges or Weapons)
/// Also contains a Cards Bookmarks List object element that it's in charge of showing the bookmarks, the selected one and the logic to change the bookmark selection
/// Uses a Filters Button object element in charge of the filters functionality ofr the cards collection currently showed
/// </summary>
public class CardsCollectionCommon : MonoBehaviour
{
    //Common Cards Collection Page for cards, it's the one that IS changed by the Cards Collection bookmarks
    CardsCollectionCommonPage cardsCollectionPage;
    /// <summary>
    /// Used unless the device has a bottom pad and the iPhone X holder is assigned.
    /// </summary>
    public Gfx2DRect classFilterHolder;
    public Gfx2DRect classFilterHolderIphoneX;

    ClassBookmarkList classBookmarksList;
    public GameObject classFilterPrefab;

    public CardsCollectionFiltersButton filtersBtn;
    public CardsFiltersUnityEvent onCardsFiltersChosen;

    public UnityEvent onClearFiltersBtnPressed;
	public UnityEvent checkCardsButtonBadge;

    /// <summary>
    /// Available classes are the ones that will be showed in the class filter buttons
    /// The weapons filter only shows the common weapon class bookmark, so it's need to know that only common weapons are showed
    /// </summary>
    List<ClassBookmarkType> availableClasses = new List<ClassBookmarkType>();
    /// <summary>
    /// Rebuilt from scratch by SetupClassBookmarks, one entry per available class in
    /// availableClasses order.
    /// </summary>
    List<ClassBookmarkSetup> classBookmarks = new List<ClassBookmarkSetup>();

    /// <summary>
    /// Called in each Cards Common page object with the available classes enum for the current page and the Cards Common Page in Cards Collection
    /// Is the first setup of the object, with this it's clear the logged in classes
    /// </summary>
    /// <param name="classes">Available classes enum for the current page</param>
    /// <param name="cardsPage">Cards Common Page in Cards Collection</param>
    public void Setup(List<ClassBookmarkType> classes, CardsCollectionCommonPage cardsPage, MenuCollectionType menuType)
    {
        // The classes are copied, so later changes to the caller's list do not reach this
        // component.
        availableClasses.Clear();
        availableClasses.AddRange(classes);
        cardsCollectionPage = cardsPage;
        // The page must be set up before the bookmarks are drawn, because SetupClassBookmarks
        // reads its enabled types, badges and current bookmark.
        cardsCollectionPage.Setup(availableClasses, menuType);
        DrawClassBookmarksList();
        filtersBtn.Setup(onClearFiltersBtnPressed);
    }
    
    /// <summary>
    /// Instantiate the bookmarks list and setup the class bookmarks in the Cards Common Page
    /// </summary>
    public void DrawClassBookmarksList()
    {
        // Every call creates a new list from the prefab. The prefab must carry a
        // ClassBookmarkList.
        GameObject tmp = Instantiate(classFilterPrefab);

        classBookmarksList = tmp.GetComponent<ClassBookmarkList>();

        if (SystemSettings.Instance.HasBottomPad() && classFilterHolderIphoneX != null)
		{
			classBookmarksList.transform.SetParent(classFilterHolderIphoneX.transform);
			// Size and position are copied from the holder so the list fills it exactly.
			classBookmarksList.Rect2D.size = classFilterHolderIphoneX.size;
			classBookmarksList.Rect2D.position = classFilterHolderIphoneX.position;
		}
		else
		{
			classBookmarksList.transform.SetParent(classFilterHolder.transform);
			classBookmarksList.Rect2D.size = classFilterHolder.size;
			classBookmarksList.Rect2D.position = classFilterHolder.position;
		}
		
        //To update the refresh layout
        classBookmarksList.Rect2D.RefreshLayout();

        SetupClassBookmarks();
    }

    /// <summary>
    /// To check what should not/cannot be done by code events/flags, like showing class bookmarks depending on cards setup
    /// </summary>
    public void Update()
    {
        // Sync happens by polling flags every frame, not through events.
        CheckClassBookmarks();
    }

    /// <summary>
    /// If there is a change request in the Cards Common Page propagate it to the Class Bookmarks List
    /// If the selected filter is changed sets the new selected filter in the Cards Common Page
    /// </summary>
    public void CheckClassBookmarks()
    {
        // Nothing is synced until Setup has run.
        if (cardsCollectionPage == null || classBookmarksList == null)
        {
            return;
        }

        // Order matters: bookmarks are rebuilt after filters first, so the two class-change checks
        // compare against the refreshed list.
        if (cardsCollectionPage.checkClassesAfterFilters == true)
        {
            CheckBookmarksAfterApplyingFilters();
        }
        if (classBookmarksList.checkClassChange == true)
        {
            CheckCollectionAfterBookmarkChange();
        }
        if (cardsCollectionPage.checkClassChange == true)
        {
            CheckBookmarksForClassChange();
        }
    }

    /// <summary>
    /// If there are filters is it possible that the setup of the bookmarks has changed, so the bookmarks list should be setup again
    /// </summary>
    public void CheckBookmarksAfterApplyingFilters()
    {
        SetupClassBookmarks();
        cardsCollectionPage.checkClassesAfterFilters = false;
    }

    /// <summary>
    /// If the selected class bookmark has changed for the Class Bookmarks List sets it as the current bookmark in the Cards Common Page
    /// </summary>
    public void CheckCollectionAfterBookmarkChange()
    {
        // OnClassChanged is only called on a real difference. The flag is cleared either way, so
        // each request is handled once.
        if (cardsCollectionPage.currentClassBookmark != classBookmarksList.currentFilter)
        {
            cardsCollectionPage.OnClassChanged(classBookmarksList.currentFilter);
        }
        classBookmarksList.checkClassChange = false;
    }

    /// <summary>
    /// If the Cards Common Page selected the a different class bookmark from his, the actual one, changes it in the Class Bookmarks List
    /// </summary>
    public void CheckBookmarksForClassChange()
    {
        // Mirror of the check above, in the page-to-list direction; the page's flag is cleared
        // either way.
        if (cardsCollectionPage.currentClassBookmark != classBookmarksList.currentFilter)
        {
            classBookmarksList.OnClassChanged(cardsCollectionPage.currentClassBookmark);
        }
        cardsCollectionPage.checkClassChange = false;
    }

    /// <summary>
    /// Creates all the bookmarks for the Class Bookmarks List with information like the available/logged classes and if they have or not badges for that specific class
    /// Sets up the current selected bookmark
    /// </summary>
    public void SetupClassBookmarks()
    {
        classBookmarks.Clear();
        foreach (ClassBookmarkType type in availableClasses)
        {
            // A class whose type the page reports as disabled still gets a bookmark, passed as
            // unavailable.
            bool filterAvailable = false;

            filterAvailable = cardsCollectionPage.IsBookmarkTypeEnabled(type);

            bool hasNewCards = cardsCollectionPage.HasNewCardsOfType(type);
            bool hasUpgradeReady = cardsCollectionPage.HasUpgradeReadyCardsOfType(type);

            classBookmarks.Add(new ClassBookmarkSetup(type, filterAvailable, hasNewCards, hasUpgradeReady));
        }

        // The selection always follows the page's current bookmark, not the list's previous one.
        classBookmarksList.Setup(classBookmarks, cardsCollectionPage.currentClassBookmark);
        classBookmarksList.Rect2D.RefreshLayout();
    }

    /// <summary>
    /// Checks the badges in the bookmarks also in the Cards button
    /// If there is at least one new/upgrade ready card, the cards button will show a badge in the Main Menu and in the Collection
    /// </summary>
    public void CheckBadges()
    {
        CheckBadgesinClassBookmarks();

        if (checkCardsButtonBadge != null)
        {
            checkCardsButtonBadge.Invoke();
        }
    }

    /// <summary>
    /// Let the Class Bookmarks List know if the Contextual Pages has a list of cards with badges for each type of bookmark, new or upgrade ready
    /// </summary>
    public void CheckBadgesinClassBookmarks()
    {
        if (classBookmarksList != null)
        {
            foreach (ClassBookmarkType type in availableClasses)
            {
                classBookmarksList.SetupBadgesForType(type, cardsCollectionPage.HasNewCardsOfType(type), cardsCollectionPage.HasUpgradeReadyCardsOfType(type));
            }
        }
    }

    /// <summary>
    /// Filtering callbacks to the Cards Common Page and Cards Filter Button view
    /// From the Cards Filters Menu when cards filters chosen
    /// </summary>
    /// <param name="manaVal">Mana value in the chosen filter</param>
    /// <param name="typeVal">Card type value in the chosen filter</param>
    /// <param name="rarityVal">Rarity value in the chosen filter</param>
    public void OnCardsFiltersChosen(int manaVal, CardType typeVal, Rarity rarityVal)
    {
        // The page takes the filters as ints, while the button keeps the typed values so the
        // filters menu can reopen with them.
        cardsCollectionPage.OnFiltersChanged(manaVal, (int)typeVal, (int)rarityVal);
        filtersBtn.SetupAppliedFilters(manaVal, typeVal, rarityVal);
    }

    /// <summary>
    /// Filter callback from the Filters Button in Cards Collection object
    /// Shows the Cards Filters Menu with all the initial filters applied when the button is pressed
    /// </summary>
    public void OnCardsFiltersBtnPressed()
    {
        // The menu starts from the filters now applied and reports its choice through
        // onCardsFiltersChosen.
        WindowManager.Instance.OpenWindow("cardsFiltersMenu", false, new MenuCardsFiltersWndContext() { initialManaFilter = filtersBtn.manaVal, initialTypeFilter = filtersBtn.typeVal, initialRarityFilter = filtersBtn.rarityVal, onFiltersChosen = onCardsFiltersChosen });
    }

    /// <summary>
    /// Filter callback from the Filters Button in Cards Collection object
    /// Clears all filters with the value with no filter in all the filters types                 
    /// Other way to callback is accesing OnCardsFiltersChosen with no filter values
    /// </summary>
    public void ClearFilters()
    {
        // ALL_FILTERS and the NONE values mean no filtering on that axis.
        OnCardsFiltersChosen(CardsCollectionCommonPage.ALL_FILTERS, CardType.NONE, Rarity.NONE);
    }
}
