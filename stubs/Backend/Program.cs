// Stand-in for the game's account server (the PHP scripts under /v1/ that DBCon names): accounts by
// user name or Facebook id, the player record, friends and friend requests, player search and the
// leaderboard by elo. It answers with DBCon's words and keeps the accounts in memory and in the
// JSON file named on its command line. No SQL; no mail is sent.
//   Backend DATA.json --urls http://127.0.0.1:PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public class Account
{
    public string username { get; set; }
    public string email { get; set; } = string.Empty;
    public string password { get; set; } = string.Empty;
    public string facebookId { get; set; } = string.Empty;
    public List<string> friends { get; set; } = new List<string>();
    public List<string> requests { get; set; } = new List<string>();
    public Dictionary<string, string> fields { get; set; } = new Dictionary<string, string>();
}

public static class Program
{
    // The record's fields after the user name, in the game's order, with a new player's values.
    static readonly (string name, string value)[] defaults =
    {
        ("coins", "0"), ("level", "1"), ("xp", "0"), ("tanks", "100000000000000"),
        ("friends", ""), ("requests", ""),
        ("shieldDuration", "000000000000000"), ("shieldLife", "000000000000000"), ("laserDamage", "000000000000000"),
        ("laserLength", "000000000000000"), ("missileDamage", "000000000000000"), ("missileSpeed", "000000000000000"),
        ("bombDamage", "000000000000000"), ("bombRadius", "000000000000000"),
        ("adsEntry", "010011"), ("achievements", "111111111111111|000000000000000"),
        ("respected", "1|0"), ("undefeatable", "1|0"), ("wins", "1|0"), ("kills", "1|0"),
        ("rockets", "1|0"), ("lasers", "1|0"), ("bombs", "1|0"), ("elo", "0"), ("adsPrefer", "115"),
    };

    static List<Account> accounts = new List<Account>();
    static string dataFile;
    static readonly object gate = new object();

    public static void Main(string[] args)
    {
        dataFile = args.FirstOrDefault(a => !a.StartsWith("--") && !a.Contains("://"));
        if (dataFile != null && File.Exists(dataFile))
            accounts = JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(dataFile));

        var builder = WebApplication.CreateBuilder(args.Where(a => a != dataFile).ToArray());
        builder.Logging.ClearProviders();
        var app = builder.Build();

        Post(app, "loginWithUserAndPass.php", f =>
        {
            var a = Find(f["username"]);
            if (a == null || a.password == string.Empty) return "NO USER";
            return a.password == f["password"] ? "SUCCES\n" + Record(a) : "INCORRECT PASSWORD";
        });
        Post(app, "loginWithFacebook.php", f =>
        {
            var a = accounts.FirstOrDefault(x => x.facebookId != string.Empty && x.facebookId == f["facebookId"]);
            return a == null ? "NO USER" : "SUCCES\n" + Record(a);
        });
        Post(app, "registerWithUserAndPass.php", f => Register(f["username"], f["email"], f["password"], string.Empty));
        Post(app, "registerWithFacebook.php", f => Register(f["username"], f["email"], string.Empty, f["facebookId"]));
        Post(app, "updateUserInformation.php", f => Update(f));
        Post(app, "updateInApp.php", f => Update(f));
        Post(app, "addFriend.php", f =>
        {
            var me = Authorized(f); var other = Find(f["friend"]);
            if (me == null) return "Error";
            if (other == null || other == me || Has(other.requests, me.username) || Has(me.friends, other.username)) return "NO ROWS AFFECTED";
            other.requests.Add(me.username);
            return "SUCCES";
        });
        Post(app, "acceptFriendRequest.php", f =>
        {
            var me = Authorized(f); var other = Find(f["friend"]);
            if (me == null) return "Error";
            if (other == null || !Has(me.requests, other.username)) return "NO ROWS AFFECTED";
            me.requests.RemoveAll(n => Same(n, other.username));
            if (!Has(me.friends, other.username)) me.friends.Add(other.username);
            if (!Has(other.friends, me.username)) other.friends.Add(me.username);
            return "SUCCES";
        });
        Post(app, "searchPlayer.php", f =>
        {
            string text = f["search"].ToString();
            var found = accounts.Where(a => !Same(a.username, f["username"]) && a.username.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(a => a.username).OrderBy(n => n);
            return "SUCCES\n" + string.Join(";", found);
        });
        app.MapGet("/v1/getLeaderboardInfo.php", (HttpRequest r) =>
        {
            lock (gate)
            {
                var me = Find(r.Query["username"]);
                if (me == null || accounts.Count == 0) return "Error";
                var ranked = accounts.OrderByDescending(Elo).ThenBy(a => a.username).ToList();
                var rows = new List<string> { ranked.Min(Elo).ToString(), ranked.Max(Elo).ToString(), (ranked.IndexOf(me) + 1) + "|" + Elo(me) };
                rows.AddRange(ranked.Take(100).Select(a => a.username + "|" + Elo(a)));
                return string.Join(",", rows);
            }
        });
        app.Run();
    }

