/*
 * Stand-in for the app's restaurant backend (OAuth token, device and restaurant routes under
 * /api/v1) and for Google's Places web service (autocomplete/json, details/json). Restaurants and
 * places come from the embedded data.json; tokens and devices live in memory, per started server.
 * A search near a point keeps restaurants within 30 km of it.
 */
using System.Globalization;
using System.Text.Json;

BackendServer.Create(args).Run();

public static class BackendServer
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower);
        var app = builder.Build();

        var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
        using var stream = typeof(BackendServer).Assembly.GetManifestResourceStream("data.json")!;
        var data = JsonSerializer.Deserialize<Data>(stream, json)!;
        var listed = data.Restaurants.Where(r => r.Status == 1).OrderBy(r => r.Id).ToList();
        var tokens = new HashSet<string>();
        var devices = new List<Device>();
        var gate = new object();

        object Issue()
        {
            var token = Guid.NewGuid().ToString("N");
            lock (gate)
            {
                tokens.Add(token);
            }
            return new { AccessToken = token, RefreshToken = Guid.NewGuid().ToString("N"), ExpiresIn = 86400, TokenType = "Bearer", Scope = "*" };
        }

        Device? Find(Func<Device, bool> match)
        {
            lock (gate)
            {
                return devices.FirstOrDefault(match);
            }
        }

        IResult Page(IEnumerable<Restaurant> found, Req r, (double Lat, double Lon)? point, double? maxKm)
        {
            var miles = Find(d => d.DeviceId == r.DeviceId)?.Miles == true;
            var rows = found
                .Select(x => (x, km: point is { } p ? Km(p.Lat, p.Lon, x.Latitude, x.Longitude) : (double?)null))
                .Where(t => !(t.km > maxKm))
                .OrderBy(t => t.km ?? 0).ThenBy(t => t.x.Id);
            int page = Math.Max(r.Page, 1), perPage = r.PerPage > 0 ? r.PerPage : 20;
            return Results.Ok(rows.Skip((page - 1) * perPage).Take(perPage).Select(t => new
            {
                t.x.Id, t.x.Name, t.x.Address,
                Latitude = t.x.Latitude.ToString(Inv), Longitude = t.x.Longitude.ToString(Inv),
                t.x.FosCertification, t.x.FoeCertification, t.x.GoldMember,
                t.x.ImageFirst, t.x.ImageSecond, t.x.ImageThird, t.x.ImageFourth, t.x.ImageFifth,
                Distance = t.km is not double k ? "" : miles ? string.Create(Inv, $"{k / 1.609344:0.0} mi") : string.Create(Inv, $"{k:0.0} km"),
                ShowDistance = t.km != null,
                t.x.Status
            }));
        }

        app.Use(async (ctx, next) =>
        {
            var path = ctx.Request.Path;
            if (path.StartsWithSegments("/api/v1") && !path.StartsWithSegments("/api/v1/oauth/token"))
            {
                var auth = ctx.Request.Headers.Authorization.ToString();
                bool known;
                lock (gate)
                {
                    known = auth.StartsWith("Bearer ") && tokens.Contains(auth[7..].Trim());
                }
                if (!known)
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
            }
            await next();
        });

        app.MapPost("/api/v1/oauth/token", (Req r) =>
            r.GrantType is "client_credentials" or "password" ? Results.Ok(Issue()) : Results.BadRequest(new { Error = "unsupported_grant_type" }));

        app.MapPost("/api/v1/device", (Req r) =>
        {
            if (string.IsNullOrEmpty(r.DeviceId))
            {
                return Results.BadRequest();
            }
            lock (gate)
            {
                if (!devices.Any(d => d.DeviceId == r.DeviceId))
                {
                    devices.Add(new Device { Id = devices.Count + 1, DeviceId = r.DeviceId });
                }
            }
            return Results.Ok(Issue());
        });

        app.MapPost("/api/v1/device/me", (Req r) =>
            Find(d => d.DeviceId == r.DeviceId) is { } d ? Results.Ok(d) : Results.NotFound());

        app.MapPut("/api/v1/device/me/update-location", (Req r) =>
        {
            if (Find(d => d.DeviceId == r.DeviceId) is not { } d)
            {
                return Results.NotFound();
            }
            if (Point(r.Latitude, r.Longitude) is not { } p)
            {
                return Results.BadRequest();
            }
            d.LastLocation = new Location(DateTime.UtcNow, p.Lat.ToString(Inv), p.Lon.ToString(Inv));
            return Results.Ok(d);
        });

        app.MapPut("/api/v1/device/{id:long}", (long id, Req r) =>
        {
            if (Find(d => d.Id == id) is not { } d)
            {
                return Results.NotFound();
            }
            d.PushToken = r.PushToken ?? d.PushToken;
            d.Notification = r.Notification;
            d.Miles = r.Miles;
            d.Language = r.Language ?? d.Language;
            return Results.Ok(d);
        });

        app.MapPost("/api/v1/device/{id:long}/check/favourites", (long id, Req r) =>
            Results.Ok(new { Favourites = (r.Favourites ?? []).Where(f => listed.Any(x => x.Id == f)) }));

        app.MapPost("/api/v1/restaurant/list", (Req r) =>
        {
            var last = Find(d => d.DeviceId == r.DeviceId)?.LastLocation;
            return Page(listed, r, Point(r.Latitude, r.Longitude) ?? Point(last?.Latitude, last?.Longitude), null);
        });

        app.MapPost("/api/v1/restaurant/search", (Req r) =>
            Page(listed.Where(x => x.Name.Contains(r.QueryWord ?? "", StringComparison.OrdinalIgnoreCase)), r, Point(r.Latitude, r.Longitude), 30));

        app.MapPost("/api/v1/restaurant/{id:long}", (long id) =>
            listed.FirstOrDefault(x => x.Id == id) is { } x ? Results.Ok(x) : Results.NotFound());

        // Google's autocomplete needs a key and an input, and answers REQUEST_DENIED or
        // INVALID_REQUEST without them; here no key is read, and a missing input matches every
        // place.
        app.MapGet("/autocomplete/json", (string? input) =>
        {
            var hits = data.Places.Where(p => p.Name.Contains(input ?? "", StringComparison.OrdinalIgnoreCase))
                .Select(p => new { Description = p.Name, p.PlaceId }).ToList();
            return Results.Ok(new { Status = hits.Count > 0 ? "OK" : "ZERO_RESULTS", Predictions = hits });
        });

        // Google's details service also needs a key and answers INVALID_REQUEST without a place
        // id; here the key is ignored, and a missing or unknown id gives NOT_FOUND.
        app.MapGet("/details/json", (string? placeid) =>
            data.Places.FirstOrDefault(p => p.PlaceId == placeid) is { } p
                ? Results.Ok(new { Status = "OK", Result = new { p.Name, Geometry = new { Location = new { p.Lat, p.Lng } } } })
                : Results.Ok(new { Status = "NOT_FOUND" }));

        return app;
    }

    /// <summary>Reads the dot form "45.46"; null unless both coordinates parse.</summary>
    static (double Lat, double Lon)? Point(string? lat, string? lon) =>
        double.TryParse(lat?.Trim(), NumberStyles.Float, Inv, out var a)
        && double.TryParse(lon?.Trim(), NumberStyles.Float, Inv, out var b) ? (a, b) : null;

    static double Km(double lat1, double lon1, double lat2, double lon2)
    {
        static double Rad(double deg) => deg * Math.PI / 180;
        var h = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2)
            + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
        return 12742 * Math.Asin(Math.Sqrt(h));
    }
}

record Req(string? GrantType, string? DeviceId, string? Latitude, string? Longitude, int Page, int PerPage,
    string? QueryWord, string? PushToken, bool Notification, bool Miles, string? Language, long[]? Favourites);

record Data(List<Restaurant> Restaurants, List<Place> Places);

record Restaurant(long Id, string Name, string Address, double Latitude, double Longitude, int FosCertification,
    int FoeCertification, bool GoldMember, string? DescIta, string? DescEng, string? PhoneNumber, string? Website,
    string? TripadvisorLink, string? DeliveryLink, string? ImageFirst, string? ImageSecond, string? ImageThird,
    string? ImageFourth, string? ImageFifth, int Status = 1);

record Place(string PlaceId, string Name, double Lat, double Lng);

record Location(DateTime CreatedAt, string Latitude, string Longitude);

class Device
{
    public long Id { get; set; }
    public string DeviceId { get; set; } = "";
    public string Language { get; set; } = "en";
    public bool Miles { get; set; }
    public bool Notification { get; set; } = true;
    public string? PushToken { get; set; }
    public int Status { get; set; } = 1;
    public Location? LastLocation { get; set; }
}
