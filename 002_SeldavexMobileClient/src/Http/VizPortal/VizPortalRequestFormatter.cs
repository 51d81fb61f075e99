/*
 * Turns each client request message into an HTTP request, either a JSON call to the
 * VizPortal-style API or a plain GET for images, paired with the function or reader that will turn
 * the matching response into a result. Most JSON calls go through the CreateRequestMessage
 * overloads. These wrap a method name and optional params in a container serialized with
 * camel-cased names and with nulls dropped. Paged listings go through
 * JsonCollectionRequestBuilder, which turns a one-based page number into a start index. Login-like
 * requests attach a ClientSessionContext with a fresh WorkgroupSessionHolder, and their readers
 * run through AddAuthorization, which adds a session authorization to a LoginResult once the
 * holder carries an identifier. Login and site-switch readers may return another request/reader
 * pair as their result object instead of a LoginResult. The shared ServerInfo supplies the base
 * URI, site identifier and site prefix, and the SAML and Windows login readers write its
 * SitePrefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    /// <summary>
    /// Implements the visitor over request messages. Each Visit builds its HTTP request at once but
    /// only defers the reading. The returned closures capture this instance, so they see serverInfo
    /// as it is when the response is processed, not as it was when the request was built.
    /// </summary>
    public class VizPortalRequestFormatter : IRequestMessageVisitor<RequestMessageResponseReaderPair>
    {
        /// <summary>
        /// A root-relative path for sheet images. Because it starts with a slash, resolving it
        /// against BaseUri replaces any path the base URI has.
        /// </summary>
        const string SheetImageUrlFormat = "/vizql/sheetimage/{0}";
        const string UserImageUrlFormat = "/userimages/{0}";
        /// <summary>
        /// The page size for the site list, which is fetched in one request from start index 0 when
        /// login needs the user to pick a site.
        /// </summary>
        const int MaxSiteCount = 5000;
        /// <summary>
        /// The default page size for paged listings. A one-based page N starts at index (N - 1) *
        /// 100, so page 3 starts at 200.
        /// </summary>
        const int ItemsPerPage = 100;

        /// <summary>
        /// Shared connection settings. BaseUri and SiteIdentifier are read to build requests.
        /// SitePrefix is written by the SAML and Windows login readers and read by the page readers
        /// when they run.
        /// </summary>
        readonly ServerInfo serverInfo;
        /// <summary>
        /// This class never uses the factory itself; it only passes it to each image response
        /// reader it creates.
        /// </summary>
        readonly IImageFactory imageFactory;

        public VizPortalRequestFormatter(ServerInfo serverInfo, IImageFactory imageFactory)
        {
            // Both dependencies are required. A null argument fails here rather than at the first
            // request.
            if (serverInfo == null)
                throw new ArgumentNullException("serverInfo");
            if (imageFactory == null)
                throw new ArgumentNullException("imageFactory");

            this.serverInfo = serverInfo;
            this.imageFactory = imageFactory;
        }

        public RequestMessageResponseReaderPair Visit(PublicKeyRequestMessage message)
        {
            // generatePublicKey takes no params, so the body names only the method, as in
            // {"method":"generatePublicKey"}.
            var httpRequest = CreateRequestMessage("generatePublicKey");
            return new RequestMessageResponseReaderPair(httpRequest, VizPortalResponseReader.ReadPublicKeyResponse);
        }

        public RequestMessageResponseReaderPair Visit(LoginRequestMessage message)
        {
            var cipherString = RSAEncryptionKey.GetCipherString(message.EncryptedPassword);
            // The braces are doubled so that string.Format emits literal JSON braces. The cipher
            // string and the key identifier go between quotes as they are. JsonConvert.ToString
            // returns the user name already quoted and escaped, which is why {2} has no quotes
            // around it.
            var content = string.Format(
                "{{ \"method\": \"login\", \"params\": {{ \"encryptedPassword\": \"{0}\", \"keyId\": \"{1}\", \"username\": {2} }} }}",
                cipherString,
                message.KeyIdentifier,
                Newtonsoft.Json.JsonConvert.ToString(message.UserName)
            );
            var httpRequest = CreateRequestMessage("login", content);

            // Pre-configure the default session for this request.
            var clientSessionContext = ClientSessionContext.FromRequestMessage(httpRequest, isSiteRequest: true);
            // These settings go on the context attached to this request. The holder is the same
            // object that AddAuthorization inspects later, so whatever identifier the holder gets
            // during the exchange becomes the login authorization.
            clientSessionContext.RedirectIsCustomHost = true;
            var sessionHolder = new WorkgroupSessionHolder();
            clientSessionContext.WorkgroupSessionHolder = sessionHolder;

            // The reader is built in two layers: InterpretLoginResponse produces the result, then
            // AddAuthorization adds to it using the holder captured here.
            Func<System.Net.Http.HttpResponseMessage, Task<object>> processResponse =
                responseMessage => AddAuthorization(sessionHolder, responseMessage, InterpretLoginResponse);

            return new RequestMessageResponseReaderPair(httpRequest, processResponse);
        }

        /// <summary>
        /// Runs the inner reader first. It then returns WithAuthorization's result, built from the
        /// request URI and the identifier, only when the holder now has a workgroup session
        /// identifier and the result is a LoginResult. A missing identifier, or any other result
        /// such as a follow-up request pair, passes through unchanged.
        /// </summary>
        async Task<object> AddAuthorization(WorkgroupSessionHolder sessionHolder, System.Net.Http.HttpResponseMessage responseMessage, Func<System.Net.Http.HttpResponseMessage, Task<object>> processResponse)
        {
            var response = await processResponse(responseMessage);
            var workgroupSessionIdentifier = sessionHolder?.WorkgroupSessionIdentifier;
            if (workgroupSessionIdentifier == null)
            {
                return response;
            }

            var loginResult = response as LoginResult;
            if (loginResult != null)
            {
                // The authorization is tied to the URI of the request that produced this response,
                // not to serverInfo.BaseUri.
                var uri = (ServerUri)responseMessage.RequestMessage.RequestUri;
                return loginResult.WithAuthorization(new WorkgroupSessionAuthorization(uri, workgroupSessionIdentifier));
            }

            return response;
        }

        async Task<object> InterpretLoginResponse(System.Net.Http.HttpResponseMessage responseMessage)
        {
            // The cast expects ReadSessionInfoResponse to yield a SessionInfoResponse; a result of
            // any other type throws InvalidCastException here.
            var sessionInfo = (SessionInfoResponse)await VizPortalResponseReader.ReadSessionInfoResponse(responseMessage)
                                                                .ConfigureAwait(false);

            var user = sessionInfo.Result.User;
            var site = sessionInfo.Result.Site;
            // Compares the configured site identifier with the returned site's URL name, ignoring
            // case, so "Sales" matches "sales". A null site never matches, and neither does a null
            // identifier against a non-null URL name.
            var siteMatches = site != null && string.Equals(serverInfo.SiteIdentifier, site.UrlName, StringComparison.OrdinalIgnoreCase);
            // With a single site, or a site that matches, login finishes here. Otherwise the
            // result becomes a follow-up request pair.
            if (user.NumberOfSites == 1 || siteMatches)
            {
                // The user has access to a single site or we're being redirected to the correct site.
                var requestUri = responseMessage.RequestMessage.RequestUri;
                var uriBuilder = new UriBuilder(requestUri.Scheme, requestUri.Host, requestUri.Port);
                var siteUrl = uriBuilder.Uri.AbsoluteUri.TrimEnd('/');
                var loginResult = VizPortalResponseReader.UserLoginResultFromSessionInfo(sessionInfo, siteUrl);
                return loginResult;
            }

            // No site has been chosen yet, so the result is the request for the whole site list:
            // up to 5000 names, sorted by name ascending.
            if (serverInfo.SiteIdentifier == null)
            {
                // The user is not yet specifically trying to connect to a site on the server.
                return GetSiteNames();
            }

            // The user is trying to connect to a site on the server.
            return SwitchSite();
        }

        public RequestMessageResponseReaderPair Visit(SessionInfoRequestMessage message)
        {
            // getSessionInfo has no params. What it yields depends on the session the context
            // carries with it.
            var httpRequest = CreateRequestMessage("getSessionInfo");

            // Pre-configure the default session for this request.
            var clientSessionContext = ClientSessionContext.FromRequestMessage(httpRequest, isSiteRequest: true);
            clientSessionContext.RedirectIsCustomHost = true;
            // Unlike the password login, this request also sets NeedCookieUpdate alongside
            // RedirectIsCustomHost.
            clientSessionContext.NeedCookieUpdate = true;

            // A holder supplied by the caller is reused, so the caller can read the identifier
            // after the exchange. Without one, a fresh holder is used that only the context refers
            // to.
            var workgroupSessionHolder = message.SessionHolder ?? new WorkgroupSessionHolder();

            clientSessionContext.WorkgroupSessionHolder = workgroupSessionHolder;

            // Unlike the login paths, the session info is returned as read, with no
            // AddAuthorization step.
            return new RequestMessageResponseReaderPair(httpRequest, response => VizPortalResponseReader.ReadSessionInfoResponse(response));
        }

        /// <summary>
        /// Reads the SAML login reply as a LoginResult. When it carries a user, it copies that
        /// user's SitePrefix onto the shared serverInfo, where every page reader run afterwards
        /// picks it up.
        /// </summary>
        async Task<object> ReadUserInformationFromSamlLoginResponse(System.Net.Http.HttpResponseMessage responseMessage)
        {
            var loginResponse = (LoginResult)await WorkgroupServerResponseReader.ReadLoginResponse(responseMessage)
                                                                                 .ConfigureAwait(false);
            
            var user = loginResponse.User;
            if (user != null)
                serverInfo.SitePrefix = user.SitePrefix;
            
            return loginResponse;
        }

        /// <summary>
        /// Requests every site name from start index 0, with at most MaxSiteCount entries, no
        /// search or filters, sorted by name ascending. ReadLoginSiteListResponse then reads the
        /// reply.
        /// </summary>
        RequestMessageResponseReaderPair GetSiteNames()
        {
            return new RequestMessageResponseReaderPair(
                CreateJsonRequest("getSiteNamesAcrossAllPods", 0, MaxSiteCount,
                    new Query(
                        null,
                        null,
                        new[] { new SortField(FieldIdentifier.Name, SortDirection.Ascending) }
                    )
                ),
                VizPortalResponseReader.ReadLoginSiteListResponse);
        }

        /// <summary>
        /// Builds a switchSite request for serverInfo.SiteIdentifier with its own fresh holder. Its
        /// reader also goes through AddAuthorization, so a switch that yields a LoginResult and a
        /// session identifier returns it with authorization added.
        /// </summary>
        RequestMessageResponseReaderPair SwitchSite()
        {
            if (serverInfo.SiteIdentifier == null)
            {
                // Without a target site there is nothing to put in urlName, so this throws before
                // any request is built.
                throw new ClientException("Attempt to switch sites without specifying target site.", ClientErrorCode.MissingInputValue);
            }
            var content = string.Format(
                CultureInfo.InvariantCulture,
                "{{ \"method\": \"switchSite\", \"params\": {{ \"urlName\": \"{0}\" }} }}",
                serverInfo.SiteIdentifier);
            var httpRequest = CreateRequestMessage("switchSite", content);

            // Pre-configure the default session for this request.
            var clientSessionContext = ClientSessionContext.FromRequestMessage(httpRequest, isSiteRequest: true);
            var sessionHolder = new WorkgroupSessionHolder();

            clientSessionContext.WorkgroupSessionHolder = sessionHolder;
            return new RequestMessageResponseReaderPair(httpRequest, response => AddAuthorization(sessionHolder, response, VizPortalResponseReader.ReadSiteSwitchResponse));
        }

        /// <summary>
        /// With no site identifier, this calls SwitchSite, which throws the ClientException.
        /// Otherwise it first asks getSessionInfo which site the session is on, and only sends
        /// switchSite when that is not the requested site.
        /// </summary>
        public RequestMessageResponseReaderPair Visit(SwitchSiteMessage message)
        {
            if (serverInfo.SiteIdentifier == null)
            {
                return SwitchSite();
            }

            // This getSessionInfo request gets its own fresh holder, which is the one checked for
            // the authorization.
            var httpRequest = CreateRequestMessage("getSessionInfo");
            var clientSessionContext = ClientSessionContext.FromRequestMessage(httpRequest, isSiteRequest: true);
            var sessionHolder = new WorkgroupSessionHolder();

            clientSessionContext.WorkgroupSessionHolder = sessionHolder;
            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = async response =>
            {
                LoginResult loginResult = null;
                // The session info is parsed with the site-switch reader. A non-LoginResult value
                // would fail the cast, while null passes it, and a null result or user then
                // compares null against the identifier, which cannot match because the identifier
                // is non-null on this path.
                var p = await VizPortalResponseReader.ReadSiteSwitchResponse(response).ConfigureAwait(false);
                loginResult = (LoginResult)p;
                if (string.Equals(serverInfo.SiteIdentifier, loginResult?.User?.SiteNameSpace, StringComparison.OrdinalIgnoreCase))
                {
                    // The response body has already been read, so the inner reader handed to
                    // AddAuthorization just returns the parsed result instead of reading the body
                    // again.
                    return await AddAuthorization(sessionHolder, response, b => Task.FromResult<object>(loginResult)).ConfigureAwait(false);
                }
                // In this case, getSessionInfo switched the user to some site unrelated to what they requested - most likely because their previous session was left on that site and it doesn't know the user.
                // We need to do it all over again, now that we've established a workgroup session.
                return SwitchSite();
            };
            return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
        }

        public RequestMessageResponseReaderPair Visit(SamlLoginRequestMessage message)
        {
            // SAML login is a GET to the authentication URL carried by the message, not a JSON
            // call to the base URI.
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, message.AuthenticationUrl.AbsoluteUri);

            // Pre-configure the default session for this request.
            var clientSessionContext = ClientSessionContext.FromRequestMessage(httpRequest, isSiteRequest: true);
            clientSessionContext.NeedCookieUpdate = true;
            clientSessionContext.RedirectIsCustomHost = true;
            var sessionHolder = new WorkgroupSessionHolder();
            clientSessionContext.WorkgroupSessionHolder = sessionHolder;
            
            if (message.DiffersFromOriginalUrl)
                clientSessionContext.ReadCustomHostFromRequest = true;
            
            // The Accept header asks for XML, which matches the WorkgroupServerResponseReader used
            // to read the reply.
            SetAcceptApplicationXml(httpRequest);

            return new RequestMessageResponseReaderPair(httpRequest,
                response => AddAuthorization(sessionHolder, response, ReadUserInformationFromSamlLoginResponse)
            );
        }

        public RequestMessageResponseReaderPair Visit(WindowsIntegratedLoginRequestMessage message)
        {
            // Posts the login method with an empty password, key id and user name to the message's
            // authentication URL rather than to serverInfo.BaseUri. The reply is read as XML, as
            // on the SAML path.
            var httpRequest = VizPortalRequestFormatterHelper.CreateRequestMessage(message.AuthenticationUrl, "{ \"method\": \"login\", \"params\": { \"encryptedPassword\": \"\", \"keyId\": \"\", \"username\": \"\" } }");

            // Pre-configure the default session for this request.
            var clientSessionContext = ClientSessionContext.FromRequestMessage(httpRequest, isSiteRequest: true);
            clientSessionContext.RedirectIsCustomHost = true;
            var sessionHolder = new WorkgroupSessionHolder();
            clientSessionContext.WorkgroupSessionHolder = sessionHolder;

            SetAcceptApplicationXml(httpRequest);
            return new RequestMessageResponseReaderPair(httpRequest,
                response => AddAuthorization(sessionHolder, response, InterpretWindowsIntegratedLoginResponse)
            );
        }

        /// <summary>
        /// Works the same way as the SAML reader: it parses the reply, copies SitePrefix onto
        /// serverInfo when a user is present, and returns the LoginResult.
        /// </summary>
        async Task<object> InterpretWindowsIntegratedLoginResponse(System.Net.Http.HttpResponseMessage responseMessage)
        {
            var loginResponse = (LoginResult)await WorkgroupServerResponseReader.ReadLoginResponse(responseMessage)
                                                                                 .ConfigureAwait(false);
            
            var user = loginResponse.User;
            if (user != null)
                serverInfo.SitePrefix = user.SitePrefix;
            
            return loginResponse;
        }

        public RequestMessageResponseReaderPair Visit(LogoutRequestMessage message)
        {
            var httpRequest = CreateRequestMessage("logout");
            var clientSessionContext = ClientSessionContext.FromRequestMessage(httpRequest, isSiteRequest: true);
            // The context is flagged with NeedCookiePurge, and no holder is attached, since logout
            // yields only a status.
            clientSessionContext.NeedCookiePurge = true;
            return new RequestMessageResponseReaderPair(httpRequest, VizPortalResponseReader.ReadResponseStatus);
        }

        public RequestMessageResponseReaderPair Visit(WorkbooksRequestMessage message)
        {
            // Uses the page-number overload, which computes the start index itself and adds the
            // favorites or recents filter for the sheet item set.
            var httpRequest = CreateJsonRequest("getWorkbooks",
                                                message.PageNumber,
                                                message.SheetItemSet,
                                                message.Query);
            // SitePrefix is read when the response is processed, so a prefix stored by a login
            // that happens in between is used.
            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response => VizPortalResponseReader.ReadWorkbookPageResponse(
                message.PageNumber,
                VizPortalRequestFormatter.ItemsPerPage,
                serverInfo.SitePrefix,
                response
            );
            return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
        }

        public RequestMessageResponseReaderPair Visit(ViewsRequestMessage message)
        {
            // The item set is ignored when the query filters by parent workbook.
            var sheetItemSet = (SheetItemQueryHelper.HasParentWorkbookFilter(message.Query))
                ? (SheetItemSet?)null
                : message.SheetItemSet;

            // With a null set, AddSheetCollectionFilter is skipped, so a query filtered by parent
            // workbook is not narrowed to favorites or recents.
            var httpRequest = this.CreateJsonRequest(
                "getViews",
                message.PageNumber,
                sheetItemSet,
                message.Query);
            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response => VizPortalResponseReader.ReadSheetPageResponse(
                message.PageNumber,
                ItemsPerPage,
                serverInfo.SitePrefix,
                response);
            return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
        }

        public RequestMessageResponseReaderPair Visit(FieldValuesRequestMessage message)
        {
            // For example, page 2 gives start index 100.
            var startPageIndex = (message.PageNumber - 1) * ItemsPerPage;

            // Parent values come from listing the views or workbooks themselves. Every other field
            // goes to getFieldValues further down.
            if (message.FieldIdentifier == FieldIdentifier.Parent)
            {
                // ResourceType.View lists views; every other resource type lists workbooks.
                if (message.ResourceType == ResourceType.View)
                {
                    var httpRequest = CreateJsonFieldValuesFromCollectionRequest("getViews", startPageIndex, ItemsPerPage, message);

                    Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response =>
                        VizPortalResponseReader.ReadSheetPageResponseForFieldValues(
                            message.PageNumber,
                            ItemsPerPage,
                            serverInfo.SitePrefix,
                            response
                        );

                    return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
                }
                else
                {
                    var httpRequest = CreateJsonFieldValuesFromCollectionRequest("getWorkbooks", startPageIndex, ItemsPerPage, message);

                    Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response =>
                        VizPortalResponseReader.ReadWorkbookPageResponseForFieldValues(
                                message.PageNumber,
                                ItemsPerPage,
                                serverInfo.SitePrefix,
                                response);

                    return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
                }
            }

            // This path sends getFieldValues with the field, the resource type, the optional label
            // text and the count filter.
            var httpRequestLegacy = this.CreateJsonFieldValuesRequest(
                    startPageIndex,
                    ItemsPerPage,
                    message.FieldIdentifier,
                    message.SheetItemSet,
                    message.LabelMatchText,
                    message.ResourceType,
                    message.CountQuery);

            // This reader takes items per page before the page number, the reverse of the other
            // page readers here.
            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessorLegacy = response =>
                    VizPortalResponseReader.ReadGetFieldValuesResponse(
                        ItemsPerPage,
                        message.PageNumber,
                        response);

            return new RequestMessageResponseReaderPair(httpRequestLegacy, responseProcessorLegacy);
        }

        public RequestMessageResponseReaderPair Visit(UpdateFavoriteRequestMessage message)
        {
            // The same name is used both as the JSON method and as the request method, for example
            // addFavorite when marking an item as a favorite.
            var methodName = message.IsFavorite ? "addFavorite" : "removeFavorite";
            // The object id and type come from the sheet item, with the type being whatever
            // GetObjectType reports for it.
            var content = string.Format(
                CultureInfo.InvariantCulture,
                "{{ \"method\": \"{0}\", \"params\": {{ \"objectId\": \"{1}\", \"objectType\": \"{2}\"}} }}",
                methodName, message.SheetItem.Id, message.SheetItem.GetObjectType());
            var httpRequest = CreateRequestMessage(methodName, content);

            return new RequestMessageResponseReaderPair(httpRequest, VizPortalResponseReader.ReadResponseStatus);
        }

        public RequestMessageResponseReaderPair Visit(SheetImageRequestMessage message)
        {
            // For example, sheet id abc gives /vizql/sheetimage/abc. Being root-relative, this
            // path replaces any path on BaseUri when the two are combined.
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, VizPortalRequestFormatter.SheetImageUrlFormat, message.SheetIdentifier), UriKind.Relative);

            var uriBuilder = new UriBuilder(new Uri(serverInfo.BaseUri,relativeUri));
            // A literal .0 follows the scale factor, so 2 becomes pixelratio=2.0. maxAge is the
            // whole number of minutes, truncated, so 90 seconds becomes 1.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                ":pixelratio={0}.0&h={1}&w={2}&maxAge={3}",
                message.ScaleFactor,
                message.Height,
                message.Width,
                (int) message.MaxAge.TotalMinutes);
            uriBuilder.AppendQuery(query);

            var uri = uriBuilder.Uri;
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri);
            SetAcceptPngImage(httpRequest);

            // Sends the last known modification time as If-Modified-Since, so the server can
            // answer that the image has not changed.
            httpRequest.Headers.IfModifiedSince = message.LastModified;

            // This reader receives the message itself as well as the image factory, unlike the
            // other image readers.
            return new RequestMessageResponseReaderPair(httpRequest, new SheetImageResponseReader(message, imageFactory));
        }

        public RequestMessageResponseReaderPair Visit(EnrollDeviceRequestMessage message)
        {
            // The message object itself is serialized as params, with its public properties
            // camel-cased and null ones omitted.
            var httpRequest = CreateRequestMessage("enrollDevice", message);
            return new RequestMessageResponseReaderPair(httpRequest, VizPortalResponseReader.ReadEnrollDeviceResponse);
        }

        public RequestMessageResponseReaderPair Visit(ThumbnailImageRequestMessage message)
        {
            // If the thumbnail URL contains a data part, separate it into query data.
            var urlBuilder = new UriBuilder(serverInfo.BaseUri);
            // For example, a thumbnail URL of /thumb/views/1?x=2 is split at the first '?' into
            // the path /thumb/views/1 and the query x=2. A URL without '?' is appended to the path
            // whole. A null URL throws at IndexOf.
            var thumbnailUrl = message.SheetItem.ThumbnailUrl;
            var queryDataIndex = thumbnailUrl.IndexOf('?');
            if (queryDataIndex == -1)
            {
                urlBuilder.AppendToPath(thumbnailUrl);
            }
            else
            {
                urlBuilder.AppendToPath(thumbnailUrl.Substring(0, queryDataIndex));
                urlBuilder.AppendQuery(thumbnailUrl.Substring(queryDataIndex + 1));
            }
            
            var httpRequest = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, urlBuilder.Uri);
            SetAcceptPngImage(httpRequest);
            return new RequestMessageResponseReaderPair(httpRequest, new ThumbnailImageResponseReader(imageFactory));
        }

        public RequestMessageResponseReaderPair Visit(FavoriteIdentifierListRequestMessage message)
        {
            // Fetches up to 1000 favorites from index 0 with no query, and the reader returns them
            // as a single page.
            var httpRequest = CreateJsonRequest("getFavorites", startPageIndex: 0, maxItemsPerPage: 1000);
            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response =>
                VizPortalResponseReader.ReadFavoritesAsSinglePageResponse(
                    response);
            return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
        }

        public RequestMessageResponseReaderPair Visit(MarkAsRecentRequestMessage message)
        {
            var content = string.Format(
                CultureInfo.InvariantCulture,
                "{{ \"method\": \"markRecentlyViewed\", \"params\": {{ \"objectId\": \"{0}\", \"objectType\": \"{1}\"}} }}",
                message.SheetItem.Id, message.SheetItem.GetObjectType());
            var httpRequest = CreateRequestMessage("markRecentlyViewed", content);

            return new RequestMessageResponseReaderPair(httpRequest, VizPortalResponseReader.ReadResponseStatus);
        }

        public RequestMessageResponseReaderPair Visit(DetailedRecentsRequestMessage message)
        {
            var builder = new JsonCollectionRequestBuilder("getDetailedRecents");
            ApplyQueryToRequestBuilder(builder, message.Query);
            // message.Query must not be null here, even though ApplyQueryToRequestBuilder accepts
            // a null query.
            var itemTypeFilters = message.Query.Filters
                                         .OfType<SheetItemTypeFilterExpression>();
            // Each type filter maps to one entry: Workbook gives workbook and any other type gives
            // view, so duplicate filters give duplicate entries. With no type filter, both types
            // are requested.
            var filters = itemTypeFilters.Any()
                        ? itemTypeFilters.Select(filter => filter.ItemType == SheetItemType.Workbook
                                                        ? "workbook"
                                                        : "view")
                                         .ToArray()
                        : new[] { "workbook", "view" };
            builder.AddPropertyValue("objectTypes", filters);
            var request = builder.ToString();
            // The builder's JSON text becomes the request body as it is.
            var httpRequest = CreateRequestMessage("getDetailedRecents", request);
            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response =>
                VizPortalResponseReader.ReadUnifiedRecentsResponse(serverInfo.SitePrefix, response);
            return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
        }

        public RequestMessageResponseReaderPair Visit(CommentsRequestMessage message)
        {
            var builder = new JsonCollectionRequestBuilder("newGetComments");
            // Page 1 starts at 0 and page 2 at 100. The sheet item id below must convert to a
            // 32-bit integer, or Convert.ToInt32 throws.
            var startPageIndex = (message.PageNumber - 1) * VizPortalRequestFormatter.ItemsPerPage;

            // Limit the number of comments in each request
            builder.SetPage(startPageIndex, ItemsPerPage);

            // Get the id of the commented item
            builder.AddPropertyValue("commentableId", Convert.ToInt32(message.SheetItem.Id));

            // Get the object type
            builder.AddPropertyValue("commentableType", message.SheetItem.GetObjectType());

            // An optional filter clause
            if (message.FilterClause != null)
                builder.AddFilter(
                    message.FilterClause.Field.ToJsonString(),
                    message.FilterClause.Value,
                    message.FilterClause.Operator
                );

            var httpRequest = CreateRequestMessage("newGetComments", builder.ToString());

            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response => VizPortalResponseReader.ReadCommentPageResponse(
                message.PageNumber,
                VizPortalRequestFormatter.ItemsPerPage,
                response);
            return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
        }


        public RequestMessageResponseReaderPair Visit(CreateCommentRequestMessage message)
        {
            // The create-comment message itself becomes the params object.
            var httpRequest = CreateRequestMessage("newCreateComment", message);

            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response =>
                VizPortalResponseReader.ReadCreateCommentResponse(
                    response);

            return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
        }

        public RequestMessageResponseReaderPair Visit(DeleteCommentRequestMessage message)
        {
            var httpRequest = CreateRequestMessage("newDeleteComment", message);
            return new RequestMessageResponseReaderPair(httpRequest, VizPortalResponseReader.ReadResponseStatus);
        }

        public RequestMessageResponseReaderPair Visit(UserImageRequestMessage message)
        {
            // Uses the user's own image URL as given, without serverInfo.BaseUri.
            var uriBuilder = new UriBuilder(message.User.UserImageUrl);
            return new RequestMessageResponseReaderPair(
                new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri),
                new UserImageResponseReader(imageFactory));
        }

        public RequestMessageResponseReaderPair Visit(UsersRequestMessage message)
        {
            var startPageIndex = (message.PageNumber - 1) * ItemsPerPage;
            return new RequestMessageResponseReaderPair(
                CreateJsonRequest("getUsers", startPageIndex, VizPortalRequestFormatter.ItemsPerPage, message.Query),
                response => VizPortalResponseReader.ReadUserPageResponse(
                    message.PageNumber,
                    VizPortalRequestFormatter.ItemsPerPage,
                    serverInfo.SitePrefix,
                    response));
        }

        public RequestMessageResponseReaderPair Visit(ProjectsRequestMessage message)
        {
            const int itemsPerPage = 10000;
            // Projects use a much larger page of 10000, so page 2 starts at 10000.
            var startPageIndex = (message.PageNumber - 1) * itemsPerPage;
            return new RequestMessageResponseReaderPair(
                CreateJsonRequest("getProjects", startPageIndex, itemsPerPage, message.Query),
                response => VizPortalResponseReader.ReadProjectPageResponse(
                    message.PageNumber,
                    itemsPerPage,
                    serverInfo.SitePrefix,
                    response));
        }

        public RequestMessageResponseReaderPair Visit(VizSnapshotRequestMessage message)
        {
            var urlBuilder = new UriBuilder(serverInfo.BaseUri);
            // ImageType.Image picks the full image path; any other value picks the thumbnail path.
            if (message.ImageType == ImageType.Image)
                urlBuilder.AppendToPath(message.VizSnapshot.ImageUrl);
            else
                urlBuilder.AppendToPath(message.VizSnapshot.ThumbnailUrl);

            var httpRequest = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, urlBuilder.Uri);
            SetAcceptPngImage(httpRequest);
            return new RequestMessageResponseReaderPair(httpRequest, new VizSnapshotResponseReader(imageFactory));
        }

        // SiteSamlLoginInfoRequestMessage
        public RequestMessageResponseReaderPair Visit(SiteSamlLoginInfoRequestMessage message)
        {
            // As in the login body, the user name is quoted and escaped by JsonConvert.ToString.
            // encryptedPassword and keyId carry the text null in quotes. The method name comes
            // from the message and is used both in the body and for the request.
            var content = string.Format(
                CultureInfo.InvariantCulture,
                "{{ \"method\": \"{0}\", \"params\": {{ \"encryptedPassword\": \"null\", \"keyId\": \"null\", \"username\": {1}}} }}",
                message.MethodName,
                Newtonsoft.Json.JsonConvert.ToString(message.Username));
            var httpRequest = this.CreateRequestMessage(message.MethodName, content);

            return new RequestMessageResponseReaderPair(httpRequest, VizPortalResponseReader.ReadSiteSamlLoginInfoResponseMessage);
        }

        // ServerSettingsRequestMessage
        public RequestMessageResponseReaderPair Visit(ServerSettingsRequestMessage message)
        {
            // The method name comes from the message, and the body has no params.
            var httpRequest = this.CreateRequestMessage(message.MethodName);

            return new RequestMessageResponseReaderPair(httpRequest, VizPortalResponseReader.ReadServerSettingsResponseMessage);
        }

        // ViewByPathRequestMessage
        public RequestMessageResponseReaderPair Visit(ViewByPathRequestMessage message)
        {
            // The message itself becomes the params object of getViewByPath.
            var httpRequest = this.CreateRequestMessage("getViewByPath", message);

            Func<System.Net.Http.HttpResponseMessage, Task<object>> responseProcessor = response => VizPortalResponseReader.ReadViewByPathResponse(response);

            return new RequestMessageResponseReaderPair(httpRequest, responseProcessor);
        }

        /// <summary>
        /// Both Accept helpers hand the request to the shared helper with a fixed media type.
        /// </summary>
        static void SetAcceptApplicationXml(HttpRequestMessage request)
        {
            VizPortalRequestFormatterHelper.SetAcceptHeader(request, "application/xml");
        }

        static void SetAcceptPngImage(System.Net.Http.HttpRequestMessage request)
        {
            VizPortalRequestFormatterHelper.SetAcceptHeader(request, "image/png");
        }

        /// <summary>
        /// Every JSON call made by this class ends here: the base URI, the method name and the body
        /// text go to VizPortalRequestFormatterHelper.
        /// </summary>
        HttpRequestMessage CreateRequestMessage(string methodName, string jsonContent)
        {
            return VizPortalRequestFormatterHelper.CreateRequestMessage(serverInfo.BaseUri, methodName, jsonContent);
        }

        /// <summary>
        /// Serializes the container and passes the resulting text to the string overload.
        /// </summary>
        private HttpRequestMessage CreateRequestMessage(string methodName, JsonRequestContainer requestContainer)
        {
            var json = SerializeToJson(requestContainer);
            return this.CreateRequestMessage(methodName, json);
        }

        /// <summary>
        /// Wraps any request message as params, so enrollDevice, for example, sends the message's
        /// own properties.
        /// </summary>
        private HttpRequestMessage CreateRequestMessage(string methodName, IRequestMessage message)
        {
            var requestContainer = new JsonRequestContainer
            {
                Method = methodName,
                Params = message   
            };
            return this.CreateRequestMessage(methodName, requestContainer);
        }

        /// <summary>
        /// Params stays null and nulls are ignored, so for logout the body is just
        /// {"method":"logout"}.
        /// </summary>
        private HttpRequestMessage CreateRequestMessage(string methodName)
        {
            var requestContainer = new JsonRequestContainer
            {
                Method = methodName
            };
            return this.CreateRequestMessage(methodName, requestContainer);
        }

        /// <summary>
        /// Builds the getFieldValues body from the page and the optional label match text, then the
        /// count filter, which is set even when countQuery is null.
        /// </summary>
        HttpRequestMessage CreateJsonFieldValuesRequest(
            int startPageIndex, int maxItemsPerPage,
            FieldIdentifier field,
            SheetItemSet sheetItemSet,
            string labelMatchText,
            ResourceType resourceType,
            Query countQuery = null)
        {
            var builder = new JsonFieldValuesRequestBuilder(field, resourceType);
            builder.SetPage(startPageIndex, maxItemsPerPage);
            if (labelMatchText != null)
                builder.SetLabelMatchText(labelMatchText);
            builder.SetCountFilter(countQuery, sheetItemSet);

            var request = builder.ToString();
            var httpRequest = this.CreateRequestMessage("getFieldValues", request);
            return httpRequest;
        }

        /// <summary>
        /// Builds a getViews or getWorkbooks request for parent field values. It adds paging and
        /// the favorites or recents filter, then, when a count query exists, that query's search,
        /// its filters through the count-filter visitor tied to the field, and its sort order.
        /// </summary>
        HttpRequestMessage CreateJsonFieldValuesFromCollectionRequest(
            string methodName,
            int startPageIndex, 
            int maxItemsPerPage, 
            FieldValuesRequestMessage message)
        {
            var builder = new JsonCollectionRequestBuilder(methodName);

            builder.SetPage(startPageIndex, maxItemsPerPage);
            AddSheetCollectionFilter(builder, message.SheetItemSet);

            var countQuery = message.CountQuery;
            if (countQuery != null)
            {
                VizPortalRequestFormatter.SetSearchFilter(builder, countQuery.Search);
                countQuery.Accept(new JsonRequestEntityResourceCountFilterVisitor(builder, message.FieldIdentifier));
                VizPortalRequestFormatter.SetSortFields(builder, countQuery.SortFields);
            }

            var request = builder.ToString();
            var httpRequest = this.CreateRequestMessage(methodName, request);
            return httpRequest;
        }

        /// <summary>
        /// This overload takes a ready start index, for callers that compute it themselves or start
        /// at 0.
        /// </summary>
        HttpRequestMessage CreateJsonRequest(string methodName, int startPageIndex, int maxItemsPerPage, Query query = null)
        {
            var builder = new JsonCollectionRequestBuilder(methodName);

            builder.SetPage(startPageIndex, maxItemsPerPage);

            ApplyQueryToRequestBuilder(builder, query);

            var request = builder.ToString();
            var httpRequest = this.CreateRequestMessage(methodName, request);
            return httpRequest;
        }

        /// <summary>
        /// This overload takes a one-based page number with the fixed ItemsPerPage. The collection
        /// filter is added before the query's own search, filters and sorting.
        /// </summary>
        HttpRequestMessage CreateJsonRequest(string methodName,
                                             int pageNumber,
                                             SheetItemSet? sheetItemSet,
                                             Query query)
        {
            var builder = new JsonCollectionRequestBuilder(methodName);
            var startPageIndex = (pageNumber - 1) * VizPortalRequestFormatter.ItemsPerPage;
            builder.SetPage(startPageIndex, VizPortalRequestFormatter.ItemsPerPage);

            if (sheetItemSet != null)
            {
                AddSheetCollectionFilter(builder, sheetItemSet.Value);
            }

            ApplyQueryToRequestBuilder(builder, query);

            var request = builder.ToString();
            var httpRequest = this.CreateRequestMessage(methodName, request);
            return httpRequest;
        }

        /// <summary>
        /// Applies the search first, then the filters through JsonRequestEntityFilterVisitor, then
        /// the sort order. A null query adds nothing.
        /// </summary>
        static void ApplyQueryToRequestBuilder(JsonCollectionRequestBuilder builder, Query query)
        {
            if (query == null)
                return;

            SetSearchFilter(builder, query.Search);
            IFilterExpressionVisitor visitor = new JsonRequestEntityFilterVisitor(builder);
            query.Accept(visitor);
            SetSortFields(builder, query.SortFields);
        }

        /// <summary>
        /// Only Favorites adds isFavorite = true, and only Recents adds isRecent = true; any other
        /// set adds no filter.
        /// </summary>
        static void AddSheetCollectionFilter(IJsonFilterExpressionBuilder builder, SheetItemSet sheetItemSet)
        {
            var filterFavorites = sheetItemSet == SheetItemSet.Favorites;
            var filterRecent = sheetItemSet == SheetItemSet.Recents;
            if (filterFavorites)
                builder.AddFilter("isFavorite", true, Operator.Equal);
            if (filterRecent)
                builder.AddFilter("isRecent", true, Operator.Equal);
        }

        /// <summary>
        /// sortFields must not be null, since it is enumerated directly. Each field becomes an
        /// order clause, so Name descending gives ascending = false. A field whose ToJsonString is
        /// null is skipped.
        /// </summary>
        static void SetSortFields(JsonCollectionRequestBuilder builder, IReadOnlyList<SortField> sortFields)
        {
            foreach (var sortDirective in sortFields)
            {
                string order = (sortDirective.Direction == SortDirection.Ascending) ? "asc" : "desc";
                // Just ignore any sort fields that gets past the UI but aren't really supported
                string sortOn = sortDirective.Field.ToJsonString();
                if (sortOn == null)
                    continue;

                builder.AddOrderClause(sortOn, order == "asc");
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only text such as "  " sets no search.
        /// </summary>
        static void SetSearchFilter(JsonCollectionRequestBuilder builder, string search)
        {
            if (!string.IsNullOrWhiteSpace(search))
                builder.SetSearch(search);
        }

        /// <summary>
        /// CamelCasePropertyNamesContractResolver turns Method and Params into method and params,
        /// and NullValueHandling.Ignore leaves out null members.
        /// </summary>
        static string SerializeToJson(JsonRequestContainer requestContainer)
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(requestContainer,
                                                                   new Newtonsoft.Json.JsonSerializerSettings
                                                                   {
                                                                       ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                                                                       NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                                                                   });
            return json;
                                         
        }
    }
}
