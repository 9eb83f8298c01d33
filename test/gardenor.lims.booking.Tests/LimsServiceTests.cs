/*
 * Drives the lims-service endpoints over HTTP through the ApiTest helpers. Each test makes its
 * names distinct with a fresh GUID because records stay in the class's shared database. The tests
 * check that startup creates the SQLite file, that a duplicate name is refused whatever its case
 * and outer spaces, and that an unknown id answers 404 on read, update and delete. They also check
 * list filtering by part of the name and by ids with sorting and paging, autocomplete by term, and
 * the dropdown.
 */
using System.Net;
using Xunit;

namespace gardenor.lims.booking.Tests;

public class LimsServiceTests : ApiTest
{
    public LimsServiceTests(BookingFactory factory) : base(factory)
    {
    }

    [Fact]
    public async Task The_service_starts_creates_its_database_and_answers()
    {
        await Ok(Get, "lims-service");
        // A successful request must leave the SQLite file at the factory's DbPath.
        Assert.True(File.Exists(Factory.DbPath));
    }

    [Fact]
    public async Task Create_refuses_an_existing_name_ignoring_case_and_outer_spaces()
    {
        var name = Unique("PCR");
        Assert.Equal(name, (string)(await Ok(Post, "lims-service", new { name }))["name"]!);
        // Upper case and spaces on both sides still match the existing name, which gives
        // Booking:412 on Name.
        await AssertInvalid(Post, "lims-service", new { name = $"  {name.ToUpper()} " }, "Booking:412", "Name");
    }

    [Fact]
    public async Task Read_update_and_delete_and_an_unknown_id_answers_404()
    {
        var id = await CreateId("lims-service", new { name = Unique("Urine") });
        var name = Unique("Urine 24h");
        await Ok(Put, $"lims-service/{id}", new { name });
        Assert.Equal(name, (string)(await Ok(Get, $"lims-service/{id}"))["name"]!);
        await Ok(Delete, $"lims-service/{id}");
        Assert.Equal(HttpStatusCode.NotFound, (await Send(Get, $"lims-service/{id}")).Status);
        // After the delete, update and delete of the same id also answer 404, not only read.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(Put, $"lims-service/{id}", new { name })).Status);
        Assert.Equal(HttpStatusCode.NotFound, (await Send(Delete, $"lims-service/{id}")).Status);
    }

    [Fact]
    public async Task List_filters_by_part_of_the_name_and_by_ids_sorts_and_pages()
    {
        var tag = Guid.NewGuid().ToString("N");
        var a = await CreateId("lims-service", new { name = $"A {tag}" });
        var b = await CreateId("lims-service", new { name = $"B {tag}" });
        var c = await CreateId("lims-service", new { name = $"C {tag}" });

        // " TAG " matches all three names once trimmed and compared without case, so totalCount is
        // 3. Name descending gives C, B, A, and skipping one while taking one leaves B.
        var page = await Ok(Get, $"lims-service?Name= {tag.ToUpper()} &Sorting=name desc&SkipCount=1&MaxResultCount=1");
        Assert.Equal(3, (int)page["totalCount"]!);
        Assert.Equal(new[] { $"B {tag}" }, Texts(page, "name"));

        var byIds = await Ok(Get, $"lims-service?LimsServiceIds={a}&LimsServiceIds={c}&Sorting=name");
        Assert.Equal(new[] { $"A {tag}", $"C {tag}" }, Texts(byIds, "name"));

        // An empty Name applies no filter, so service B is listed among all services.
        var unfiltered = await Ok(Get, "lims-service?Name=&MaxResultCount=1000");
        Assert.Contains(b, Texts(unfiltered, "id"));
    }

    [Fact]
    public async Task Autocomplete_by_term_and_the_dropdown_list()
    {
        var name = Unique("Ferritin");
        await CreateId("lims-service", new { name });
        await CreateId("lims-service", new { name = Unique("Folate") });

        // The full name is unique, so the upper-case term finds only this service and not "Folate
        // …".
        var found = await Ok(Get, $"lims-service/lims-service-list-for-auto-complete?term={name.ToUpper()}");
        Assert.Equal(new[] { name }, Texts(found, "text"));

        // A term of one space (%20) acts as no filter here and lists every service, so the list
        // must hold at least the two made above.
        var all = await Ok(Get, "lims-service/lims-service-list-for-auto-complete?term=%20");
        var dropdown = await Ok(Get, "lims-service/lims-service-select-two-list");
        Assert.True(Texts(all, "text").Count >= 2);
        // The autocomplete list and the dropdown must hold the same texts in any order.
        Assert.Equal(Texts(all, "text").Order(), Texts(dropdown, "text").Order());
    }
}
