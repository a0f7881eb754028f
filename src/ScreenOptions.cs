/*
 * Options panel for sound and music volume, screen resolution, fullscreen and resetting saved
 * data. Volumes are read from saved hundredths in Start and saved again on each slider move. The
 * resolution controls only move an index through a filtered, sorted list and set a fullscreen flag
 * until the apply button uses them. Resetting wipes PlayerPrefs and achievements, reloads the main
 * menu scene and rebuilds the challenge screen's level grid. The panel also holds placement-match
 * and rank-reset handlers that set Game fields or rank keys and load a scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ScreenOptions : MonoBehaviour
{
    public AudioSource mainMenuAudioSource;
    public tk2dUIItem backButton;
    public tk2dUIScrollbar soundSlider;
    public tk2dUIScrollbar musicSlider;
    public tk2dUIItem applyResolutionButton;                        // Applies the current resolution settings.
    public tk2dUIItem previousResolutionButton;                     // Cycles the current resolution settings down.
    public tk2dUIItem nextResolutionButton;                         // Cycles the current resolution settings up.
    public tk2dUIToggleControl fullscreenToggle;
    public tk2dTextMesh resolutionLabel;                            // Displays the current screen width and height - don't apply it!
    public tk2dUIItem resetButton;
    public tk2dUIItem muteButton;
    public tk2dUIItem musicMuteButton;
    /// <summary>
    /// Null until InitializeResolutions runs from Start.
    /// </summary>
    private List<Resolution> mAvailableResolutions;                 // A list of available system resolutions above 1000 pixels wide.
    /// <summary>
    /// When the list is non-empty, the wrap-around in the previous and next handlers keeps this
    /// between 0 and Count-1.
    /// </summary>
    private int mResolutionIndex;                                   // Cycles up and down through the itemized mAvailableResolutions.

    private bool mGoToFullscreen;                                   // Will the game go into fullscreen mode once the apply button is pressed?
    private bool mManuallySetCheckbox;
    public ScreenChallenge screenChallenge;
    public tk2dTextMesh versionNumber;
    public GameObject loadingScreen;

    /// <summary>
    /// Paired with OnDisable so reopening the panel does not double the handlers; the version label
    /// is rewritten on each enable.
    /// </summary>
    void OnEnable()
    {
        backButton.OnClick += HandleBackClicked;
        soundSlider.OnScroll += HandleSoundSliderScrolled;
        musicSlider.OnScroll += HandleMusicSliderScrolled;

        applyResolutionButton.OnClick += ApplyResolutionClicked;
        previousResolutionButton.OnClick += PreviousResolutionClicked;
        nextResolutionButton.OnClick += NextResolutionClicked;
        fullscreenToggle.OnToggle += OnFullscreenToggled;
        muteButton.OnClick += HandleMuteButton;
        musicMuteButton.OnClick += HandleMusicMuteButton;
        resetButton.OnClick += HandleResetButton;
        versionNumber.text = "v1.19b";
    }

    void OnDisable()
    {
        backButton.OnClick -= HandleBackClicked;
        soundSlider.OnScroll -= HandleSoundSliderScrolled;
        musicSlider.OnScroll -= HandleMusicSliderScrolled;

        applyResolutionButton.OnClick -= ApplyResolutionClicked;
        previousResolutionButton.OnClick -= PreviousResolutionClicked;
        nextResolutionButton.OnClick -= NextResolutionClicked;
        fullscreenToggle.OnToggle -= OnFullscreenToggled;
        muteButton.OnClick -= HandleMuteButton;
        musicMuteButton.OnClick -= HandleMusicMuteButton;
        resetButton.OnClick -= HandleResetButton;
    }

    // Use this for initialization
    protected void Start()
    {
        // A saved 76 comes back as 0.76 on the slider.
        soundSlider.Value = SaveManager.GetFloat("soundVolume");
        musicSlider.Value = SaveManager.GetFloat("musicVolume");

        InitializeResolutions();
    }

    /// <summary>
    /// Besides moving the slider to 0, it saves and applies the zero volume at once through
    /// UpdateSoundVolume.
    /// </summary>
    void HandleMuteButton()
    {
        this.soundSlider.Value = 0f;
        UpdateSoundVolume(0);
    }

    void HandleMusicMuteButton()
    {
        this.musicSlider.Value = 0f;
        UpdateMusicVolume(0);
    }

    private void InitializeResolutions()
    {
        Debug.Log("Current resolution: {0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height);
        Debug.Log("Screen.width and height: {0}x{1}", Screen.width, Screen.height);

        mAvailableResolutions = new List<Resolution>();

        // Go through and copy all resolutions with a width greater than 1000 into our mAvailableResolutions list.
        foreach (Resolution resolution in Screen.resolutions)
        {
            // Widths of 1000 and below are dropped, so a display offering 1024x768 and 800x600
            // lists only the first.
            if (resolution.width > 1000)
            {
                mAvailableResolutions.Add(resolution);
            }
        }

        // Sort by width, ascending.
        mAvailableResolutions.Sort(SortByWidthThenHeight);

        int theWidth = Screen.width;
        int theHeight = Screen.height;
        // If the current window size is not in the list, the index stays at 0, the narrowest
        // entry.
        mResolutionIndex = 0;

        // Set the resolution index to the current resolution.
        int index = 0;
        foreach (Resolution resolution in mAvailableResolutions)
        {
            if (resolution.width == theWidth && resolution.height == theHeight)
            {
                Debug.Log("Found player's current resolution, {0}x{1}", resolution.width, resolution.height);
                mResolutionIndex = index;
                break;
            }
            index++;
        }

        // Set the fullscreen checkbox to match the Screen's current setting
        mGoToFullscreen = Screen.fullScreen;

        UpdateResolutionLabel();
        UpdateFullscreenCheckbox();

        mManuallySetCheckbox = true;
    }

    /// <summary>
    /// Ascending by width, then by height; equal pairs return 0.
    /// </summary>
    private int SortByWidthThenHeight(Resolution object1, Resolution object2)
    {
        // For example, 1280x720 against 1280x1024 gives -1, and 1920x1080 against 1280x1024 gives
        // 1.
        if (object1.width > object2.width)
        {
            return 1;
        }
        else if (object1.width < object2.width)
        {
            return -1;
        }
        if (object1.height < object2.height)
        {
            return -1;
        }
        return object1.height > object2.height ? 1 : 0;
    }

    /// <summary>
    /// Returns at once on an empty list. Otherwise it first switches to the chosen size in
    /// fullscreen, then in the delayed action compares the actual screen with the chosen size and
    /// flag. On any difference it applies the size again with mGoToFullscreen and stores width,
    /// height and mode as PlayerPrefs ints.
    /// </summary>
    private void ApplyResolutionClicked()
    {
        if (mAvailableResolutions == null || mAvailableResolutions.Count < 1)
        {
            return;
        }
        Resolution resolution = mAvailableResolutions[mResolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, true);
        // The lambda captures the local Resolution struct, so pressing previous or next afterwards
        // does not change what this check compares against.
        this.CallActionDelayed(() =>
        {
            if (Screen.width != resolution.width || Screen.height != resolution.height || mGoToFullscreen != Screen.fullScreen)
            {
                Debug.Log("Resolution Changed: {0} x {1}, fullscreen? {2}", resolution.width, resolution.height, mGoToFullscreen);
                Screen.SetResolution(resolution.width, resolution.height, mGoToFullscreen);
                SaveManager.SetInt("Screenmanager Resolution Height", resolution.height);
                SaveManager.SetInt("Screenmanager Resolution Width", resolution.width);
                SaveManager.SetInt("Screenmanager Is Fullscreen mode", (mGoToFullscreen ? 1 : 0));
            }
        });
    }

    private void PreviousResolutionClicked()
    {
        // Wraps from the first entry to the last.
        mResolutionIndex--;
        if (mResolutionIndex < 0)
        {
            mResolutionIndex = mAvailableResolutions.Count - 1;
        }

        UpdateResolutionLabel();
    }

    private void NextResolutionClicked()
    {
        // Wraps from the last entry back to the first.
        mResolutionIndex++;
        if (mResolutionIndex >= mAvailableResolutions.Count)
        {
            mResolutionIndex = 0;
        }

        UpdateResolutionLabel();
    }

    private void UpdateResolutionLabel()
    {

        // On an empty list there is no entry to show, so the label is left as it is.
        if (mAvailableResolutions.Count < 1)
        {
            return;
        }

        Resolution theResolution = mAvailableResolutions[mResolutionIndex];
        resolutionLabel.text = string.Format("{0} x {1}", theResolution.width, theResolution.height);
    }

    private void UpdateFullscreenCheckbox()
    {
        fullscreenToggle.IsOn = mGoToFullscreen;
    }

    /// <summary>
    /// Only records the choice; nothing changes on screen until apply is pressed.
    /// </summary>
    private void OnFullscreenToggled(tk2dUIToggleButton theToggleButton)
    {
        mGoToFullscreen = theToggleButton.IsOn;

        Debug.Log("Go to fullscreen toggled, is now: {0}", theToggleButton.IsOn ? "On" : "Off");
    }

    void HandleBackClicked()
    {
        gameObject.SetActive(false);
    }

    void HandleSoundSliderScrolled(tk2dUIScrollbar scrollbar)
    {
        UpdateSoundVolume(scrollbar.Value);
    }

    /// <summary>
    /// Static: saves the volume as hundredths, sets the shared SoundManager volume and plays a hit
    /// sound.
    /// </summary>
    public static void UpdateSoundVolume(float value)
    {
        SaveManager.SetFloat("soundVolume", value);
        SoundManager.volume = value;
        Singleton<SoundManager>.Instance.PlaySound("heavy-hit");
    }

    void HandleMusicSliderScrolled(tk2dUIScrollbar scrollbar)
    {
        UpdateMusicVolume(scrollbar.Value);
    }

    /// <summary>
    /// Besides saving and setting MusicManager.volume, it sets the main menu audio source directly.
    /// </summary>
    public void UpdateMusicVolume(float value)
    {
        SaveManager.SetFloat("musicVolume", value);
        MusicManager.volume = value;
        this.mainMenuAudioSource.volume = value;
    }

    void OnDestroy()
    {
    }

    void HandleResetButton()
    {
        Singleton<PopupManager>.Instance.ShowPopupTwoButtons("Are you sure you want to reset all save data?", "Yes", ResetSave, "No", null, true);
    }

    /// <summary>
    /// Clears achievements and all PlayerPrefs, requests the main menu scene, then rebuilds the
    /// challenge grid, which now reads the cleared keys.
    /// </summary>
    void ResetSave()
    {
        AchievementManager.ResetAchievements();
        SaveManager.DeleteAll();
        Application.LoadLevel("mainmenu");
        screenChallenge.Init();
    }

    void SetLightRankClicked()
    {
        Singleton<PopupManager>.Instance.ShowPopupTwoButtons("Reset your Light World rank to 1?", "Rank 1", ResetLightRank, "No", null, true);
    }

    void SetDarkRankClicked()
    {
        Singleton<PopupManager>.Instance.ShowPopupTwoButtons("Reset your Dark World rank to 1?", "Rank 1", ResetDarkRank, "No", null, true);
    }

    /// <summary>
    /// The light world rank lives under currentRank and the dark one under dCurrentRank; after
    /// writing 1 the main menu scene is loaded.
    /// </summary>
    void ResetLightRank()
    {
        SaveManager.SetInt("currentRank", 1);
        Application.LoadLevel("mainmenu");
    }

    void ResetDarkRank()
    {
        SaveManager.SetInt("dCurrentRank", 1);
        Application.LoadLevel("mainmenu");
    }

    void HandleDarkWorldPlacementMatch()
    {
        StartPlacementMatch(true);
    }

    void HandleLightWorldPlacementMatch()
    {
        StartPlacementMatch(false);
    }

    /// <summary>
    /// Same checks and Game setup as the challenge screen's placement start.
    /// </summary>
    void StartPlacementMatch(bool darkWorld)
    {
        if (darkWorld && !MainMenu.DarkWorldPurchased())
        {
            Singleton<PopupManager>.Instance.ShowPopupTwoButtons("Would you like to buy the Dark World Expansion content? (Dark World is another complete game mode, with 5 new enemy and 5 new hero types, and a seperate rank.)", "Yes", () =>
                {
                    MainMenu.HandleBuyDarkWorld();
                }, "No", null, false);
            return;
        }
        //Turn on loading screen
        loadingScreen.SetActive(true);
        Game.darkWorld = darkWorld;
        Game.practicePlayerUnits.Clear();
        Game.gameMode = GameMode.Placement;
        Singleton<MainMenu>.Instance.clickShield.SetActive(true);
        Application.LoadLevel("game");
    }
}
