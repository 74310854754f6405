/*
 * Static access point for the game's manager singletons. Each one is fetched once by a field
 * initializer when Managers is first used, and callers reach the services through these properties
 * rather than through the singletons directly.
 */
using UnityEngine;
using BoxIsland.Manager;

public static class Managers
{
    static ISettingsManager _playerStoredData = BoxIsland.Manager.SettingsManager.Instance;

    static IGameEditionManager _gameEditionManager = BoxIsland.Manager.GameEditionManager.Instance;
    static ILanguageManager _languageManager = BoxIsland.Manager.LanguageManager.Instance;
    static IUserProfileManager _userProfileManager = BoxIsland.Manager.UserProfileManager.Instance;
    static IUndoManager _inputManager = UndoManager.Instance;
    static IEventManager _eventManager = BoxIsland.Manager.EventManager.Instance;
    static IMailEventManager _mailEventManager = BoxIsland.Manager.MailEventManager.Instance;
    static IResolutionManager _resolutionManager = BoxIsland.Manager.ResolutionManager.Instance;

    public static IGameEditionManager GameEditionManager { get { return _gameEditionManager; } }
    /// <summary>
    /// Not cached: it asks the game edition manager on each access, so it follows whichever level
    /// manager is active.
    /// </summary>
    public static ILevelManager LevelManager { get { return _gameEditionManager.ActiveLevelManager; } }

    public static ISettingsManager SettingsManager { get { return _playerStoredData; } }

    public static ILanguageManager LanguageManager { get { return _languageManager; } }
    public static IUserProfileManager UserProfileManager { get { return _userProfileManager; } }

    public static IUndoManager InputManager { get { return _inputManager; } }

    public static IEventManager EventManager { get { return _eventManager; } }

    public static IMailEventManager MailEventManager { get { return _mailEventManager; } }
    public static IResolutionManager ResolutionManager { get { return _resolutionManager; } }
}
