// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service that is not rebuilt: a login
// signs in the account named by the settings FACEBOOK_USER_ID and FACEBOOK_USER_NAME (unset, the
// login is cancelled), the graph answers that name and a blank picture, and a share prints its link.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Callbacks run before each call returns and no FB.Init is needed, unlike the Facebook SDK,
    /// which needs FB.Init and answers later.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    /// <summary>
    /// Results carry no Error or Cancelled here, unlike the SDK's; a cancelled login shows only as
    /// FB.IsLoggedIn staying false.
    /// </summary>
    public interface IResult { }
    public interface IGraphResult : IResult
    {
        string RawResult { get; }
        Texture2D Texture { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }

    class Result : IGraphResult, ILoginResult, IShareResult
    {
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public string UserId { get; private set; }
        public static AccessToken CurrentAccessToken { get; private set; }
        internal static void Set(string userId) { CurrentAccessToken = userId == null ? null : new AccessToken { UserId = userId }; }
    }

    public static class FB
    {
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string id = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID");
            AccessToken.Set(string.IsNullOrEmpty(id) ? null : id);
            callback(new Result());
        }

        public static void LogOut() { AccessToken.Set(null); }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result();
            if (IsLoggedIn && query.Contains("picture"))
                result.Texture = new Texture2D(146, 146);
            else if (IsLoggedIn)
                result.RawResult = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["id"] = AccessToken.CurrentAccessToken.UserId,
                    ["name"] = Environment.GetEnvironmentVariable("FACEBOOK_USER_NAME") ?? string.Empty
                });
            callback(result);
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Console.WriteLine("Share " + contentURL + (string.IsNullOrEmpty(contentTitle) ? "" : " \"" + contentTitle + "\" \"" + contentDescription + "\""));
            if (callback != null) callback(new Result());
        }
    }
}
