/*
 * Payload types for reservation changes, each inheriting a nullable TenantName from TenantEto. The
 * create and full-update shapes carry the date, files, status and service list but no reservation
 * Id. The four narrower types carry an Id plus one changed part: the date, the status, the files
 * or the service list. Service entries reuse the application's ReservationServiceValueObjectDto
 * shape.
 */
using gardenor.lims.booking.bookingEvents.TenantEvents.CommonEvents;
using gardenor.lims.booking.Enums;
using gardenor.lims.booking.Reservation;

namespace gardenor.lims.booking.EventArgs.Reservation;

public class ReservationCreateEto : TenantEto
{
    public DateTime ReservationDate { get; set; }
    public string[] Files { get; set; }
    public RequestStatusEnum RequestStatus { get; set; }
    public List<ReservationServiceValueObjectDto> ReservationServices { get; set; }
}

public class ReservationUpdateEto : TenantEto
{
    public DateTime ReservationDate { get; set; }
    public string[] Files { get; set; }
    public RequestStatusEnum RequestStatus { get; set; }
    public List<ReservationServiceValueObjectDto> ReservationServices { get; set; }
}

public class ReservationDateUpdateEto : TenantEto
{
    public Guid Id { get; set; }
    public DateTime ReservationDate { get; set; }
}

public class ReservationStatusUpdateEto : TenantEto
{
    public Guid Id { get; set; }
    public RequestStatusEnum RequestStatus { get; set; }
}

public class ReservationFilesUpdateEto : TenantEto
{
    public Guid Id { get; set; }
    public string[] Files { get; set; }
}

public class ReservationServicesUpdateEto : TenantEto
{
    public Guid Id { get; set; }
    public List<ReservationServiceValueObjectDto> ReservationServices { get; set; }
}
