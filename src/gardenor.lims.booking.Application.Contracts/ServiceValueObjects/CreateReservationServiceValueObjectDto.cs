namespace gardenor.lims.booking.ServiceValueObjects;

// A service to add to a reservation; a missing id is stored as an empty Guid.
public class CreateReservationServiceValueObjectDto
{
    public Guid? PricePlanId { get; set; }
    public string PricePlan { get; set; }
    public Guid? ServiceId { get; set; }
    public string ServiceName { get; set; }
    public Guid? InsuranceCompanyId { get; set; }
    public string InsuranceCompany { get; set; }
}
