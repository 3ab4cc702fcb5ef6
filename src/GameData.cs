/*
 * Keeps the game's saved state in two DataTree stores. _sessionData holds the current run: coins,
 * lives, swords, levels, revive level, player cell, the saved level, boosters and a portal
 * snapshot. _playersData holds state that outlives a run: session count, skin, purchase and social
 * flags, addon objects, best level and medals. Most scalar properties read their stored value once
 * into a cached field and write through to the tree on set. LoadFromFile must run on the singleton
 * before SaveToFile does anything. SaveToFile first pulls live level, booster bar and medal state
 * from GamePlay and Medals, then writes both trees through Storage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class GameData
{
    #region Singleton

    private static GameData _instance;

    /// <summary>
    /// Set only by LoadFromFile; while it is false SaveToFile returns at once, so empty default
    /// trees are never written over stored files before they have been read.
    /// </summary>
    private bool _isLoaded;

    private GameData()
    {
    }

    /// <summary>
    /// Created lazily on first access; with the constructor private, this property is the only way
    /// to get an instance.
    /// </summary>
    public static GameData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameData();
            }

            return _instance;
        }
    }

    #endregion



    #region Data members

    /// <summary>
    /// Run-level store, saved by Storage as "sessionData"; Reset removes parts of it.
    /// </summary>
    private DataTree _sessionData = new DataTree();
    /// <summary>
    /// Long-lived store, saved as "playersData"; Reset never writes to it.
    /// </summary>
    private DataTree _playersData = new DataTree();

    private string _lastSessionStartDateTime = null;
    /// <summary>
    /// For these nullable flags, null means the value has not yet been read from _playersData; the
    /// first get fills the cache and later gets return it.
    /// </summary>
    private bool? _hasPiggy = null;
    private bool? _adsDisabled = null;
    private bool? musicEnabled = null;
    private bool? sfxEnabled = null;
    private bool? _isLiked = null;
    private bool? _isShared = null;
    private bool? _isRated = null;
    /// <summary>
    /// -1 marks an int cache as not yet read. Lifes, Swords, Coins and the level fields read from
    /// _sessionData, while AddonsObjects, Sessions and BestLevel read from _playersData.
    /// </summary>
    private int _lifeCount = -1;
    private int _swordCount = -1;
    private int _coins = -1;
    private int _addonsObjects = -1;
    private int _sessionCount = -1;

    // game session data

    private int _curLevel = -1;
    private int _maxLevel = -1;
    private int _bestLevel = -1;
    private int _reviveLifeUsed = -1;
    /// <summary>
    /// -1 is also the stored default for the player cell, so these two never stay cached while the
    /// position is unset (see PlayerRow).
    /// </summary>
    private int _playerRow = -1;
    private int _playerCol = -1;

    #endregion



    #region Public members

    /// <summary>
    /// Get last game level data
    /// </summary>
    /// <returns>Level data</returns>
    public DataTreeNode LastSavedLevel()
    {
        // Reads the node SaveLevel stored under "Level"; Reset removes it.
        DataTreeNode levelData = _sessionData.GetNode("Level", false);
        return levelData;
    }

    /// <summary>
    /// Save portal data
    /// </summary>
    public void PortalActivated()
    {
        // Copies the run counters under "Portal" so that PortalData can hand them back once; each
        // value goes through its property getter, so a counter not yet read is loaded from the
        // tree first.
        _sessionData.SetInt32("Portal.Level", CurrentLevel, true);
        _sessionData.SetInt32("Portal.Lifes", Lifes, true);
        _sessionData.SetInt32("Portal.Swords", Swords, true);
        _sessionData.SetInt32("Portal.Coins", Coins, true);
        _sessionData.SetInt32("Portal.AddonObjects", AddonsObjects, true);

        // Booster state comes from the live booster bar, so GamePlay.Instance and its
        // BoosterLoverBar must exist when this is called.
        _sessionData.SetNode("Portal.Boosters", GamePlay.Instance.BoosterLoverBar.Save(), true);
    }

    /// <summary>
    /// Get portal data
    /// </summary>
    /// <returns>Portal data</returns>
    public DataTreeNode PortalData()
    {
        DataTreeNode portalData = _sessionData.GetNode("Portal", false);
        // Removing the node after reading makes the snapshot one-shot: a second call finds no
        // "Portal" node.
        _sessionData.Remove("Portal");
        return portalData;
    }

    /// <summary>
    /// Refound booster bundel if it bought, done once 
    /// </summary>
    public bool BoosterBandleBoughted
    {
        get
        {
            // Reads the stored flag each time, false when nothing is stored.
            return _playersData.GetBoolean("BoosterBandle", false);
        }
        set
        {
            _playersData.SetBoolean("BoosterBandle", value, true);
        }
    }

    /// <summary>
    /// Gets the last session start date time.
    /// </summary>
    public string LastSessionStartDateTime
    {
        get
        {

            // On the first read the value comes from _playersData; when nothing is stored, the
            // current local time is used and written back through the setter so later reads find
            // it.
            if (_lastSessionStartDateTime == null)
            {
                _lastSessionStartDateTime = _playersData.GetString("SessionStartTime", string.Empty);

                if (_lastSessionStartDateTime == string.Empty)
                {
                    _lastSessionStartDateTime = System.DateTime.Now.ToString();
                    LastSessionStartDateTime = _lastSessionStartDateTime;
                }
            }
            else
            {
                // After the first read, every get re-reads the stored string, so a value assigned
                // through the setter shows on the next get even though the setter leaves the
                // cached field alone.
                _lastSessionStartDateTime = _playersData.GetString("SessionStartTime", string.Empty);
            }


            return _lastSessionStartDateTime;
        }
        set
        {
            _playersData.SetString("SessionStartTime", value, true);
        }
    }

    /// <summary>
    /// Deactivate booster bandle
    /// </summary>
    public void UsedBoosterBandle()
    {
        // Same effect as assigning false to BoosterBandleBoughted.
        _playersData.SetBoolean("BoosterBandle", false, true);
    }

    /// <summary>
    /// Get sessio boosters
    /// </summary>
    /// <returns></returns>
    public DataTreeNode Boosters()
    {
        return _sessionData.GetNode("Boosters", false);
    }

    /// <summary>
    /// Add booster or gift for session, meet or coins
    /// </summary>
    /// <param name="type">Booster type</param>
    /// <param name="count">Count</param>
    public void AddGift(AbstractObject.ObjectType type, int count)
    {
        // Hearts and swords go straight into the counters through their setters, which write to
        // _sessionData at once; they never enter the booster list.
        if (type == AbstractObject.ObjectType.Heart)
        {
            Lifes += count;
            return;
        }

        if (type == AbstractObject.ObjectType.Sword)
        {
            Swords += count;
            return;
        }

        // Every other type is appended to the session booster list.
        DataTreeNode boosterLoverNode = Boosters();
        if (boosterLoverNode == null)
        {
            boosterLoverNode = new DataTreeNode();
        }

        // The new child key is the current child count. For example, with entries "0" and "1"
        // already present, the gift is stored as "2".
        int countNode = boosterLoverNode.Count();

        DataTreeNode node = new DataTreeNode();
        node.SetInt32("Type", (int)type, true);
        node.SetInt32("Count", count, true);
        boosterLoverNode.SetNode(countNode.ToString(), node, true);
        // Writing the node back also stores a list that was just created because Boosters()
        // returned null.
        _sessionData.SetNode("Boosters", boosterLoverNode, true);
    }

    /// <summary>
    /// Sessions counter property
    /// </summary>
    public int Sessions
    {
        get
        {
            // Reads the stored count once, with 0 as the default; the setter keeps cache and tree
            // in step.
            if (_sessionCount == -1)
            {
                _sessionCount = _playersData.GetInt32("Sessions", 0);
            }

            return _sessionCount;
        }

        set
        {
            _sessionCount = value;
            _playersData.SetInt32("Sessions", value, true);
        }
    }

    /// <summary>
    /// Gets/sets the current skin.
    /// </summary>
    public int CurrentSkin
    {
        get
        {
            // Not cached: each get and set goes straight to _playersData.
            return _playersData.GetInt32("CurrentSkin", 0);
        }
        set
        {
            _playersData.SetInt32("CurrentSkin", value, true);
        }
    }

    /// <summary>
    /// Gets/sets whether new skin is unlocked or not
    /// </summary>
    public bool IsUnlockedSkin
    {
        get
        {
            // Defaults to true when nothing is stored.
            return _playersData.GetBoolean("IsUnlockedSkin", true);
        }
        set
        {
            _playersData.SetBoolean("IsUnlockedSkin", value, true);
        }
    }

    /// <summary>
    /// Booster introduses
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool HasMeetBooster(AbstractObject.ObjectType type)
    {
        // The key is built from the enum name. For example, Bomb is checked under
        // "MeetBoosters.Bomb", which MeetBooster sets.
        return _playersData.GetBoolean("MeetBoosters." + type.ToString(), false);
    }

    /// <summary>
    /// Setter for introduse booster
    /// </summary>
    /// <param name="type">Booster type</param>
    public void MeetBooster(AbstractObject.ObjectType type)
    {
        _playersData.SetBoolean("MeetBoosters." + type.ToString(), true, true);
    }

    /// <summary>
    /// Medal data
    /// </summary>
    /// <returns></returns>
    public DataTreeNode GetMedals()
    {
        return _playersData.GetNode("Medals", false);
    }

    /// <summary>
    /// Save level data
    /// </summary>
    /// <param name="levelData">Data</param>
    public void SaveLevel(DataTree levelData)
    {
        // SaveToFile calls this with the live level's data whenever GamePlay has a level, so the
        // stored node is refreshed on each save.
        _sessionData.SetNode("Level", levelData, true);
    }

    #region Player stat accessors

    /// <summary>
    /// Get/Set player boolean value HasPiggy
    /// </summary>
    public bool HasPiggy
    {
        get
        {
            if (_hasPiggy == null)
            {
                _hasPiggy = _playersData.GetBoolean("HasPiggy", false);
            }

            return (bool)_hasPiggy;
        }
        set
        {
            _hasPiggy = value;
            _playersData.SetBoolean("HasPiggy", value, true);
        }
    }

    /// <summary>
    /// Get/Set player boolean value AdsDisabled
    /// </summary>
    public bool AdsDisabled
    {
        get
        {
            if (_adsDisabled == null)
            {
                _adsDisabled = _playersData.GetBoolean("AdsDisabled", false);
            }

            return (bool)_adsDisabled;
        }
        set
        {
            _adsDisabled = value;
            _playersData.SetBoolean("AdsDisabled", value, true);
        }
    }

    /// <summary>
    /// Toggle music mute
    /// </summary>
    public bool MusicEnabled
    {
        get
        {
            if (musicEnabled == null)
            {
                // Music and sfx default to enabled when nothing is stored; the other flags default
                // to false.
                musicEnabled = _playersData.GetBoolean("MusicEnabled", true);
            }
            return (bool)musicEnabled;
        }
        set
        {
            musicEnabled = value;
            _playersData.SetBoolean("MusicEnabled", value, true);
        }
    }

    /// <summary>
    /// Toggle sfx mute
    /// </summary>
    public bool SfxEnabled
    {
        get
        {
            if (sfxEnabled == null)
            {
                sfxEnabled = _playersData.GetBoolean("SfxEnabled", true);
            }
            return (bool)sfxEnabled;
        }
        set
        {
            sfxEnabled = value;
            _playersData.SetBoolean("SfxEnabled", value, true);
        }
    }

    /// <summary>
    /// Toggle like state
    /// </summary>
    public bool IsLiked
    {
        get
        {
            if (_isLiked == null)
            {
                // The stored key differs from the property name; it has to stay as it is, or
                // values saved earlier are no longer found.
                _isLiked = _playersData.GetBoolean("FacebookLiked", false);
            }
            return (bool)_isLiked;
        }
        set
        {
            _isLiked = value;
            _playersData.SetBoolean("FacebookLiked", value, true);
        }
    }



    /// <summary>
    /// Toggle share state
    /// </summary>
    public bool IsShared
    {
        get
        {
            if (_isShared == null)
            {
                _isShared = _playersData.GetBoolean("IsShared", false);
            }
            return (bool)_isShared;
        }
        set
        {
            _isShared = value;
            _playersData.SetBoolean("IsShared", value, true);
        }
    }

    /// <summary>
    /// Toggle game rating state
    /// </summary>
    public bool IsRated
    {
        get
        {
            if (_isRated == null)
            {
                _isRated = _playersData.GetBoolean("IsRated", false);
            }
            return (bool)_isRated;
        }
        set
        {
            _isRated = value;
            _playersData.SetBoolean("IsRated", value, true);
        }
    }

    /// <summary>
    /// Gets/Sets player coins count.
    /// </summary>
    public int Coins
    {
        get
        {
            if (_coins == -1)
            {
                // With no stored value, coins start at Help.START_COIN_COUNT.
                _coins = _sessionData.GetInt32("Player.Coins", Help.START_COIN_COUNT);
            }

            return _coins;
        }
        set
        {
            _coins = value;
            _sessionData.SetInt32("Player.Coins", value, true);

            // Every assignment raises CoinsChangedEvent with the new total, including += and -=
            // from the helpers and an assignment of an unchanged value.
            Events.Instance.Raise(new CoinsChangedEvent(value));
        }
    }

    /// <summary>
    /// Sets/gets player hearts count.
    /// </summary>
    public int Lifes
    {
        get
        {
            if (_lifeCount == -1)
            {
                // With no stored value, lives start at Help.START_LIFE_COUNT.
                _lifeCount = _sessionData.GetInt32("Player.Lifes", Help.START_LIFE_COUNT);
            }

            return _lifeCount;
        }
        set
        {
            _lifeCount = value;
            _sessionData.SetInt32("Player.Lifes", value, true);
        }
    }

    /// <summary>
    /// Sets/gets player swords count.
    /// </summary>
    public int Swords
    {
        get
        {
            if (_swordCount == -1)
            {
                _swordCount = _sessionData.GetInt32("Player.Swords", Help.START_SWORD_COUNT);
            }

            return _swordCount;
        }
        set
        {
            _swordCount = value;
            _sessionData.SetInt32("Player.Swords", value, true);
        }
    }

    /// <summary>
    /// Sets/gets addon objets count
    /// </summary>
    public int AddonsObjects
    {
        get
        {
            if (_addonsObjects == -1)
            {
                // Kept in _playersData, so unlike the other counters Reset leaves it as it is.
                _addonsObjects = _playersData.GetInt32("Player.AddonObjects", Help.START_ADDONOBJECT_COUNT);
            }

            return _addonsObjects;
        }
        set
        {
            _addonsObjects = value;
            _playersData.SetInt32("Player.AddonObjects", value, true);
        }
    }

    /// <summary>
    /// Gets/sets opened level.
    /// </summary>
    public int CurrentLevel
    {
        get
        {
            if (_curLevel == -1)
            {
                _curLevel = _sessionData.GetInt32("Player.CurrentLevel", Help.START_LEVEL);
            }

            return _curLevel;
        }
        set
        {
            _curLevel = value;
            // Raising the current level also raises the stored maximum. For example, with MaxLevel
            // 5, setting 7 stores MaxLevel 7, while setting 3 leaves it at 5.
            _sessionData.SetInt32("Player.CurrentLevel", value, true);            
            if (_curLevel > MaxLevel)
            {
                MaxLevel = _curLevel;
            }
        }
    }

    /// <summary>
    /// Gets/sets max opened level.
    /// </summary>
    public int MaxLevel
    {
        get
        {
            if (_maxLevel == -1)
            {
                // Stored maximum, 0 when missing.
                _maxLevel = _sessionData.GetInt32("Player.MaxLevel", 0);
            }

            // Never reports less than CurrentLevel; this lift changes only the cache and is not
            // written to the tree.
            if (_maxLevel < CurrentLevel)
            {
                _maxLevel = CurrentLevel;
            }

            return _maxLevel;
        }

        // Private: only CurrentLevel's setter and Reset assign it.
        private set
        {
            _maxLevel = value;
            _sessionData.SetInt32("Player.MaxLevel", value, true);
        }
    }

    /// <summary>
    /// Gets/sets the number of the best level.
    /// </summary>
    public int BestLevel
    {
        get
        {
            if (_bestLevel == -1)
            {
                // Read from _playersData, so the best level survives Reset.
                _bestLevel = _playersData.GetInt32("Player.BestLevel", 0);
            }

            return _bestLevel;
        }
        set
        {
            _bestLevel = value;
            _playersData.SetInt32("Player.BestLevel", value, true);
        }
    }

    /// <summary>
    /// Level on which the revive offer was used, 0 if it is still available
    /// </summary>
    public int ReviveUsedLevel
    {
        get
        {
            if (_reviveLifeUsed == -1)
            {
                // LifeOffer stores the current level here after a revive; Reset writes 0 back.
                _reviveLifeUsed = _sessionData.GetInt32("Player.ReviveUsedLevel", 0);
            }
            return _reviveLifeUsed;
        }
        set
        {
            _reviveLifeUsed = value;
            _sessionData.SetInt32("Player.ReviveUsedLevel", value, true);
        }
    }

    /// <summary>
    /// Player row position
    /// </summary>
    public int PlayerRow
    {
        get
        {
            if (_playerRow == -1)
            {
                // Since -1 is both the not-read marker and the stored default, an unset row is
                // read from the tree again on every get; any value 0 or above is cached.
                _playerRow = _sessionData.GetInt32("Player.Row", -1);
            }
            return _playerRow;
        }
        set
        {
            _playerRow = value;
            _sessionData.SetInt32("Player.Row", value, true);
        }
    }

    /// <summary>
    /// Player column position
    /// </summary>
    public int PlayerCol
    {
        get
        {
            if (_playerCol == -1)
            {
                _playerCol = _sessionData.GetInt32("Player.Col", -1);
            }
            return _playerCol;
        }
        set
        {
            _playerCol = value;
            _sessionData.SetInt32("Player.Col", value, true);
        }
    }
    #endregion
    


    /// <summary>
    /// Save data to file.
    /// </summary>
    public void SaveToFile(string filename = null, bool force = false)
    {
        // Nothing is saved before LoadFromFile has run.
        if (!_isLoaded)
        {
            return;
        }

        // Only the singleton saves.
        if (!object.ReferenceEquals(this, _instance))
        {
            return;
        }

        // Live level and booster bar state are copied into _sessionData first, so the session file
        // matches the running game; without GamePlay the last stored nodes are kept.
        if (GamePlay.Instance != null)
        {
            if (GamePlay.Instance.Level != null)
            {
                SaveLevel(GamePlay.Instance.Level.Save());
            }
            if (GamePlay.Instance.BoosterLoverBar != null)
            {
                _sessionData.SetNode("Boosters", GamePlay.Instance.BoosterLoverBar.Save(), true);
            }
            
        }

        // save session
        Storage.Save(_sessionData, "sessionData");

        // save general data
        _playersData.SetNode("Medals", Medals.Instance().Save(), true);

        // Medals are copied into _playersData just before this tree is saved, after the session
        // tree.
        Storage.Save(_playersData, "playersData");
    }

    /// <summary>
    /// Reads data from file.
    /// </summary>
    public void LoadFromFile(string filename = null)
    {
        // Only the singleton loads, matching the guard in SaveToFile.
        if (!object.ReferenceEquals(this, _instance))
        {
            return;
        }

        // read session
        if (!Storage.Load(_sessionData, "sessionData"))
        {
            // A failed load leaves an empty tree, so every getter falls back to its default.
            _sessionData = new DataTree();
        }

        // read player general
        if (!Storage.Load(_playersData, "playersData"))
        {
            _playersData = new DataTree();
        }

        // Saving is allowed only from here on. Cached fields read before this call are not
        // cleared, so properties should be read after loading.
        _isLoaded = true;
    }

    /// <summary>
    /// Reset game state to start
    /// </summary>
    public void Reset()
    {
        // Each counter is reset through its setter, so the value reaches _sessionData and Coins
        // raises its change event.
        Lifes = Help.START_LIFE_COUNT;
        Swords = Help.START_SWORD_COUNT;
        Coins = Help.START_COIN_COUNT;
        CurrentLevel = Help.START_LEVEL;
        // The MaxLevel getter still lifts this 0 to CurrentLevel, which was just set to
        // START_LEVEL.
        MaxLevel = 0;
        ReviveUsedLevel = 0;
        PlayerRow = -1;
        PlayerCol = -1;
        // Drops the saved level and boosters; the "Portal" node and all of _playersData are kept.
        _sessionData.Remove("Level");
        _sessionData.Remove("Boosters");

    }
    #endregion
}
