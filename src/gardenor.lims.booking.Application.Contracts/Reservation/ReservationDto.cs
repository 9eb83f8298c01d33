/*
 * Reservation shapes for reading, creating, updating and listing. The read shape adds the
 * patient's name, code and address to the stored fields, while create and update take a patient
 * id, date, files, status and service list. Each service entry gives its item id, price plan,
 * service and insurance company, the last three by both id and text. IReservationAppService
 * declares no members, so it adds nothing beyond the IApplicationService marker.
 */
using gardenor.lims.booking.Enums;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.booking.Reservation;

public class ReservationDto : EntityDto<Guid>
{
    public Guid PatientId { get; set; }
    public DateTime ReservationDate { get; set; }
    public string[] Files { get; set; }
    public string PatientName { get; set; }
    public string PatientCode { get; set; }
    public string Address { get; set; }
    public RequestStatusEnum RequestStatus { get; set; }
    public List<ReservationServiceValueObjectDto> ReservationServiceDto { get; set; }
}

public class CreateReservationDto
{
    public Guid PatientId { get; set; }
    public DateTime ReservationDate { get; set; }
    public string[] Files { get; set; }
    public RequestStatusEnum RequestStatus { get; set; }
    /// <summary>
    /// Starts empty, so a body that leaves the list out gives an empty list, whereas the same field
    /// in UpdateReservationDto is then null.
    /// </summary>
    public List<ReservationServiceValueObjectDto> ReservationServices { get; set; } = new();
}

public class UpdateReservationDto
{
    public Guid PatientId { get; set; }
    public DateTime ReservationDate { get; set; }
    public string[] Files { get; set; }
    public RequestStatusEnum RequestStatus { get; set; }
    public List<ReservationServiceValueObjectDto> ReservationServices { get; set; }
}

public class ReservationServiceValueObjectDto
{
    public Guid ServiceValueObjectId { get; set; }
    public Guid PricePlanId { get; set; }
    public string PricePlan { get; set; }
    public Guid ServiceId { get; set; }
    public string ServiceName { get; set; }
    public Guid InsuranceCompanyId { get; set; }
    public string InsuranceCompany { get; set; }
}

public class ReservationGetListDto : PagedAndSortedResultRequestDto
{
    // Dates as "yyyy-MM-dd HH:mm:ss".
    public string? Datefrom { get; set; }
    public string? Dateto { get; set; }
    public Guid? PatientId { get; set; }
    /// <summary>
    /// Nullable so that leaving it out is distinct from Pending, the enum's default value.
    /// </summary>
    public RequestStatusEnum? BookingStatus { get; set; }
}

public interface IReservationAppService : IApplicationService
{
}
