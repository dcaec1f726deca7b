// Stand-in for the GPS-tracking server the app is a client of (the real one commands the trackers
// and is not rebuilt). It keeps accounts, devices, fences, history and the rest in memory, loaded
// from a JSON data file (data.json beside this file, or --data PATH), checks logins and stores what
// the app saves.
//
// Start: dotnet run --project stubs/TrackServer -- --urls http://127.0.0.1:5080 [--data PATH]
//
// Every call is POST /{Call} with a JSON body; all but the ones marked "no session" carry the
// SessionID that Login answered, and are refused with 401 without it.
//   Login {Username, Password, SerialNo}            -> the account, with its SessionID (no session; 401 if refused)
//   Devices                                          -> {SessionID, Devices}
//   AlertContacts {DBID}                             -> the device's alert contacts
//   UpdateDevice {DBID, Name, DSTEnabled, LowBatteryLevel, MaxSpeed, Notes, AlertContacts} -> true
//   Commands {DBID}                                  -> the device's commands
//   SendCommand {DBID, CommandID}                    -> {Success, Message}; recorded in SentCommands
//   SentCommands                                     -> the account's sent commands
//   History {DBID, Date}                             -> the device's positions on that day
//   Messages {DBID, From, To}                        -> the device's messages from the day From to the day To
//   UpdateAccount {DistanceUnits, DateFormat, Lang}  -> true
//   UpdatePassword {OldPassword, NewPassword}        -> true (401 if the old one is wrong)
//   PushSettings / SetPushSettings {Value}           -> {Value, types} / true
//   Fences / CreateFence {Fence} / UpdateFence {Fence} -> the fences / the stored fence
//   SetPushInfo {SerialNo, PushID}                   -> true (no session)
//   FriendlyName {SerialNo} / SetFriendlyName {SerialNo, Name} -> the name / true (no session)
//   SearchAddress {Text}                             -> {Latitude, Longitude} or null (no session)
// GET /icons/{name} answers an icon's bytes.
using System.Text.Json;
using System.Text.Json.Nodes;

string lDataPath = Path.Combine(AppContext.BaseDirectory, "data.json");
int lDataArg = Array.IndexOf(args, "--data");
if (lDataArg >= 0 && lDataArg + 1 < args.Length)
    lDataPath = args[lDataArg + 1];

var lStore = new Store(JsonNode.Parse(File.ReadAllText(lDataPath)).AsObject());
var lBuilder = WebApplication.CreateBuilder(args);
lBuilder.Logging.SetMinimumLevel(LogLevel.Warning);
var lApp = lBuilder.Build();

lApp.MapGet("/icons/{name}", (string name) =>
{
    string lBase64 = (string)lStore.Data["Icons"]?[name];
    return lBase64 == null ? Results.NotFound() : Results.Bytes(Convert.FromBase64String(lBase64), "image/png");
});

