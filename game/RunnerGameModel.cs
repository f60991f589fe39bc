/*
 * Keeps one run's figures for the runner game: money collected, the saved total, film props,
 * distance and minigame and mission progress. Setting money, total or prop count raises a matching
 * event with the new value. The other members are plain storage.
 */
using System;

public class RunnerGameModel {

    /// <summary>
    /// Fixed at construction and readonly.
    /// </summary>
    public readonly int SPAWN_MISSION_MINI_GAME_COUNT_MIN = 1, SPAWN_MISSION_MINI_GAME_COUNT_MAX = 1;
    public readonly int INITIAL_CONTINUE_COST = 250;

    /// <summary>
    /// Empty default delegates let the setters raise these events when nothing is subscribed.
    /// </summary>
    public event Action<int> CurrencyChangedEvent = delegate { };
    public event Action<int> TotalCurrencyChangedEvent = delegate { };
    public event Action<int> FilmPropCountChanged = delegate { };
    
    private int currency, totalCurrency, filmPropCount;
    public int continueCost, continueCount;
    private float distance;
    private int spawnMissionMiniGameCounter;
    public MiniGameType lastMiniGameType = MiniGameType.None;
    private MissionLevel cachedMissionLevel = null;
    public bool missionLevelCompleted = false;

    public int cachedTotalCurrency;
    public float cachedDistanceHiScore;
    public bool lastMiniGameSuccess;

    /// <summary>
    /// Copies the saved currency once, so later changes to save data do not show up here.
    /// </summary>
    public RunnerGameModel()
    {
        totalCurrency = ApplicationModel.SaveData.currency;
    }

    /// <summary>
    /// The setter raises the event on every assignment, even when the value is the same.
    /// </summary>
    public int Currency
    {
        get { return currency; }
        set
        {
            currency = value;
            CurrencyChangedEvent(currency);
        }
    }

    public int TotalCurrency
    {
        get { return totalCurrency; }
        set
        {
            totalCurrency = value;
            TotalCurrencyChangedEvent(totalCurrency);
        }
    }

    public int FilmPropCount
    {
        get { return filmPropCount; }
        set
        {
            filmPropCount = value;
            FilmPropCountChanged(filmPropCount);
        }
    }

    public float Distance
    {
        get { return distance; }
        set { distance = value; }
    }

    public int SpawnMissionMiniGameCounter
    {
        get { return spawnMissionMiniGameCounter; }
        set { spawnMissionMiniGameCounter = value; }
    }

    public MissionLevel CachedMissionLevel {
        get { return cachedMissionLevel; }
        set { cachedMissionLevel = value; }
    }
}
