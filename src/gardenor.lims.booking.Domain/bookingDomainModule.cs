using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace gardenor.lims.booking;

public class bookingDomainModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // bookingResource has no resource file: the localizer returns each key as it is.
        context.Services.AddLocalization();
    }
}