lApp.MapPost("/{call}", async (string call, HttpRequest request) =>
{
    JsonObject lBody = (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();
    lock (lStore)
    {
        Console.WriteLine($"[server] {call}");
        return lStore.Answer(call, lBody);
    }
});

lApp.Run();

class Store
{
    readonly Dictionary<string, JsonObject> mSessions = new Dictionary<string, JsonObject>();

    public JsonObject Data { get; }

    public Store(JsonObject Data)
    {
        this.Data = Data;
    }

    JsonObject Map(string Name)
    {
        if (Data[Name] is not JsonObject lMap)
            Data[Name] = lMap = new JsonObject();
        return lMap;
    }

    JsonArray List(JsonObject Owner, string Name)
    {
        if (Owner[Name] is not JsonArray lList)
            Owner[Name] = lList = new JsonArray();
        return lList;
    }

    static IResult Json(JsonNode Node)
    {
        return Results.Text(Node?.ToJsonString() ?? "null", "application/json");
    }

    static DateTime Day(JsonNode Node)
    {
        return DateTime.Parse((string)Node).Date;
    }

    public IResult Answer(string Call, JsonObject Body)
    {
        switch (Call)
        {
            case "Login":
                return Login(Body);
            case "SetPushInfo":
                Map("PushIDs")[(string)Body["SerialNo"] ?? ""] = (string)Body["PushID"];
                return Json(true);
            case "FriendlyName":
                return Json((string)Map("FriendlyNames")[(string)Body["SerialNo"] ?? ""] ?? "");
            case "SetFriendlyName":
                Map("FriendlyNames")[(string)Body["SerialNo"] ?? ""] = (string)Body["Name"];
                return Json(true);
            case "SearchAddress":
                string lText = ((string)Body["Text"] ?? "").Trim().ToUpperInvariant();
                return Json(Map("Postcodes").FirstOrDefault(x => x.Key.ToUpperInvariant() == lText).Value?.DeepClone());
        }

        if (!mSessions.TryGetValue((string)Body["SessionID"] ?? "", out JsonObject lAccount))
            return Results.Unauthorized();

        JsonObject lDevice = null;
        string lDBID = Body["DBID"]?.ToString();
        if (lDBID != null)
        {
            lDevice = List(lAccount, "Devices").OfType<JsonObject>().FirstOrDefault(x => x["dbID"]?.ToString() == lDBID);
            if (lDevice == null)
                return Results.NotFound("No such device");
        }

        switch (Call)
        {
            case "Devices":
                return Json(new JsonObject { ["SessionID"] = Body["SessionID"]?.DeepClone(), ["Devices"] = lAccount["Devices"]?.DeepClone() });
            case "AlertContacts":
                return Json(AlertContacts(lDBID));
            case "UpdateDevice":
                foreach (string lField in new[] { "Name", "DSTEnabled", "LowBatteryLevel", "MaxSpeed", "Notes" })
                    lDevice[lField] = Body[lField]?.DeepClone();
                if (Body["AlertContacts"] is JsonObject lContacts)
                    Map("AlertContacts")[lDBID] = lContacts.DeepClone();
                return Json(true);
            case "Commands":
                return Json(Map("Commands")[lDBID]?.DeepClone() ?? new JsonArray());
            case "SendCommand":
                JsonNode lCommand = (Map("Commands")[lDBID] as JsonArray ?? new JsonArray()).FirstOrDefault(x => x["CommandID"]?.ToString() == Body["CommandID"]?.ToString());
                if (lCommand == null)
                    return Json(new JsonObject { ["Success"] = false, ["Message"] = "Unknown command" });
                List(lAccount, "SentCommands").Add(new JsonObject { ["DBID"] = lDevice["dbID"]?.DeepClone(), ["CommandID"] = lCommand["CommandID"]?.DeepClone(), ["CommandName"] = lCommand["CommandName"]?.DeepClone() });
                Console.WriteLine($"[server] {lCommand["CommandName"]} sent to {lDevice["Name"]}");
                return Json(new JsonObject { ["Success"] = true });
            case "SentCommands":
                return Json(List(lAccount, "SentCommands").DeepClone());
            case "History":
                DateTime lDay = Day(Body["Date"]);
                return Json(new JsonArray((Map("History")[lDBID] as JsonArray ?? new JsonArray()).Where(x => Day(x["dt"]) == lDay).Select(x => x.DeepClone()).ToArray()));
            case "Messages":
                DateTime lFrom = Body["From"] == null ? DateTime.MinValue : Day(Body["From"]);
                DateTime lTo = Body["To"] == null ? DateTime.MaxValue : Day(Body["To"]);
                return Json(new JsonArray((Map("Messages")[lDBID] as JsonArray ?? new JsonArray()).Where(x => Day(x["DateAdded"]) >= lFrom && Day(x["DateAdded"]) <= lTo).Select(x => x.DeepClone()).ToArray()));
            case "UpdateAccount":
                foreach (string lField in new[] { "DistanceUnits", "DateFormat", "Lang" })
                    lAccount["Account"][lField] = Body[lField]?.DeepClone();
                return Json(true);
            case "UpdatePassword":
                if ((string)lAccount["Password"] != (string)Body["OldPassword"])
                    return Results.Unauthorized();
                lAccount["Password"] = (string)Body["NewPassword"];
                return Json(true);
            case "PushSettings":
                return Json(lAccount["PushSettings"]?.DeepClone());
            case "SetPushSettings":
                lAccount["PushSettings"]["Value"] = Body["Value"]?.DeepClone();
                return Json(true);
            case "Fences":
                return Json(List(lAccount, "Fences").DeepClone());
            case "CreateFence":
                JsonObject lNew = Body["Fence"].DeepClone().AsObject();
                lNew["DBID"] = Data["Accounts"].AsArray().SelectMany(x => List(x.AsObject(), "Fences")).Select(x => (int)x["DBID"]).DefaultIfEmpty(0).Max() + 1;
                List(lAccount, "Fences").Add(lNew);
                return Json(lNew.DeepClone());
            case "UpdateFence":
                JsonArray lFences = List(lAccount, "Fences");
                JsonNode lOld = lFences.FirstOrDefault(x => x["DBID"]?.ToString() == Body["Fence"]?["DBID"]?.ToString());
                if (lOld == null)
                    return Results.NotFound("No such fence");
                lFences[lFences.IndexOf(lOld)] = Body["Fence"].DeepClone();
                return Json(Body["Fence"].DeepClone());
        }
        return Results.NotFound("No such call");
    }

    IResult Login(JsonObject Body)
    {
        JsonObject lAccount = Data["Accounts"].AsArray().OfType<JsonObject>()
            .FirstOrDefault(x => (string)x["Username"] == (string)Body["Username"] && (string)x["Password"] == (string)Body["Password"]);
        if (lAccount == null)
            return Results.Unauthorized();

        string lSession = Guid.NewGuid().ToString("N");
        mSessions[lSession] = lAccount;
        JsonObject lAnswer = lAccount["Account"].DeepClone().AsObject();
        lAnswer["SessionID"] = lSession;
        return Json(lAnswer);
    }

    /// <summary>
    /// The device's alert contacts; each contact's text is the one its setting holds.
    /// </summary>
    JsonNode AlertContacts(string DBID)
    {
        JsonObject lContacts = Map("AlertContacts")[DBID]?.DeepClone().AsObject() ?? new JsonObject();
        foreach (JsonNode lSetting in List(lContacts, "AlertContactSettings"))
            lContacts["Contact" + lSetting["IDX"]] = lSetting["Contact"]?.DeepClone();
        return lContacts;
    }
}
