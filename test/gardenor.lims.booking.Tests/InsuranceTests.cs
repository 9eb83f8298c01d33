/*
 * Drives the insurance company and insurance plan endpoints over HTTP through the ApiTest helpers.
 * Records from other tests of the class stay in the shared database, so each test makes its names
 * distinct with a fresh GUID and checks only relative order or results narrowed by that tag. The
 * tests cover create, read, update and delete, and refusal of a duplicate name that differs only
 * in case and outer spaces (Booking:410 for companies, Booking:411 for plans). They also cover
 * list filters, sorting and paging, autocomplete, the dropdown and the company plans page.
 */
using System.Net;
using Xunit;

namespace gardenor.lims.booking.Tests;

public class InsuranceTests : ApiTest
{
    public InsuranceTests(BookingFactory factory) : base(factory)
    {
    }

    [Fact]
    public async Task Companies_are_created_read_updated_deleted_and_listed_and_an_existing_name_is_refused()
    {
        // One tag shared by both names lets the sorted list below be searched for exactly these
        // two companies.
        var tag = Guid.NewGuid().ToString("N");
        var alpha = await CreateId("insurance-company", new { name = $"Alpha {tag}" });
        var beta = await CreateId("insurance-company", new { name = $"Beta {tag}" });
        // Differs from "Alpha {tag}" only by case and by spaces on both sides, yet it is refused
        // as an existing name.
        await AssertInvalid(Post, "insurance-company", new { name = $" ALPHA {tag} " }, "Booking:410", "Name");

        // Sorted by name descending, "Beta …" must come before "Alpha …", so its index is the
        // lower one.
        var list = Texts(await Ok(Get, "insurance-company?Sorting=name desc&MaxResultCount=1000"), "name");
        Assert.True(list.IndexOf($"Beta {tag}") < list.IndexOf($"Alpha {tag}"));

        await Ok(Put, $"insurance-company/{alpha}", new { name = $"Gamma {tag}" });
        Assert.Equal($"Gamma {tag}", (string)(await Ok(Get, $"insurance-company/{alpha}"))["name"]!);
        await Ok(Delete, $"insurance-company/{beta}");
        Assert.Equal(HttpStatusCode.NotFound, (await Send(Get, $"insurance-company/{beta}")).Status);
    }

    [Fact]
    public async Task Plans_are_created_read_updated_deleted_with_their_edit_form_and_an_existing_name_is_refused()
    {
        var company = await CreateId("insurance-company", new { name = Unique("Alpha") });
        var other = await CreateId("insurance-company", new { name = Unique("Beta") });
        var name = Unique("Gold");
        var plan = await CreateId("insurance-plan", new { name, insuranceCompanyId = company });
        // Unique gives lowercase hex, so ToUpper plus a trailing space gives a name differing only
        // in case and spacing, which is refused on Name.
        await AssertInvalid(Post, "insurance-plan", new { name = $"{name.ToUpper()} ", insuranceCompanyId = company }, "Booking:411", "Name");

        Assert.Equal(name, (string)(await Ok(Get, $"insurance-plan/{plan}"))["name"]!);
        // Changes both the name and the company; the edit form read next must show both new
        // values.
        await Ok(Put, $"insurance-plan/{plan}", new { name = $"{name}+", insuranceCompanyId = other });
        var form = await Ok(Get, $"insurance-plan/{plan}/update-insurance-plan-dto");
        Assert.Equal($"{name}+", (string)form["name"]!);
        Assert.Equal(other, (string)form["insuranceCompanyId"]!);

        await Ok(Delete, $"insurance-plan/{plan}");
        Assert.Equal(HttpStatusCode.NotFound, (await Send(Get, $"insurance-plan/{plan}")).Status);
    }

