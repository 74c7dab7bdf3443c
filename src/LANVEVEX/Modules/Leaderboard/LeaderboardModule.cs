/*
 * Wraps the leaderboard server functions behind typed async methods. Each method checks its
 * arguments with ThrowIf, looks up a named HTTPS callable on the core's ReadyMasterFunction,
 * builds a string-keyed parameter dictionary that starts with the app id from
 * LANVEVEXCoreBuilder.I, awaits CallAsync with a response type, and usually returns a single field
 * from that response. The list queries share a paging shape of limit, startAfter and
 * ignoreTimestamp, while the reset queries add optional keys only when a value differs from its
 * default. The nested Admin class performs create, update and delete the same way. The
 * serializable classes below describe request and response bodies, and their ToString overrides
 * build multi-line text for logs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LANVEVEX.Attributes;
using LANVEVEX.Extensions;
using LANVEVEX.Game.Scripts;
using LANVEVEX.ImplDependencies.Core.Functions;
using LANVEVEX.Model;
using LANVEVEX.Modules.UserProfile;
using LANVEVEX.Utility;

namespace LANVEVEX.Modules.Leaderboard
{
    /// <summary>
    /// Player-facing leaderboard calls. Every request sends the app id under "appId" and names a
    /// server function with the "leaderboardV2-" prefix; each call depends on ReadyMasterFunction
    /// from the core passed in through SetLANVEVEXCore.
    /// </summary>
    public class LeaderboardModule : BaseModule<LeaderboardModule>, IRGNModule
    {
        /// <summary>
        /// Fetches one leaderboard by id. A null or empty id throws before any request is built,
        /// and the whole response body is deserialized into LeaderboardData and returned without
        /// unwrapping.
        /// </summary>
        public async Task<LeaderboardData> GetLeaderboardByIdAsync(string id,
            CancellationToken cancellationToken = default)
        {
            ThrowIf.String.IsNullOrEmpty(id, nameof(id));

            // The callable is looked up on every call rather than cached, so each request uses
            // whatever ReadyMasterFunction the core holds at that moment.
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getById");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "id", id }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>, LeaderboardData>(parameters, cancellationToken);
            return result;
        }

        /// <summary>
        /// Same shape as GetLeaderboardByIdAsync, but the lookup key is the request name and a
        /// different server function is called.
        /// </summary>
        public async Task<LeaderboardData> GetLeaderboardByRequestNameAsync(string requestName,
            CancellationToken cancellationToken = default)
        {
            ThrowIf.String.IsNullOrEmpty(requestName, nameof(requestName));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getByRequestName");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "requestName", requestName }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>, LeaderboardData>(parameters, cancellationToken);
            return result;
        }

        /// <summary>
        /// Fetches several leaderboards by request name. Unlike the app-id, tag and id queries,
        /// this one does not check limit for zero and does not pass the dictionary through
        /// RemoveNullValues, so a limit of 0 is sent as it is.
        /// </summary>
        public async Task<List<LeaderboardData>> GetLeaderboardByRequestNamesAsync(List<string> requestNames,
            int limit, long startAfter = 0, bool ignoreTimestamp = false,
            CancellationToken cancellationToken = default)
        {
            ThrowIf.Collection.IsNullOrEmpty(requestNames, nameof(requestNames));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getByRequestNames");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "requestNames", requestNames },
                { "limit", limit },
                { "startAfter", startAfter },
                { "ignoreTimestamp", ignoreTimestamp },
            };

            // The server replies with a wrapper object, and only its leaderboards list reaches the
            // caller.
            var result =
                await function.CallAsync<Dictionary<string, object>, GetLeaderboardsResponse>(
                    parameters, cancellationToken);
            return result.leaderboards;
        }

        /// <summary>
        /// Fetches leaderboards for the given app ids. A limit of zero is rejected here, and any
        /// other value, negative included, is sent unchanged.
        /// </summary>
        public async Task<List<LeaderboardData>> GetLeaderboardByAppIdsAsync(List<string> appIds, int limit,
            long startAfter = 0, bool ignoreTimestamp = false,
            CancellationToken cancellationToken = default)
        {
            ThrowIf.Collection.IsNullOrEmpty(appIds, nameof(appIds));
            ThrowIf.Value.IsZero(limit, nameof(limit));

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "appIds", appIds },
                { "limit", limit },
                { "startAfter", startAfter },
                { "ignoreTimestamp", ignoreTimestamp },
            }.RemoveNullValues();

            // Here the callable is fetched after the parameters are built. Neither step depends on
            // the other, so the order has no effect.
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getByAppIds");
            var result =
                await function.CallAsync<Dictionary<string, object>, GetLeaderboardsResponse>(
                    parameters, cancellationToken);
            return result.leaderboards;
        }

        /// <summary>
        /// Tag-based counterpart of GetLeaderboardByAppIdsAsync, with the same checks and paging
        /// keys, sending the list under "tags".
        /// </summary>
        public async Task<List<LeaderboardData>> GetLeaderboardByTagsAsync(List<string> tags, int limit,
            long startAfter = 0, bool ignoreTimestamp = false,
            CancellationToken cancellationToken = default)
        {
            ThrowIf.Collection.IsNullOrEmpty(tags, nameof(tags));
            ThrowIf.Value.IsZero(limit, nameof(limit));

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "tags", tags },
                { "limit", limit },
                { "startAfter", startAfter },
                { "ignoreTimestamp", ignoreTimestamp },
            }.RemoveNullValues();

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getByTags");
            var result =
                await function.CallAsync<Dictionary<string, object>, GetLeaderboardsResponse>(
                    parameters, cancellationToken);
            return result.leaderboards;
        }

        /// <summary>
        /// Id-based counterpart of GetLeaderboardByAppIdsAsync. The list goes under "ids", unlike
        /// GetLeaderboardByIdAsync, which sends a single "id".
        /// </summary>
        public async Task<List<LeaderboardData>> GetLeaderboardByIdsAsync(List<string> ids, int limit,
            long startAfter = 0, bool ignoreTimestamp = false,
            CancellationToken cancellationToken = default)
        {
            ThrowIf.Collection.IsNullOrEmpty(ids, nameof(ids));
            ThrowIf.Value.IsZero(limit, nameof(limit));

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "ids", ids },
                { "limit", limit },
                { "startAfter", startAfter },
                { "ignoreTimestamp", ignoreTimestamp },
            }.RemoveNullValues();

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getByIds");
            var result =
                await function.CallAsync<Dictionary<string, object>, GetLeaderboardsResponse>(
                    parameters, cancellationToken);
            return result.leaderboards;
        }

        /// <returns>List of leaderboard</returns>
        [GeneratorCustomImpl]
        public async Task<List<LeaderboardData>> GetLeaderboardForCurrentAppAsync(int limit, long startAfter = 0,
            bool ignoreTimestamp = false, CancellationToken cancellationToken = default)
        {
            // This reads AppIDForRequests from the core instance, while every request body reads
            // it from LANVEVEXCoreBuilder.I; changing one source does not change the other.
            var appIds = new List<string> { _lanvevexCore.AppIDForRequests };

            // Delegates to GetLeaderboardByAppIdsAsync with a one-element list, so the non-empty
            // check passes and a limit of 0 still throws there.
            return await GetLeaderboardByAppIdsAsync(appIds, limit, startAfter, ignoreTimestamp,
                cancellationToken);
        }

        /// <summary>
        /// Sends only the app id and the timestamp flag, and returns the ids list from the wrapper
        /// response. No argument needs checking.
        /// </summary>
        public async Task<List<string>> GetLeaderboardIdsAsync(bool ignoreTimestamp = false,
            CancellationToken cancellationToken = default)
        {
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getIds");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "ignoreTimestamp", ignoreTimestamp }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>,
                    GetLeaderboardIdsResponseData>(parameters, cancellationToken);
            return result.ids;
        }

        /// <summary>
        /// No check is made on leaderboardId here, so a null or empty id is passed to the server.
        /// The full response comes back, giving both the isAvailable flag and the reason string.
        /// </summary>
        public async Task<IsLeaderboardAvailableResponseData> IsLeaderboardAvailableAsync(string leaderboardId,
            CancellationToken cancellationToken = default)
        {
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-isAvailable");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>,
                    IsLeaderboardAvailableResponseData>(parameters, cancellationToken);
            return result;
        }

        /// <summary>
        /// Returns the whole response, so the caller gets the flag together with the server's
        /// currentTime and the start times from one call. As with the availability check,
        /// leaderboardId is not validated.
        /// </summary>
        public async Task<IsInPromoPeriodResponseData> IsInPromoPeriodAsync(string leaderboardId,
            CancellationToken cancellationToken = default)
        {
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-isInPromoPeriod");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>, IsInPromoPeriodResponseData>(parameters,
                    cancellationToken);
            return result;
        }

        /// <summary>
        /// Grace-period counterpart of IsInPromoPeriodAsync. Its response carries the leaderboard
        /// end time, the grace-period end time and the server's current time next to the flag.
        /// </summary>
        public async Task<IsInGracePeriodResponseData> IsInGracePeriodAsync(string leaderboardId,
            CancellationToken cancellationToken = default)
        {
            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-isInGracePeriod");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>, IsInGracePeriodResponseData>(
                    parameters, cancellationToken);
            return result;
        }

        /// <param name="score">Value of new score</param>
        /// <returns>New place of user in leaderboard.</returns>
        public async Task<int> SetScoreAsync(string leaderboardId,
            int score,
            string extraData = "",
            CancellationToken cancellationToken = default)
        {
            // Sends a score to "leaderboardV2-setScore" and returns the place from the reply.
            // Because extraData defaults to an empty string rather than null, the "extraData" key
            // always carries a string.
            ThrowIf.String.IsNullOrEmpty(leaderboardId, nameof(leaderboardId));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-setScore");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId },
                { "score", score },
                { "extraData", extraData }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>, SetScoreResponseData>(parameters,
                    cancellationToken);
            return result.place;
        }

        /// <summary>
        /// Has the same body and checks as SetScoreAsync; only the server function name differs.
        /// The reply is read with the same SetScoreResponseData shape, and only the place is
        /// returned.
        /// </summary>
        public async Task<int> AddScoreAsync(string leaderboardId, int score, string extraData = "",
            CancellationToken cancellationToken = default)
        {
            ThrowIf.String.IsNullOrEmpty(leaderboardId, nameof(leaderboardId));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-addScore");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId },
                { "score", score },
                { "extraData", extraData }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>, SetScoreResponseData>(parameters,
                    cancellationToken);
            return result.place;
        }

        /// <summary>
        /// The body names no user, so which user's entry comes back is decided on the server side
        /// of the call.
        /// </summary>
        public async Task<LeaderboardEntry> GetUserEntryAsync(string leaderboardId,
            CancellationToken cancellationToken = default)
        {
            ThrowIf.String.IsNullOrEmpty(leaderboardId, nameof(leaderboardId));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getUserEntry");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>, LeaderboardEntry>(parameters,
                    cancellationToken);
            return result;
        }

        /// <param name="leaderboardId">Id of leaderboard</param>
        /// <param name="quantityTop">Quantity of leaderboard entries top.</param>
        /// <param name="includeUser">Include user to response of API?</param>
        /// <param name="quantityAroundUser">Quantity of leaderboard around user</param>
        /// <returns>It returns list of leaderboard entries.</returns>
        public async Task<List<LeaderboardEntry>> GetEntriesAsync(string leaderboardId,
            int quantityTop, bool includeUser, int quantityAroundUser,
            CancellationToken cancellationToken = default)
        {
            // The quantities are sent as given, with no range check. For example, quantityTop 10,
            // includeUser true and quantityAroundUser 2 produce a body holding exactly those three
            // values next to the app id and leaderboard id.
            ThrowIf.String.IsNullOrEmpty(leaderboardId, nameof(leaderboardId));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getEntries");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId },
                { "includeUser", includeUser },
                { "quantityAroundUser", quantityAroundUser },
                { "quantityTop", quantityTop }
            };
            var result =
                await function.CallAsync<Dictionary<string, object>,
                    GetLeaderboardEntriesResponseData>(
                    parameters, cancellationToken);

            // Only the entries list from the wrapper response is returned.
            return result.entries;
        }

        /// <summary>
        /// Default arguments act as "leave out" markers. GetResetsAsync("lb", false) sends only
        /// appId, leaderboardId and withEntries, while GetResetsAsync("lb", true, limit: 5,
        /// orderDirection: "desc") adds "limit": 5 and "orderDirection": "desc".
        /// </summary>
        public async Task<List<LeaderboardReset>> GetResetsAsync(string leaderboardId, bool withEntries,
            long startAfter = -1, int limit = -1, string orderBy = "resetAt", string orderDirection = "asc",
            CancellationToken cancellationToken = default)
        {
            ThrowIf.String.IsNullOrEmpty(leaderboardId, nameof(leaderboardId));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getResets");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId },
                { "withEntries", withEntries }
            };

            // Only positive values are added, so 0 and every negative value are treated alike as
            // unset, and an explicit startAfter of 0 can never be sent.
            if (startAfter > 0)
            {
                parameters["startAfter"] = startAfter;
            }

            if (limit > 0)
            {
                parameters["limit"] = limit;
            }

            // The string comparison is ordinal and case-sensitive, so "ResetAt" differs from the
            // default and would be sent as an orderBy value.
            if (orderBy != "resetAt")
            {
                parameters["orderBy"] = orderBy;
            }

            if (orderDirection != "asc")
            {
                parameters["orderDirection"] = orderDirection;
            }

            var result =
                await function.CallAsync<Dictionary<string, object>,
                    GetLeaderboardResetsResponseData>(
                    parameters, cancellationToken);

            return result.resets;
        }

        /// <summary>
        /// Fetches one reset. Its defaults are 0 rather than -1, but the same greater-than-zero
        /// tests make both mean "omit". There is no orderBy option here, only orderDirection.
        /// </summary>
        public async Task<LeaderboardReset> GetResetAsync(string leaderboardId, string resetId,
            long startAfter = 0, int limit = 0, string orderDirection = "asc",
            CancellationToken cancellationToken = default)
        {
            ThrowIf.String.IsNullOrEmpty(leaderboardId, nameof(leaderboardId));
            // Both ids are required, and either one being null or empty throws before the request
            // is built.
            ThrowIf.String.IsNullOrEmpty(resetId, nameof(resetId));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-getReset");

            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "leaderboardId", leaderboardId },
                { "resetId", resetId }
            };

            if (startAfter > 0)
            {
                parameters["startAfter"] = startAfter;
            }

            if (limit > 0)
            {
                parameters["limit"] = limit;
            }

            if (orderDirection != "asc")
            {
                parameters["orderDirection"] = orderDirection;
            }

            var result =
                await function.CallAsync<Dictionary<string, object>,
                    GetLeaderboardResetResponseData>(
                    parameters, cancellationToken);

            // Only the reset object inside the wrapper response is returned.
            return result.reset;
        }

        /// <summary>
        /// Sends the leaderboard id under "id", the same key GetLeaderboardByIdAsync and the admin
        /// delete use, rather than "leaderboardId".
        /// </summary>
        public async Task ResetLeaderboardAsync(string leaderboardId, CancellationToken cancellationToken = default)
        {
            ThrowIf.String.IsNullOrEmpty(leaderboardId, nameof(leaderboardId));

            var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-resetLeaderboard");
            var parameters = new Dictionary<string, object>
            {
                { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                { "id", leaderboardId }
            };

            // The response is typed as object and discarded. Awaiting it still lets an exception
            // from the call reach this method's caller.
            await function.CallAsync<Dictionary<string, object>, object>(parameters, cancellationToken);
        }

        /// <summary>
        /// As an explicit interface implementation, this is reachable only through an IRGNModule
        /// reference, and it forwards to SetLANVEVEXCore, which stores the core the other methods
        /// read.
        /// </summary>
        void IRGNModule.SetLANVEVEXCore(IRGNRolesCore lanvevexCore) => SetLANVEVEXCore(lanvevexCore);

        /// <summary>
        /// Administrative create, update and delete calls. The class is a BaseModule of its own
        /// type and its own IRGNModule, and it receives its core through its own SetLANVEVEXCore
        /// forwarding.
        /// </summary>
        internal sealed class Admin : BaseModule<Admin>, IRGNModule
        {
            [GeneratorCustomImpl]
            public async Task<LeaderboardData> AddLeaderboardAsync(LeaderboardData leaderboardData,
                CancellationToken cancellationToken = default)
            {
                // The LeaderboardData object goes into the body under "data" as it is, and turning
                // it into the request is left to CallAsync.
                ThrowIf.Argument.IsNull(leaderboardData, nameof(leaderboardData));
                var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-add");

                var parameters = new Dictionary<string, object>
                {
                    { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                    { "data", leaderboardData }
                };

                // The reply is read as a dictionary whose "result" entry holds an
                // AddLeaderboardResponseData.
                var result =
                    await function.CallAsync<Dictionary<string, object>, Dictionary<string, AddLeaderboardResponseData>
                    >(parameters, cancellationToken);
                // Returns the leaderboard object from the reply, not its leaderboardId field. If
                // the "result" key is absent, the Dictionary indexer throws KeyNotFoundException.
                return result["result"].leaderboard;
            }

            public async Task<string> UpdateLeaderboardAsync(LeaderboardData leaderboardData,
                CancellationToken cancellationToken = default)
            {
                ThrowIf.Argument.IsNull(leaderboardData, nameof(leaderboardData));

                var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-update");

                var parameters = new Dictionary<string, object>
                {
                    { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                    { "data", leaderboardData }
                };

                // The reply is read as two nested string-keyed dictionaries, and only the value at
                // "result", then "leaderboardId", is used.
                var result =
                    await function
                        .CallAsync<Dictionary<string, object>,
                            Dictionary<string, Dictionary<string, string>>>(
                            parameters, cancellationToken);
                // A missing outer or inner key throws KeyNotFoundException from the Dictionary
                // indexer.
                return result["result"]["leaderboardId"];
            }

            /// <summary>
            /// This method is not async and returns the CallAsync task directly. A null or empty id
            /// therefore throws synchronously at the call site, whereas the async methods above
            /// place such exceptions inside the task they return.
            /// </summary>
            public Task DeleteLeaderboardAsync(string leaderboardId,
                CancellationToken cancellationToken = default)
            {
                ThrowIf.String.IsNullOrEmpty(leaderboardId, nameof(leaderboardId));

                var function = _lanvevexCore.ReadyMasterFunction.GetHttpsRequest("leaderboardV2-delete");
                var parameters = new Dictionary<string, object>
                {
                    { "appId", LANVEVEXCoreBuilder.I.AppIDForRequests },
                    { "id", leaderboardId }
                };

                return function.CallAsync<Dictionary<string, object>, object>(parameters, cancellationToken);
            }

            /// <summary>
            /// Forwards to SetLANVEVEXCore in the same way the outer module does.
            /// </summary>
            void IRGNModule.SetLANVEVEXCore(IRGNRolesCore lanvevexCore) => SetLANVEVEXCore(lanvevexCore);
        }
    }

    /// <summary>
    /// Serves as the response body for the leaderboard queries and as the "data" payload sent by
    /// the admin add and update calls. Its public fields are matched by name to the server's keys.
    /// </summary>
    [Serializable]
    public class LeaderboardData
    {
        public string id;
        public List<string> appIds;
        public string requestName;
        public List<string> tags;
        public string name;
        public string description;
        public string setBy;
        public bool invertSortOrder;
        public int decimalOffset;
        public string type;
        public LeaderboardReward[] rewardsAtReset;
        public string rewardsDrawType;
        public long createdAt, updatedAt;
        public string createdBy, updatedBy;
        public TimeInfo time;
        public RequirementData requiredToJoin;
        public bool autoClaim;
        public List<ParticipationFee> participationFees;
        public List<string> participationRewards;
        public int totalEntriesNumber;
    }

    /// <summary>
    /// One ranked row of a leaderboard, returned by GetUserEntryAsync and GetEntriesAsync. The
    /// server supplies formattedScore next to the raw integer score.
    /// </summary>
    [Serializable]
    public class LeaderboardEntry
    {
        public string userId;
        public string displayName;
        public UserProfilePicture profilePicture;
        public int score;
        public string formattedScore;
        public int place;

        public string extraData;

        /// <summary>
        /// Writes one labelled line per field. A null string field or a null profilePicture leaves
        /// the label followed by an empty line, because AppendLine on a null string adds only the
        /// newline.
        /// </summary>
        public override string ToString()
        {
            var message = new System.Text.StringBuilder();

            message.Append("User ID: ").AppendLine(userId);
            message.Append("Display Name: ").AppendLine(displayName);
            message.Append("Profile Picture Url: ").AppendLine(profilePicture?.ToString());
            message.Append("Score: ").AppendLine(score.ToString());
            message.Append("Formatted Score: ").AppendLine(formattedScore);
            message.Append("Place: ").AppendLine(place.ToString());
            message.Append("Extra Data: ").AppendLine(extraData);

            return message.ToString();
        }
    }

    /// <summary>
    /// An entry as stored in a reset record, with the rewards that were handed out and those that
    /// failed.
    /// </summary>
    [Serializable]
    public class LeaderboardEntryWithRewards : LeaderboardEntry
    {
        public List<LeaderboardReward> givenRewards;
        public List<LeaderboardReward> failedRewards;

        public override string ToString()
        {
            var message = new System.Text.StringBuilder();

            message.Append(base.ToString());

            // A null list prints "[null]" and an empty list prints "[]". Because each reward's
            // ToString already ends in a newline and AppendLine adds another, two rewards appear
            // as two blocks separated by a blank line, followed by "]".
            message.Append("Given Rewards: [");
            if (givenRewards is null)
            {
                message.AppendLine("null]");
            }
            else
            {
                for (var i = 0; i < givenRewards.Count; i++)
                {
                    message.AppendLine(givenRewards[i].ToString());
                }

                message.AppendLine("]");
            }

            message.Append("Failed Rewards: [");
            if (failedRewards is null)
            {
                message.AppendLine("null]");
            }
            else
            {
                for (var i = 0; i < failedRewards.Count; i++)
                {
                    message.AppendLine(failedRewards[i].ToString());
                }

                message.AppendLine("]");
            }

            return message.ToString();
        }
    }

    /// <summary>
    /// One reset of a leaderboard, as returned by GetResetsAsync and GetResetAsync. The entries
    /// list and userEntry use the reward-carrying entry type.
    /// </summary>
    [Serializable]
    public class LeaderboardReset
    {
        public string id;
        public long resetAt, rewardsGivenAt;
        public int totalGivenRewardsCount;
        public List<LeaderboardEntryWithRewards> entries;
        public LeaderboardEntryWithRewards userEntry;

        public override string ToString()
        {
            var message = new System.Text.StringBuilder();

            message.Append("Id: ").AppendLine(id);
            // Both long timestamps are rendered through DateTimeUtility.UnixTimeStampToISO rather
            // than printed as raw numbers.
            message.Append("Reset At: ").AppendLine(DateTimeUtility.UnixTimeStampToISO(resetAt));
            message.Append("Rewards Given At: ").AppendLine(DateTimeUtility.UnixTimeStampToISO(rewardsGivenAt));
            message.Append("Total Given Rewards: ").Append(totalGivenRewardsCount).AppendLine();
            // Uses the same bracket scheme as the reward lists, so a null list prints "[null]" and
            // each entry's multi-line text is followed by an extra newline.
            message.Append("Entries: [");

            if (entries is null)
            {
                message.AppendLine("null]");
            }
            else
            {
                for (var i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i];
                    message.AppendLine(entry.ToString());
                }

                message.AppendLine("]");
            }

            // A null userEntry leaves the label with an empty line after it.
            message.Append("User Entry: ").AppendLine(userEntry?.ToString());

            return message.ToString();
        }
    }

    /// <summary>
    /// One reward rule, tied to a place range from placeFrom to placeTo. It is used in
    /// LeaderboardData.rewardsAtReset and in the given and failed lists of reset entries.
    /// </summary>
    [Serializable]
    public class LeaderboardReward
    {
        public int placeFrom;
        public int placeTo;
        public string achievementId;
        public int quantity;

        /// <summary>
        /// The output order differs from the field order, with the achievement and quantity printed
        /// first and then the place range.
        /// </summary>
        public override string ToString()
        {
            var message = new System.Text.StringBuilder();
            message.Append("Achievement Id: ").AppendLine(achievementId);
            message.Append("Quantity: ").Append(quantity).AppendLine();
            message.Append("Place From: ").Append(placeFrom).AppendLine();
            message.Append("Place To: ").Append(placeTo).AppendLine();

            return message.ToString();
        }
    }

    #region Response Data Types

    /// <summary>
    /// The payload found under "result" in the admin add reply. Only leaderboard is read from it,
    /// and leaderboardId is left unused by the shown code.
    /// </summary>
    [Serializable]
    internal sealed class AddLeaderboardResponseData
    {
        public string leaderboardId;
        public LeaderboardData leaderboard;
    }

    /// <summary>
    /// A wrapper whose entries list GetEntriesAsync unwraps.
    /// </summary>
    [Serializable]
    internal class GetLeaderboardEntriesResponseData
    {
        public List<LeaderboardEntry> entries;
    }

    /// <summary>
    /// A wrapper whose ids list GetLeaderboardIdsAsync unwraps.
    /// </summary>
    [Serializable]
    internal class GetLeaderboardIdsResponseData
    {
        public List<string> ids;
    }

    /// <summary>
    /// A wrapper shared by the four multi-leaderboard queries, each of which returns only its
    /// leaderboards list.
    /// </summary>
    [Serializable]
    internal sealed class GetLeaderboardsResponse
    {
        public List<LeaderboardData> leaderboards;
    }

    /// <summary>
    /// This class is public, unlike the wrappers above, because IsInGracePeriodAsync hands it to
    /// callers unchanged.
    /// </summary>
    [Serializable]
    public sealed class IsInGracePeriodResponseData
    {
        public bool isInGracePeriod;
        public long leaderboardEndTime, gracePeriodEndTime, currentTime;
    }

    /// <summary>
    /// This class is public because IsInPromoPeriodAsync returns it unchanged.
    /// </summary>
    [Serializable]
    public sealed class IsInPromoPeriodResponseData
    {
        public bool isInPromoPeriod;
        public long leaderboardStartTime, promoPeriodStartTime, currentTime;
    }

    /// <summary>
    /// This class is public because IsLeaderboardAvailableAsync returns it unchanged.
    /// </summary>
    [Serializable]
    public sealed class IsLeaderboardAvailableResponseData
    {
        public bool isAvailable;
        public string reason;
    }

    /// <summary>
    /// The reply shape shared by SetScoreAsync and AddScoreAsync, each of which returns only place.
    /// </summary>
    [Serializable]
    internal class SetScoreResponseData
    {
        public int place;
    }

    /// <summary>
    /// A wrapper whose resets list GetResetsAsync unwraps.
    /// </summary>
    [Serializable]
    internal class GetLeaderboardResetsResponseData
    {
        public List<LeaderboardReset> resets;
    }

    /// <summary>
    /// A wrapper whose single reset GetResetAsync unwraps.
    /// </summary>
    [Serializable]
    internal class GetLeaderboardResetResponseData
    {
        public LeaderboardReset reset;
    }

    #endregion
}
