/*
 * A reservation of one patient on one date, with files, a request status and a list of service
 * items.
 */
using gardenor.lims.booking.Enums;
using gardenor.lims.booking.ValueObjects;
using Volo.Abp.Domain.Entities;

namespace gardenor.lims.booking.Reservation;

public class ReservationEntity : Entity<Guid>
{
    public Guid PatientId { get; set; }
    public DateTime ReservationDate { get; set; }
    public string[] Files { get; set; }
    public RequestStatusEnum RequestStatus { get; set; }
    /// <summary>
    /// Callers can add to the list or remove from it but cannot replace it; bookingDbContext stores
    /// its items as owned rows of this reservation.
    /// </summary>
    public List<ReservationServiceValueObject> ReservationServicesCollection { get; private set; } = new();

    protected ReservationEntity()
    {
    }

    public ReservationEntity(Guid id, Guid patientId, DateTime reservationDate, string[] files, RequestStatusEnum requestStatus)
        : base(id)
    {
        PatientId = patientId;
        ReservationDate = reservationDate;
        Files = files;
        RequestStatus = requestStatus;
    }

    /// <summary>
    /// The caller supplies the item id, which bookingDbContext uses as the owned key and never
    /// generates; a repeated id is not rejected here.
    /// </summary>
    public void AddReservationServiceItem(Guid id, Guid pricePlanId, string pricePlan, Guid serviceId, string serviceName, Guid insuranceCompanyId, string insuranceCompany)
    {
        ReservationServicesCollection.Add(new ReservationServiceValueObject(id, pricePlanId, pricePlan, serviceId, serviceName, insuranceCompanyId, insuranceCompany));
    }
}
