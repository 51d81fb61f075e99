/*
 * Bridges native toolbar actions to a JavaScript command executor inside the sheet web view, and
 * turns its replies into toolbar state. Once SetSheetCommandReciever supplies the receiver,
 * Initialize injects a JavaScript helper; each action method then records an analytics event and
 * sends a one-line call to that helper through the same receiver. Replies come back through
 * NotifyInternalJSApiMessage as a command name plus JSON body, and successful toolbar-state
 * replies are deserialized and raised through ViewingToolbarUpdated. Without a receiver every send
 * is skipped silently, and calls sent before Initialize refer to a helper that has not yet been
 * injected.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Seldavex.Mobile.Core.Logging;

namespace Seldavex.Mobile.Core.InternalJSApi
{
    /// <summary>
    /// Entry point for replies from the page's internal API, keyed by command name, with the body
    /// given as JSON text.
    /// </summary>
    public interface IInternalJSApiMessageReceiver
    {
        void NotifyInternalJSApiMessage (string commandName, string body);
    }

    public class InternalJSApi : IInternalJSApiMessageReceiver
    {
        /// <summary>
        /// Null until SetSheetCommandReciever runs; Initialize and every send check it first.
        /// </summary>
        private ISheetCommandReceiver commandReceiver;

        public InternalJSApi () {}

        public void SetSheetCommandReciever (ISheetCommandReceiver commandReceiver)
        {
            this.commandReceiver = commandReceiver;
        }

        /// <summary>
        /// Raised on whichever thread delivered the message, and only for a toolbar reply that
        /// reported success and whose data deserialized.
        /// </summary>
        public event Action<ViewingToolbarState> ViewingToolbarUpdated;

        public void Initialize ()
        {
            if (commandReceiver != null)
            {
                // The injected helper retries only when given a positive count: each exception
                // from execute schedules another try one second later with the count reduced by
                // one, and at zero the call runs without a catch. A count of 20 thus allows up to
                // 21 attempts over about 20 seconds. The executor presence check sits outside the
                // try, so a missing executor drops the command without any retry.
                commandReceiver.SendSheetCommand (@"
function sendCommandFromMobileAppToInternalApi(commandName, maxRetriesOnError) {
  if (seldavex && seldavex.ApiCommandExecutor) {

    if (maxRetriesOnError && maxRetriesOnError > 0) {

      try {
        seldavex.ApiCommandExecutor.execute(commandName);

      } catch (e) {
        setTimeout(function () {
          sendCommandFromMobileAppToInternalApi(commandName, maxRetriesOnError - 1);
        }, 1000);
      }

    } else {
      seldavex.ApiCommandExecutor.execute(commandName);
    }
  }
}
"
);
            }
        }

        /// <summary>
        /// Each action method follows this pattern: an analytics event under Marker.NativeToolBar
        /// with an Action attribute, then a single no-retry attempt of the mapped api command.
        /// </summary>
        public void Redo ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "Redo");
            SendCommandToInternalApi ("api.Redo");
        }

        public void Undo ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "Undo");
            SendCommandToInternalApi ("api.Undo");
        }

        public void RevertAll ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "RevertAll");
            SendCommandToInternalApi ("api.RevertAllCommand");
        }

        public void ToggleDataUpdates ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "ToggleUpdates");
            SendCommandToInternalApi ("api.ToggleUpdates");
        }

        public void RefreshData ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "RefreshData");
            SendCommandToInternalApi ("api.RefreshDataCommand");
        }

        public void ShowShareDialog ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "ShareDialog");
            SendCommandToInternalApi ("api.ShowShareDialog");
        }

        public void ShowSubscribeDialog ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "SubscribeDialog");
            SendCommandToInternalApi ("api.ShowSubscribeDialog");
        }

        public void ShowPerformanceDialog ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "PerformanceDialog");
            SendCommandToInternalApi ("api.ShowPerformanceDialog");
        }

        public void ShowCustomViewsDialog ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "CustomViewsDialog");
            SendCommandToInternalApi ("api.ShowCustomViewsDialog");
        }

        public void ShowDownloadDialog ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "DownloadDialog");
            SendCommandToInternalApi ("api.ShowDownloadDialog");
        }

        public void ShowDataAlertDialog ()
        {
            Analytics.Instance.Track (Marker.NativeToolBar, nameof (AnalyticsAttrKey.Action), "DataAlertDialog");
            SendCommandToInternalApi ("api.ShowDataAlertDialog");
        }

        /// <summary>
        /// With retryOnError the request passes 20 retries, so a toolbar that is not ready yet (for
        /// example before the viz loads) is asked again each second; otherwise there is one
        /// attempt. The answer arrives later through NotifyInternalJSApiMessage, not as a return
        /// value.
        /// </summary>
        public void RequestUpdatedViewingToolbar (bool retryOnError = false)
        {
            SendCommandToInternalApi ("api.GetToolbarState", retryOnError ? TimesToRetryGetViewingToolbarOnError : GetViewingToolbarDidNotSucceedYet);
        }

        public void NotifyInternalJSApiMessage (string commandName, string body)
        {
            JObject messageBodyJObject;
            try
            {
                // A body that fails to parse as a JSON object is logged at debug level and dropped
                // without raising anything.
                messageBodyJObject = JObject.Parse (body);
            }
            catch (Exception e)
            {
                Log.Debug (typeof (InternalJSApi).FullName, "Error parsing JSON for command {0}.\nJSON: {1}\nError: {2}", commandName, body, e);
                return;
            }

            // Only these two command names are acted on; any other command is parsed and then
            // ignored. A handled body looks like
            // {"api.commandResult":"api.success","api.commandData":{"canUndo":true}}.
            if (commandName == ToolbarStateChangedEvent || commandName == GetToolbarState)
            {
                // The api.ToolbarStateChangedEvent shouldn't need its response checked, but
                // we do anyway to be safe.
                // Similar for the api.GetToolbarState, although we should get an error if
                // we're sent the command before the toolbar is initialized (e.g. before the viz is loaded).
                if (!DoesMessageIndicateSuccess (commandName, messageBodyJObject))
                    return;

                ViewingToolbarState viewingToolbarState = null;
                if (GetPropertyValueAndDeserialize (commandName, messageBodyJObject, ApiCommandDataProperty, out viewingToolbarState)
                    && ViewingToolbarUpdated != null)
                {
                    ViewingToolbarUpdated (viewingToolbarState);
                }
            }
        }

        /// <summary>
        /// A count equal to GetViewingToolbarDidNotSucceedYet (0) leaves out the second argument,
        /// so the helper takes its no-retry branch; any other count is appended.
        /// RequestUpdatedViewingToolbar(true) therefore sends
        /// sendCommandFromMobileAppToInternalApi('api.GetToolbarState', 20);. The command name goes
        /// between single quotes as it is, so it must contain no quote; every caller here passes a
        /// fixed literal.
        /// </summary>
        private void SendCommandToInternalApi (string commandName, int maxRetriesOnError = GetViewingToolbarDidNotSucceedYet)
        {
            if (commandReceiver != null)
            {
                if (maxRetriesOnError == GetViewingToolbarDidNotSucceedYet)
                {
                    commandReceiver.SendSheetCommand ("sendCommandFromMobileAppToInternalApi('" + commandName + "');");
                }
                else
                {
                    commandReceiver.SendSheetCommand ("sendCommandFromMobileAppToInternalApi('" + commandName + "', " + maxRetriesOnError + ");");
                }
            }
        }

        /// <summary>
        /// Success requires the api.commandResult property to exist, convert to a string and equal
        /// api.success exactly; a missing property or any other value counts as failure.
        /// </summary>
        private static bool DoesMessageIndicateSuccess (string commandName, JObject messageBodyJObject)
        {
            string commandResult = null;
            return GetPropertyValueAndDeserialize (commandName, messageBodyJObject, ApiCommandResult, out commandResult) && commandResult == ApiCommandSuccess;
        }

        /// <summary>
        /// Returns false, with result left at default(T), when the property is absent or conversion
        /// throws; conversion errors are logged at debug level and never rethrown.
        /// </summary>
        private static bool GetPropertyValueAndDeserialize<T> (string commandName, JObject jObject, string propertyName, out T result)
        {
            result = default (T);

            JToken valueToken;
            if (!jObject.TryGetValue (propertyName, out valueToken))
            {
                return false;
            }

            try
            {
                result = valueToken.ToObject<T>();
                return true;
            }
            catch (Exception e)
            {
                Log.Debug (typeof (InternalJSApi).FullName, "Error deserializing object from internal API message {0}.\nProperty: {1}\nData: {2}\nError: {3}", commandName, propertyName, valueToken, e);
                return false;
            }
        }

        const string ToolbarStateChangedEvent = "api.ToolbarStateChangedEvent";
        const string GetToolbarState = "api.GetToolbarState";
        const string ApiCommandResult = "api.commandResult";
        const string ApiCommandDataProperty = "api.commandData";
        const string ApiCommandSuccess = "api.success";
        /// <summary>
        /// Zero doubles as the no-retry marker in SendCommandToInternalApi.
        /// </summary>
        const int GetViewingToolbarDidNotSucceedYet = 0;
        const int TimesToRetryGetViewingToolbarOnError = 20;
    }

    /// <summary>
    /// Properties map to the page's camel-case JSON keys, with isPaused mapped to IsDataPaused;
    /// keys missing from a reply leave their flag false.
    /// </summary>
    public class ViewingToolbarState
    {
        [JsonProperty ("canRedo")]
        public bool CanRedo { get; set; }

        [JsonProperty ("canUndo")]
        public bool CanUndo { get; set; }

        [JsonProperty ("canRevert")]
        public bool CanRevert { get; set; }

        [JsonProperty ("isPaused")]
        public bool IsDataPaused { get; set; }

        [JsonProperty ("canRefreshData")]
        public bool CanRefreshData { get; set; }

        [JsonProperty ("canShowPerformance")]
        public bool CanShowPerformance { get; set; }

        [JsonProperty ("canShowSubscribe")]
        public bool CanShowSubscribe { get; set; }

        [JsonProperty ("canShowShare")]
        public bool CanShowShare { get; set; }

        [JsonProperty ("canShowCustomViews")]
        public bool CanShowCustomViews { get; set; }

        [JsonProperty ("canShowDownload")]
        public bool CanShowDownload { get; set; }

        [JsonProperty ("canShowDataAlert")]
        public bool CanShowDataAlert { get; set; }
    }
}