    [Fact]
    public async Task Plan_list_filters_by_ids_companies_and_name_with_company_names_sorted_and_paged()
    {
        var tag = Guid.NewGuid().ToString("N");
        var alpha = await CreateId("insurance-company", new { name = $"Alpha {tag}" });
        var beta = await CreateId("insurance-company", new { name = $"Beta {tag}" });
        var p1 = await CreateId("insurance-plan", new { name = $"P1 {tag}", insuranceCompanyId = beta });
        await CreateId("insurance-plan", new { name = $"P2 {tag}", insuranceCompanyId = alpha });
        var p3 = await CreateId("insurance-plan", new { name = $"P3 {tag}", insuranceCompanyId = alpha });

        // The filter " TAG " has outer spaces and upper case, yet it matches all three plans, so
        // it is trimmed and compared as a case-insensitive part of the name. Sorting by company
        // name, then plan name, gives Alpha's P2 and P3 first and then Beta's P1, and WithDetails
        // fills insuranceCompanyName.
        var detailed = await Ok(Get, $"insurance-plan?Name= {tag.ToUpper()} &WithDetails=true&Sorting=InsuranceCompany.Name, Name");
        Assert.Equal(new[] { $"P2 {tag}", $"P3 {tag}", $"P1 {tag}" }, Texts(detailed, "name"));
        Assert.Equal(new[] { $"Alpha {tag}", $"Alpha {tag}", $"Beta {tag}" }, Texts(detailed, "insuranceCompanyName"));

        // Alpha owns P2 and P3, so totalCount is 2 before paging. Name descending gives P3, P2,
        // and skipping one while taking one leaves P2.
        var byCompany = await Ok(Get, $"insurance-plan?InsuranceCompanyIds={alpha}&Sorting=Name desc&SkipCount=1&MaxResultCount=1");
        Assert.Equal(2, (int)byCompany["totalCount"]!);
        Assert.Equal(new[] { $"P2 {tag}" }, Texts(byCompany, "name"));

        // The repeated key binds to a list of ids, keeping only P1 and P3.
        var byIds = await Ok(Get, $"insurance-plan?InsurancePlanIds={p1}&InsurancePlanIds={p3}&Sorting=Name");
        Assert.Equal(new[] { $"P1 {tag}", $"P3 {tag}" }, Texts(byIds, "name"));

        // An empty Name applies no filter, so P1 appears among all plans.
        Assert.Contains(p1, Texts(await Ok(Get, "insurance-plan?Name=&MaxResultCount=1000"), "id"));
    }

    [Fact]
    public async Task Plan_autocomplete_company_autocomplete_and_dropdown()
    {
        var tag = Guid.NewGuid().ToString("N");
        var alpha = await CreateId("insurance-company", new { name = Unique("Alpha") });
        var beta = await CreateId("insurance-company", new { name = Unique("Beta") });
        await CreateId("insurance-plan", new { name = $"Gold {tag}", insuranceCompanyId = alpha });
        await CreateId("insurance-plan", new { name = $"Silver {tag}", insuranceCompanyId = beta });

        // Both plan names contain the tag, so the upper-case term finds both: the search ignores
        // case.
        Assert.Equal(2, Texts(await Ok(Get, $"insurance-plan/insurance-plan-list-for-auto-complete?term={tag.ToUpper()}"), "text").Count);
        var route = "insurance-plan/insurance-company-plan-list-for-auto-complete";
        Assert.Equal(new[] { $"Gold {tag}" }, Texts(await Ok(Get, $"{route}?term={tag}&companyId={alpha}"), "text"));
        // The term is a single space, and with a company id it finds nothing; the next line shows
        // that without a company id even a matching term finds nothing.
        Assert.Empty(Texts(await Ok(Get, $"{route}?term=%20&companyId={alpha}"), "text"));
        Assert.Empty(Texts(await Ok(Get, $"{route}?term={tag}"), "text"));

        var all = Texts(await Ok(Get, "insurance-plan/insurance-plan-list-for-auto-complete"), "text");
        // Autocomplete without a term and the dropdown must list the same texts; both are sorted
        // first because their order is not checked.
        Assert.Equal(all.Order(), Texts(await Ok(Get, "insurance-plan/insurance-plan-select-two-list"), "text").Order());
    }

    [Fact]
    public async Task Company_plans_page_sorts_by_each_key_and_by_both()
    {
        var company = await CreateId("insurance-company", new { name = Unique("Alpha") });
        await CreateId("insurance-plan", new { name = Unique("X"), insuranceCompanyId = company });
        await CreateId("insurance-plan", new { name = Unique("Y"), insuranceCompanyId = company });
        // Plan Z goes under a second company, so only X and Y belong to the company paged below.
        await CreateId("insurance-plan", new { name = Unique("Z"), insuranceCompanyId = await CreateId("insurance-company", new { name = Unique("Beta") }) });

        var route = $"insurance-plan/insurance-company-plans?InsuranceCompanyId={company}&Sorting=";
        Assert.Equal(2, Texts(await Ok(Get, route + "insuranceCompanyName"), "planName").Count);
        // Sorting by planName ascending puts the plan named "X …" before "Y …".
        Assert.StartsWith("X", Texts(await Ok(Get, route + "planName"), "planName")[0]);
        // Company name ties for both plans, so planName descending decides and puts Y first. A
        // page of one leaves only Y, while totalCount still counts 2.
        var both = await Ok(Get, route + "insuranceCompanyName, planName desc&MaxResultCount=1");
        Assert.Equal(2, (int)both["totalCount"]!);
        Assert.StartsWith("Y", Texts(both, "planName").Single());
    }
}
