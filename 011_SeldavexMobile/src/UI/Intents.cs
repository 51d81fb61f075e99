/*
 * Holds string constants that name UI actions. Each constant's value is exactly its own identifier
 * text, so the values stay unique as long as the names do.
 */
namespace Seldavex.Mobile.UI
{
    public static class Intents
    {
        /// <summary>
        /// Changing a value here also changes what any string comparison against it will match.
        /// </summary>
        public const string ActionChooseServer = "ActionChooseServer";
        public const string ActionLocalAuth = "ActionLocalAuth";
        public const string ActionSelectSite = "ActionSelectSite";
        public const string ActionHiddenSamlAuth = "ActionHiddenSamlAuth";
        public const string ActionSamlAuth = "ActionSamlAuth";
        public const string ActionDismissAuth = "ActionDismissAuth";
        public const string ActionPromptSiteSamlUsername = "ActionPromptSiteSamlUsername";
        public const string ActionShowProgress = "ActionShowProgress";
        public const string ActionDismissProgress = "ActionDismissProgress";
    }
}
