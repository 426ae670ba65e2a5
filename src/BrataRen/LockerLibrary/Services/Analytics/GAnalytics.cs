/*
 * Turns game events into Event objects stamped with the application, version, user and IDFA from
 * the config, serializes each to UTF-8 JSON and posts it to a fixed collector through an HTTP
 * adapter whose coroutines run on SceneAttachment. Sending is fire-and-forget: a timeout or client
 * error is only logged as a warning, and the reply text is ignored. A revenue event can also be
 * built without sending, for a server to send later.
 */
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Http;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.LockerLibrary.Services.Analytics
{
    /// <summary>
    /// Builds each event with the config's ids and posts it as JSON to the analytics collector.
    /// </summary>
    public class GAnalytics
    {
        private const string CollectorUrl = "https://collector.analytics.example/collect";
        /// <summary>
        /// Seconds; the adapter counts unscaled frame time against it, so a changed time scale does
        /// not stretch or shrink it.
        /// </summary>
        private const float CollectorTimeout = 10f;
        private readonly IHttpAdapter httpAdapter;

        public GAnalytics(GAConfig config)
        {
            this.config = config;
            // SceneAttachment.Instance is made here if it does not exist yet, so every post from
            // this object runs as a coroutine of that behaviour.
            httpAdapter = new HttpAdapterUnityImpl(SceneAttachment.Instance, CollectorTimeout);
        }

        public GAConfig config { get; private set; }

        public void TrackEvent(string eventType, Dictionary<string, string> parameters)
        {
            Send(CreateEvent(eventType, parameters));
        }

        public void TrackRevenue(int amount, Dictionary<string, string> parameters)
        {
            Send(CreateServerRevenueEvent(amount, parameters));
        }

        /// <summary>
        /// Builds a revenue event without sending it, for a server to send once the purchase is
        /// verified.
        /// </summary>
        public Event CreateServerRevenueEvent(int amount, Dictionary<string, string> parameters)
        {
            Event revenue = CreateEvent("revenue", parameters);
            // Only revenue events set amount; on every other event the nullable field stays null.
            revenue.amount = amount;
            return revenue;
        }

        public void TrackAttribution(string attributionId, string idfa, string userId)
        {
            // The attribution ID, IDFA and user ID given here replace the config's IDFA and user
            // ID that CreateEvent filled in.
            Event attribution = CreateEvent("attribution", null);
            attribution.attributionId = attributionId;
            attribution.idfa = idfa;
            attribution.userId = userId;
            Send(attribution);
        }

        /// <summary>
        /// The dictionary is referenced, not copied: Send serializes at once, but an event from
        /// CreateServerRevenueEvent shows any later change to the dictionary until it is
        /// serialized.
        /// </summary>
        private Event CreateEvent(string type, Dictionary<string, string> parameters)
        {
            return new Event
            {
                type = type,
                applicationId = config.ApplicationId,
                applicationVersion = config.ApplicationVersion,
                userId = config.UserUniqueId,
                idfa = config.IDFA,
                parameters = parameters
            };
        }

        private void Send(Event analyticsEvent)
        {
            byte[] payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(analyticsEvent));
            // Only the error is checked; on a timeout the adapter gives no text, and on success
            // the text is not read.
            httpAdapter.Post(CollectorUrl, payload, (text, error) =>
            {
                if (error != HttpError.None)
                {
                    Debug.LogWarning("[GA] The " + analyticsEvent.type + " event was not sent: " + error);
                }
            });
        }
    }
}
