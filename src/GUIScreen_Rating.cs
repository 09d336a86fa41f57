/*
 * Asks the player for a store rating at most once per app version. Each mission start counts a
 * saved run counter up to the threshold, and ShouldShow then turns true. The clicked button
 * records the version as rated, resets the counter, or both, and the screen then pops itself.
 */
using UnityEngine;

public class GUIScreen_Rating : GUIScreen
{
    private const int MinRank = 5;
    private const string RunsUntilNextRating = "runs_until_next_rating";
    private const string LastRatedVersionKey = "last_rated_version";

    public GUIButton okayButton;
    public GUIButton notNowButton;
    public GUIButton noThanksButton;

    public int currentVersion = 1;

    private int MinRunsSinceLastRating = 2;

    /// <summary>
    /// True once enough runs are counted and this version is not yet rated.
    /// </summary>
    public bool ShouldShow
    {
        get
        {
            return SaveGameManager.GetProperty(LastRatedVersionKey) < currentVersion
                && SaveGameManager.GetProperty(RunsUntilNextRating) >= MinRunsSinceLastRating;
        }
    }

    public override void OnOpening()
    {
        base.OnOpening();

        okayButton.Clicked += OnButtonClicked;
        notNowButton.Clicked += OnButtonClicked;
        noThanksButton.Clicked += OnButtonClicked;
    }

    public override void OnClosing()
    {
        base.OnClosing();

        okayButton.Clicked -= OnButtonClicked;
        notNowButton.Clicked -= OnButtonClicked;
        noThanksButton.Clicked -= OnButtonClicked;
    }

    void OnButtonClicked(GUIButton button)
    {
        if (button == okayButton)
        {
            Application.OpenURL(StoreManager.Instance.RatingURL);
            SaveGameManager.SetProperty(LastRatedVersionKey, currentVersion);
            SaveGameManager.SetProperty(RunsUntilNextRating, 0);
        }
        else if (button == notNowButton)
        {
            // Resetting only the counter means two more mission starts, with the default threshold
            // of 2, before the prompt can return.
            SaveGameManager.SetProperty(RunsUntilNextRating, 0);
        }
        else if (button == noThanksButton)
        {
            // Recording the version without resetting the counter hides the prompt until
            // currentVersion is raised.
            SaveGameManager.SetProperty(LastRatedVersionKey, currentVersion);
        }

        GUIScreenManager.PopScreen();
    }

    void OnMissionStarted(Mission mission)
    {
        int numRuns = SaveGameManager.GetProperty(RunsUntilNextRating);
        if ((numRuns < MinRunsSinceLastRating)
            && (SaveGameManager.GetProperty(LastRatedVersionKey) < currentVersion))
        {
            // The counter is capped at the threshold: with a threshold of 2 it goes 0, 1, 2 and
            // then stops, and nothing is counted once this version is rated.
            SaveGameManager.SetProperty(RunsUntilNextRating, ++numRuns);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Subscribed in Awake rather than OnOpening, so runs are counted while the screen is
        // closed.
        Mission.MissionStarted += OnMissionStarted;

        if (!int.TryParse(Yodo1SDKManager.GetUMOnlineParams("RATING_MinRunsSinceLastRating"), out MinRunsSinceLastRating))
        {
            // int.TryParse writes 0 to the threshold when parsing fails, including for a null
            // parameter, so the default of 2 is restored here.
            MinRunsSinceLastRating = 2;
        }        
    }
}
