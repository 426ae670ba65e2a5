using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.Framework.Services.Analytics;
using BrataRen.LockerLibrary.Services.Analytics;

/// <summary>
/// Static entry point for sending analytics events.
/// </summary>
public static class GA
{
    /// <summary>
    /// Stays null until Init succeeds with a valid config; every tracking call checks it and only
    /// logs an error while it is null.
    /// </summary>
    private static GAnalytics _analytics;

    /// <summary>
    /// Returns the current config data object.
    /// </summary>
    public static GAConfig config
    {
        get
        {
            // Precondition: Init must have succeeded first, since _analytics is read here without
            // a null check.
            return _analytics.config;
        }
    }

    /// <summary>
    /// Initializes the SDK with the specified config.
    /// </summary>
    /// <param name="config">Configuration.</param>
    public static void Init(GAConfig config)
    {
        // Validation runs before the initialized check, so an invalid config logs an error even
        // when the SDK is already running.
        if (IsValidConfig(config))
        {
            // Only the first valid config takes effect; later Init calls are ignored with a
            // warning, even if their config differs.
            if(_analytics == null)
            {
                _analytics = new GAnalytics(config);
            }
            else
            {
                Debug.LogWarning("[GA] Already initialized, no action taken.");
            }
        }
        else
        {
            Debug.LogError("[GA] Invalid configuration provided.");
        }
    }

    #region Track events
    /// <summary>
    /// Logs a custom event of your choice and user specified parameters to the events panel.
    /// </summary>
    /// <param name="eventType"> The description of custom event.</param>
    /// <param name="parameters">An optional, dynamic collection of parameters that can be used to group and sort events.</param>
    public static void TrackEvent(string eventType, Dictionary<string, string> parameters = null)
    {
        if (_analytics != null)
        {
            _analytics.TrackEvent(eventType, parameters);
        }
        else
        {
            Debug.LogError("[GA] SDK has not been initialized. Initialize it first with GramAnalytics.Init().");
        }
    }

    /// <summary>
    /// Logs amount of earned revenue.
    /// </summary>
    public static void TrackRevenue(int amount, Dictionary<string,string> parameters = null)
    {
        if (_analytics != null)
        {
            _analytics.TrackRevenue(amount, parameters);
        }
        else
        {
            Debug.LogError("[GA] SDK has not been initialized. Initialize it first with GramAnalytics.Init().");
        }
    }

    /// <summary>
    /// Creates a server-to-server revenue event.
    /// </summary>
    /// <param name="i_amount"> Earned Revenue in cent</param>
    /// <param name="i_parameters">An optional, dynamic collection of parameters that can be used to group and sort events.</param>
    /// <returns>The created event, or null if the SDK has not been initialized.</returns>
    public static BrataRen.Framework.Services.Analytics.Event CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null)
    {
        if (_analytics != null)
        {
            return _analytics.CreateServerRevenueEvent(i_amount, i_parameters);
        }
        else
        {
            Debug.LogError("[GA] SDK has not been initialized. Initialize it first with GramAnalytics.Init().");
            // Callers must handle a null result when the SDK is not initialized.
            return null;
        }
    }
    #endregion

    #region Track attribution
    /// <summary>
    /// Tracks attribution with the given attribution id, device id (IDFA) and unique user id.
    /// </summary>
    /// <param name="attributionId">Attribution identifier</param>
    /// <param name="idfa">Defaults to the IDFA from the config</param>
    /// <param name="userId">Unique User Id, defaults to the UserUniqueId from the config</param>
    public static void TrackAttribution(string attributionId, string idfa = null, string userId = null)
    {
        if (_analytics != null)
        {
            // The IDFA comes from the argument first, then from config.IDFA. If both are empty,
            // the call still goes ahead with the empty value after a warning.
            if (string.IsNullOrEmpty(idfa))
            {
                idfa = config.IDFA;
                if (string.IsNullOrEmpty(idfa))
                {
                    Debug.LogWarning("[GA] You need to provide IDFA either via parameter or in Config for Attribution.");
                }
            }
            if (string.IsNullOrEmpty(userId))
            {
                // No warning is needed here, because IsValidConfig already required a non-empty
                // UserUniqueId before Init could succeed.
                userId = config.UserUniqueId;
            }
            _analytics.TrackAttribution(attributionId, idfa, userId);
        }
        else
        {
            Debug.LogError("[GA] SDK has not been initialized. Initialize it first with GramAnalytics.Init().");
        }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Determines whether the specified config is valid.
    /// </summary>
    /// <returns><c>true</c> if the specified config is valid; otherwise, <c>false</c>.</returns>
    public static bool IsValidConfig(GAConfig config)
    {
        // Precondition: config must not be null. Checks stop at the first missing field, so each
        // call logs at most one error.
        if (String.IsNullOrEmpty(config.ApplicationId))
        {
            Debug.LogError("[GA, Config] Config does not provide an application identifier.");
            return false;
        }

        if (String.IsNullOrEmpty(config.UserUniqueId))
        {
            Debug.LogError("[GA, Config] Config does not provide a unique user identifier.");
            return false;
        }

        if (String.IsNullOrEmpty(config.ApplicationVersion))
        {
            Debug.LogError("[GA, Config] Config does not provide an Application Version, events will not be logged without a version.");
            return false;
        }

        return true;
    }
    #endregion
}
