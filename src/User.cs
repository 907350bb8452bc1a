/*
 * Data classes for the database records. JsonUtility turns User into JSON from its public fields
 * for a /users node. Each leaderboard entry class turns its fields into a dictionary keyed uid,
 * score and username, which is written at a /coins or /wins key in a multi-path update.
 */
using UnityEngine;
using System.Collections.Generic;

public class User {

    public string uid;
    public string username;
    public int achie;
    public int star;
    public int coin;
    public int gamewon;
    public float gametime;

    public int avatar;
    public string fbid;

    public int online;

    /// <summary>
    /// Push keys of the user's coin and win entries; empty strings until an entry exists.
    /// </summary>
    public string coinKey;
    public string winKey;
}

public class LeaderboardCoinEntry {

    public string uid;
    public int coin;
    public string username;

    public LeaderboardCoinEntry() {
    }

    public LeaderboardCoinEntry(string uid, string name, int coin) {
        this.uid = uid;
        this.coin = coin;
        this.username = name;
    }

    public Dictionary<string, object> ToDictionary() {
        Dictionary<string, object> result = new Dictionary<string, object>();
        result["uid"] = uid;
        // The "coin" key is the child the leaderboard queries order by.
        result["coin"] = coin;
        result["username"] = username;

        return result;
    }
}

public class LeaderboardWinEntry {

    public string uid;
    public int win;
    public string username;

    public LeaderboardWinEntry() {
    }

    public LeaderboardWinEntry(string uid, string name, int win) {
        this.uid = uid;
        this.win = win;
        this.username = name;
    }

    public Dictionary<string, object> ToDictionary() {
        Dictionary<string, object> result = new Dictionary<string, object>();
        result["uid"] = uid;
        // The "win" key is the child the win leaderboard queries order by.
        result["win"] = win;
        result["username"] = username;

        return result;
    }

}