    static void Post(WebApplication app, string page, Func<IFormCollection, string> handler)
    {
        app.MapPost("/v1/" + page, async (HttpRequest r) =>
        {
            var form = r.HasFormContentType ? await r.ReadFormAsync() : new FormCollection(null);
            lock (gate)
            {
                string answer = handler(form);
                if (answer.StartsWith("SUCCES")) Save();
                return answer;
            }
        });
    }

    static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
    static bool Has(List<string> names, string name) { return names.Any(n => Same(n, name)); }
    static Account Find(string username) { return string.IsNullOrEmpty(username) ? null : accounts.FirstOrDefault(a => Same(a.username, username)); }
    static int Elo(Account a) { return int.Parse(Value(a, "elo")); }
    static string Value(Account a, string name) { return a.fields.TryGetValue(name, out var v) ? v : defaults.First(d => d.name == name).value; }

    static string Record(Account a)
    {
        var values = defaults.Select(d => d.name == "friends" ? string.Join("|", a.friends) : d.name == "requests" ? string.Join("|", a.requests) : Value(a, d.name));
        return "P;" + a.username + ";" + string.Join(";", values);
    }

    static string Register(string username, string email, string password, string facebookId)
    {
        if (string.IsNullOrEmpty(username)) return "UNABLE TO ADD A NEW USER!";
        if (Find(username) != null) return "USERNAME ALREADY EXIST!";
        // Only the user-name registration checks e-mails; the game has no answer for it on a Facebook sign-up.
        if (facebookId == string.Empty && !string.IsNullOrEmpty(email) && accounts.Any(a => Same(a.email, email))) return "EMAIL ALREADY EXIST!";
        if (facebookId != string.Empty && accounts.Any(a => a.facebookId == facebookId)) return "UNABLE TO ADD A NEW USER!";
        var account = new Account { username = username, email = email ?? string.Empty, password = password, facebookId = facebookId };
        accounts.Add(account);
        return "SUCCES\n" + Record(account);
    }

    // The named player, when the password or (for a Facebook account) the Facebook id matches.
    static Account Authorized(IFormCollection f)
    {
        var a = Find(f["username"]);
        if (a == null) return null;
        bool ok = a.password != string.Empty ? a.password == f["password"] : a.facebookId != string.Empty && a.facebookId == f["facebookId"];
        return ok ? a : null;
    }

    static string Update(IFormCollection f)
    {
        var a = Authorized(f);
        if (a == null) return "NO USER";
        foreach (var d in defaults)
            if (d.name != "friends" && d.name != "requests" && f.ContainsKey(d.name)) a.fields[d.name] = f[d.name];
        return "SUCCES";
    }

    static void Save()
    {
        if (dataFile != null) File.WriteAllText(dataFile, JsonSerializer.Serialize(accounts, new JsonSerializerOptions { WriteIndented = true }));
    }
}
