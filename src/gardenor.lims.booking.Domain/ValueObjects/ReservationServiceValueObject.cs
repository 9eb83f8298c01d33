namespace gardenor.lims.booking.ValueObjects;

// One service of a reservation, with the insurance plan and company it is billed to.
public record ReservationServiceValueObject(
    Guid ServiceValueObjectId,
    Guid PricePlanId,
    string PricePlan,
    Guid ServiceId,
    string ServiceName,
    Guid InsuranceCompanyId,
    string InsuranceCompany);
