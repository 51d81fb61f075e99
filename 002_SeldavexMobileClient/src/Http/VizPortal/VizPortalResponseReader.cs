/*
 * Turns VizPortal HTTP responses into domain objects. The per-call reader methods share one path:
 * EnsureSuccessResponse throws on a status that is not accepted, and ReadJsonResponse deserializes
 * the body into a response wrapper with Newtonsoft.Json. The wrapper's Result is then unpacked or
 * reshaped, often into an ItemPage that carries the server total plus the page size and number the
 * caller passed in. The readers return Task<object>, so callers cast to the concrete type each one
 * builds. Sheet view URLs and user image URLs are prefixed with the request's scheme, host and
 * port.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public static class VizPortalResponseReader
    {
        /// <summary>
        /// A 200 always passes, and so does any status listed in acceptedStatusCodes. The list is
        /// checked before the 401 rule, so a caller that lists Unauthorized gets the 401 body
        /// through to parsing instead of an AuthenticationFailureException. Every other status,
        /// including an unlisted 204, ends in a ClientException whose message holds the numeric
        /// code, e.g. 404. A null list acts like an empty one.
        /// </summary>
        public static void EnsureSuccessResponse(HttpResponseMessage responseMessage, params HttpStatusCode[] acceptedStatusCodes)
        {
            var statusCode = responseMessage.StatusCode;

            // Success by the easy case?
            if (statusCode == HttpStatusCode.OK)
            {
                return;
            }

            // Success by the accepted statuses case?
            if (acceptedStatusCodes != null)
            {
                for (var i = 0; i < acceptedStatusCodes.Length; ++i)
                {
                    if (statusCode == acceptedStatusCodes[i])
                    {
                        return;
                    }
                }
            }

            // Special case auth failures
            if (statusCode == HttpStatusCode.Unauthorized)
            {
                throw new AuthenticationFailureException();
            }

            // Error by the fall-through case.
            throw new ClientException(
                $"Server request failed (HTTP response status code {(int)responseMessage.StatusCode}).",
                ClientErrorCode.ServerUnexpectedError);
        }

        public static async Task<TResult> ReadJsonResponse<TResult>(HttpResponseMessage responseMessage)
        {
            // The content stream is disposed once the synchronous parse below returns or throws.
            using (var stream = await responseMessage.Content.ReadAsStreamAsync())
            {
                return ReadJsonResponse<TResult>(stream);
            }
        }

        /// <summary>
        /// Disposing the readers also disposes the stream, so it can't be reused afterwards.
        /// Malformed JSON (JsonException) and ArgumentException become ServerUnexpectedError, while
        /// a VizPortalException keeps its own Code so server-reported errors stay distinguishable.
        /// </summary>
        public static TResult ReadJsonResponse<TResult>(Stream stream)
        {
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            using (var reader = new JsonTextReader(sr))
            {
                var serializer = new JsonSerializer();

                // VizPortal can (in rare scenarios) return malformed JSON, so we need to catch potential errors.
                try
                {
                    return serializer.Deserialize<TResult>(reader);
                }
                catch (ArgumentException e)
                {
                    throw new ClientException("Failed to read response content from server.", e, ClientErrorCode.ServerUnexpectedError);
                }
                catch (JsonException e)
                {
                    throw new ClientException("Failed to read response content from server.", e, ClientErrorCode.ServerUnexpectedError);
                }
                catch (VizPortalException e)
                {
                    throw new ClientException("An error occured talking to the server.", e, e.Code);
                }
            }
        }

        public static async Task<object> ReadEnrollDeviceResponse(HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var result = await ReadJsonResponse<EnrollDeviceResponse>(responseMessage);

            // Only the EnrollDeviceInfo is returned; the wrapper objects are dropped.
            return result.Result.EnrollDeviceInfo;
        }

        public static LoginResult UserLoginResultFromSessionInfo(SessionInfoResponse sessionInfo, string absoluteUrlPrefix)
        {
            if (sessionInfo == null)
            {
                throw new ArgumentNullException(nameof(sessionInfo));
            }

            var user = sessionInfo.Result.User;
            string userImageUrl = null;
            // The image URL is prefixed only when both parts are non-empty; otherwise UserImageUrl
            // stays null rather than holding the server's unprefixed value.
            if (!String.IsNullOrEmpty(absoluteUrlPrefix) && !String.IsNullOrEmpty(user.UserImageUrl))
            {
                userImageUrl = absoluteUrlPrefix + user.UserImageUrl;
            }
            var loginResult = new LoginResult(
                new PortalUser
                {
                    Username = user.Username,
                    Id = user.Id,
                    DisplayName = user.DisplayName,
                    SiteDisplayName = sessionInfo.Result.Site.Name,
                    SiteNameSpace = sessionInfo.Result.Site.UrlName,
                    UserImageUrl = userImageUrl
                });
            return loginResult;
        }

        public static async Task<object> ReadPublicKeyResponse(HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var keyResponse = await ReadJsonResponse<PublicKeyResponse>(responseMessage);
            // The modulus, exponent and key id from the reply are paired with a fresh RSA instance
            // from RSACryptographyFactory.Current, so the caller gets an RSAEncryptionKey rather
            // than raw key data.
            var publicKey = new EncryptionPublicKey(keyResponse.Result.Key.Modulus, keyResponse.Result.Key.Exponent, keyResponse.Result.KeyId);
            return new RSAEncryptionKey(RSACryptographyFactory.Current.Create(), publicKey);
        }

        public static async Task<object> ReadSessionInfoResponse(HttpResponseMessage responseMessage)
        {
            // A 401 is accepted and parsed as a SessionInfoResponse instead of thrown; the caller
            // receives the raw wrapper, not a LoginResult.
            EnsureSuccessResponse(responseMessage, HttpStatusCode.Unauthorized);
            return await ReadJsonResponse<SessionInfoResponse>(responseMessage);
        }

        public static async Task<object> ReadLoginSiteListResponse(HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);
            var siteNamesResponse = await ReadJsonResponse<SiteNamesResponse>(responseMessage);

            // Select is deferred, so LoginResult receives a lazy sequence that maps each name
            // entry to a Site of (UrlName, Name).
            var sites = siteNamesResponse.Result.SiteNames.Select(siteName => new Site(siteName.UrlName, siteName.Name));

            var loginResultFromSiteNames = new LoginResult(sites);

            return loginResultFromSiteNames;
        }

        public static async Task<object> ReadSiteSwitchResponse(HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);
            // The check above, with no extra codes, already rejects a 401, so the Unauthorized
            // allowance inside ReadSessionInfoResponse never applies on this path.
            var sessionInfo = (SessionInfoResponse)await ReadSessionInfoResponse(responseMessage);
            // An empty site prefix gives scheme, host and port only, so the user image URL is made
            // absolute against the server root.
            var absoluteUrlPrefix = GetAbsoluteUrlPrefix(responseMessage.RequestMessage.RequestUri, "");
            var loginResult = UserLoginResultFromSessionInfo(sessionInfo, absoluteUrlPrefix);
            return loginResult;
        }

        /// <summary>
        /// Unlike the page readers below, this takes pageSize before pageNumber, and callers must
        /// pass them in that order.
        /// </summary>
        public static async Task<object> ReadGetFieldValuesResponse(int pageSize, int pageNumber,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var fieldValuesPage = await ReadJsonResponse<FieldValuesResponse>(responseMessage);
            var totalItemCount = fieldValuesPage.Result.TotalCount;
            // A zero total or a missing FieldValues array yields an empty array, so the page never
            // holds a null item list.
            var items = (totalItemCount == 0) || (fieldValuesPage.Result.FieldValues == null)
                ? new FieldValue[] { }
                : fieldValuesPage.Result.FieldValues;

            return new ItemPage<FieldValue>(totalItemCount, pageSize, pageNumber, items);
        }

        /// <summary>
        /// Keeps only the request's scheme, host and port, dropping its path and query, and
        /// optionally appends the site prefix. It then trims the trailing slash UriBuilder leaves,
        /// so concatenating a path that begins with a slash does not double it. A default port such
        /// as 443 for https does not appear in the result.
        /// </summary>
        private static string GetAbsoluteUrlPrefix(Uri requestUri, string sitePrefix)
        {
            var uriBuilder = new UriBuilder(requestUri.Scheme, requestUri.Host, requestUri.Port);
            if (!String.IsNullOrEmpty(sitePrefix))
            {
                uriBuilder.AppendToPath(sitePrefix);
            }

            return uriBuilder.Uri.AbsoluteUri.TrimEnd('/');
        }

        private static void FixUpSheetUrl(Sheet sheet, string urlPrefix)
        {
            if (sheet != null)
            {
                // Prefixing is plain concatenation in place, so a second call on the same sheet
                // adds the prefix twice.
                sheet.ViewUrl = urlPrefix + sheet.ViewUrl;
            }
        }

        private static void FixUpUserUrl(User user, string urlPrefix)
        {
            // Null users and blank image URLs are left as they are; like FixUpSheetUrl, this
            // mutates the object on each call.
            if (!String.IsNullOrWhiteSpace(user?.UserImageUrl))
            {
                user.UserImageUrl = urlPrefix + user.UserImageUrl;
            }
        }

        public static async Task<object> ReadWorkbookPageResponse(
            int pageNumber,
            int pageSize,
            string sitePrefix,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<PageResponse<WorkbookPageResult>>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            // A zero total yields an empty list without reading WorkbookItems. Otherwise each
            // primary sheet's view URL gets the request prefix plus sitePrefix, and ToList runs
            // those fix-ups now, once per item.
            var items = (totalItemCount == 0)
                ? (IReadOnlyList<Workbook>)new Workbook[] { }
                : resultPage.Result.WorkbookItems.Select(item =>
                    {
                        string requestUrlPrefix = GetAbsoluteUrlPrefix(responseMessage.RequestMessage.RequestUri, sitePrefix);
                        var workbook = item.Workbook;
                        FixUpSheetUrl(workbook.PrimarySheet, requestUrlPrefix);
                        return workbook;
                    }).ToList();

            return new ItemPage<Workbook>(totalItemCount, pageSize, pageNumber, items);
        }

        public static async Task<object> ReadSheetPageResponse(
            int pageNumber,
            int pageSize,
            string sitePrefix,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<PageResponse<SheetPageResult>>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            // Same shape as the workbook reader, but each item's own sheet gets its view URL
            // prefixed.
            var items = (totalItemCount == 0)
                ? (IReadOnlyList<Sheet>)new Sheet[] { }
                : resultPage.Result.SheetItems.Select(item =>
                    {
                        string requestUrlPrefix = GetAbsoluteUrlPrefix(responseMessage.RequestMessage.RequestUri, sitePrefix);
                        var sheet = item.Sheet;
                        FixUpSheetUrl(sheet, requestUrlPrefix);
                        return sheet;
                    }).ToList();

            return new ItemPage<Sheet>(totalItemCount, pageSize, pageNumber, items);
        }

        public static async Task<object> ReadWorkbookPageResponseForFieldValues(
            int pageNumber,
            int pageSize,
            string sitePrefix,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<PageResponse<WorkbookPageResult>>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            // The workbook listing is reused to fill a value list: each workbook becomes a
            // FieldValue of its Id and Name, with no URL fix-up.
            var items = (totalItemCount == 0)
                ? (IReadOnlyList<FieldValue>)new FieldValue[] { }
                : resultPage.Result.WorkbookItems.Select(
                        item => new FieldValue(item.Workbook.Id, item.Workbook.Name))
                    .ToList();

            return new ItemPage<FieldValue>(totalItemCount, pageSize, pageNumber, items);
        }

        public static async Task<object> ReadSheetPageResponseForFieldValues(
            int pageNumber,
            int pageSize,
            string sitePrefix,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<PageResponse<SheetPageResult>>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            // Sheet counterpart: each sheet becomes a FieldValue of its Id and Name.
            var items = (totalItemCount == 0)
                ? (IReadOnlyList<FieldValue>)new FieldValue[] { }
                : resultPage.Result.SheetItems.Select(
                        item => new FieldValue(item.Sheet.Id, item.Sheet.Name))
                    .ToList();

            return new ItemPage<FieldValue>(totalItemCount, pageSize, pageNumber, items);
        }

        private static async Task<object> ReadFavoritePageResponse(
            int pageNumber,
            int pageSize,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<FavoriteListResponse>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            // Favourites are copied as sent into an ItemPage with the server total and the
            // caller's paging values.
            var items = resultPage.Result.Favorites.Select(favorite => favorite);

            return new ItemPage<FavoriteListItem>(totalItemCount, pageSize, pageNumber, items.ToList());
        }

        public static async Task<object> ReadFavoritesAsSinglePageResponse(
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<FavoriteListResponse>(responseMessage);

            // A zero total returns two empty arrays without reading Favorites.
            if (resultPage.Result.TotalCount == 0)
            {
                return new FavoriteIdentifierList(new int[] { }, new int[] { });
            }

            var items = resultPage.Result.Favorites;

            var workbookIdentifiers = new List<int>(items.Count);
            var dashboardIdentifiers = new List<int>(items.Count);
            // Aggregate threads one tuple of the two lists through all favourites and wraps them
            // at the end. For favourites (5, true), (9, false) and (12, null), the workbook list
            // is [5] and the other list is [9]; 12 lands in neither list.
            return items.Aggregate(
                Tuple.Create(workbookIdentifiers, dashboardIdentifiers),
                (lists, favorite) =>
                {
                    if (favorite.IsWorkbook != null)
                    {
                        if (favorite.IsWorkbook.Value)
                        {
                            lists.Item1.Add(favorite.Identifier);
                        }
                        else
                        {
                            lists.Item2.Add(favorite.Identifier);
                        }
                    }

                    return lists;
                },
                lists => new FavoriteIdentifierList(lists.Item1, lists.Item2)
            );
        }

        public static async Task<object> ReadUnifiedRecentsResponse(
            string sitePrefix,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<PageResponse<UnifiedPageResult>>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            // Every sheet item gets its primary sheet view URL prefixed before the page is built.
            var requestUrlPrefix = GetAbsoluteUrlPrefix(responseMessage.RequestMessage.RequestUri, sitePrefix);
            foreach (var sheetItem in resultPage.Result.SheetItems)
            {
                FixUpSheetUrl(sheetItem.PrimarySheet, requestUrlPrefix);
            }

            var items = resultPage.Result.SheetItems;
            // The reply is treated as one complete page: the item count is used as both total and
            // page size, with page number 1. An empty reply still gets page size 1, e.g. 0 items
            // gives (0, 1, 1).
            var pageSize = (items.Count > 0) ? items.Count : 1;

            return new ItemPage<ISheetItem>(items.Count, pageSize, 1, items);
        }

        public static async Task<object> ReadCommentPageResponse(
            int pageNumber,
            int pageSize,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<PageResponse<CommentPageResult>>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            // Both the author pass and ToList below read item.Comment from the same deserialized
            // CommentItems, so the author fix-ups made in between show in the returned page.
            var items = (totalItemCount == 0)
                ? new Comment[] { }
                : resultPage.Result.CommentItems.Select(item => item.Comment);

            // Distinct means an author shared by several comments is prefixed once rather than
            // once per comment, since FixUpUserUrl concatenates in place.
            var users = items
                .Select(comment => comment.Author)
                .Distinct()
                .ToList();

            string requestUrlPrefix = GetAbsoluteUrlPrefix(responseMessage.RequestMessage.RequestUri, string.Empty);
            foreach (var user in users)
            {
                FixUpUserUrl(user, requestUrlPrefix);
            }

            return new ItemPage<Comment>(totalItemCount, pageSize, pageNumber, items.ToList());
        }

        public static async Task<object> ReadCreateCommentResponse(
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<PageResponse<CommentItem>>(responseMessage);
            return resultPage.Result.Comment;
        }

        public static async Task<object> ReadUserPageResponse(
            int pageNumber,
            int pageSize,
            string sitePrefix,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<UserPageResponse>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            var items = (totalItemCount == 0)
                ? (IReadOnlyList<User>)new User[] { }
                : resultPage.Result.UserItems.Select(item =>
                    {
                        // User image URLs get only the request's scheme, host and port; sitePrefix
                        // is not applied.
                        string requestUrlPrefix = GetAbsoluteUrlPrefix(responseMessage.RequestMessage.RequestUri, String.Empty);
                        var user = item.User;
                        FixUpUserUrl(user, requestUrlPrefix);
                        return user;
                    }).ToList();

            return new ItemPage<User>(totalItemCount, pageSize, pageNumber, items);
        }

        public static async Task<object> ReadProjectPageResponse(
            int pageNumber,
            int pageSize,
            string sitePrefix,
            HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var resultPage = await ReadJsonResponse<PageResponse<ProjectPageResult>>(responseMessage);
            var totalItemCount = resultPage.Result.TotalCount;
            var items = (totalItemCount == 0)
            ? (IReadOnlyList<Project>)new Project[] { }
            : resultPage.Result.ProjectItems.Select(
                item => item.Project).ToList();

            return new ItemPage<Project>(totalItemCount, pageSize, pageNumber, items);
        }

        public static async Task<object> ReadResponseStatus(HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);
            // Parsing still runs so that EmptyResult's constructor can apply ThrowIfPopulated to
            // the error array; success is signalled only by not throwing.
            await ReadJsonResponse<EmptyResponse>(responseMessage);
            return placeholderResponse;
        }
        public static async Task<object> ReadServerSettingsResponseMessage(HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var settingsResult = await ReadJsonResponse<ServerSettingsResponse>(responseMessage);
            // Only the SAML service entity id is kept from the settings reply.
            return settingsResult.Result.SamlServiceEntityId;
        }

        public static async Task<object> ReadSiteSamlLoginInfoResponseMessage(HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var samlResult = await ReadJsonResponse<SiteSamlLoginInfoResponse>(responseMessage);
            // The whole SAML login info result is returned.
            return samlResult.Result;
        }

        public static async Task<object> ReadViewByPathResponse(HttpResponseMessage responseMessage)
        {
            EnsureSuccessResponse(responseMessage);

            var response = await ReadJsonResponse<Response<Sheet>>(responseMessage);
            // The Sheet is returned without prefixing its view URL, unlike the sheet page reader.
            return response.Result;
        }


        /// <summary>
        /// A shared sentinel returned by every ReadResponseStatus call; it carries no data.
        /// </summary>
        private static object placeholderResponse = new object();
    }
}
