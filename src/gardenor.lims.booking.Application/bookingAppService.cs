/*
 * Base class for the booking application services that points localization at the booking resource
 * and object mapping at the booking module's mapper context.
 */
using gardenor.lims.booking.Localization;
using Volo.Abp.Application.Services;

namespace gardenor.lims.booking;

public abstract class bookingAppService : ApplicationService
{
    protected bookingAppService()
    {

        LocalizationResource = typeof(bookingResource);
        ObjectMapperContext = typeof(bookingApplicationModule);
    }
}
