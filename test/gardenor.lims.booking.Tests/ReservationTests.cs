/*
 * Books reservations over HTTP for the two patients that BookingFactory puts in the configuration.
 * Each booking gets its own hour from Slot, so tests of the class never hit the refusal of a
 * booked time by accident. The tests check the stored services and edit form, and list filters
 * enriched with patient details. They also check updates of date, files, services and request
 * status, together with the events the factory records for them. File uploads into the upload
 * folder and deletion are covered too.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using gardenor.lims.booking.Enums;
using gardenor.lims.booking.EventArgs.Reservation;
using Xunit;

namespace gardenor.lims.booking.Tests;

public class ReservationTests : ApiTest
{
    /// <summary>
    /// Sara has a code and an address; Reza has only a name, so his address comes back empty.
    /// </summary>
    private static readonly Guid Sara = BookingFactory.PatientWithAddress, Reza = BookingFactory.PatientWithoutAddress;
    /// <summary>
    /// Static and shared by every test of the class, so each call to Slot gives an hour no earlier
    /// test has used.
    /// </summary>
    private static int _slots;

    public ReservationTests(BookingFactory factory) : base(factory)
    {
    }

    /// <summary>
    /// Gives 1 January 2030 plus n hours: the first call 01:00, the second 02:00. Interlocked keeps
    /// the values distinct even if calls overlap.
    /// </summary>
    private static DateTime Slot() => new DateTime(2030, 1, 1).AddHours(Interlocked.Increment(ref _slots));

    /// <summary>
    /// Books one reservation with the file "a.pdf" and one service for each name given, each with
    /// new random plan, service and company ids, and returns the new reservation's id. With no
    /// names, the service list is empty.
    /// </summary>
    private async Task<string> Book(Guid patientId, DateTime reservationDate, params string[] services) => await CreateId("reservation", new
    {
        patientId,
        reservationDate,
        files = new[] { "a.pdf" },
        reservationServices = services.Select(serviceName => new
        {
            pricePlanId = Guid.NewGuid(), pricePlan = "Gold", serviceId = Guid.NewGuid(), serviceName,
            insuranceCompanyId = Guid.NewGuid(), insuranceCompany = "Alpha"
        })
    });

    private async Task<JsonNode> Services(string id) => await Ok(Get, $"reservation/{id}/reservation-services-by-reservation-id");

    /// <summary>
    /// Locks the same list that the factory's PublishAsync locks, then looks for an event of the
    /// given type that the condition accepts.
    /// </summary>
    private bool Published<TEvent>(Func<TEvent, bool> match)
    {
        lock (Factory.Events)
        {
            return Factory.Events.OfType<TEvent>().Any(match);
        }
    }

    [Fact]
    public async Task Booking_saves_each_service_with_a_fresh_id_publishes_and_refuses_a_booked_time()
    {
        var date = Slot();
        var id = await Book(Sara, date, "PCR", "CBC");
        // The request sent no serviceValueObjectId, so the server assigns them: two services must
        // get two distinct, non-empty ids.
        var ids = Texts(await Services(id), "serviceValueObjectId");
        Assert.Equal(2, ids.Distinct().Count());
        Assert.DoesNotContain(Guid.Empty.ToString(), ids);
        // Events from every test of the class stay in the list, so the match narrows by this
        // booking's unique date and its two services.
        Assert.True(Published<ReservationCreateEto>(e => e.ReservationDate == date && e.ReservationServices.Count == 2));
        // Another patient at the same date is refused with Booking:402 on ReservationDate.
        await AssertInvalid(Post, "reservation", new { patientId = Reza, reservationDate = date }, "Booking:402", "ReservationDate");
    }

    [Fact]
    public async Task Reservation_is_read_with_its_edit_form_and_services()
    {
        var date = Slot();
        var id = await Book(Sara, date, "PCR", "CBC");
        var read = await Ok(Get, $"reservation/{id}");
        Assert.Equal(Sara.ToString(), (string)read["patientId"]!);
        Assert.Equal(2, read["reservationServiceDto"]!.AsArray().Count);
        var form = await Ok(Get, $"reservation/{id}/update-reservation-dto-by-id");
        Assert.Equal(date, (DateTime)form["reservationDate"]!);
        // Sorted before comparing, since the order of services is not checked.
        Assert.Equal(new[] { "CBC", "PCR" }, Texts(form["reservationServices"]!, "serviceName").Order());
        Assert.Equal(new[] { "CBC", "PCR" }, Texts(await Services(id), "serviceName").Order());
    }

    [Fact]
    public async Task List_filters_by_dates_patient_and_status_with_the_patients_details()
    {
        // Four consecutive hours: Sara, Reza, Sara at the last hour of the window, and Sara after
        // it, so the window from first to last holds three bookings.
        var first = Slot();
        await Book(Sara, first);
        var rezas = await Book(Reza, Slot());
        var last = Slot();
        var latest = await Book(Sara, last);
        await Book(Sara, Slot());
        var window = $"Datefrom={first:yyyy-MM-dd HH:mm:ss}&Dateto={last:yyyy-MM-dd HH:mm:ss}";

        // totalCount 3 shows that both ends of the window count; descending date puts the booking
        // at the last hour first.
        var page = await Ok(Get, $"reservation?{window}&Sorting=ReservationDate desc&MaxResultCount=2");
        Assert.Equal(3, (int)page["totalCount"]!);
        Assert.Equal(latest, Texts(page, "id")[0]);

        // Sara's two bookings in the window, both still Pending. Name and code come from the
        // configured patient. The address joins country, state, city and region with "/ ", so the
        // missing state leaves "Iran/ / Tehran/ North".
        var saras = await Ok(Get, $"reservation?{window}&PatientId={Sara}&BookingStatus=Pending");
        Assert.Equal(new[] { "Sara", "Sara" }, Texts(saras, "patientName"));
        Assert.Equal("P-1", Texts(saras, "patientCode")[0]);
        Assert.Equal("Iran/ / Tehran/ North", Texts(saras, "address")[0]);
        // Nothing in the window is confirmed, so the count is 0.
        Assert.Equal(0, (int)(await Ok(Get, $"reservation?{window}&BookingStatus=Confirm"))["totalCount"]!);

        var byPatient = await Ok(Get, $"reservation/reservation-by-patient-id?patientId={Reza}");
        Assert.Contains(rezas, Texts(byPatient, "id"));
        // Reza has no address in the configuration, so every row for him gives an empty string.
        Assert.All(Texts(byPatient, "address"), address => Assert.Equal("", address));
    }

    [Fact]
    public async Task Update_changes_date_files_and_status_and_refuses_another_patients_time()
    {
        var others = Slot();
        await Book(Reza, others);
        var own = Slot();
        var id = await Book(Sara, own);
        // Keeping its own date is accepted: the booked-time check does not refuse a reservation's
        // own slot.
        await Ok(Put, $"reservation/{id}", new { patientId = Sara, reservationDate = own, files = new[] { "b.pdf" }, requestStatus = 1 });
        // Moving onto Reza's hour is refused like a new booking at that time.
        await AssertInvalid(Put, $"reservation/{id}", new { patientId = Sara, reservationDate = others }, "Booking:402", "ReservationDate");

        var moved = Slot();
        await Ok(Put, $"reservation/{id}", new { patientId = Sara, reservationDate = moved, files = new[] { "b.pdf" }, requestStatus = 1 });
        var read = await Ok(Get, $"reservation/{id}");
        Assert.Equal(moved, (DateTime)read["reservationDate"]!);
        Assert.Equal("b.pdf", (string)read["files"]![0]!);
        Assert.Equal(1, (int)read["requestStatus"]!);
    }

    [Fact]
    public async Task Date_and_files_are_changed_alone_publishing_their_events()
    {
        var id = await Book(Sara, Slot());
        var moved = Slot();
        // The date endpoint changes only the date. The files endpoint takes the reservation id in
        // the query and a bare JSON array of file names as its body.
        await Ok(Put, $"reservation/{id}/reservation-date", new { patientId = Sara, reservationDate = moved });
        await Ok(Put, $"reservation/files?bookingId={id}", new[] { "x.pdf", "y.pdf" });

        var read = await Ok(Get, $"reservation/{id}");
        Assert.Equal(moved, (DateTime)read["reservationDate"]!);
        Assert.Equal(new[] { "x.pdf", "y.pdf" }, read["files"]!.AsArray().Select(f => (string)f!));
        Assert.True(Published<ReservationDateUpdateEto>(e => e.Id.ToString() == id && e.ReservationDate == moved));
        Assert.True(Published<ReservationFilesUpdateEto>(e => e.Id.ToString() == id && e.Files.Length == 2));
    }

    [Fact]
    public async Task Services_are_added_and_one_is_removed()
    {
        var id = await Book(Sara, Slot(), "PCR");
        // Posting one CBC service adds it to the booked PCR, so the reservation returned now holds
        // two services.
        var updated = await Ok(Post, $"reservation/{id}/updat-reservation-services", new[] { new { serviceName = "CBC", pricePlan = "Gold" } });
        Assert.Equal(2, updated["reservationServiceDto"]!.AsArray().Count);
        Assert.True(Published<ReservationServicesUpdateEto>(e => e.Id.ToString() == id && e.ReservationServices.Count == 2));

        var item = (await Services(id))["items"]!.AsArray().First(s => (string)s!["serviceName"]! == "CBC")!["serviceValueObjectId"];
        var route = $"reservation/service-value-object-by-service-value-object-id?reservationId={id}&serviceValueObjectId={item}";
        // The first delete removes CBC and answers true; the second finds nothing and answers
        // false, still with status 200.
        Assert.True((bool)(await Ok(Delete, route)));
        Assert.False((bool)(await Ok(Delete, route)));
        Assert.Equal(new[] { "PCR" }, Texts(await Services(id), "serviceName"));
    }

    [Fact]
    public async Task Request_status_confirm_publishes_cancel_only_changes_and_another_returns_an_empty_reservation()
    {
        var id = await Book(Sara, Slot());
        var route = $"reservation/{id}/change-request-status";
        // Confirm stores status 1 and publishes a status event.
        Assert.Equal(1, (int)(await Ok(Post, route, new { requestStatus = RequestStatusEnum.Confirm }))["requestStatus"]!);
        Assert.True(Published<ReservationStatusUpdateEto>(e => e.Id.ToString() == id && e.RequestStatus == RequestStatusEnum.Confirm));

        // Cancel stores status 2, and no status event with Cancel is published.
        Assert.Equal(2, (int)(await Ok(Post, route, new { requestStatus = RequestStatusEnum.Cancel }))["requestStatus"]!);
        Assert.False(Published<ReservationStatusUpdateEto>(e => e.Id.ToString() == id && e.RequestStatus == RequestStatusEnum.Cancel));

        // Pending answers with a reservation whose id is the empty Guid, and the stored status
        // stays Cancel (2).
        Assert.Equal(Guid.Empty.ToString(), (string)(await Ok(Post, route, new { requestStatus = RequestStatusEnum.Pending }))["id"]!);
        Assert.Equal(2, (int)(await Ok(Get, $"reservation/{id}"))["requestStatus"]!);
    }

    [Fact]
    public async Task Attachments_are_stored_and_recorded()
    {
        // Two parts under the same field name "files", each holding the text "hello" as
        // text/plain.
        var form = new MultipartFormDataContent();
        foreach (var name in new[] { "a.txt", "b.txt" })
        {
            var file = new ByteArrayContent("hello"u8.ToArray());
            file.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
            form.Add(file, "files", name);
        }
        // Posted without Send because the body is multipart form data, not JSON.
        var response = await Client.PostAsync("api/app/reservation/attachment-list", form);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var records = JsonNode.Parse(await response.Content.ReadAsStringAsync())!;

        Assert.Equal(new[] { "a.txt", "b.txt" }, Texts(records, "originalName"));
        Assert.Equal("text/plain", Texts(records, "contentType")[0]);
        // Each filePath is a file name in the factory's upload folder, and the file holds the
        // uploaded text.
        Assert.All(Texts(records, "filePath"), path => Assert.Equal("hello", File.ReadAllText(Path.Combine(Factory.UploadFolder, path))));
    }

    [Fact]
    public async Task Reservation_is_deleted()
    {
        var id = await Book(Sara, Slot());
        await Ok(Delete, $"reservation/{id}");
        // A deleted reservation answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(Get, $"reservation/{id}")).Status);
    }
}
