// Part of the back end's stand-in (stubs/Server): accounts, tokens and per-user results kept as JSON in a runtime
// state folder (never the repo), the read-only data from data/, and the "mail" written to the console and outbox.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    /// <summary>
    /// Changes to S stay in memory until Save rewrites state.json whole. ByEmail ignores case.
    /// ByToken gives null for a null, unknown or expired token. Code pads to six digits, so 42
    /// becomes "000042". Each password is kept as a 10000-round PBKDF2-SHA256 hex hash under a
    /// fresh 32-character hex salt.
    /// </summary>
    public class User
    {
        public string Id, Email, Hash, Salt, UserType, ActivationCode, ResetCode;
        public bool Activated;
        public DateTime Created;
        public JsonObject Profile = new JsonObject();
        public Dictionary<string, JsonArray> Scores = new Dictionary<string, JsonArray>();
        public Dictionary<string, DateTime> Completed = new Dictionary<string, DateTime>();
        public Dictionary<string, DateTime> Applied = new Dictionary<string, DateTime>();
    }

    public class Token
    {
        public string UserId;
        public DateTime Expires;
    }

    public class State
    {
        public List<User> Users = new List<User>();
        public Dictionary<string, Token> Tokens = new Dictionary<string, Token>();
    }

    public class Store
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        readonly string _stateFile, _outbox;
        public readonly string DataDir;
        public readonly State S;
        public readonly List<JsonObject> Collections;
        public readonly JsonObject Lists;
        public readonly JsonArray Content, Scenarios, Schemes;

        public Store(string dataDir, string stateDir)
        {
            DataDir = dataDir;
            Directory.CreateDirectory(stateDir);
            _stateFile = Path.Combine(stateDir, "state.json");
            _outbox = Path.Combine(stateDir, "outbox.txt");
            S = File.Exists(_stateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(_stateFile), Options) : new State();
            Collections = Directory.GetFiles(Path.Combine(dataDir, "tests"), "*.json").OrderBy(f => f).Select(f => Read(f).AsObject()).ToList();
            Lists = Read(Path.Combine(dataDir, "lists.json")).AsObject();
            Content = Read(Path.Combine(dataDir, "content.json")).AsArray();
            Scenarios = Read(Path.Combine(dataDir, "scenarios.json")).AsArray();
            Schemes = Read(Path.Combine(dataDir, "schemes.json")).AsArray();
        }

        static JsonNode Read(string file) => JsonNode.Parse(File.ReadAllText(file));

        public void Save() => File.WriteAllText(_stateFile, JsonSerializer.Serialize(S, Options));

        public void Mail(string to, string subject, string text)
        {
            var mail = $"To: {to}\nSubject: {subject}\n\n{text}\n---\n";
            Console.Write(mail);
            File.AppendAllText(_outbox, mail);
        }

        public User ByEmail(string email) => S.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

        public static string Code() => RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");

        public static string Hash(string password, string salt) =>
            Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromHexString(salt), 10000, HashAlgorithmName.SHA256, 32));

        public void SetPassword(User u, string password)
        {
            u.Salt = RandomNumberGenerator.GetHexString(32);
            u.Hash = Hash(password, u.Salt);
        }

        public string NewToken(User u, double ttlSeconds)
        {
            var token = RandomNumberGenerator.GetHexString(64, true);
            S.Tokens[token] = new Token { UserId = u.Id, Expires = DateTime.UtcNow.AddSeconds(ttlSeconds) };
            return token;
        }

        public User ByToken(string token) =>
            token != null && S.Tokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow ? S.Users.FirstOrDefault(u => u.Id == t.UserId) : null;
    }
}
