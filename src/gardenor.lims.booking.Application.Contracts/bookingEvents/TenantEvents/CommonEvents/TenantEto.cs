namespace gardenor.lims.booking.bookingEvents.TenantEvents.CommonEvents;

// The base of the booking events: the tenant they were raised in.
public abstract class TenantEto
{
    public string? TenantName { get; set; }
}
