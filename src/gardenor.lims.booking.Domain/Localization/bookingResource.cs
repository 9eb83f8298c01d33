/*
 * An empty type that serves only as the name of the booking localization resource.
 */
namespace gardenor.lims.booking.Localization;

public class bookingResource
{
}
