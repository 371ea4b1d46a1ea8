// Stands in for the app's back end, which cannot be had: the routes the client's RestService
// (ObsaVik/src/ObsaVik/RestService.cs, route table at its top) calls, doing the real work on the data in data/ and on
// accounts kept in a runtime state folder. Options: --port (default 5080), --state (default <temp>/AlvoNiaServer),
// --data (default data/ beside the binary). Listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using static Server.Scoring;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        static IResult Error(int status, string message, JsonObject details = null) =>
            Results.Json(new JsonObject { ["error"] = new JsonObject { ["statusCode"] = status, ["message"] = message, ["details"] = details } }, statusCode: status);

        static IResult Json(JsonNode node) => Results.Json(node);

        static string Str(JsonObject body, string key) => body?[key] is JsonValue v && v.TryGetValue(out string s) ? s : null;

        /// <summary>Data URLs ("/images/…", in keys ending in Url) made absolute on the address the client used, in place.</summary>
        static JsonNode Absolute(JsonNode node, HttpRequest r)
        {
            if (node is JsonArray array) foreach (var item in array) Absolute(item, r);
            if (node is JsonObject o)
                foreach (var (key, value) in o.ToList())
                    if (key.EndsWith("Url") && value is JsonValue v && v.TryGetValue(out string url) && url.StartsWith("/")) o[key] = $"{r.Scheme}://{r.Host}{url}";
                    else Absolute(value, r);
            return node;
        }

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls("http://127.0.0.1:" + (builder.Configuration["port"] ?? "5080"));
            var store = new Store(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"),
                builder.Configuration["state"] ?? Path.Combine(Path.GetTempPath(), "AlvoNiaServer"));
            var app = builder.Build();
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(store.DataDir, "images")), RequestPath = "/images" });
            var s = store.S;

            // Every route runs under one lock: the state is small and saved after each change.
            RequestDelegate Locked(Func<HttpContext, JsonObject, IResult> handler, bool auth) => async ctx =>
            {
                var body = ctx.Request.ContentLength > 0 || ctx.Request.Headers.TransferEncoding.Count > 0
                    ? JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync()) as JsonObject : null;
                IResult result;
                lock (store)
                {
                    var header = (string)ctx.Request.Headers.Authorization;
                    var user = header?.StartsWith("Bearer ") == true ? store.ByToken(header.Substring(7)) : null;
                    ctx.Items["user"] = user;
                    result = auth && user == null ? Error(401, "Authorization required.") : handler(ctx, body ?? new JsonObject());
                }
                await result.ExecuteAsync(ctx);
            };
            void Post(string path, bool auth, Func<HttpContext, JsonObject, IResult> h) => app.MapPost(path, Locked(h, auth));
            void Get(string path, bool auth, Func<HttpContext, JsonObject, IResult> h) => app.MapGet(path, Locked(h, auth));
            User Me(HttpContext c) => (User)c.Items["user"];
            string Route(HttpContext c, string key) => (string)c.Request.RouteValues[key];

            // Accounts. An e-mail already taken answers in the shape the client's ParseSignupErrorMessage reads.
            User Create(JsonObject b, string type, out IResult error)
            {
                string email = Str(b, "email"), password = Str(b, "password");
                var messages = new JsonObject();
                if (string.IsNullOrWhiteSpace(email) || !email.Contains('@')) messages["email"] = new JsonArray("Enter a valid e-mail address.");
                else if (store.ByEmail(email) != null) messages["email"] = new JsonArray("Email already exists");
                if (string.IsNullOrEmpty(password)) messages["password"] = new JsonArray("can't be blank");
                error = messages.Count == 0 ? null
                    : Error(422, "The user instance is not valid.", new JsonObject { ["messages"] = messages });
                if (error != null) return null;
                var u = new User { Id = Guid.NewGuid().ToString("N").Substring(0, 12), Email = email, UserType = type, Created = DateTime.UtcNow };
                u.Profile["firstName"] = Str(b, "firstName");
                u.Profile["lastName"] = Str(b, "lastName");
                store.SetPassword(u, password);
                s.Users.Add(u);
                return u;
            }

            Post("/users/signup", false, (c, b) =>
            {
                var u = Create(b, "user", out var error);
                if (u == null) return error;
                u.ActivationCode = Store.Code();
                store.Mail(u.Email, "Activate your account", $"Your activation code is {u.ActivationCode}.");
                store.Save();
                return Json(new JsonObject { ["id"] = u.Id, ["email"] = u.Email });
            });
            Post("/users/activate", false, (c, b) =>
            {
                var u = s.Users.FirstOrDefault(x => x.Id == Str(b, "id"));
                if (u == null) return Error(404, "Account not found.");
                if (u.ActivationCode == null || u.ActivationCode != Str(b, "activationCode")?.Trim())
                    return Error(400, "That activation code is not right. Check the e-mail we sent you.");
                u.Activated = true;
                u.ActivationCode = null;
                var token = store.NewToken(u, 31536000);
                store.Save();
                return Json(new JsonObject { ["message"] = new JsonObject { ["id"] = token, ["userId"] = u.Id } });
            });
            Post("/users/{userId}/resendActivationCode", false, (c, b) =>
            {
                var u = s.Users.FirstOrDefault(x => x.Id == Route(c, "userId"));
                if (u == null) return Error(404, "Account not found.");
                if (u.Activated) return Error(400, "This account is already activated.");
                var previous = u.ActivationCode;
                do u.ActivationCode = Store.Code(); while (u.ActivationCode == previous);
                store.Mail(u.Email, "Your new activation code", $"Your activation code is {u.ActivationCode}.");
                store.Save();
                return Json(new JsonObject());
            });
            Post("/users/login", false, (c, b) =>
            {
                var u = store.ByEmail(Str(b, "email"));
                if (u == null || Store.Hash(Str(b, "password") ?? "", u.Salt) != u.Hash)
                    return Error(401, "The e-mail address or password is not right.");
                var ttl = b["ttl"] is JsonValue v && v.TryGetValue(out double t) ? t : 1209600;
                var token = store.NewToken(u, ttl);
                store.Save();
                return Json(new JsonObject
                {
                    ["id"] = token, ["ttl"] = ttl, ["userId"] = u.Id,
                    ["user"] = new JsonObject { ["id"] = u.Id, ["firstName"] = (string)u.Profile["firstName"], ["lastName"] = (string)u.Profile["lastName"], ["email"] = u.Email, ["activated"] = u.Activated }
                });
            });
            Post("/users/guest", false, (c, b) =>
            {
                var u = Create(b, "guest", out var error);
                if (u == null) return error;
                u.Activated = true;
                var token = store.NewToken(u, 31536000);
                store.Save();
                return Json(new JsonObject { ["accessToken"] = token, ["id"] = u.Id, ["email"] = u.Email, ["userType"] = u.UserType });
            });
            Post("/users/resetPassword", false, (c, b) =>
            {
                var u = store.ByEmail(Str(b, "email"));
                if (u == null) return Error(404, "No account uses that e-mail address.");
                u.ResetCode = Store.Code();
                store.Mail(u.Email, "Reset your password", $"Your password reset code is {u.ResetCode}.");
                store.Save();
                return Json(new JsonObject());
            });
            Post("/users/newPassword", false, (c, b) =>
            {
                var u = store.ByEmail(Str(b, "email"));
                if (u?.ResetCode == null || u.ResetCode != Str(b, "resetToken")?.Trim())
                    return Error(400, "That reset code is not right. Ask for a new one.");
                if (string.IsNullOrEmpty(Str(b, "password"))) return Error(400, "Enter a new password.");
                store.SetPassword(u, Str(b, "password"));
                u.ResetCode = null;
                store.Save();
                return Json(new JsonObject());
            });

            // Profile: the stored fields over defaults for the keys the client needs non-null; posts are merged.
            JsonObject Profile(User u)
            {
                var p = new JsonObject
                {
                    ["id"] = u.Id, ["email"] = u.Email, ["activated"] = u.Activated, ["dateCreated"] = u.Created.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                    ["disabilityTimeMultiplier"] = D(1), ["interruptionCount"] = 0, ["totalUCASPoints"] = 0, ["receiveComFromEmp"] = false,
                    ["receiveComFromRENLEDOR"] = false, ["detailsSearchableByEmp"] = false, ["takingPostGraduateDegree"] = false
                };
                foreach (var kv in u.Profile.Where(kv => kv.Value != null)) p[kv.Key] = kv.Value.DeepClone();
                return p;
            }
            Get("/users/{userId}/profile", true, (c, b) =>
                Me(c).Id != Route(c, "userId") ? Error(401, "Authorization required.") : Json(Profile(Me(c))));
            Post("/users/{userId}/profile", true, (c, b) =>
            {
                var u = Me(c);
                if (u.Id != Route(c, "userId")) return Error(401, "Authorization required.");
                // Server-owned: the account's id, e-mail (its login), activation, creation date and time multiplier.
                foreach (var kv in b.Where(kv => kv.Key is not ("id" or "email" or "activated" or "dateCreated" or "disabilityTimeMultiplier")).ToList())
                    u.Profile[kv.Key] = kv.Value?.DeepClone();
                store.Save();
                return Json(Profile(u));
            });

            // Pick-lists, tests and content.
            Get("/lists/{slug}", true, (c, b) => store.Lists[Route(c, "slug")] is JsonArray data
                ? Json(new JsonArray(new JsonObject { ["slug"] = Route(c, "slug"), ["data"] = data.DeepClone() }))
                : Error(404, "Unknown list."));
            IEnumerable<JsonObject> Sets(JsonObject collection) => collection["questionSets"].AsArray().Cast<JsonObject>();
            Get("/questionSets", true, (c, b) => Json(new JsonArray(store.Collections.Select(col =>
            {
                var id = (string)col["id"];
                var sets = Sets(col).Select(set => { var x = set.DeepClone().AsObject(); x.Remove("questions"); return (JsonNode)x; }).ToArray();
                var reply = new JsonObject { ["id"] = id, ["scores"] = Me(c).Scores.TryGetValue(id, out var sc) ? sc.DeepClone() : new JsonArray(), ["questionSets"] = new JsonArray(sets) };
                if (Me(c).Completed.TryGetValue(id, out var done)) reply["dateCompleted"] = done.ToString("yyyy-MM-ddTHH:mm:ssZ");
                return (JsonNode)reply;
            }).ToArray())));
            Get("/questionSets/{setId}/questions", true, (c, b) =>
            {
                var set = store.Collections.SelectMany(Sets).FirstOrDefault(x => (string)x["id"] == Route(c, "setId"));
                if (set == null) return Error(404, "Unknown question set.");
                var questions = Absolute(set["questions"].DeepClone(), c.Request).AsArray();
                foreach (JsonObject q in questions) q["questionSetId"] = (string)set["id"];
                return Json(questions);
            });
            Get("/scenarios", true, (c, b) => Json(store.Scenarios.DeepClone()));
            Get("/content", false, (c, b) =>
            {
                string filter = c.Request.Query["filter"];
                var slugs = string.IsNullOrEmpty(filter) ? null : JsonNode.Parse(filter)?["where"]?["slug"]?["inq"]?.AsArray().Select(x => (string)x).ToList();
                return Json(new JsonArray(store.Content.Where(p => slugs == null || slugs.Contains((string)p["slug"])).Select(p => p.DeepClone()).ToArray()));
            });

            // A Full test: scored from the answers and the set's norm group, stored for the user.
            Post("/tests", true, (c, b) =>
            {
                var collection = store.Collections.FirstOrDefault(x => (string)x["id"] == Str(b, "id"));
                if (collection == null) return Error(404, "Unknown test.");
                var set = Sets(collection).First(x => (string)x["type"] == "Full");
                var questions = set["questions"].AsArray().Cast<JsonObject>().ToDictionary(q => (string)q["id"]);
                var answers = new List<(JsonObject, int)>();
                foreach (var a in b["answers"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
                {
                    if (Str(a, "id") is not string id || !questions.TryGetValue(id, out var q)) return Error(400, "The test has an answer to an unknown question.");
                    var index = a["index"] is JsonValue v && v.TryGetValue(out int i) ? i : -1;
                    if (index != -1 && !q["options"].AsArray().Any(o => (int)o["index"] == index)) return Error(400, $"Answer {index} is not an option of question {id}.");
                    answers.Add((q, index));
                }
                if (answers.Count == 0) return Error(400, "The test has no answers.");
                var u = Me(c);
                var testId = (string)collection["id"];
                var scores = Test(collection, set, answers);
                u.Scores[testId] = scores;
                u.Completed[testId] = DateTime.UtcNow;
                store.Save();
                return Json(new JsonObject { ["scores"] = scores.DeepClone(), ["dateCompleted"] = u.Completed[testId].ToString("yyyy-MM-ddTHH:mm:ssZ") });
            });

            // Schemes.
            JsonNode Scheme(JsonObject scheme, double? score, HttpRequest r)
            {
                var x = Absolute(scheme.DeepClone(), r).AsObject();
                x.Remove("requirements");
                x.Remove("applyEmail");
                if (score != null) x["totalWeightingScore"] = D(score.Value);
                return x;
            }
            Post("/schemes/match", true, (c, b) =>
                Json(new JsonArray(Match(store.Schemes, Me(c)).OrderByDescending(m => m.Score).Select(m => Scheme(m.Scheme, m.Score, c.Request)).ToArray())));
            Get("/schemes/applied", true, (c, b) =>
            {
                var matched = Match(store.Schemes, Me(c)).ToDictionary(m => m.Scheme, m => m.Score);
                return Json(new JsonArray(store.Schemes.Cast<JsonObject>().Where(x => Me(c).Applied.ContainsKey(x["id"].ToJsonString()))
                    .Select(x => Scheme(x, matched.TryGetValue(x, out var sc) ? sc : null, c.Request)).ToArray()));
            });
            Post("/schemes/{schemeId}/apply", true, (c, b) =>
            {
                var id = Route(c, "schemeId");
                var scheme = store.Schemes.Cast<JsonObject>().FirstOrDefault(x => x["id"].ToJsonString() == id);
                if (scheme == null) return Error(404, "Unknown scheme.");
                var u = Me(c);
                if (!u.Applied.ContainsKey(id))
                {
                    u.Applied[id] = DateTime.UtcNow;
                    // An e-mail application goes to the employer with the applicant's profile and scores.
                    if (((string)scheme["howToApply"]).ToUpper() == "EMAIL")
                        store.Mail((string)scheme["applyEmail"], $"Application: {scheme["schemeName"]}",
                            $"Profile:\n{Profile(u).ToJsonString()}\nScores:\n{JsonSerializer.Serialize(u.Scores)}");
                    store.Save();
                }
                return Json(new JsonObject { ["schemeId"] = id, ["applied"] = u.Applied[id].ToString("yyyy-MM-ddTHH:mm:ssZ") });
            });
            return app;
        }
    }
}
