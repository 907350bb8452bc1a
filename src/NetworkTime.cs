/*
 * Gets the current UTC time from the Date header of an HTTP response. It implements IEnumerator,
 * so a Unity coroutine can yield on it until the request finishes.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkTime : IEnumerator {
	private const string SERVER = "http://www.google.com/";
	private DateTime? _time;
	private UnityWebRequestAsyncOperation _request;

	public NetworkTime() {
		Reset();
	}

	public DateTime? Time {
		get {
			if (!_time.HasValue) {
				if (IsDone) {
					if (_request.webRequest.isNetworkError) {
						_time = null;
						return null;
					} else {
						var s = _request.webRequest.GetResponseHeader("date");
						// The header is parsed in its RFC 1123 form, and AssumeUniversal with
						// ToUniversalTime keeps the result in UTC.
						_time = DateTime.ParseExact(s, "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal).ToUniversalTime();
						return _time;
					}
				} else {
					// While the request is pending, this returns the local clock without caching
					// it, so later reads can still return the server time.
					return DateTime.UtcNow;
				}
			}

			return _time.Value;
		}
	}

	public bool IsDone {
		get { return _request.isDone; }
	}

	object IEnumerator.Current {
		get { return _request; }
	}

	bool IEnumerator.MoveNext() {
		// Returns true until the request completes.
		return !IsDone;
	}

	public void Reset() {
		_time = null;
		// Clears any cached time and starts a new request.
		_request = UnityWebRequest.Get(SERVER).SendWebRequest();
	}
}
