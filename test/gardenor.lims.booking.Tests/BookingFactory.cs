/*
 * Starts the real booking host in memory for HTTP tests. Its connection string points at a SQLite
 * file and its upload folder sits inside a fresh temporary directory. Two patients are seeded into
 * the AdminPanel:Patients configuration, and the factory itself replaces the event bus, so
 * published events land in Events. ApiTest takes one factory per test class through IClassFixture,
 * so all tests of a class share that database, upload folder and event list. Its helpers send JSON
 * to routes under api/app/ and check status codes and validation errors.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Xunit;

namespace gardenor.lims.booking.Tests;

// The real host on a throwaway SQLite database, with two patients and a bus that records events.
public class BookingFactory : WebApplicationFactory<Program>, IDistributedEventBus
{
    /// <summary>
    /// Static, so test classes can name these patients through BookingFactory without an instance;
    /// each factory instance writes the same two ids into its configuration.
    /// </summary>
    public static readonly Guid PatientWithAddress = Guid.NewGuid();
    public static readonly Guid PatientWithoutAddress = Guid.NewGuid();
    /// <summary>
    /// Created when the factory is constructed, so each fixture instance, and so each test class,
    /// gets its own database file and upload folder.
    /// </summary>
    public readonly string Folder = Directory.CreateTempSubdirectory("booking-test-").FullName;
    public string DbPath => Path.Combine(Folder, "booking.db");
    public string UploadFolder => Path.Combine(Folder, "uploads");
    /// <summary>
    /// Read by tests while requests may be adding to it, so every access locks the list itself.
    /// </summary>
    public readonly List<object> Events = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // The indexed keys bind to a list of PatientDto. The second patient has only Id and Name,
        // so its Code and Address stay null, which the reservation tests see as an empty address.
        builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ConnectionStrings:Default"] = $"Data Source={DbPath}",
            ["FileManagement:UploadFolder"] = UploadFolder,
            ["AdminPanel:Patients:0:Id"] = PatientWithAddress.ToString(),
            ["AdminPanel:Patients:0:Name"] = "Sara",
            ["AdminPanel:Patients:0:Code"] = "P-1",
            ["AdminPanel:Patients:0:Address:CountryName"] = "Iran",
            ["AdminPanel:Patients:0:Address:CityName"] = "Tehran",
            ["AdminPanel:Patients:0:Address:RegionName"] = "North",
            ["AdminPanel:Patients:1:Id"] = PatientWithoutAddress.ToString(),
            ["AdminPanel:Patients:1:Name"] = "Reza",
        }));
        // Registered after the app's services, so resolving IDistributedEventBus gives this
        // factory and PublishAsync below records events instead of logging them.
        builder.ConfigureTestServices(services => services.AddSingleton<IDistributedEventBus>(this));
    }

    /// <summary>
    /// The host is disposed first so it lets go of its DbContext. Clearing the SQLite pools then
    /// closes pooled connections that would still hold booking.db open, which could make the
    /// recursive delete of the folder fail.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        await base.DisposeAsync();
        SqliteConnection.ClearAllPools();
        Directory.Delete(Folder, true);
    }

    /// <summary>
    /// Ignores onUnitOfWorkComplete and useOutbox and records the event at once, so a test can
    /// check it straight after the request returns.
    /// </summary>
    public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class
    {
        lock (Events)
        {
            Events.Add(eventData);
        }
        return Task.CompletedTask;
    }
}

public abstract class ApiTest : IClassFixture<BookingFactory>
{
    protected static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put, Delete = HttpMethod.Delete;
    protected readonly BookingFactory Factory;
    protected readonly HttpClient Client;

    protected ApiTest(BookingFactory factory)
    {
        Factory = factory;
        // xUnit builds a new test class instance for each test, so each test gets its own client
        // against the one shared server.
        Client = factory.CreateClient();
    }

    /// <summary>
    /// Appends 32 hex digits to the name, so records made by one test never collide with names left
    /// in the shared database by another.
    /// </summary>
    protected static string Unique(string name) => $"{name} {Guid.NewGuid():N}";

    protected async Task<(HttpStatusCode Status, JsonNode? Body)> Send(HttpMethod method, string url, object? body = null)
    {
        // The path is relative to the client's base address, and a JSON body is attached only when
        // one is given, so GET and DELETE go without content.
        var response = await Client.SendAsync(new HttpRequestMessage(method, "api/app/" + url) { Content = body == null ? null : JsonContent.Create(body) });
        var text = await response.Content.ReadAsStringAsync();
        // An empty response body gives null rather than a parse error, since JsonNode.Parse throws
        // on empty text.
        return (response.StatusCode, text.Length == 0 ? null : JsonNode.Parse(text));
    }

    protected async Task<JsonNode> Ok(HttpMethod method, string url, object? body = null)
    {
        var (status, result) = await Send(method, url, body);
        Assert.Equal(HttpStatusCode.OK, status);
        return result!;
    }

    /// <summary>
    /// Posts to the service's root route, expects 200 and returns the "id" property of the created
    /// record.
    /// </summary>
    protected async Task<string> CreateId(string service, object body) => (string)(await Ok(Post, service, body))["id"]!;

    protected async Task AssertInvalid(HttpMethod method, string url, object body, string key, string member)
    {
        var (status, result) = await Send(method, url, body);
        Assert.Equal(HttpStatusCode.BadRequest, status);
        // Only the first validation error is checked: its message must equal the given key (for
        // example "Booking:410") and its first member must be the given property name.
        var error = result!["error"]!["validationErrors"]![0]!;
        Assert.Equal(key, (string)error["message"]!);
        Assert.Equal(member, (string)error["members"]![0]!);
    }

    /// <summary>
    /// Accepts either a bare JSON array or a paged result with an "items" array. For example,
    /// {"items":[{"name":"A"},{"name":"B"}]} with "name" gives ["A","B"].
    /// </summary>
    protected static List<string> Texts(JsonNode node, string property) =>
        (node is JsonArray array ? array : node["items"]!.AsArray()).Select(item => (string)item![property]!).ToList();
}
