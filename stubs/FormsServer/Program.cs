// Stand-in for the app's servers, written for running and testing the app on this machine. One
// address serves all three:
//   - the system endpoint that finds a company (GET api/system/endpoint?company=);
//   - the company's API server (token, device info, navigation, forms, jobs, collections and the
//     uploads of a sync), which needs a bearer token that this server issued;
//   - the error logger (POST ErrorLogger.svc/log).
// Its data comes from data.json beside it (or --data <path>), with document bytes read from the
// files/ folder beside that file. Days in the data are relative to the day the server starts.
// Whatever the app sends is kept in memory and printed as "RECEIVED <path> <json>", one line per
// item; what the sync reads is printed as "SENT <path> to <user>: <count>".
// Start: dotnet run --project stubs/FormsServer -- --urls http://127.0.0.1:5080

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace FormsServer
{
    /// <summary>
    /// Main calls Load before building the app, so every handler reads the static Data, Today and
    /// Files that Load set, and document bytes are looked up in Files by file name. POST /token
    /// either matches a password against the data's users or verifies a refresh token, then
    /// IssueTokens signs both new tokens with HMAC-SHA256 over the data's SigningKey through
    /// Signed, so no issued token is stored. Each route in the api group first passes a filter that
    /// checks the bearer access token through Authenticate and Verified and puts the user in
    /// HttpContext.Items, where CurrentUser reads it back; a missing or bad token gives 401 before
    /// the handler runs. Posted items go through Receive, which adds a line to Received under Lock
    /// and prints it, and read routes report through Sent; Print locks Console.Out so that lines
    /// from parallel requests are written whole. FormJson and OptionsRaw reshape each form, filling
    /// Order from list positions and merging each options dictionary over its defaults.
    /// </summary>
    public static class Program
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        static readonly object Lock = new object();
        static readonly List<string> Received = new List<string>();
        static readonly Dictionary<string, byte[]> ReceivedFiles = new Dictionary<string, byte[]>();

        static ServerData Data;
        static DateTime Today;
        static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            // Keep ASP.NET's start and stop lines ("Now listening on: ...") but not a line per request.
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            var dataPath = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            Load(dataPath);

            var app = builder.Build();

            // 1. The system endpoint: the company by name or ID, with this server as its endpoint.
            app.MapGet("/api/system/endpoint", (HttpRequest request) =>
            {
                var text = request.Query["company"].ToString().Trim();
                var company = Data.Companies.FirstOrDefault(c => string.Equals(c.ID, text, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(c.Name, text, StringComparison.OrdinalIgnoreCase));
                if (company == null)
                {
                    return Results.NotFound("Unknown company '" + text + "'.");
                }
                var endpoint = request.Scheme + "://" + request.Host + "/";
                return Results.Json(new { company.ID, company.Name, Endpoint = endpoint }, Json);
            });

            // 2. The company's API server.
            app.MapPost("/token", async (HttpRequest request) =>
            {
                if (!request.HasFormContentType)
                {
                    return TokenError("invalid_request", "The body must be form-encoded.");
                }
                var form = await request.ReadFormAsync();
                var grant = form["grant_type"].ToString();
                UserData user = null;
                if (grant == "password")
                {
                    user = Data.Users.FirstOrDefault(u => string.Equals(u.Username, form["username"].ToString(), StringComparison.OrdinalIgnoreCase)
                        && u.Password == form["password"].ToString());
                    if (user == null)
                    {
                        return TokenError("invalid_grant", "The user name or password is incorrect.");
                    }
                }
                else if (grant == "refresh_token")
                {
                    user = Verified(form["refresh_token"].ToString(), "refresh");
                    if (user == null)
                    {
                        return TokenError("invalid_grant", "The refresh token is not valid.");
                    }
                }
                else
                {
                    return TokenError("unsupported_grant_type", "Use grant_type password or refresh_token.");
                }
                return Results.Json(IssueTokens(user), Json);
            });

            var api = app.MapGroup("/");
            api.AddEndpointFilter(async (context, next) =>
            {
                var user = Authenticate(context.HttpContext.Request);
                if (user == null)
                {
                    return Results.Unauthorized();
                }
                context.HttpContext.Items["user"] = user;
                return await next(context);
            });

            api.MapPost("/api/user/deviceinfo", async (HttpContext http) =>
            {
                var body = await ReadJsonAsync(http.Request) as JsonObject;
                if (body == null)
                {
                    return Results.BadRequest("Expected a JSON object.");
                }
                var item = new JsonObject
                {
                    ["User"] = CurrentUser(http).Username,
                    ["Device"] = http.Request.Headers["Device"].ToString()
                };
                foreach (var property in body)
                {
                    item[property.Key] = property.Value?.DeepClone();
                }
                Receive("api/user/deviceinfo", item);
                return Results.Ok();
            });

            api.MapGet("/api/navigation", (HttpContext http) =>
            {
                var user = CurrentUser(http);
                var items = Data.NavigationItems.Where(n => user.Groups.Contains(n.GroupID)).Select(n => new
                {
                    n.ID, n.GroupID, n.Group, n.ParentID, n.IconCode, n.IconColor, n.Title, n.Description,
                    Order = Data.NavigationItems.IndexOf(n) + 1, n.TemplateID,
                    Properties = n.Properties ?? new Dictionary<string, string>()
                }).ToList();
                Sent(http, items.Count + " navigation items");
                return Results.Json(new { Data.Settings, NavigationItems = items }, Json);
            });

            api.MapGet("/api/forms", (HttpContext http) =>
            {
                var since = QueryDate(http.Request, "syncdate");
                if (since == null)
                {
                    return Results.BadRequest("syncdate must be a date.");
                }
                var forms = Data.Forms.Where(f => Today.AddDays(f.ModifiedDays) >= since.Value.Date).Select(FormJson).ToList();
                Sent(http, forms.Count + " forms");
                return Results.Json(forms, Json);
            });

            api.MapGet("/api/forms/form", (HttpContext http) =>
            {
                int.TryParse(http.Request.Query["formID"], out var formID);
                var form = Data.Forms.FirstOrDefault(f => f.FormID == formID);
                if (form == null)
                {
                    return Results.NotFound("Unknown form " + formID + ".");
                }
                Sent(http, "form " + formID);
                return Results.Json(FormJson(form), Json);
            });

            api.MapGet("/api/forms/active", (HttpContext http) =>
            {
                // Scheduled: a job uses the form, as its workflow or as one of that workflow's steps.
                var jobForms = Data.Jobs.Select(j => j.FormID).ToList();
                jobForms.AddRange(Data.Forms.Where(f => jobForms.Contains(f.FormID)).SelectMany(f => f.WorkflowItems).Select(w => w.FormID));
                var forms = Data.Forms.Where(f => f.IsActive).Select(f => new
                {
                    f.FormID, f.Title, f.Published, Scheduled = jobForms.Contains(f.FormID), f.Colour
                }).ToList();
                Sent(http, forms.Count + " active forms");
                return Results.Json(forms, Json);
            });

            api.MapPost("/api/forms/file", async (HttpContext http) =>
            {
                if (!http.Request.HasFormContentType)
                {
                    return Results.BadRequest("Expected multipart/form-data.");
                }
                var form = await http.Request.ReadFormAsync();
                if (form.Files.Count == 0)
                {
                    return Results.BadRequest("Expected a file.");
                }
                foreach (var file in form.Files)
                {
                    using (var stream = new MemoryStream())
                    {
                        await file.CopyToAsync(stream);
                        lock (Lock)
                        {
                            ReceivedFiles[file.FileName] = stream.ToArray();
                        }
                    }
                    Receive("api/forms/file", JsonSerializer.SerializeToNode(new { file.FileName, file.ContentType, file.Length }, Json));
                }
                return Results.Ok();
            });

            api.MapPost("/api/forms/submit", (HttpRequest request) => ReceiveListAsync(request, "api/forms/submit"));
            api.MapPost("/api/forms/workflows", (HttpRequest request) => ReceiveListAsync(request, "api/forms/workflows"));
            api.MapPost("/api/job/records", (HttpRequest request) => ReceiveListAsync(request, "api/job/records"));
            api.MapPost("/api/job/progress", (HttpRequest request) => ReceiveListAsync(request, "api/job/progress"));

            api.MapGet("/api/job", (HttpContext http) =>
            {
                var user = CurrentUser(http);
                var jobs = Data.Jobs.Where(j => j.Schedules.Any(s => s.UserID == user.ID)).Select(j => new
                {
                    j.JobID, j.FormID,
                    Documents = j.Documents.Select(d => new { j.JobID, d.DocumentID, d.Description, d.FileName, d.Type, d.ReadRequired, Data = Files[d.FileName] }),
                    Details = j.Details.Select(d => new { d.ID, j.JobID, d.Name, d.Value }),
                    Schedules = j.Schedules.Where(s => s.UserID == user.ID).Select(s => new
                    {
                        s.ScheduleID, j.JobID, s.UserID,
                        Start = At(s.StartDays, s.StartTime),
                        End = At(s.StartDays, s.EndTime),
                        Active = s.CancelledDays == null
                    })
                }).ToList();
                Sent(http, jobs.Count + " jobs");
                return Results.Json(jobs, Json);
            });

            api.MapGet("/api/job/jobscanceled", (HttpContext http) =>
            {
                var from = QueryDate(http.Request, "from");
                if (from == null)
                {
                    return Results.BadRequest("from must be a date.");
                }
                var user = CurrentUser(http);
                var ids = Data.Jobs.SelectMany(j => j.Schedules)
                    .Where(s => s.UserID == user.ID && s.CancelledDays != null && Today.AddDays(s.CancelledDays.Value) >= from.Value.Date)
                    .Select(s => s.ScheduleID).ToList();
                Sent(http, ids.Count + " cancelled schedules");
                return Results.Json(ids, Json);
            });

            api.MapPost("/api/collection/lists", (HttpContext http) =>
            {
                var since = QueryDate(http.Request, "lastSynced");
                if (since == null)
                {
                    return Results.BadRequest("lastSynced must be a date and time.");
                }
                var collections = Data.Collections.Where(c => Today.AddDays(c.ModifiedDays) >= since.Value).Select(c => new
                {
                    c.ID, c.Name, c.IsActive,
                    Items = c.Items.Select(i => new { i.ID, CollectionID = c.ID, i.Name, i.IsActive })
                }).ToList();
                Sent(http, collections.Count + " collections");
                return Results.Json(collections, Json);
            });

            // 3. The error logger.
            app.MapPost("/ErrorLogger.svc/log", async (HttpRequest request) =>
            {
                var body = await ReadJsonAsync(request) as JsonObject;
                if (body == null)
                {
                    return Results.BadRequest("Expected a JSON object.");
                }
                Receive("ErrorLogger.svc/log", body);
                return Results.Ok();
            });

            Print("Data: " + dataPath + " (today " + Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")");
            app.Run();
        }

        /// <summary>
        /// Reads the data file, turns its relative days into dates from today and reads every document file.
        /// </summary>
        static void Load(string dataPath)
        {
            Data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(dataPath), Json);
            Today = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
            var folder = Path.Combine(Path.GetDirectoryName(dataPath), "files");
            var names = Data.Forms.SelectMany(f => f.Documents).Select(d => d.FileName)
                .Concat(Data.Jobs.SelectMany(j => j.Documents).Select(d => d.FileName));
            foreach (var name in names.Distinct())
            {
                Files[name] = File.ReadAllBytes(Path.Combine(folder, name));
            }
        }

        static DateTime At(int days, string time)
        {
            return Today.AddDays(days) + TimeSpan.Parse(time ?? "00:00", CultureInfo.InvariantCulture);
        }

        static DateTime? QueryDate(HttpRequest request, string name)
        {
            if (DateTime.TryParse(request.Query[name].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return date;
            }
            return null;
        }

        /// <summary>
        /// A form in the shape of the app's FormModel: every list present, parent IDs and Order
        /// filled from where each item stands, options as a JSON string in OptionsRaw.
        /// </summary>
        static object FormJson(FormData f)
        {
            return new
            {
                f.FormID, f.Title, f.IsActive, f.Landscape, f.Description, f.Colour,
                f.CompleteInOrder, f.RequiresFirstForm, f.OpenFirstFormOnStart,
                Groups = f.Groups.Select((g, gi) => new
                {
                    g.FormGroupID, f.FormID, g.Title, Order = gi + 1, g.IsHeader, g.Type,
                    // A group's header takes its title from the options.
                    OptionsRaw = OptionsRaw(g.Options, new Dictionary<string, string> { ["title"] = g.Title ?? "" }),
                    Questions = g.Questions.Select((q, qi) => new
                    {
                        q.FormQuestionID, g.FormGroupID, f.FormID, q.FormTypeID, Order = qi + 1,
                        // The engine hides and disables an input that lacks these options, and a rule
                        // can only change an option that is present.
                        OptionsRaw = OptionsRaw(q.Options, new Dictionary<string, string> { ["visible"] = "true", ["enabled"] = "true" }),
                        Events = q.Events.Select(e => new
                        {
                            e.ID, QuestionID = q.FormQuestionID, e.Property, e.Value,
                            Conditions = e.Conditions.Select(c => new
                            {
                                c.ConditionID, EventID = e.ID,
                                Observations = c.Observations.Select(o => new { o.ObsevationID, c.ConditionID, o.QuestionID, o.ObservationType, o.Value })
                            })
                        })
                    })
                }),
                WorkflowItems = f.WorkflowItems.Select((w, wi) => new
                {
                    w.WorkflowItemID, WorkflowID = f.FormID, w.Description, w.Icon, w.Color, w.FormID, w.Required, w.Multi, w.Display, Order = wi + 1
                }),
                Documents = f.Documents.Select(d => new { d.DocumentID, d.Description, d.Required, d.FileName, d.ContentType, Document = Files[d.FileName] })
            };
        }

        static string OptionsRaw(Dictionary<string, string> options, Dictionary<string, string> defaults)
        {
            foreach (var option in options)
            {
                defaults[option.Key] = option.Value;
            }
            return JsonSerializer.Serialize(defaults, Json);
        }

        static object IssueTokens(UserData user)
        {
            var expires = DateTimeOffset.UtcNow.AddSeconds(Data.AccessTokenSeconds);
            var claims = new Dictionary<string, object>
            {
                ["nameid"] = user.ID,
                ["unique_name"] = user.Username,
                ["role"] = string.Join(",", user.Roles),
                ["com.forms.groups"] = string.Join(",", user.Groups),
                ["exp"] = expires.ToUnixTimeSeconds()
            };
            var accessToken = Signed("{\"alg\":\"HS256\",\"typ\":\"JWT\"}", JsonSerializer.Serialize(claims, Json));
            // Both tokens are signed with the data's key rather than kept in memory, so they stay valid
            // when the server restarts, and earlier refresh tokens stay valid too.
            var refreshToken = Signed("refresh", JsonSerializer.Serialize(new Dictionary<string, object> { ["nameid"] = user.ID, ["jti"] = Guid.NewGuid() }, Json));
            Print("TOKEN issued to " + user.Username + ", expires " + expires.ToString("u", CultureInfo.InvariantCulture));
            return new { access_token = accessToken, token_type = "bearer", expires_in = Data.AccessTokenSeconds, refresh_token = refreshToken };
        }

        static IResult TokenError(string error, string description)
        {
            return Results.Json(new { error, error_description = description }, Json, statusCode: 400);
        }

        /// <summary>
        /// The user of an issued, unexpired bearer token (the app writes the scheme in lower case).
        /// </summary>
        static UserData Authenticate(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return Verified(header.Substring(7).Trim(), "access");
        }

        static string Signed(string header, string payload)
        {
            var unsigned = Base64Url(Encoding.UTF8.GetBytes(header)) + "." + Base64Url(Encoding.UTF8.GetBytes(payload));
            return unsigned + "." + Base64Url(HMACSHA256.HashData(Encoding.UTF8.GetBytes(Data.SigningKey), Encoding.UTF8.GetBytes(unsigned)));
        }

        /// <summary>
        /// The user of a token this server signed: an unexpired access token, or a refresh token.
        /// </summary>
        static UserData Verified(string token, string kind)
        {
            var parts = token.Split('.');
            if (parts.Length != 3 || token != Signed(FromBase64Url(parts[0]), FromBase64Url(parts[1])) || (FromBase64Url(parts[0]) == "refresh") != (kind == "refresh"))
            {
                return null;
            }
            var claims = JsonNode.Parse(FromBase64Url(parts[1]));
            if (kind == "access" && claims["exp"].GetValue<long>() <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                return null;
            }
            return Data.Users.FirstOrDefault(u => u.ID == claims["nameid"].GetValue<int>());
        }

        static string FromBase64Url(string text)
        {
            var base64 = text.Replace('-', '+').Replace('_', '/');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=')));
        }

        static UserData CurrentUser(HttpContext http)
        {
            return (UserData)http.Items["user"];
        }

        static async Task<JsonNode> ReadJsonAsync(HttpRequest request)
        {
            try
            {
                return await JsonNode.ParseAsync(request.Body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps and prints each element of a posted JSON array; an empty array gets one line too.
        /// </summary>
        static async Task<IResult> ReceiveListAsync(HttpRequest request, string path)
        {
            var body = await ReadJsonAsync(request) as JsonArray;
            if (body == null)
            {
                return Results.BadRequest("Expected a JSON array.");
            }
            if (body.Count == 0)
            {
                Receive(path, body);
            }
            foreach (var item in body)
            {
                Receive(path, item);
            }
            return Results.Ok();
        }

        static void Receive(string path, JsonNode item)
        {
            var line = path + " " + (item == null ? "null" : item.ToJsonString(Json));
            lock (Lock)
            {
                Received.Add(line);
            }
            Print("RECEIVED " + line);
        }

        static void Sent(HttpContext http, string what)
        {
            Print("SENT " + http.Request.Path.Value.TrimStart('/') + " to " + CurrentUser(http).Username + ": " + what);
        }

        static void Print(string line)
        {
            lock (Console.Out)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }


    // The data file's shape. Lists left out of the file are empty; Order values come from positions.

    class ServerData
    {
        public int AccessTokenSeconds { get; set; } = 3600;
        public string SigningKey { get; set; }
        public List<CompanyData> Companies { get; set; } = new List<CompanyData>();
        public List<UserData> Users { get; set; } = new List<UserData>();
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
        public List<NavigationItemData> NavigationItems { get; set; } = new List<NavigationItemData>();
        public List<FormData> Forms { get; set; } = new List<FormData>();
        public List<JobData> Jobs { get; set; } = new List<JobData>();
        public List<CollectionData> Collections { get; set; } = new List<CollectionData>();
    }

    class CompanyData
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    class UserData
    {
        public int ID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
        public List<int> Groups { get; set; } = new List<int>();
    }

    class NavigationItemData
    {
        public int ID { get; set; }
        public int GroupID { get; set; }
        public string Group { get; set; }
        public int? ParentID { get; set; }
        public string IconCode { get; set; }
        public string IconColor { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int? TemplateID { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }

    class FormData
    {
        public int FormID { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; } = true;
        public bool Published { get; set; } = true;
        public bool Landscape { get; set; }
        public string Description { get; set; }
        public string Colour { get; set; }
        public bool CompleteInOrder { get; set; }
        public bool RequiresFirstForm { get; set; }
        public bool OpenFirstFormOnStart { get; set; }
        public int ModifiedDays { get; set; }
        public List<GroupData> Groups { get; set; } = new List<GroupData>();
        public List<WorkflowItemData> WorkflowItems { get; set; } = new List<WorkflowItemData>();
        public List<DocumentData> Documents { get; set; } = new List<DocumentData>();
    }

    class GroupData
    {
        public int FormGroupID { get; set; }
        public string Title { get; set; }
        public bool IsHeader { get; set; }
        public string Type { get; set; }
        public Dictionary<string, string> Options { get; set; } = new Dictionary<string, string>();
        public List<QuestionData> Questions { get; set; } = new List<QuestionData>();
    }

    class QuestionData
    {
        public int FormQuestionID { get; set; }
        public string FormTypeID { get; set; }
        public Dictionary<string, string> Options { get; set; } = new Dictionary<string, string>();
        public List<EventData> Events { get; set; } = new List<EventData>();
    }

    class EventData
    {
        public int ID { get; set; }
        public string Property { get; set; }
        public string Value { get; set; }
        public List<ConditionData> Conditions { get; set; } = new List<ConditionData>();
    }

    class ConditionData
    {
        public int ConditionID { get; set; }
        public List<ObservationData> Observations { get; set; } = new List<ObservationData>();
    }

    class ObservationData
    {
        public int ObsevationID { get; set; }
        public int QuestionID { get; set; }
        public string ObservationType { get; set; }
        public string Value { get; set; }
    }

    class WorkflowItemData
    {
        public int WorkflowItemID { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Color { get; set; }
        public int FormID { get; set; }
        public bool Required { get; set; }
        public bool Multi { get; set; }
        public bool Display { get; set; } = true;
    }

    class DocumentData
    {
        public Guid DocumentID { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
    }

    class JobData
    {
        public int JobID { get; set; }
        public int FormID { get; set; }
        public List<JobDetailData> Details { get; set; } = new List<JobDetailData>();
        public List<ScheduleData> Schedules { get; set; } = new List<ScheduleData>();
        public List<JobDocumentData> Documents { get; set; } = new List<JobDocumentData>();
    }

    class JobDetailData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    class ScheduleData
    {
        public int ScheduleID { get; set; }
        public int UserID { get; set; }
        public int StartDays { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int? CancelledDays { get; set; }
    }

    class JobDocumentData
    {
        public Guid DocumentID { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public string Type { get; set; }
        public bool ReadRequired { get; set; }
    }

    class CollectionData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public int ModifiedDays { get; set; }
        public List<CollectionItemData> Items { get; set; } = new List<CollectionItemData>();
    }

    class CollectionItemData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
