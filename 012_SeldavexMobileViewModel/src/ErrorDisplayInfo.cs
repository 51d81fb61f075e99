/*
 * Turns a failed item load into a title and detail pair for the user, choosing localized strings
 * by the kind of exception, whether a filter is on, and which item set is shown. The mapper's
 * entry point passes each case to one of two private builders. Any other exception kind, or an
 * item set outside the three it handles, yields null, so callers must check for null.
 */
using System;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel
{
  public sealed class ErrorDisplayInfo
  {
    public ErrorDisplayInfo(string errorTitle, string errorDetail)
    {
      ErrorTitle = errorTitle;
      ErrorDetails = errorDetail;
    }

    public string ErrorTitle { get; private set; }
    public string ErrorDetails { get; private set; }
  }

  public static class ErrorDisplayInfoMapper
  {
    /// <summary>
    /// A CollectionEmptyException or a non-connectivity ClientException gets the no-results text;
    /// only a ClientException flagged as a connectivity failure gets the server text.
    /// </summary>
    public static ErrorDisplayInfo MapExceptionToErrorDisplayInfo(Exception exception, 
      bool itemsAreFiltered, 
      SheetItemSet sheetItemSet)
    {
      ErrorDisplayInfo errorDisplayInfo = null;

      if (exception is CollectionEmptyException)
      {
        errorDisplayInfo = BuildNoResultsErrorDisplayInfo(itemsAreFiltered, sheetItemSet);
      }
      else if (exception is ClientException)
      {
        if (((ClientException)exception).IsConnectivityException)
        {
          errorDisplayInfo = BuildServerConnectivityErrorDisplayInfo(itemsAreFiltered, sheetItemSet);
        }
        else
        {
          errorDisplayInfo = BuildNoResultsErrorDisplayInfo(itemsAreFiltered, sheetItemSet);
        }
      }

      return errorDisplayInfo;
    }

    private static ErrorDisplayInfo BuildServerConnectivityErrorDisplayInfo(bool itemsAreFiltered, SheetItemSet sheetItemSet)
    {
      // The favorites-filter wording is used only when both conditions hold; a filtered Recents
      // set, for example, still gets the plain server strings.
      bool showFavoritesFilterText = (itemsAreFiltered) && (sheetItemSet == SheetItemSet.Favorites);
      string errorTitle = showFavoritesFilterText ? 
        Strings.ErrorServerOnFavoritesFilterTitle : Strings.ErrorServerTitle;
      string errorDetails = showFavoritesFilterText ?
        Strings.ErrorServerOnFavoritesFilterDetails : Strings.ErrorServerDetails;

      return new ErrorDisplayInfo(errorTitle, errorDetails);
    }

    private static ErrorDisplayInfo BuildNoResultsErrorDisplayInfo(bool itemsAreFiltered, 
      SheetItemSet sheetItemSet)
    {
      ErrorDisplayInfo errorDisplayInfo = null;

      // A filter overrides the item set: filtered Favorites, Recents and All all show the same
      // no-results text.
      if (itemsAreFiltered)
      {
        errorDisplayInfo = new ErrorDisplayInfo(Strings.ErrorNoResultsFoundTitle, Strings.ErrorNoResultsFoundDetails);
      }
      else
      {
        switch (sheetItemSet)
        {
          case SheetItemSet.Favorites:
            errorDisplayInfo = new ErrorDisplayInfo(Strings.ErrorNoFavoritesTitle, Strings.ErrorNoFavoritesDetails);
            break;
          case SheetItemSet.Recents:
            errorDisplayInfo = new ErrorDisplayInfo(Strings.ErrorNoRecentsTitle, Strings.ErrorNoRecentsDetails);
            break;
          case SheetItemSet.All:
            errorDisplayInfo = new ErrorDisplayInfo(Strings.ErrorNoAllTitle, Strings.ErrorNoAllDetails);
            break;
          // Any other enum value leaves the result null.
          default:
            break;
        }
      }

      return errorDisplayInfo;
    }
  }
}
